/*
 * Timer condition. The first Invoke starts a window, and once more than roamDelay seconds have
 * passed, Invoke returns true a single time and resets, so the next call opens a new window.
 */
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class HasBeenQuiet : Function<bool>
{
    [SerializeField] float roamDelay;
    /// <summary>
    /// Zero marks that no window is running; it is set to Time.time on the first call after a
    /// reset.
    /// </summary>
    float countStartTime;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
    }

    public override bool Invoke()
    {
        if (countStartTime == 0) countStartTime = Time.time;
        // Example: with roamDelay 5 and a start of 10, a call at 14 returns false, and a call at
        // 15.2 returns true and clears the start.
        if (Mathf.Abs(Time.time - countStartTime) > roamDelay)
        {
            countStartTime = 0;
            return true;
        }

        return false;
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return $"Returns whether the enemy has been quiet for more than the timer.\nPlease set the timer.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }

    public override string GetSummary(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";
            return $"Returns whether the enemy has been quiet for more than the timer.\nPlease set the timer.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
