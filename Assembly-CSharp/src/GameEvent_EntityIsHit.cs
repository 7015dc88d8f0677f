/// <summary>
/// Hit event payload with the struck entity and damage type; UI refreshes health bars on it.
/// </summary>
public class GameEvent_EntityIsHit : GameEvent
{
    public Entity entity;
    public DamageType damageType;
    public GameEvent_EntityIsHit(Entity entity, DamageType damageType)
    {
        this.entity = entity;
        this.damageType = damageType;
    }
}
