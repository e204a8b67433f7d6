/*
 * Serializable alignment parameters: a weight, and a smoothing factor that the Inspector limits to
 * the range 0 to 1.
 */
using UnityEngine;

[System.Serializable]
public struct AlignmentSettings
{
    [Tooltip("Peso de la alineación (mayor => seguir más al grupo)")]
    public float weight;
    [Tooltip("Suavizado al aplicar la nueva dirección (0 = instantáneo, 1 = muy suave)"), Range(0f, 1f)]
    public float smoothing;
}
