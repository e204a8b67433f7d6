/*
 * Serializable separation tuning: a push strength and the radius within which the push applies.
 */
using UnityEngine;

[System.Serializable]
public struct SeparationSettings
{
    [Tooltip("Fuerza de separación (mayor => más separación)")]
    public float weight;
    [Tooltip("Radio de separación (si está cerca de este radio, empuja)")]
    public float separationRadius;
}
