/*
 * Melee attack event payload carrying the attacking entity and its combo count.
 */
using UnityEngine;

public class GameEvent_MeleeAttack : GameEvent
{
    public Entity entity;
    public int comboCount;
    public GameEvent_MeleeAttack(Entity entity, int comboCount)
    {
        this.entity = entity;
        this.comboCount = comboCount;
    }
}
