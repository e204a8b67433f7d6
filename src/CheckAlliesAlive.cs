using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// Always returns TrueNode; when Condition is false it first lowers attackRadius to 3,
/// stoppingDistance to 2.8 and damage to 5.
/// </summary>
public class CheckAlliesAlive : Decision
{
	[HideInInspector, SerializeField] protected Function<bool> Condition;

	Enemy enemy;

	/// <summary>
	/// Define a constructor for your decision in case you would need it.
	/// </summary>
	public CheckAlliesAlive() { }
	public CheckAlliesAlive(Function<bool> Condition) { }

	public override void Initialise<T>(T metaData)
	{
		base.Initialise(metaData);
		// Condition is a child node and must be initialised with the same metadata before
		// GetBranch invokes it.
		Condition.Initialise(metaData);
		enemy = metaData as Enemy;
	}
	public override DecisionTreeNode GetBranch()
	{
		// These writes change the shared Stats and agent and are repeated on every evaluation
		// while Condition stays false.
		if (!Condition.Invoke()) { enemy.Stats.attackRadius = 3; enemy.agent.stoppingDistance = 2.8f; enemy.Stats.damage = 5; }
		return TrueNode;
	}
	public override DecisionTreeEditorNodeBase Clone()
	{
		CheckAlliesAlive clone = Instantiate(this);
		clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
		clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
		// The Condition must be cloned too, or clones would share one function instance and its
		// cached enemy.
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
			return "Will return true if player remains in range and false if not.";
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
