/*
 * Death event payload holding the entity and the last damage it took.
 */
using UnityEngine;

public class GameEvent_EntityDies : GameEvent
{
    public Entity entity;
    public float lastDamage;
    public GameEvent_EntityDies(Entity entity, float lastDamage)
    {
        this.entity = entity;
        this.lastDamage = lastDamage;
    }
}
