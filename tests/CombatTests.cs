using System.Collections.Generic;
using System.IO;
using System.Linq;
using KieranCoppins.DecisionTrees;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class CombatTests
{
    // Entrance placed against the boss room, the first wave's party walks in and the combat tutorial starts combat.
    const string ToCombat = "wait 3\nui Entrance\nmouse 0 -5\nclick\nui Confirm\nwait 1\nui CloseTutorial\nui StartRound\nwait 1\n" +
        "ui Next\nui choice_1\nui Next\nwait 6\nstate\nui CloseTutorial\nwait 3\nstate\n";

    const string Combo = "key Player/LightAttack\nwait 0.35\nkey Player/LightAttack\nwait 0.35\nkey Player/LightAttack\n";

    [Fact]
    public void BossCombatFromTheStartEndsTheRoundWhenAllHeroesFall()
    {
        string output = Play.Run("game", ToCombat +
            "hold Player/Move 0 1\nwait 0.5\nhold Player/Sprint\nwait 0.5\nrelease Player/Sprint\nrelease Player/Move\nstate\n" +
            "key Player/Roll\nwait 0.2\nstate\nwait 3.7\nkey Player/Lock\n" + Combo + "wait 0.2\nstate\n" +
            "wait 1.3\nkey Player/HeavyAttack\nwait 0.2\nstate\nwait 0.8\nstate\nkey Player/Skill1\nwait 0.8\nstate\n" +
            "wait 0.3\nkey Player/Skill2\nwait 0.5\nstate\nwait 0.5\nkey Player/Lock\nkey Player/Ultimate\nwait 1\nstate\nwait 3\nstate\n");
        string[] states = output.Split("round ").Skip(1).ToArray();

        Assert.Contains("Tutorial: The heroes reached your lair", states[0]);
        // Faded to the arena with combat music; heroes at the spawn points run their AI.
        Assert.Contains("phase combat", states[1]);
        Assert.Contains("music combat volume 1.00", states[1]);
        Assert.Contains("hero Cleric enemy hp 70 state Heal", states[1]);
        Assert.Contains("at (-1.0,8.0)", states[1]);
        Assert.Contains("player hp 100/100 stamina 99 mana 100 at (0.0,-4.9)", states[2]);
        Assert.Contains("anim Roll", states[3]);
        Assert.Contains("sounds swing,swing,swing", states[4]);
        Assert.Contains("hero Fighter enemy hp 50 state Attack anim Hit", states[4]);
        Assert.Contains("anim Light3 locked", states[4]);
        // The parried fighter is stunned; the parry attack answers with double damage.
        Assert.Contains("sounds parry", states[5]);
        Assert.Contains("anim ParryAttack", states[5]);
        Assert.Contains("hero Fighter enemy hp 50 state Evade anim Hit", states[5]);
        Assert.Contains("hero Fighter enemy hp 10", states[6]);
        Assert.Contains("anim Slash", states[7]);
        Assert.DoesNotContain("Fighter", states[7]);
        Assert.Contains("mana 68 at (0.0,-4.9) anim Whirlwind", states[8]);
        Assert.Contains("sounds berserk", states[9]);
        Assert.Contains("hero Archer enemy hp 20", states[9]);
        Assert.Contains("anim Berserk", states[9]);
        Assert.StartsWith("2 phase", states[10]);
        Assert.DoesNotContain("hero ", states[10]);
        foreach (string ai in new[] { "state Measure", "state Pursue", "state Evade", "anim ArcherAttack", "anim MagicianAttack" })
            Assert.Contains(ai, output);
        Assert.True(Object.FindObjectsByType<CinemachineImpulseSource>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single().ImpulseCount > 3);
    }

    [Fact]
    public void PlayerDeathClearsThePartyKeepsTheGuildAndTheLostPageRespawns()
    {
        string output = Play.Run("game", ToCombat + "wait 32\nstate\nui Respawn\nwait 1\nstate\nui StartRound\nwait 1\nstate\n");
        string[] states = output.Split("round ").Skip(1).ToArray();

        Assert.Contains("player hp 0/100", states[2]);
        Assert.Contains("Lost: [Text: You have fallen. The guild will come back.] [Respawn]", states[2]);
        Assert.DoesNotContain("hero ", states[2]);
        Assert.StartsWith("2 phase build\npage build_mode", states[3]);
        Assert.DoesNotContain("Lost:", states[3]);
        // The same guild comes back with its first wave.
        Assert.Contains("Dialog: Captain Aldric: So this is the lair of the Dungeon Lord.", states[4]);
        Assert.Contains("hero Fighter hp 95/95", states[4]);
    }

    [Fact]
    public void TheBossEntersWithCombatStartThenThrowsItsBlade()
    {
        Play.Run("game", "wait 3\n");
        HeroGroupService group = ServiceLocator.Instance.AccessService<HeroGroupService>();
        GameObject boss = Object.Instantiate(Content.BossData.prefab, new Vector3(0, 0, 6), Quaternion.identity);
        group.currentGroup.Add(Content.BossData);
        group.currentGroupInstances.Add(boss);
        boss.GetComponent<HeroGenerator>().ForceStats(Content.BossData);
        GameManager.Instance.StartBossCombat();
        Animator animator = boss.GetComponentInChildren<Animator>();
        Boss enemy = boss.GetComponent<Boss>();
        Transform blade = ((Weapon)B.Get(enemy, "blade")).transform;

        Host.Wait(2.5f);
        Assert.Equal("Combat Start", animator.CurrentStateName);
        Assert.False(enemy.enabled);
        Host.Wait(2f);
        Assert.True(enemy.enabled);
        Assert.Equal(300, enemy.Health.HP);
        Host.Wait(4f);
        Assert.Contains("ArcherAttack", animator.EnteredStates);
        Assert.Null(blade.parent);
        Host.Wait(4f);
        Assert.Contains("MagicianAttack", animator.EnteredStates);
        Assert.Same(animator.transform, blade.parent);
    }
}
