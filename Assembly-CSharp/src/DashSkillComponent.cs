/*
 * One flag, blocking, kept per entity like every ECSComponent.
 */
using UnityEngine;

public class DashSkillComponent : ECSComponent
{
    public bool blocking;
}
