/*
 * Animates a trap-like entity from bus events that carry its id: a trigger event, a melee attack
 * event, and a warning on or off. The public methods send its hit frame and the end of its attack
 * back to the combat component.
 */
using UnityEngine;

public class TriggerableAnimations : MonoBehaviour
{
    public Entity entity;
    public CombatComponent combat;

    private Animator animator;
    private SpriteRenderer renderer;

    private void OnEnable() {
        animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
        EventBus.AddListener<GameEvent_TriggerTrap>(OnTriggeredTrap);
        EventBus.AddListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.AddListener<GameEvent_TrapWarning>(OnTrapWarning);
    }

    private void OnDisable() {
        EventBus.RemoveListener<GameEvent_TriggerTrap>(OnTriggeredTrap);
        EventBus.RemoveListener<GameEvent_MeleeAttack>(OnMeleeAttack);
        EventBus.RemoveListener<GameEvent_TrapWarning>(OnTrapWarning);
    }

    private void OnTriggeredTrap(GameEvent_TriggerTrap e) {
        // This class filters by the entity's own id, not by an owner id on a component.
        if (e.entity.id == entity.id) {
            animator.SetTrigger("trigger");
        }
    }

    private void OnMeleeAttack(GameEvent_MeleeAttack e) {
        if (e.entity.id == entity.id) {
            animator.SetTrigger("attack");
        }
    }

    public void HitFrameReached() {
        combat.hitFrameReached = true;
    }

    public void CombatAnimationCompleted() {
        // Both triggers are reset because either the trigger event or the attack event can have
        // started the animation now ending.
        animator.ResetTrigger("trigger");
        animator.ResetTrigger("attack");
        combat.combatAnimationCompleted = true;
    }

    public void OnTrapWarning(GameEvent_TrapWarning e) {
        if (e.entity.id == entity.id) {
            // A bool, not a trigger, so the warning stays shown until an event with isOn false
            // arrives.
            animator.SetBool("warning", e.isOn);
        }
    }
}
