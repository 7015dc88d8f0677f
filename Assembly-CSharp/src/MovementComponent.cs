/*
 * Velocity and movement flags per entity; Stage's characters start grounded.
 */
using UnityEngine;

public class MovementComponent : ECSComponent
{
    public Vector2 velocity;
    public bool grounded;
    public bool ducking;
    public bool jumpTrigger;
}
