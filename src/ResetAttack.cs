/*
 * On entering the state, tells the owning Enemy its attack is over, looking on the animator's
 * grandparent when one exists, else on its parent.
 */
using UnityEngine;

public class ResetAttack : StateMachineBehaviour
{
    /// <summary>
    /// Kept once found, so later state entries skip the lookup.
    /// </summary>
    Enemy enemy;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enemy == null && animator.transform.parent.parent != null)
        {
            enemy = animator.transform.parent.parent.GetComponent<Enemy>();
        }
        else if (enemy == null)
        {
            enemy = animator.transform.parent.GetComponent<Enemy>();
        }

        if (enemy != null)
        {
            enemy.FinishedAttacking();
        }
    }
}
