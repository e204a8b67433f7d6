/*
 * Holds a fighter's base values and tracks stamina and mana as amounts spent, kept between zero
 * and the maximum. The Regenerate methods scale by Time.deltaTime, so they are meant to be called
 * once per frame.
 */
using System;
using UnityEngine;

[Serializable]
public class Stats
{
    public int maxHP = 100;
    public int damage = 20;
    public float maxStamina = 100f;
    [Tooltip("Stamina regained per second.")]
    public float staminaRegen = 20f;
    public float maxMana = 100f;
    [Tooltip("Mana regained per second.")]
    public float manaRegen = 5f;

    // The spent amounts are kept rather than the current ones, so new or copied stats start full.
    private float staminaSpent;
    private float manaSpent;

    public float Stamina => maxStamina - staminaSpent;
    public float Mana => maxMana - manaSpent;

    /// <summary>
    /// Spent stamina is capped at the maximum, so Stamina never goes below zero: 90 spent plus 30
    /// gives 100 spent and Stamina 0.
    /// </summary>
    public void UseStamina(float amount) => staminaSpent = Mathf.Min(maxStamina, staminaSpent + amount);
    public void ResetStamina() => staminaSpent = 0f;
    public void RegenerateStamina() => staminaSpent = Mathf.Max(0f, staminaSpent - staminaRegen * Time.deltaTime);

    public void UseMana(float amount) => manaSpent = Mathf.Min(maxMana, manaSpent + amount);
    public void RegenerateMana() => manaSpent = Mathf.Max(0f, manaSpent - manaRegen * Time.deltaTime);
}
