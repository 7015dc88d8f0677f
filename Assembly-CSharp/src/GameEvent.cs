/// <summary>
/// Base of every event raised through EventBus.
/// </summary>
public abstract class GameEvent
{
}
