/*
 * Drives a regular enemy's Animator from movement and from bus events, and hands animation frames
 * back to health and combat. OnEnable caches the components and subscribes four handlers, which
 * OnDisable removes. Handlers act only when the event's entity id matches the owner id on health
 * or combat, so many enemies can share the bus. Melee and range attacks both fire the same attack
 * trigger.
 */
using UnityEngine;

public class RegularEnemyAnimation : MonoBehaviour
{
    public MovementComponent movement;
    public HealthComponent health;
    public CombatComponent combat;

    private Animator animator;
    private SpriteRenderer renderer;


    private void OnEnable() {
        animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
        EventBus.AddListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.AddListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.AddListener<GameEvent_RangeAttack>(OnRangeAttack);
        EventBus.AddListener<GameEvent_EntityDies>(OnEntityDies);
    }

    private void OnDisable() {
        EventBus.RemoveListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.RemoveListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.RemoveListener<GameEvent_RangeAttack>(OnRangeAttack);
        EventBus.RemoveListener<GameEvent_EntityDies>(OnEntityDies);
    }

    private void Update() {
        if (movement == null) {
            return;
        }
        // Clearing the flag consumes the request, so each blockAnimation gives exactly one
        // 0.05-second freeze.
        if (combat.blockAnimation) {
            combat.blockAnimation = false;
            PauseAnimator();
        }
        // Enemies need more than 10 units of horizontal speed to run; at x = 9 while grounded,
        // idle is set instead.
        var hasHorizontalVelocity = Mathf.Abs(movement.velocity.x) > 10f;
        animator.SetBool("idle", !hasHorizontalVelocity && movement.grounded);
        animator.SetBool("run", hasHorizontalVelocity && movement.grounded);
    }

    private void PauseAnimator() {
        animator.speed = 0f;
        gameObject.DoTween01(t => {}, 0.05f, () => {
            animator.speed = 1f;
        });
    }

    private void OnEntityIsHit(GameEvent_EntityIsHit e) {
        if (e.entity.id == health.ownerEntityId) {
            animator.SetTrigger("hit");
        }
    }

    private void OnEntityDies(GameEvent_EntityDies e) {
        if (e.entity.id == health.ownerEntityId) {
            // A final hit of 5 plays regularDeath; a hit of 6 or more plays heavyDeath.
            if (e.lastDamage < 6) {
                animator.SetTrigger("regularDeath");
            } else {
                animator.SetTrigger("heavyDeath");
            }
        }
    } 

    /// <summary>
    /// Sets the flag that tells health the death frame was reached. Unlike the combat methods
    /// below, it has no null check.
    /// </summary>
    public void DeadFrameReached() {
        health.deathFrameReached = true;
    }

    public void HitFrameReached() {
        if (combat != null) {
            combat.hitFrameReached = true;
        }
    }

    public void CombatAnimationCompleted() {
        // Resets the attack trigger so an attack set during the current swing does not fire again
        // right after it.
        animator.ResetTrigger("attack");
        if (combat != null) {
            combat.combatAnimationCompleted = true;
        }
    }

    private void OnMeleeAttack(GameEvent_MeleeAttack e) {
        if (e.entity.id == combat.ownerEntityId) {
            animator.SetTrigger("attack");
        }
    }

    /// <summary>
    /// Ranged attacks reuse the melee attack trigger, so the Animator plays one attack state for
    /// both.
    /// </summary>
    private void OnRangeAttack(GameEvent_RangeAttack e) {
        if (e.entity.id == combat.ownerEntityId) {
            animator.SetTrigger("attack");
        }
    }
}
