using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// True only while the enemy is in an AttackState that is waiting to attack again.
/// </summary>
public class HasAttacked : Function<bool>
{
    private FSMGraph_SO fsm;
    private AttackState attackState;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        // The cast fails with an exception at initialise if the metadata is not an Enemy.
        fsm = (metaData as Enemy).fsm;
    }

    public override bool Invoke()
    {
        // If the current state is not an AttackState, return false
        if (fsm.CurrentState is not AttackState)
        {
            return false;
        }

        // Get the current state as an AttackState
        if (attackState != fsm.CurrentState)
        {
            // The AttackState is cached again whenever the FSM has entered a different one.
            attackState = fsm.CurrentState as AttackState;
        }
        return attackState.IsWaitingToAttackAgain();
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";

            return $"Returns whether the enemy is waiting to attack again or not";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }

    public override string GetSummary(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return $"Returns whether the enemy is waiting to attack again or not";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
