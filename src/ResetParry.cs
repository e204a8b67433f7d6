/*
 * On leaving the state, tells a Player on the animator's own object that its parry has finished.
 */
using UnityEngine;

public class ResetParry : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Player player = animator.GetComponent<Player>();

        if (player != null)
        {
            player.FinishedParry();
        }
    }
}
