using UnityEngine;

// Drives the player's animator: the locomotion blend and the action animations (roll, attacks,
// skills) that take over the character while they play.
public class PlayerAnimations
{
    public const string MovementParameter = "Movement";
    public const string LocomotionState = "Locomotion";
    private const float MovementDampTime = 0.1f;

    private readonly Animator animator;
    private readonly Player player;
    private float movement;

    public PlayerAnimations(Animator animator, Player player)
    {
        this.animator = animator;
        this.player = player;
    }

    public void Update()
    {
        // The blend value eases toward the requested one, so walk and sprint blend in smoothly.
        animator.SetFloat(MovementParameter, movement, MovementDampTime, Time.deltaTime);
    }

    public void Restart()
    {
        movement = 0f;
        animator.SetFloat(MovementParameter, 0f);
        animator.applyRootMotion = false;
        animator.Play(LocomotionState, 0, 0f);
        player.ResetFlags();
    }

    public void SetMovement(float value) => movement = value;

    public void PlayTargetActionAnimation(string animationName, bool performingAction, bool rootMotion)
    {
        // While performingAction is set the player ignores movement input; the flag is cleared
        // by ResetActionFlag when the animator is back in locomotion.
        player.isPerformingAction = performingAction;
        animator.applyRootMotion = rootMotion;
        animator.Play(animationName, 0, 0f);
    }

    public void DisableRootMotion() => animator.applyRootMotion = false;

    public void BerserkFinished()
    {
        animator.applyRootMotion = false;
        animator.Play(LocomotionState, 0, 0f);
    }
}
