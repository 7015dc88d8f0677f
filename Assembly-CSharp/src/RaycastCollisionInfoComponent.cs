/*
 * Two collision flags per entity; the example puts one on the boy's parent.
 */
using UnityEngine;

public class RaycastCollisionInfoComponent : ECSComponent
{
    public bool below;
    public bool OnCollisionDown;
}
