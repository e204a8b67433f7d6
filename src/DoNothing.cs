/*
 * Decision tree action whose Execute ends at once without touching the FSM, so the enemy stays in
 * whatever state it was already in.
 */
using System.Collections;
using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class DoNothing : Action
{
    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
    }

    public override IEnumerator Execute()
    {
        // yield break ends the coroutine on its first step, with no frame waited.
        yield break;
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return $"The AI will not do anything. \nNote that AI will remain in previous State.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
