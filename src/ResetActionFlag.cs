/*
 * On entering the state, calls ResetFlags on a Player component found on the animator's own
 * object, if present.
 */
using UnityEngine;

public class ResetActionFlag : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Player player = animator.GetComponent<Player>();

        if (player != null)
        {
            player.ResetFlags();
        }
    }
}
