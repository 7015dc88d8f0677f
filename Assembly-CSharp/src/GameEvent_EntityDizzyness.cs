/*
 * Payload pairing a dizzy component with a flag telling whether its dizziness begins or ends.
 */
using UnityEngine;

public class GameEvent_EntityDizzyness : GameEvent
{
    public IsDizzyComponent isDizzy;
    public bool dizzynessBegins;
    public GameEvent_EntityDizzyness(IsDizzyComponent isDizzy, bool dizzynessBegins)
    {
        this.isDizzy = isDizzy;
        this.dizzynessBegins = dizzynessBegins;
    }
}
