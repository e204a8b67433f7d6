/*
 * Decision tree condition that is true only while the enemy's FSM is in an EvadeState whose
 * IsEvading reports true; in any other state it returns false.
 */
using KieranCoppins.DecisionTrees;

public class IsEvading : Function<bool>
{
    private FSMGraph_SO fsm;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        // Only the FSM is kept; the state is read again on each Invoke, so the result follows
        // state changes.
        fsm = (metaData as Enemy).fsm;
    }

    public override bool Invoke()
    {
        // If the current state is not an EvadeState, return false
        if (fsm.CurrentState is not EvadeState)
        {
            // Returning here keeps the as-cast below from producing null.
            return false;
        }

        // Get the current state as an EvadeState
        return (fsm.CurrentState as EvadeState).IsEvading();
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";

            return $"Returns whether the enemy is evading or not";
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
            return $"Enemy is evading";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
