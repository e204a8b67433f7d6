/*
 * Decision-tree condition reporting whether the enemy's FSM is in MeasureState and that state is
 * still measuring, meaning it has neither returned near the player nor passed its deadline.
 */
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class IsMeasuring : Function<bool>
{
    FSMGraph_SO fsm;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        // Caches the FSM reference once; CurrentState is read fresh on every Invoke, so later
        // state changes are seen.
        fsm = (metaData as Enemy).fsm;
    }

    public override bool Invoke()
    {
        // Any other state, or a null CurrentState, gives false.
        if (fsm.CurrentState is not MeasureState) return false;
        return (fsm.CurrentState as MeasureState).IsMeasuring();
    }
    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return "Returns whether the enemy is measuring the player or not.";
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
            return "Enemy is measuring the player";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
