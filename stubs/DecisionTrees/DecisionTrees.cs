// Stand-in for the KieranCoppins.DecisionTrees decision-tree library, written for this project.
// Nodes are ScriptableObjects; a tree is cloned per user, initialised with its user, and run each tick.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KieranCoppins.DecisionTrees
{
    // The editor's view of a node; here it only carries the error text nodes report.
    public class BaseNodeView
    {
        public string Error { get; set; } = "";
    }

    public abstract class DecisionTreeEditorNodeBase : ScriptableObject
    {
        protected object metaData;

        public virtual DecisionTreeEditorNodeBase Clone() => Instantiate(this);
        public virtual List<DecisionTreeEditorNodeBase> GetChildren() => new List<DecisionTreeEditorNodeBase>();
        public virtual void Initialise<T>(T metaData) => this.metaData = metaData;
        // Editor state only; nothing to reset at run time.
        public virtual void Clear() { }
        public virtual string GetDescription(BaseNodeView nodeView) => "";
        public virtual string GetSummary(BaseNodeView nodeView) => GetDescription(nodeView);
    }

    public abstract class DecisionTreeNode : DecisionTreeEditorNodeBase
    {
        public abstract DecisionTreeNode MakeDecision();
    }

    public abstract class Decision : DecisionTreeNode
    {
        public DecisionTreeNode TrueNode;
        public DecisionTreeNode FalseNode;

        public abstract DecisionTreeNode GetBranch();
        public override DecisionTreeNode MakeDecision() => GetBranch()?.MakeDecision();

        public override void Initialise<T>(T metaData)
        {
            base.Initialise(metaData);
            TrueNode?.Initialise(metaData);
            FalseNode?.Initialise(metaData);
        }

        public override DecisionTreeEditorNodeBase Clone()
        {
            var clone = (Decision)Instantiate(this);
            clone.TrueNode = TrueNode ? (DecisionTreeNode)TrueNode.Clone() : null;
            clone.FalseNode = FalseNode ? (DecisionTreeNode)FalseNode.Clone() : null;
            return clone;
        }

        public override List<DecisionTreeEditorNodeBase> GetChildren() => new List<DecisionTreeEditorNodeBase> { TrueNode, FalseNode };
    }

    public abstract class Action : DecisionTreeNode
    {
        public override DecisionTreeNode MakeDecision() => this;
        public abstract IEnumerator Execute();
    }

    public abstract class Function<T> : DecisionTreeEditorNodeBase
    {
        public abstract T Invoke();
    }

    public class RootNode : DecisionTreeNode
    {
        public DecisionTreeNode child;

        public override DecisionTreeNode MakeDecision() => child ? child.MakeDecision() : null;

        public override void Initialise<T>(T metaData)
        {
            base.Initialise(metaData);
            child?.Initialise(metaData);
        }

        public override DecisionTreeEditorNodeBase Clone()
        {
            var clone = (RootNode)Instantiate(this);
            clone.child = child ? (DecisionTreeNode)child.Clone() : null;
            return clone;
        }

        public override List<DecisionTreeEditorNodeBase> GetChildren() => new List<DecisionTreeEditorNodeBase> { child };
    }

    public class DecisionTree : ScriptableObject
    {
        public RootNode Root;

        // A copy with every node copied, so each user keeps its own node state.
        public DecisionTree Clone()
        {
            var clone = Instantiate(this);
            clone.Root = Root ? (RootNode)Root.Clone() : null;
            return clone;
        }

        // Each node passes the user on to the children it owns.
        public void Initialise<T>(T metaData) => Root?.Initialise(metaData);

        public Action Run() => Root ? Root.MakeDecision() as Action : null;

        // Visits the node and everything below it once; missing children are skipped.
        public void Traverse(DecisionTreeEditorNodeBase node, System.Action<DecisionTreeEditorNodeBase> visit)
        {
            if (!node) return;
            visit(node);
            foreach (var child in node.GetChildren()) Traverse(child, visit);
        }
    }
}
