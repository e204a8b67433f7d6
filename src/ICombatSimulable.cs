/*
 * Contract for a combatant in the simulation that exposes whether it is dead or jumping, its
 * class, stats and ranges, and its health and mana callbacks, and that accepts movement, damage,
 * healing, death and attack commands.
 */
using System.Collections;
using UnityEngine;

public interface ICombatSimulable
{
    bool IsDead { get; }
    bool Jumping { get; }
    bool CanGainMana { get; set; }
    HeroClasses Class { get; }
    SimulableStats Stats { get; set; }

    System.Action OnHealthModified { get; set; }
    System.Action OnManaModified { get; set; }

    Vector3 Position { get; }
    float AttackRange { get; }
    float DetectionRange { get; }

    void SetDestination(Vector3 position);
    bool IsPathFinished();
    void StopMoving();
    void Damage(int amount);
    void Heal(int amount);
    void Death();
    /// <summary>
    /// Returns an IEnumerator so that a caller can run the attack animation as a coroutine and wait
    /// on it.
    /// </summary>
    IEnumerator PlayAttackAnimation(ICombatSimulable target);
    void PlaySkill(ICombatSimulable target);
}
