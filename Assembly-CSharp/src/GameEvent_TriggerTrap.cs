/*
 * An event naming one entity; the example raises it with the trap.
 */
using UnityEngine;

public class GameEvent_TriggerTrap : GameEvent
{
    public Entity entity;
    public GameEvent_TriggerTrap(Entity entity)
    {
        this.entity = entity;
    }
}
