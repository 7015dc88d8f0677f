/*
 * Stores one DamageType per owner; the example adds it at run time.
 */
using UnityEngine;

public class IsDizzyComponent : ECSComponent
{
    public DamageType damageType;
}
