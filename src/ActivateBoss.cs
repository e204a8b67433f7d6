/*
 * When the animator leaves this state, enables the Boss component on the animator's parent object,
 * if there is one.
 */
using UnityEngine;

public class ActivateBoss : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator != null && animator.transform.parent != null && animator.transform.parent.gameObject.TryGetComponent<Boss>(out Boss boss))
        {
            boss.enabled = true;
        }
    }
}
