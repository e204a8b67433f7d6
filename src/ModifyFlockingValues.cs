/*
 * Decision tree action that copies the five inspector-set settings objects into the matching
 * behaviours of the enemy's RoleFlockingController. Each behaviour is updated only if the
 * controller has it, and the whole update happens in the coroutine's first step.
 */
using System.Collections;
using KieranCoppins.DecisionTrees;
using UnityEngine;

public class ModifyFlockingValues : Action
{
    public SeparationSettings separation;
    public CohesionSettings cohesion;
    public AlignmentSettings alignment;
    public MeleeEncircleSettings meleeEncircle;
    public RangedSpreadSettings rangedSpread;

    private RoleFlockingController controller;

    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        Enemy enemy = metaData as Enemy;
        // When the metadata is not an Enemy, the controller stays null and Execute does nothing.
        if (enemy != null) controller = enemy.roleFlockingController;
    }

    public override IEnumerator Execute()
    {
        if (controller == null) yield break;   // guard against a null instance

        // Update each behavior’s parameters if the behavior exists.
        if (controller.separation != null)
        {
            // Each behaviour receives only its own settings type, so a missing behaviour leaves
            // its settings unused while the others still apply.
            controller.separation.ChangeValues(separation);
        }
        if (controller.cohesion != null)
        {
            controller.cohesion.ChangeValues(cohesion);
        }
        if (controller.alignment != null)
        {
            controller.alignment.ChangeValues(alignment);
        }
        if (controller.meleeEncircle != null)
        {
            controller.meleeEncircle.ChangeValues(meleeEncircle);
        }
        if (controller.rangedSpread != null)
        {
            controller.rangedSpread.ChangeValues(rangedSpread);
        }

        // Ends the coroutine without waiting a frame.
        yield break;
    }

    public override string GetDescription(BaseNodeView nodeView)
    {
        try
        {
            nodeView.Error = "";

            return "Will change the flocking values.";
        }
        catch (System.Exception e)
        {
            nodeView.Error = e.Message;
            return "There was an issue with this description";
        }
    }
}
