/*
 * Serializable tuning for melee units encircling the player: an overall weight, the circle radius,
 * the minimum spacing and the distance at which a slot counts as reached.
 */
using UnityEngine;

[System.Serializable]
public struct MeleeEncircleSettings
{
    [Tooltip("Peso principal del comportamiento.")]
    public float weight;
    
    [Tooltip("Radio del círculo alrededor del jugador.")]
    public float encircleRadius;
    
    [Tooltip("Distancia mínima entre enemigos Melee.")]
    public float minSeparation;

    [Tooltip("Distancia a la que se considera que un enemigo ha llegado a su slot y empieza a orbitar.")]
    public float slotReachedThreshold;
}
