/// <summary>
/// Two kinds of damage; a DamageType field defaults to Fire, the first.
/// </summary>
public enum DamageType
{
    Fire,
    Electric
}
