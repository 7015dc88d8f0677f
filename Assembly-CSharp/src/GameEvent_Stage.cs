/*
 * Two events with no data, raised when a stage starts and ends.
 */
using UnityEngine;

public class GameEvent_StageStarts : GameEvent
{
}


public class GameEvent_StageEnds : GameEvent
{
}
