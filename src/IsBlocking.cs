/*
 * Decision tree condition that is true only while the enemy's FSM is in a BlockState whose
 * IsBlocking reports true; any other current state gives false.
 */
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class IsBlocking : Function<bool>
{
    private FSMGraph_SO fsm;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        // Only the FSM is stored here; Invoke reads its current state on every call, so later
        // state changes are seen.
        fsm = (metaData as Enemy).fsm;
    }

    public override bool Invoke()
    {
        // If the current state is not an BlockState, return false
        if (fsm.CurrentState is not BlockState)
        {
            // Checking the type first means the as-cast below never yields null.
            return false;
        }

        // Get the current state as an BlockState
        return (fsm.CurrentState as BlockState).IsBlocking();
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";

            return $"Returns whether the enemy is blocking or not";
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
            return $"Enemy is blocking";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
