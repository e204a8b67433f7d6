/*
 * Tracks experience and level, granting one skill point per level, and after each round end opens
 * the skill tree if points are waiting. Each level's cost grows by a fixed amount derived from the
 * base cost and the percentage setting.
 */
using System;
using UnityEngine;

public class LevelService : BaseService
{
    [SerializeField] int baseXpToLevelUp = 100;
    [SerializeField, Range(0, 100)] float xpCostIncrement = 10f;
    [SerializeField] SkillTreePool skillTree;
    int currentLevel = 1;
    public int Level => currentLevel;
    public int currentXp;
    public int currentXpToLevelUp;
    public int availableSkillPoints;
    public Action OnLevelUp;
    public Action OnXpModified;

    private void Awake()
    {
        currentXpToLevelUp = baseXpToLevelUp;
    }

    protected override void Register()
    {
        base.Register();
        StartCoroutine(WaitForGameManager());
    }

    private System.Collections.IEnumerator WaitForGameManager()
    {
        // Polls each frame until GameManager.Instance exists, then subscribes.
        while (GameManager.Instance == null)
            yield return null;

        GameEvents<OnRoundEnd>.Subscribe(CheckSkillTree);
    }

    protected override void Unregister()
    {
        base.Unregister();
        // The no-argument Unsubscribe ignores a handler not yet subscribed.
        GameEvents<OnRoundEnd>.Unsubscribe(CheckSkillTree);
    }

    public void AddXp(int amount)
    {
        currentXp += amount;

        // Loops so one gain can cross several levels: with base 100 and 10%, adding 250 from 0
        // gives level 2 with 150 left and cost 110, then level 3 with 40 left and cost 120.
        while (currentXp >= currentXpToLevelUp)
            LevelUp();

        OnXpModified?.Invoke();
    }

    private void LevelUp()
    {
        currentLevel++;
        currentXp -= currentXpToLevelUp;

        int increment = Mathf.RoundToInt(baseXpToLevelUp * (xpCostIncrement / 100));
        currentXpToLevelUp += increment;

        availableSkillPoints++;

        OnLevelUp?.Invoke();
    }

    void CheckSkillTree()
    {
        if (availableSkillPoints > 0)
        {
            // Activated before TryOpen, which hides it again if no skill is left to offer.
            skillTree.gameObject.SetActive(true);
            skillTree.TryOpen();
        }
    }
}
