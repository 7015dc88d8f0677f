/*
 * Animation lock for the boy character. Each Execute flips the sprite toward horizontal motion,
 * sets the lock on a fresh jump press or a downward collision, and pushes movement values to the
 * Animator. AnimationUnlock clears the lock and then drains the queued actions in order.
 */
using UnityEngine;

public class BoyAnimationLock : AnimationLock
{
    public MovementComponent movementComponent;
    public RaycastCollisionInfoComponent collisions;
    public UserInputComponent uic;
    public Animator animator;
    public SpriteRenderer renderer;

    /// <summary>
    /// OnValidate runs in the editor, so these references are filled in when the component is
    /// edited, not at runtime.
    /// </summary>
    private void OnValidate() {
        movementComponent = GetComponentInParent<MovementComponent>();
        collisions = GetComponentInParent<RaycastCollisionInfoComponent>();
        uic = GetComponentInParent<UserInputComponent>();
        animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
    }

    public override void Execute() {
        // Speeds of 1 or less keep the last facing. At x = 3, flipX becomes true; at x = -3, it
        // becomes false.
        if (Mathf.Abs(movementComponent.velocity.x) > 1f) {
            renderer.flipX = movementComponent.velocity.x > 0f;
        }
        // Rising edge only: the lock is set on the first frame jump is held, not on every held
        // frame.
        if (!uic.lastFrameJump && uic.jump) {
            locked = true;
        }
        if (collisions.OnCollisionDown) {
            locked = true;
        }
        animator.SetBool("JumpTrigger", movementComponent.jumpTrigger);
        animator.SetBool("Grounded", collisions.below);
        animator.SetFloat("XSpeed", Mathf.Abs(movementComponent.velocity.x));
        animator.SetFloat("YSpeed", movementComponent.velocity.y);
    }

    public void AnimationUnlock()
    {
        locked = false;
        // The loop checks Count each pass, so an action that enqueues another one has it run in
        // the same drain.
        while (queueActions.Count > 0)
        {
            var item = queueActions.Dequeue();
            item();
        }
    }
}
