/*
 * Drives the player sprite's Animator from movement, dash and combat state, and from bus events.
 * OnEnable caches the Animator and SpriteRenderer and subscribes nine handlers, which OnDisable
 * removes in matching pairs. Update writes continuous parameters every frame, while the handlers
 * act only when the event's entity id matches the owner id on health or combat. The public methods
 * at the end hand animation frames back to combat and health as flags.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    public UserInputComponent input;
    public MovementComponent movement;
    public HealthComponent health;
    public DashSkillComponent dash;
    public CombatComponent combat;
    public Animator regenerationParticles;

    private Animator animator;
    private SpriteRenderer renderer;
    private bool lockedByAnimation = false;
    private bool burning;
    
    private void OnEnable() {
        animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
        EventBus.AddListener<GameEvent_StageStarts>(OnStageStarts);
        EventBus.AddListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.AddListener<GameEvent_EntityDizzyness>(OnEntityIsDizzy);
        EventBus.AddListener<GameEvent_DashBegins>(OnEntityDashBegins);
        EventBus.AddListener<GameEvent_DashEnds>(OnEntityDashEnds);
        EventBus.AddListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.AddListener<GameEvent_RegenerationBegins>(OnRegenerationBegins);
        EventBus.AddListener<GameEvent_RegenerationEnds>(OnRegenerationEnds);
        EventBus.AddListener<GameEvent_EntityDies>(OnEntityDies);
    }

    private void OnDisable() {
        EventBus.RemoveListener<GameEvent_StageStarts>(OnStageStarts);
        EventBus.RemoveListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.RemoveListener<GameEvent_EntityDizzyness>(OnEntityIsDizzy);
        EventBus.RemoveListener<GameEvent_DashBegins>(OnEntityDashBegins);
        EventBus.RemoveListener<GameEvent_DashEnds>(OnEntityDashEnds);
        EventBus.RemoveListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.RemoveListener<GameEvent_RegenerationBegins>(OnRegenerationBegins);
        EventBus.RemoveListener<GameEvent_RegenerationEnds>(OnRegenerationEnds);
        EventBus.RemoveListener<GameEvent_EntityDies>(OnEntityDies);
    }

    /// <summary>
    /// When movement is unassigned, the early return also skips the combat and dash reads below.
    /// </summary>
    private void Update() {
        if (movement == null) {
            return;
        }
        if (combat.blockAnimation) {
            combat.blockAnimation = false;
            PauseAnimator();
        }
        // The player uses a 1-unit threshold, so x = 2 while grounded already counts as running.
        var hasHorizontalVelocity = Mathf.Abs(movement.velocity.x) > 1f;
        animator.SetBool("idle", !hasHorizontalVelocity && movement.grounded);
        animator.SetBool("run", hasHorizontalVelocity && movement.grounded);
        animator.SetBool("duck", movement.ducking);
        animator.SetBool("grounded", movement.grounded);
        animator.SetFloat("verticalVelocity", movement.velocity.y);
        // The null check lets the player work with no dash component, in which case guard stays
        // false.
        animator.SetBool("guard", dash != null && dash.blocking);
    }

    private void OnStageStarts(GameEvent_StageStarts e) {
        animator.SetTrigger("transform");
    }

    /// <summary>
    /// Sets speed to 0 and uses DoTween01's completion callback to restore it after 0.05 seconds,
    /// giving a brief freeze.
    /// </summary>
    private void PauseAnimator() {
        animator.speed = 0f;
        gameObject.DoTween01(t => {}, 0.05f, () => {
            animator.speed = 1f;
        });
    }

    private void OnEntityIsHit(GameEvent_EntityIsHit e) {
        if (e.entity.id == health.ownerEntityId) {
            // Dropping a queued attack means getting hit cancels an attack that has not started
            // yet.
            animator.ResetTrigger("attack");
            if (e.damageType != DamageType.Fire) {
                animator.SetTrigger("hit");
            } else {
                // The burning flag stops overlapping fire hits from starting a second flicker; the
                // completion callback clears it.
                if (!burning) {
                    burning = true;
                    // Each step picks yellow or red at even odds, so the sprite flickers between
                    // them for 0.25 seconds.
                    gameObject.DoTween01(t => renderer.color = Random.value < 0.5f ? Color.yellow : Color.red, 0.25f, () => {
                        renderer.color = Color.white;
                        burning = false;
                    });
                }
            }
        }
    }

    private void OnEntityIsDizzy(GameEvent_EntityDizzyness e) {
        if (e.isDizzy.ownerEntityId == health.ownerEntityId) {
            // Only electric dizziness turns the electrified state on, but any end of dizziness
            // turns it off.
            if (e.dizzynessBegins) {
                if (e.isDizzy.damageType == DamageType.Electric) {
                    animator.SetBool("electrified", true);
                }
            } else {
                animator.SetBool("electrified", false);
            }
        }
    }

    private void OnEntityDies(GameEvent_EntityDies e) {
        if (e.entity.id == health.ownerEntityId) {
            // Regeneration is stopped first, so the particles and the regenerate state cannot
            // continue on a dead body.
            SetRegenerationAnimation(false);
            animator.SetBool("dead", true);
        }
    }

    private void OnEntityDashBegins(GameEvent_DashBegins e) {
        if (e.entity.id == health.ownerEntityId) {
            // Clearing a pending end trigger for the same direction stops a stale end from cutting
            // off the new dash at once.
            animator.ResetTrigger("attack");
            if (e.fowards) {
                animator.SetTrigger("dashForwardBegins");
                animator.ResetTrigger("dashForwardEnds");
            }
            else {
                animator.SetTrigger("dashBackBegins");
                animator.ResetTrigger("dashBackEnds");
            }
        }
    }

    private void OnEntityDashEnds(GameEvent_DashEnds e) {
        if (e.entity.id == health.ownerEntityId) {
            // Each end trigger clears its begin trigger, so a begin that was never used does not
            // restart the dash.
            if (e.fowards) {
                animator.ResetTrigger("dashForwardBegins");
                animator.SetTrigger("dashForwardEnds");
            }
            else {
                animator.SetTrigger("dashBackEnds");
                animator.ResetTrigger("dashBackBegins");
            }
        }
    }

    private void OnRegenerationBegins(GameEvent_RegenerationBegins e) {
        if (e.entity.id == health.ownerEntityId) {
            SetRegenerationAnimation(true);
        }
    }

    private void OnRegenerationEnds(GameEvent_RegenerationEnds e) {
        if (e.entity.id == health.ownerEntityId) {
            SetRegenerationAnimation(false);
        }
    }

    /// <summary>
    /// Keeps the particle Animator and the body Animator in step under one on/off value.
    /// </summary>
    private void SetRegenerationAnimation(bool on) {
        regenerationParticles.SetBool("regenerating", on);
        animator.SetBool("regenerate", on);
    }

    private void OnMeleeAttack(GameEvent_MeleeAttack e) {
        if (e.entity.id == combat.ownerEntityId) {
            animator.SetTrigger("attack");
        }
    }

    public void HitFrameReached() {
        combat.hitFrameReached = true;
    }

    /// <summary>
    /// Unlike the enemy version, this does not reset the attack trigger, so an attack triggered
    /// during the swing still plays next.
    /// </summary>
    public void CombatAnimationCompleted() {
        combat.combatAnimationCompleted = true;
    }

    public void DeathAnimationCompleted() {
        // Null-checked because it can run on an object with no health component assigned.
        if (health != null) {
            health.deathFrameReached = true;
        }
    }
}
