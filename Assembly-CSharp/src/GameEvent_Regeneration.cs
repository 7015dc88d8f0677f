/*
 * Two events that bracket an entity's regeneration, each carrying only that entity and raised
 * through EventBus.
 */
using UnityEngine;

public class GameEvent_RegenerationBegins : GameEvent
{
    public Entity entity;
    public GameEvent_RegenerationBegins(Entity entity)
    {
        this.entity = entity;
    }
}


public class GameEvent_RegenerationEnds : GameEvent
{
    public Entity entity;
    public GameEvent_RegenerationEnds(Entity entity)
    {
        this.entity = entity;
    }
}
