/*
 * An event naming one entity, raised through EventBus like every GameEvent.
 */
using UnityEngine;

public class GameEvent_RangeAttack : GameEvent
{
    public Entity entity;
    public GameEvent_RangeAttack(Entity entity)
    {
        this.entity = entity;
    }
}
