using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// True while the enemy's NavMeshAgent has a path, so direct MoveTo steering without a path reads
/// as not moving.
/// </summary>
public class IsMoving : Function<bool>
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
        // hasPath stays true while a path exists even if the agent is stopped, until the path is
        // reset.
        return enemy.agent.hasPath;
    }

    /// <summary>
    /// Use this as a function declarator for the visual scripting graph to make easier to understand
    /// </summary>
    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return "Returns whether the enemy is moving.";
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
            return "Enemy is moving";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
