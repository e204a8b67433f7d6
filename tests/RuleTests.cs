/*
 * Tests core game rules: event handlers that can be removed, resource caps and per-round tallies,
 * and level-ups from experience. Service calls Engine.Reset before it adds the component, so each
 * test works on a newly created service.
 */
using UnityEngine;
using Xunit;

public class RuleTests
{
    static T Service<T>() where T : Component
    {
        Engine.Reset();
        return new GameObject("service").AddComponent<T>();
    }

    [Fact]
    public void GameEventsRemoveBothHandlerKinds()
    {
        int plain = 0, withData = 0;
        System.Action a = () => plain++;
        System.Action<OnRoundEnd> b = _ => withData++;
        GameEvents<OnRoundEnd>.Subscribe(a);
        GameEvents<OnRoundEnd>.Subscribe(b);
        // The first Invoke reaches both the plain and the typed handler once. After both are
        // removed, the second Invoke reaches neither, so the counts stay at (1, 1).
        GameEvents<OnRoundEnd>.Invoke(default);
        GameEvents<OnRoundEnd>.Unsubscribe(a);
        GameEvents<OnRoundEnd>.Unsubscribe(b);
        GameEvents<OnRoundEnd>.Invoke(default);
        Assert.Equal((1, 1), (plain, withData));
    }

    [Fact]
    public void ResourcesClampRefuseAndCountTheRound()
    {
        ResourcesService res = Service<ResourcesService>();
        // Souls are capped at 99_999, but the round tally records the full 120_000 that was added.
        res.AddSouls(120_000);
        Assert.Equal(99_999, res.Souls);
        Assert.Equal(120_000, res.soulsGainedOnRound);
        // Gold is still 0 here, so removing 1 is refused and returns false.
        Assert.False(res.RemoveGold(1));
        Assert.True(res.RemoveSouls(99_999));
        Assert.Equal(0, res.Souls);
        res.AddGold(5);
        res.AddHeroicSouls(2);
        // RestartGainedOnRound zeroes only the three round tallies and leaves the Gold and
        // HeroicSouls balances untouched.
        res.RestartGainedOnRound();
        Assert.Equal((0, 0, 0), (res.goldGainedOnRound, res.soulsGainedOnRound, res.heroicSoulsGainedOnRound));
        Assert.Equal((5, 2), (res.Gold, res.HeroicSouls));
    }

    [Fact]
    public void LevelCostGrowsAcrossSeveralLevelsAtOnce()
    {
        LevelService level = Service<LevelService>();
        // 335 XP from level 1 costs 100 to reach level 2, 110 to reach 3 and 120 to reach 4, with
        // 5 left over. Each level costs 10 more than the last, so the next one costs 130, and
        // three level-ups give three skill points.
        level.AddXp(100 + 110 + 120 + 5);
        Assert.Equal(4, level.Level);
        Assert.Equal(5, level.currentXp);
        Assert.Equal(130, level.currentXpToLevelUp);
        Assert.Equal(3, level.availableSkillPoints);
    }
}
