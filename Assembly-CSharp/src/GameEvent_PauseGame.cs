/*
 * Pause event payload; UI pauses on true and raises false when unpausing.
 */
using UnityEngine;

public class GameEvent_PauseGame : GameEvent
{ 
    public bool pauseGame;
    public GameEvent_PauseGame(bool pauseGame)
    {
        this.pauseGame = pauseGame;
    }
}
