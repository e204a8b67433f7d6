using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// In PursueState the player must be within attackRadius; in other states the range is widened by
/// pursuitThreshold.
/// </summary>
public class IsPlayerInRange : Decision
{
	Enemy enemy;

	/// <summary>
	/// Define a constructor for your decision in case you would need it.
	/// </summary>
	public IsPlayerInRange() { }


	public override void Initialise<T>(T metaData)
	{
		base.Initialise(metaData);
		enemy = metaData as Enemy;
	}
	public override DecisionTreeNode GetBranch()
	{
		var distance = Vector3.Distance(enemy.Player.transform.position, enemy.transform.position);
		// The narrower check while pursuing keeps pursuit going until the enemy is truly in attack
		// range.
		if (enemy.fsm.CurrentState is PursueState && distance > enemy.Stats.attackRadius) {
			return FalseNode;
		}
		// Example: attackRadius 3 and pursuitThreshold 2 keep true up to 5 units outside pursuit,
		// giving hysteresis.
		if (enemy.fsm.CurrentState is not PursueState && distance > (enemy.Stats.attackRadius + enemy.Stats.pursuitThreshold)) {
			return FalseNode;
		}
		return TrueNode;
	}
	public override DecisionTreeEditorNodeBase Clone()
	{
		IsPlayerInRange clone = Instantiate(this);
		clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
		clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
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
		};
	}
}
