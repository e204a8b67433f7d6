using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// Chooses FalseNode with weight falseProbability and TrueNode with weight trueProbability.
/// </summary>
public class RandomOutput : Decision
{
	[SerializeField] private int falseProbability;
	[SerializeField] private int trueProbability;

	Enemy enemy;

	/// <summary>
	/// Define a constructor for your decision in case you would need it.
	/// </summary>
	public RandomOutput() { }

	/// <summary>
	/// Obligatory function to init our decision
	/// </summary>
	public override void Initialise<T>(T metaData)
	{
		base.Initialise(metaData);
		enemy = metaData as Enemy;
	}

	/// <summary>
	/// This function will return the selecteed option depending on the probabilities.
	/// ! Make sure to never pass the maximum or probabilities.
	/// The two probabilities can't sum more than 100, so make sure to test this node with extreme values before
	/// </summary>
	public override DecisionTreeNode GetBranch()
	{
		// Values are relative weights; 30 and 10 give FalseNode 75%. The sum above 100 is only
		// flagged in the editor.
		int totalProbability = falseProbability + trueProbability;
		// If both weights are 0, Range(0,0) returns 0 and the check below picks TrueNode.
		int roll = Random.Range(0, totalProbability);
		// roll is in 0..total-1, so exactly falseProbability of the values pick FalseNode.
		if (roll < falseProbability)
		{
			return FalseNode;
		}
		else
		{
			return TrueNode;
		}
	}
	public override DecisionTreeEditorNodeBase Clone()
	{
		RandomOutput clone = Instantiate(this);
		clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
		clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
		return clone;
	}
	public override string GetDescription(BaseNodeView nodeView)
	{
		try
		{
			nodeView.Error = "";
			if (falseProbability + trueProbability > 100)
			{
				nodeView.Error = "The sum of probabilities can't be higher than 100.";
				return "";
			}
			return "Will return true or false randomly taking the probabilities into account.";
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
