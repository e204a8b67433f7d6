/*
 * Decision node that returns FalseNode while a timer of waitingTime seconds runs and TrueNode once
 * it expires. The timer starts on the first GetBranch call and is cleared when it expires, so the
 * next call starts a new wait.
 */
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class WaitFor : Decision
{
	[SerializeField] private float waitingTime;
	private float waitUntilTime = -1;

    public WaitFor() { }

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        waitUntilTime = -1;
    }
    public override DecisionTreeNode GetBranch()
	{

		if (!IsWaiting())
		{
			return TrueNode;
		}
		else
		{
			return FalseNode;
		}
	}

    public override DecisionTreeEditorNodeBase Clone()
    {
        WaitFor clone = Instantiate(this);
        clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
        clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
        return clone;
    }

    private bool IsWaiting()
	{
		// If the wait until time is -1, it has not been set yet.
		if (waitUntilTime < 0)
		{
			waitUntilTime = Time.time + waitingTime;
		}

		// Check to see whether we have finished waiting
		if (Time.time >= waitUntilTime)
		{
			// Example with waitingTime 2 first queried at t=5: calls before 7 give FalseNode,
			// while a call at 7 or later gives TrueNode and clears the timer.
			waitUntilTime = -1;
			return false;
		}
		else return true;
	}

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return $"Waits for {waitingTime} seconds.\nReturns false while waiting.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description.";
        }
    }
}
