/*
 * Serializable enemy tuning values covering attack reach, timing and count, movement, damage,
 * pursuit, three mana gain rates and a projectile prefab.
 */
using UnityEngine;

[System.Serializable]
public struct EnemyStats
{
    public float attackRadius;
    public float attackDelay;
    public int attackTimes;
    public float speed;
    public int damage;
    public float pursuitThreshold;
    public float manaPerSecond;     
    public float manaPerHit;        
    public float manaPerAttack;    
    public GameObject projectilePrefab; 
}
