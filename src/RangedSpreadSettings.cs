/*
 * Serializable tuning for ranged units spreading out: an overall weight, how far reposition points
 * are searched, an inertia bonus against direction changes, a minimum spacing, and two relative
 * weights for separation and tactical repositioning.
 */
using UnityEngine;

[System.Serializable]
public struct RangedSpreadSettings
{
    [Tooltip("Peso principal del comportamiento. Si es 0, se desactiva.")]
    public float weight;
    
    [Tooltip("Distancia a la que se buscan puntos de reposicionamiento.")]
    public float repositionCheckDistance;

    [Tooltip("Qué tan 'terco' es el AI con su dirección actual. Evita el stuttering.")]
    public float inertiaBonus;

    [Tooltip("Distancia mínima entre aliados.")]
    public float minSeparation;
    
    [Tooltip("Importancia de separarse de otros aliados.")]
    public float separationWeight;

    [Tooltip("Importancia de la dirección de reposicionamiento táctico.")]
    public float distanceWeight;
}
