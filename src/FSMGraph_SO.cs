/*
 * Drives an enemy's behaviour by pairing a decision tree with a set of State objects. Initialize
 * clones the tree, builds one instance of each concrete State subclass whose ToString contains a
 * listed FSMState_SO name, binds each to the enemy and enters IdleState. Each Tick runs the tree,
 * starts the chosen action's coroutine unless one is still running, then ticks the current state.
 * ChangeState swaps states by name-substring match, calling Exit on the old state before Enter on
 * the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KieranCoppins.DecisionTrees;
using UnityEngine;

[CreateAssetMenu(fileName = "NewFSMGraph", menuName = "FSM/Graph")]
[Serializable]
public class FSMGraph_SO : ScriptableObject
{
    [SerializeField] public DecisionTree decisionTree;

    public List<FSMState_SO> States = new List<FSMState_SO>();

    private Coroutine actionCoroutine;
    private List<State> _states = new List<State>();
    private Enemy _model;

    public State CurrentState { get; private set; }

    public void Initialize(Enemy enemy)
    {
        // Cloning gives this enemy its own tree, so nodes that keep per-run data, such as
        // WaitFor's timer, are not shared through the asset.
        decisionTree = decisionTree.Clone();
        _states = GetAllDerivedStates();

        foreach (State state in _states)
        {
            state.model = enemy;
        }
        // With no matched states, CurrentState stays null and the tree is never initialised, so
        // Tick does nothing.
        if (_states.Count == 0) return;
        // Starts in IdleState; if it is not listed in States, CurrentState is null until the tree
        // changes state.
        CurrentState = _states.Find(s => s is IdleState);
        _model = enemy;
        decisionTree.Initialise(enemy);
        ClearAllActions();
        CurrentState?.Enter();
    }

    private List<State> GetAllDerivedStates()
    {
        List<Type> derivedTypes = new List<Type>();

        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (Type t in asm.GetTypes())
            {
                if (t.IsSubclassOf(typeof(State)) && !t.IsAbstract)
                {
                    derivedTypes.Add(t);
                }
            }
        }

        List<State> instances = new List<State>();
        foreach (var type in derivedTypes)
        {
            State instance = Activator.CreateInstance(type) as State;
            // Matching is by substring, so a listed name that appears in several type names, such
            // as State, selects all of them.
            if (instance != null && States.Any(s => instance.ToString().Contains(s.StateName)))
            {
                instances.Add(instance);
            }
        }

        return instances;
    }

    public void ClearAllActions()
    {
        decisionTree.Traverse(decisionTree.Root, node => {
            node.Clear();
        });
    }

    public void ChangeState(FSMState_SO state)
    {
        // Re-selecting the current state does nothing, so Enter is not re-run and the timers it
        // set are kept.
        if (CurrentState != null && CurrentState.ToString().Contains(state.StateName)) return;
        CurrentState?.Exit();
        CurrentState = GetStateFromSO(state);
        CurrentState?.Enter();
    }

    private State GetStateFromSO(FSMState_SO s)
    {

        foreach(State state in _states)
        {
            // Returns the first state in reflection order whose type name contains the name; null
            // leaves CurrentState empty after the old state has exited.
            if(state.GetType().Name.Contains(s.StateName)) return state;
        }
        return null;
    }

    public void Tick()
    {
        if (_model == null) return;
        KieranCoppins.DecisionTrees.Action selectedNode = decisionTree.Run();

        decisionTree.Traverse(selectedNode, node =>
        {
            IEnumerator actionEnumerator = selectedNode.Execute();
            // The actionCoroutine guard lets only one action routine run at a time; TrackRoutine
            // clears it when that routine finishes, so a later Tick may start the next.
            if (actionEnumerator != null && actionCoroutine == null)
            {
                actionCoroutine = _model.StartCoroutine(TrackRoutine(actionEnumerator));
            }
        });

        CurrentState?.Tick();
    }

    private IEnumerator TrackRoutine(IEnumerator routine)
    {
        yield return routine;
        actionCoroutine = null;
    }
}
