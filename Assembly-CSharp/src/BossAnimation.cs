/*
 * Drives a boss sprite's Animator from its movement state and from bus events, and reports
 * animation frames back to its health and combat components. OnEnable caches the Animator and
 * SpriteRenderer and subscribes four handlers, which OnDisable removes again. Update polls
 * movement every frame. Each event handler acts only when the event's entity id matches the owner
 * id on health or combat, so many bosses can share one bus.
 */
using UnityEngine;

public class BossAnimation : MonoBehaviour
{
    public MovementComponent movement;
    public HealthComponent health;
    public CombatComponent combat;

    private Animator animator;
    private SpriteRenderer renderer;
    private bool stageEnded;

    private void OnEnable() {
        animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
        EventBus.AddListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.AddListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.AddListener<GameEvent_EntityDies>(OnEntityDies);
        EventBus.AddListener<GameEvent_StageEnds>(OnStageEnds);
    }

    private void OnDisable() {
        EventBus.RemoveListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.RemoveListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.RemoveListener<GameEvent_EntityDies>(OnEntityDies);
        EventBus.RemoveListener<GameEvent_StageEnds>(OnStageEnds);
    }

    private void Update() {
        if (movement == null) {
            return;
        }
        // blockAnimation is a one-shot request: clearing it here means one request gives exactly
        // one short pause.
        if (combat.blockAnimation) {
            combat.blockAnimation = false;
            PauseAnimator();
        }
        // The threshold is 10 units, so x = -8 while grounded sets idle. When airborne, idle and
        // run are both false.
        var hasHorizontalVelocity = Mathf.Abs(movement.velocity.x) > 10f;
        animator.SetBool("idle", !hasHorizontalVelocity && movement.grounded);
        animator.SetBool("run", hasHorizontalVelocity && movement.grounded);
    }

    /// <summary>
    /// Freezes the Animator and relies on DoTween01's completion callback, 0.05 seconds later, to
    /// restore normal speed; the step callback is empty.
    /// </summary>
    private void PauseAnimator() {
        animator.speed = 0f;
        gameObject.DoTween01(t => {}, 0.05f, () => {
            animator.speed = 1f;
        });
    }

    private void OnStageEnds(GameEvent_StageEnds e) {
        stageEnded = true;
    }
    
    private void OnEntityIsHit(GameEvent_EntityIsHit e) {
        if (e.entity.id == health.ownerEntityId) {
            // The step callback keeps setting red for 0.25 seconds, and the completion callback
            // returns the sprite to white.
            gameObject.DoTween01(t => renderer.color = Color.red, 0.25f, () => renderer.color = Color.white);
        }
    }

    private void OnEntityDies(GameEvent_EntityDies e) {
        if (e.entity.id == health.ownerEntityId) {
            // Heavy deaths start at 6 damage: a final hit of 5 plays regularDeath, and a hit of 6
            // plays heavyDeath.
            if (e.lastDamage < 6) {
                animator.SetTrigger("regularDeath");
            } else {
                animator.SetTrigger("heavyDeath");
            }
        }
    } 

    public void DeadFrameReached() {
        health.deathFrameReached = true;
    }

    public void HitFrameReached() {
        if (combat != null) {
            combat.hitFrameReached = true;
        }
    }

    public void CombatAnimationCompleted() {
        // Clearing a pending attack trigger stops a trigger set during the swing from replaying
        // the attack at once.
        animator.ResetTrigger("attack");
        if (combat != null) {
            combat.combatAnimationCompleted = true;
        }
    }

    private void OnMeleeAttack(GameEvent_MeleeAttack e) {
        if (e.entity.id == combat.ownerEntityId) {
            // comboCount is set before the trigger so the transition it fires can branch on the
            // current combo step.
            animator.SetInteger("comboCount", e.comboCount);
            animator.SetTrigger("attack");
        }
    }
}
