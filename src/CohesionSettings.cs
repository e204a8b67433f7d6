/*
 * Serializable holder for a single cohesion weight value.
 */
using UnityEngine;

[System.Serializable]
public struct CohesionSettings
{
    [Tooltip("Peso hacia el centro del grupo (positivo => acercarse)")]
    public float weight;
}
