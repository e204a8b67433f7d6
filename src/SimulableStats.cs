/*
 * Serializable stats for a combatant: current and maximum health and mana, plus speed, damage,
 * defense, exploration and two ranges.
 */
using UnityEngine;

[System.Serializable]
public struct SimulableStats
{
    public int health;
    public int maxHealth;
    public float speed;
    public int damage;
    public int defense;
    public int exploration;
    public float attackRange;
    public float detectionRange;
    public float mana;
    public float maxMana;
}
