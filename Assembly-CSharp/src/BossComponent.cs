/*
 * Carries no data; EntityManager lists it under its owner's id while enabled.
 */
using UnityEngine;

public class BossComponent : ECSComponent
{
}
