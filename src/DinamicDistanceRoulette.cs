using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using UnityEngine;

/// <summary>
/// Picks TrueNode with a fixed weight and FalseNode with a weight that grows with distance to the
/// player.
/// </summary>
public class DinamicDistanceRoulette : Decision
{
    [Header("Static weight")]
    [HideInInspector] public DecisionTreeNode optionTrue;
    [SerializeField] private int weightTrue;

    [HideInInspector] public DecisionTreeNode optionFalse;

    private float maxDistance;
    private Enemy enemy;

    /// <summary>
    /// Obligatory function to init our function, it's called before the function is used, usually this hapends at the start of the game.
    /// make sure to call base.Initialise(metaData) at first to keep tracking working.
    /// </summary>
    public override void Initialise<T>(T metaData)
    {
        base.Initialise(metaData);
        enemy = metaData as Enemy;
        // Distances at or beyond 10 units give the maximum dynamic weight.
        maxDistance = 10f;
    }

    /// <summary>
    /// This function will return the selected option depending on the weights.
    /// </summary>
    public override DecisionTreeNode GetBranch()
    {
        // Calculamos el peso dinámico para FalseNode según la distancia
        int dynamicWeightFalse = ComputeDynamicWeight();
        // Doubling while measuring makes FalseNode more likely during MeasureState.
        if (enemy.fsm.CurrentState is MeasureState) dynamicWeightFalse *= 2;
        // Example: weightTrue 50, player 5 units away gives 55; doubled 110; total 160, so
        // TrueNode has 50/160.
        int totalWeight = weightTrue + dynamicWeightFalse;

        // Tiro aleatorio y selección
        int roll = UnityEngine.Random.Range(0, totalWeight);

        // Random.Range with int arguments excludes the upper bound, so roll lies in
        // 0..totalWeight-1.
        if (roll < weightTrue) return TrueNode;
        return FalseNode;
    }

    /// <summary>
    /// Calcula un peso entre 10 y 100 según la distancia al jugador.
    /// </summary>
    private int ComputeDynamicWeight()
    {
        // Normalizamos la distancia (0f–1f)
        float t = Mathf.Clamp01(Vector3.Distance(enemy.transform.position, enemy.Player.transform.position) / (maxDistance));

        // Interpolamos entre 10 y 100
        // Result is always 10..100; e.g. t 0.25 gives Lerp 32.5, rounded to 32.
        return Mathf.RoundToInt(Mathf.Lerp(10f, 100f, t));
    }

    public override DecisionTreeEditorNodeBase Clone()
    {
        DinamicDistanceRoulette clone = Instantiate(this);
        clone.TrueNode = (DecisionTreeNode)TrueNode.Clone();
        clone.FalseNode = (DecisionTreeNode)FalseNode.Clone();
        return clone;
    }

    /// <summary>
    /// This should return all the children of this node that need management, such as saving or cloning
    /// </summary>
    public override List<DecisionTreeEditorNodeBase> GetChildren()
    {
        return new List<DecisionTreeEditorNodeBase>
        {
            TrueNode,
            FalseNode
        };
    }

    /// <summary>
    /// Description shown in the editor.
    /// You can leave it simple (no need to check all possible null nodes).
    /// </summary>
    public override string GetDescription(BaseNodeView nodeView)
    {
        nodeView.Error = "";
        if (weightTrue < 0)
        {
            nodeView.Error = "Los pesos estáticos no pueden ser negativos.";
            return "";
        }
        return "Selecciona entre dos nodos: True con peso fijo y False con peso dinámico según la distancia al jugador.";
    }
}
