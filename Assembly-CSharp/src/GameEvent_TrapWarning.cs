/*
 * Warning event payload pairing an entity with an on/off flag.
 */
using UnityEngine;

public class GameEvent_TrapWarning : GameEvent
{
    public Entity entity;
    public bool isOn;
    public GameEvent_TrapWarning(Entity entity, bool isOn)
    {
        this.entity = entity;  
        this.isOn = isOn;  
    }
}
