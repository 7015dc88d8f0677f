/*
 * Health values and two flags per entity; Stage starts each character at 10 of 10.
 */
using UnityEngine;

public class HealthComponent : ECSComponent
{
    public float currentHealth;
    public float maxHealth;
    public bool isRegenerating;
    public bool deathFrameReached;
}
