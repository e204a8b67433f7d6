/*
 * Decision tree condition for a Cleric. Initialise stores the Cleric taken from the metadata, and
 * Invoke returns true when the Cleric's GetMoreDamagedAlly returns an object and false when it
 * returns null.
 */
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class AlliesRemain : Function<bool>
{
    private Cleric enemy;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        enemy = metaData as Cleric;
    }

    public override bool Invoke()
    {
        // Only the null check matters here; which ally is returned is ignored.
        return enemy.GetMoreDamagedAlly() != null;
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            // Error is cleared first, so a message left by an earlier failed call is not shown
            // next to this text.
            nodeView.Error = "";
            return $"Returns whether at least 1 ally remains alive.";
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
            return $"1 ally remains alive.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
