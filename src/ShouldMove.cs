using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// Routes to TrueNode when Condition is true and FalseNode otherwise.
/// </summary>
public class ShouldMove : Decision
{
	[HideInInspector, SerializeField] protected Function<bool> Condition;


	/// <summary>
	/// Define a constructor for your decision in case you would need it.
	/// </summary>
	public ShouldMove(Function<bool> Condition) { }

	public override void Initialise<T>(T metaData)
	{
		base.Initialise(metaData);
		// Condition has to be initialised here because it is a child node stored only in this
		// decision.
		Condition.Initialise(metaData);
	}
	public override DecisionTreeNode GetBranch()
	{
		if (!Condition.Invoke()) { return FalseNode; }
		return TrueNode;
	}
	public override DecisionTreeEditorNodeBase Clone()
	{
		ShouldMove clone = Instantiate(this);
		clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
		clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
		// Condition is cloned so each tree copy owns its own function instance.
		clone.Condition = (Function<bool>)Condition.Clone();
		return clone;
	}

	/// <summary>
	/// Here you can add a description for your decision
	/// </summary>
	public override string GetDescription(BaseNodeView nodeView)
	{
		try
		{
			nodeView.Error = "";
			return "The AI will move if it has been quiet for the time set.";
		}
		catch (System.Exception e)
		{
			nodeView.Error = e.Message;
			return "There was an issue with this description";
		}
	}

	/// <summary>
	/// This should return all the children of this node that need management, such as saving or cloning
	/// </summary>
	public override List<DecisionTreeEditorNodeBase> GetChildren()
	{
		return new List<DecisionTreeEditorNodeBase>()
		{
			TrueNode,
			FalseNode,
			Condition,
		};
	}
}
