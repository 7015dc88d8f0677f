/*
 * Carry the entity and dash direction for the start and end of a dash as GameEvent payloads; the
 * end event also records whether the dash hit.
 */
using UnityEngine;

public class GameEvent_DashBegins : GameEvent
{
    public Entity entity;
    public bool fowards;

    public GameEvent_DashBegins(Entity entity, bool forwards)
    {
        fowards = forwards;
        this.entity = entity;
    }
}


public class GameEvent_DashEnds : GameEvent
{
    public bool fowards;
    public bool hit;
    public Entity entity;

    public GameEvent_DashEnds(Entity entity, bool forwards, bool hit)
    {
        fowards = forwards;
        this.hit = hit;
        this.entity = entity;
    }
}
