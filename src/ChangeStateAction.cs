/*
 * Decision tree leaf action that moves the enemy's FSM into a chosen state. If a hidden child node
 * is attached, it then asks that child for a decision and runs the result when it is an Action.
 * The child receives the same metadata in Initialise, and Clone and GetChildren keep it with this
 * node when the tree is copied or drawn.
 */
using System.Collections;
using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class ChangeStateAction : Action
{
    private Enemy enemy;

    [HideInInspector, SerializeField]
    private DecisionTreeNode optionalNode; // This isn’t displayed in the editor.
    [SerializeField] FSMState_SO stateToEnter;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        enemy = metaData as Enemy;
        // Forwarding the metadata lets the child set up its own references before it is ever asked
        // to decide.
        optionalNode?.Initialise(metaData);
    }

    public override DecisionTreeNode MakeDecision()
    {
        // Returning itself makes this node a leaf, so the tree runner executes this action.
        return this;
    }

    public override IEnumerator Execute()
    {
        if (enemy != null && stateToEnter != null)
        {
            // The state changes before the child decides, so any condition in the child sees the
            // new state.
            enemy.fsm.ChangeState(stateToEnter);
        }
        if (optionalNode != null)
        {
            Action action = optionalNode.MakeDecision() as Action;
            if (action != null)
            {
                // Yielding the child's enumerator runs it to completion before this action
                // finishes.
                yield return action.Execute();
            }
        }
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";

            return stateToEnter == null ? "Please select the State to enter." : $"The AI will change State to {stateToEnter.StateName}.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }

    public override DecisionTreeEditorNodeBase Clone()
    {
        // Create a clone and also clone (or skip cloning) the child node.
        ChangeStateAction clone = Instantiate(this);
        // Instantiate copies the field reference, so without this the clone and the original would
        // share one child node.
        clone.optionalNode = optionalNode ? (DecisionTreeNode)optionalNode.Clone() : null;
        return clone;
    }

    public override List<DecisionTreeEditorNodeBase> GetChildren()
    {
        // Return the optional node so that any connections are preserved.
        return new List<DecisionTreeEditorNodeBase> { optionalNode };
    }
}
