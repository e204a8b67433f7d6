/*
 * Abstract base for combatants, holding a Health plus block, parry and stun flags. An Initialize
 * overload must run before TakeDamage, since only Initialize assigns Health. Subclasses supply the
 * reactions that TakeDamage and Stun fire.
 */
using System;
using UnityEngine;
using System.Collections;
using HealthSystem;

/// <summary>
/// Character - Dummy script, subjected to change.
/// </summary>
public abstract class Character : MonoBehaviour
{
    public Health Health { get; protected set; }
    protected bool isStunned = false;
    [HideInInspector] protected bool isBlocking = false;
    public bool isParrying { get; protected set; } = false;

    protected abstract void OnBlock();
    protected abstract void OnGotParried();

    public virtual void Initialize(Stats stats)
    {
        Health = new Health(stats.maxHP);
    }

    // Used to initialize only missing health (e.g previous building destroyed)
    public virtual void Initialize(int maxHealth, int currentHealth)
    {
        Health = new Health(maxHealth, currentHealth, showOnFull: false);
    }

    public virtual void TakeDamage(int damage, Vector3 attackerLocation)
    {
        if (isBlocking)
            OnBlock();

        // Negative damage heals by its magnitude, so -5 heals 5; zero goes to Heal(0).
        if (damage > 0)
            Health.TakeDamage(damage);
        else
            Health.Heal(Mathf.Abs(damage));
    }

    public virtual IEnumerator Stun(Func<bool> endCondition)
    {
        isStunned = true;
        OnGotParried();
        // The flag stays set until endCondition returns true, which WaitUntil checks each frame.
        yield return new WaitUntil(endCondition);
        isStunned = false;
    }
}
