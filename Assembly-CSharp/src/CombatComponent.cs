/*
 * Holds three combat flags per entity, registered like every ECSComponent.
 */
using UnityEngine;

public class CombatComponent : ECSComponent
{
    public bool blockAnimation;
    public bool hitFrameReached;
    public bool combatAnimationCompleted;
}
