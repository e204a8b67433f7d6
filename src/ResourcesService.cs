/*
 * Keeps the totals of souls, heroic souls and gold, seeded in Awake from inspector values. It also
 * keeps per-round gain counters, which RestartGainedOnRound zeroes. Add methods clamp the total to
 * 0..99,999 but add the full amount to the round counter. Remove methods return false and change
 * nothing when the balance is too small. Every change that happens invokes OnResourcesModified.
 */
using System;
using UnityEngine;

/// <summary>
/// Maintains info about resources (gold & souls)
/// and expose methods to modify them
/// </summary>
public class ResourcesService : BaseService
{
    [SerializeField] private int initialSouls;
    [SerializeField] private int initialHeroicSouls;
    [SerializeField] private int initialGold;

    private int currentSouls;
    private int currentHeroicSouls;

    private int currentGold;

    [HideInInspector]
    public int goldGainedOnRound;
    [HideInInspector]
    public int soulsGainedOnRound;
    [HideInInspector]
    public int heroicSoulsGainedOnRound;

    public Action OnResourcesModified;

    public int Souls => currentSouls;
    public int HeroicSouls => currentHeroicSouls;
    
    public int Gold => currentGold;

    private void Awake()
    {
        currentSouls = initialSouls;
        currentHeroicSouls = initialHeroicSouls;
        currentGold = initialGold;
    }

    public void RestartGainedOnRound()
    {
        goldGainedOnRound = 0;
        soulsGainedOnRound = 0;
        heroicSoulsGainedOnRound = 0;
    }

    public void AddSouls(int amount)
    {
        // 99,990 souls plus 20 stores 99,999, while soulsGainedOnRound still grows by 20. A
        // negative amount lowers the total, floored at 0.
        currentSouls = Mathf.Clamp(currentSouls + amount, 0, 99_999);
        soulsGainedOnRound += amount;
        OnResourcesModified?.Invoke();
    }

    public bool RemoveSouls(int amount)
    {
        // An exact balance succeeds: 5 souls minus 5 gives 0 and returns true. Removing 6 returns
        // false and raises no event.
        if (currentSouls < amount) return false;

        currentSouls -= amount;
        OnResourcesModified?.Invoke();
        return true;
    }

    public void AddHeroicSouls(int amount)
    {
        currentHeroicSouls = Mathf.Clamp(currentHeroicSouls + amount, 0, 99_999);
        heroicSoulsGainedOnRound += amount;
        OnResourcesModified?.Invoke();
    }

    public bool RemoveHeroicSouls(int amount)
    {
        if (currentHeroicSouls < amount) return false;

        currentHeroicSouls -= amount;
        OnResourcesModified?.Invoke();
        return true;
    }

    public void AddGold(int amount)
    {
        currentGold = Mathf.Clamp(currentGold + amount, 0, 99_999);
        goldGainedOnRound += amount;
        OnResourcesModified?.Invoke();
    }

    public bool RemoveGold(int amount)
    {
        if (currentGold < amount) return false;

        currentGold -= amount;
        OnResourcesModified?.Invoke();
        return true;
    }

    /// <summary>
    /// Zeroes the balance only. goldGainedOnRound keeps its value.
    /// </summary>
    public void ResetGold()
    {
        currentGold = 0;
        OnResourcesModified?.Invoke();
    }
}
