using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// Returns true only while the enemy is closer than attackRadius minus 0.1; at or beyond that
/// distance it returns false. With attackRadius 3 the cut-off is 2.9.
/// </summary>
public class IsGapClosing : Function<bool>
{
    Enemy enemy;

    // In cases when the function needs data from the agent, let's cache the enemy inside it: it makes it easier to access it
    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        this.enemy = (metaData as Enemy);
    }

    public override bool Invoke()
    {
        // The 0.1 margin means a distance exactly at attackRadius already counts as out of range.
        if (Vector3.Distance(enemy.Player.transform.position, enemy.transform.position) >= enemy.Stats.attackRadius - 0.1f) // WARNING with the 0.1, it's a temporal hardcored solution for a bug
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Use this as a function declarator for the visual scripting graph to make easier to understand
    /// </summary>
    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return "Returns whether the enemy is at full range or not.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }

    /// <summary>
    /// Use this as a function declarator for the visual scripting graph to make easier to understand 
    /// </summary>
    public override string GetSummary(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return "Enemy is at full range.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
