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

    const string Moves = "hold Player/Move 0 1\nwait 0.5\nhold Player/Sprint\nwait 0.5\nrelease Player/Sprint\nrelease Player/Move\nstate\n" +
        "key Player/Roll\nwait 0.2\nstate\n";

    [Fact]
    public void BossCombatFromTheStartEndsTheRoundWhenAllHeroesFall()
    {
        string output = Play.Run("game", ToCombat + Moves + "wait 2.4\nkey Player/Lock\nkey Player/LightAttack\nwait 0.45\nstate\n" +
            "key Player/LightAttack\nwait 0.3\nkey Player/LightAttack\nwait 0.3\nstate\nkey Player/Skill1\nwait 1\nstate\n" +
            "key Player/Skill2\nwait 1\nstate\nkey Player/Lock\nkey Player/Ultimate\nwait 1\nstate\nwait 3\nstate\n");
        string[] states = output.Split("round ").Skip(1).ToArray();

        Assert.Contains("Tutorial: The heroes reached your lair", states[0]);
        // Faded to the arena with combat music; heroes at the spawn points run their AI.
        Assert.Contains("phase combat", states[1]);
        Assert.Contains("music combat volume 1.00", states[1]);
        Assert.Contains("hero Cleric enemy hp 30 state Heal", states[1]);
        Assert.Contains("at (-1.0,8.0)", states[1]);
        Assert.Contains("player hp 94/100 stamina 99 mana 100 at (0.0,-4.9)", states[2]);
        Assert.Contains("anim Roll", states[3]);
        Assert.Contains("hero Fighter enemy hp 15 state Attack anim Hit at (-0.4,-2.8)", states[4]);
        Assert.Contains("anim Light1 locked", states[4]);
        Assert.Contains("sounds swing,swing", states[5]);
        Assert.Contains("anim Light3 locked", states[5]);
        Assert.DoesNotContain("Fighter", states[6]);
        Assert.Contains("mana 79 at (0.0,-4.9)", states[7]);
        Assert.Contains("sounds berserk", states[8]);
        Assert.Contains("anim Berserk", states[8]);
        Assert.DoesNotContain("Archer", states[8]);
        Assert.StartsWith("2 phase build", states[9]);
        Assert.DoesNotContain("hero ", states[9]);
        // The round ended during the charge: the player is neither left invulnerable nor barred from charging again.
        Player player = Object.FindObjectsByType<Player>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single();
        Assert.Null(B.Get(player, "ultimateRoutine"));
        Assert.False((bool)B.Get(player, "isInvulnerable"));
        foreach (string ai in new[] { "state Measure", "state Evade", "state Attack", "anim ArcherAttack", "anim MagicianAttack" })
            Assert.Contains(ai, output);
        Assert.True(Object.FindObjectsByType<CinemachineImpulseSource>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single().ImpulseCount > 3);

        // A parry just before the fighter's swing lands: no damage, the fighter is stunned (its AI holds) and the answer kills it.
        output = Play.Run("game", ToCombat + Moves + "wait 3.1\nkey Player/Lock\nkey Player/HeavyAttack\nwait 0.2\nstate\nwait 0.6\nstate\n");
        states = output.Split("round ").Skip(1).ToArray();
        Assert.Contains("sounds parry", states[4]);
        Assert.Contains("hero Fighter enemy hp 35 state Attack anim Hit", states[4]);
        Assert.Contains("player hp 94/100 stamina 100 mana 100 at (0.0,-4.9) anim ParryAttack locked", states[4]);
        Assert.DoesNotContain("Fighter", states[5]);

        // A unit still held when the round starts is dropped as the builder closes, so a cancel in combat reaches nothing.
        output = Play.Run("game", ToCombat.Replace("ui StartRound", "ui SkeletonFighter\nui CloseTutorial\nui StartRound") +
            "key Building/Cancel\nwait 0.5\nstate\n");
        Assert.Contains("phase combat", Play.Last(output));
        Assert.DoesNotContain("Exception", output);

        // Berserk with a wall close ahead: the charge stops at once and the player can be hurt again.
        output = Play.Run("game", ToCombat + "hold Player/Move 0 1\nhold Player/Sprint\nwait 5.2\nrelease Player/Sprint\nrelease Player/Move\n" +
            "key Player/Ultimate\nwait 7\nstate\n");
        Assert.Contains("player hp 50/100 stamina 100 mana 75 at (0.0,13.5)", Play.Last(output));
    }

    [Fact]
    public void PlayerDeathClearsThePartyKeepsTheGuildAndTheLostPageRespawns()
    {
        // The Skeleton Fighter in the Hall falls, the rest of the party reaches the lair and the player stays idle.
        string output = Play.Run("game", RoundTests.Rooms + RoundTests.Fighter + RoundTests.Dialog + "wait 16\nstate\nui CloseTutorial\n" +
            "wait 35\nstate\nui Respawn\nwait 1\nstate\nhold Building/MoveCamera 1 0\nwait 1\nrelease Building/MoveCamera\nstate\n" +
            "ui StartRound\nwait 1\nstate\n", 3);
        string[] states = output.Split("round ").Skip(1).ToArray();

        Assert.Contains("unit SkeletonFighter dead", states[0]);
        Assert.Contains("player hp 0/100", states[1]);
        Assert.Contains("Lost: [Text: You have fallen. The guild will come back.] [Respawn]", states[1]);
        Assert.DoesNotContain("hero ", states[1]);
        Assert.StartsWith("2 phase build\npage build_mode", states[2]);
        Assert.DoesNotContain("Lost:", states[2]);
        // The build phase is back as after a round: builder music, the camera pans, the units stand again.
        Assert.Contains("music builder volume 1.00", states[2]);
        Assert.Contains("camera (10.3,-11.0)", states[3]);
        Assert.Contains("unit SkeletonFighter hp 60/60", states[4]);
        // The same guild comes back with its first wave.
        Assert.Contains("Dialog: Captain Aldric: So this is the lair of the Dungeon Lord.", states[4]);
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
        Assert.Equal(200, enemy.Health.HP);
        Host.Wait(4f);
        Assert.Contains("ArcherAttack", animator.EnteredStates);
        Assert.Null(blade.parent);
        Host.Wait(4f);
        Assert.Contains("MagicianAttack", animator.EnteredStates);
        Assert.Same(animator.transform, blade.parent);
    }

    // A melee enemy at the origin facing +z, with its player (a second enemy as a plain Character) at that point.
    static Melee Enemy(Vector3 playerAt, params string[] states)
    {
        Engine.Reset();
        Content.Layers();
        Melee player = new GameObject("Target").AddComponent<Melee>();
        player.transform.position = playerAt;
        Melee e = new GameObject("Enemy").AddComponent<Melee>();
        e.Player = player;
        e.Stats = new EnemyStats { attackRadius = 2f, pursuitThreshold = 1.5f, attackDelay = 1f, attackTimes = 1, speed = 3f };
        e.Initialize(100, 100);
        var list = states.Select(n => B.Asset<FSMState_SO>(n, "stateName", n)).ToList();
        e.fsm = B.Asset<FSMGraph_SO>("Graph", "decisionTree", B.Asset<DecisionTree>("Tree", "Root", B.Asset<RootNode>("Root", "child", Leaf())), "States", list);
        e.fsm.Initialize(e);
        return e;
    }

    static DoNothing Leaf() => B.Asset<DoNothing>("Leaf");

    static DecisionTreeNode Decide<T>(Enemy e, params object[] fields) where T : Decision
    {
        T d = B.Asset<T>(typeof(T).Name, fields);
        d.TrueNode = B.Asset<DoNothing>("Yes");
        d.FalseNode = B.Asset<DoNothing>("No");
        d.Initialise(e);
        return d;
    }

    static string Pick(DecisionTreeNode d) => d.MakeDecision().name;

    [Fact]
    public void FsmStartsIdleAndChangesStateByContainedNameOnce()
    {
        Melee e = Enemy(new Vector3(0, 0, 5), "Idle", "Attack", "Heal");
        HasAttacked attacked = B.Asset<HasAttacked>("Attacked");
        attacked.Initialise(e);
        Assert.IsType<IdleState>(e.fsm.CurrentState);
        e.fsm.ChangeState(B.Asset<FSMState_SO>("A", "stateName", "Attack"));
        State attack = e.fsm.CurrentState;
        Assert.IsType<AttackState>(attack);
        e.fsm.ChangeState(B.Asset<FSMState_SO>("A", "stateName", "Attack"));
        Assert.Same(attack, e.fsm.CurrentState);
        B.Set(attack, "_nextAttackTime", 10f);
        Assert.True(attacked.Invoke());
        // HealState derives from AttackState but only its own name matches "Heal"; it has not attacked yet.
        e.fsm.ChangeState(B.Asset<FSMState_SO>("H", "stateName", "Heal"));
        Assert.IsType<HealState>(e.fsm.CurrentState);
        Assert.False(attacked.Invoke());
        e.fsm.ChangeState(B.Asset<FSMState_SO>("P", "stateName", "Pursue"));
        Assert.Null(e.fsm.CurrentState);
        // With no state the tree still runs and a listed state can be entered again; with none listed Tick does nothing.
        e.fsm.Tick();
        e.fsm.ChangeState(B.Asset<FSMState_SO>("A", "stateName", "Attack"));
        Assert.IsType<AttackState>(e.fsm.CurrentState);
        Enemy(Vector3.zero).fsm.Tick();
    }

    [Fact]
    public void RangeKeepsHysteresisOutsidePursuit()
    {
        Melee e = Enemy(new Vector3(0, 0, 3), "Idle");
        DecisionTreeNode inRange = Decide<IsPlayerInRange>(e);
        Assert.Equal("Yes", Pick(inRange));
        B.Set(e.fsm, "CurrentState", new PursueState());
        Assert.Equal("No", Pick(inRange));
        e.Player.transform.position = new Vector3(0, 0, 2);
        Assert.Equal("Yes", Pick(inRange));
        B.Set(e.fsm, "CurrentState", new IdleState());
        e.Player.transform.position = new Vector3(0, 0, 3.6f);
        Assert.Equal("No", Pick(inRange));
    }

    [Fact]
    public void WeightedRollsFollowTheirWeights()
    {
        Melee e = Enemy(new Vector3(0, 0, 5), "Idle");
        int Count(DecisionTreeNode d)
        {
            Random.InitState(7);
            return Enumerable.Range(0, 1000).Count(_ => Pick(d) == "Yes");
        }
        Assert.InRange(Count(Decide<RandomOutput>(e, "falseProbability", 30, "trueProbability", 10)), 220, 280);
        Assert.Equal(1000, Count(Decide<RandomOutput>(e)));
        // True weighs 50 against 55 at 5 units; measuring doubles the distance weight.
        DecisionTreeNode roulette = Decide<DinamicDistanceRoulette>(e, "weightTrue", 50);
        Assert.InRange(Count(roulette), 440, 510);
        B.Set(e.fsm, "CurrentState", new MeasureState());
        Assert.InRange(Count(roulette), 280, 345);
    }

    [Fact]
    public void WaitForAndHasBeenQuietComeTrueOnceAfterTheirTime()
    {
        Melee e = Enemy(new Vector3(0, 0, 5), "Idle");
        DecisionTreeNode wait = Decide<WaitFor>(e, "waitingTime", 1f);
        HasBeenQuiet quiet = B.Asset<HasBeenQuiet>("Quiet", "roamDelay", 1f);
        var seen = new List<string>();
        Engine.Frame(0.1f);
        for (int i = 0; i < 6; i++)
        {
            seen.Add(Pick(wait) + (quiet.Invoke() ? "+" : "-"));
            Engine.Frame(0.6f);
        }
        Assert.Equal(new[] { "No-", "No-", "Yes+", "No-", "No-", "Yes+" }, seen);
    }

    [Fact]
    public void FlockingBehavioursSteerAsTheirSettingsSay()
    {
        Melee e = Enemy(new Vector3(0, 0, 10), "Idle");
        Melee other = new GameObject("Other").AddComponent<Melee>();
        other.Player = e.Player;
        other.transform.position = new Vector3(1, 0, 0);
        other.transform.rotation = Quaternion.Euler(0, 90, 0);
        RoleFlockingController c = e.roleFlockingController;
        var boids = new List<IBoid> { other };
        c.separation.ChangeValues(new SeparationSettings { weight = 2f, separationRadius = 2f });
        Assert.Equal(new Vector3(-1f, 0, 0), c.separation.GetDir(boids, e));
        Assert.Equal(Vector3.zero, c.cohesion.GetDir(boids, e));
        c.cohesion.IsActive = true;
        c.cohesion.ChangeValues(new CohesionSettings { weight = 0.5f });
        Assert.Equal(new Vector3(0.5f, 0, 0), c.cohesion.GetDir(boids, e));
        c.alignment.ChangeValues(new AlignmentSettings { weight = 1f, smoothing = 0f });
        Assert.True(Vector3.Distance(new Vector3(1f, 0, 0), c.alignment.GetDir(boids, e)) < 1e-4f);
        // Melee head for their slot on the ring around the player (its radius becomes the attack radius), then orbit.
        c.meleeEncircle.ChangeValues(new MeleeEncircleSettings { weight = 1f, encircleRadius = 3f, minSeparation = 0.5f, slotReachedThreshold = 0.5f });
        Assert.Equal(3f, e.Stats.attackRadius);
        Vector3 slot = c.meleeEncircle.GetDir(new List<IBoid>(), e);
        Assert.True(Vector3.Distance(slot, new Vector3(0, 0, 1)) < 1e-4f, slot.ToString());
        e.transform.position = new Vector3(0, 0, 12.8f);
        Vector3 orbit = c.meleeEncircle.GetDir(new List<IBoid>(), e);
        Assert.True(Mathf.Abs(orbit.x) > 0.99f, orbit.ToString());
        // Cohesion 0.5 and alignment 1 scale the speed of 3 by 1.075 once, however many settings changed.
        Assert.Equal(3.225f, e.Stats.speed, 3);
    }

    [Fact]
    public void HealthEventsAndDamageSigns()
    {
        var health = new HealthSystem.Health(50);
        var log = new List<string>();
        health.OnDamage += (b, a) => log.Add($"-{b}>{a}");
        health.OnHeal += (b, a) => log.Add($"+{b}>{a}");
        health.OnDeath += () => log.Add("dead");
        health.TakeDamage(20);
        health.Heal(100);
        health.SetHP(10, false);
        health.TakeDamage(-5);
        health.TakeDamage(30);
        health.TakeDamage(5);
        Assert.Equal(new[] { "-50>30", "+30>50", "-10>0", "dead" }, log);
        // Zero damage heals nothing; negative damage heals by its size.
        Melee e = Enemy(Vector3.zero, "Idle");
        e.Initialize(100, 80);
        e.TakeDamage(0, Vector3.zero);
        e.TakeDamage(-5, Vector3.zero);
        Assert.Equal(85, e.Health.HP);
    }

    [Fact]
    public void BlockRefundsParriesAndFullManaSkillsInCombat()
    {
        Play.Run("game", ToCombat);
        Melee fighter = Object.FindObjectsByType<Melee>(FindObjectsSortMode.None).Single();
        Player player = Object.FindObjectsByType<Player>(FindObjectsSortMode.None).Single();
        fighter.SetBlock(true);
        fighter.TakeDamage(20, player.transform.position);
        Assert.Equal(33, fighter.Health.HP);
        Assert.Equal(33f / 35, fighter.GetComponent<EnemyParametersLocator>().healthBarInstant.value, 3);
        fighter.SetBlock(false);
        fighter.TakeDamage(10, player.transform.position);
        Assert.Equal(23, fighter.Health.HP);
        // The fighter's blade on a parrying player: no damage, the fighter is stunned and the parry attack answers.
        B.Set(player, "isParrying", true);
        Weapon blade = fighter.GetComponent<EnemyParametersLocator>().weapon;
        blade.gameObject.SendMessage("OnTriggerExit", player.GetComponent<CharacterController>());
        Assert.Equal(100, player.Health.HP);
        Assert.True((bool)B.Get(fighter, "isStunned"));
        Assert.Equal("ParryAttack", player.GetComponent<Animator>().CurrentStateName);
        // The stun lasts while the player parries; the parrying player's blade deals double.
        ((Weapon)B.Get(player, "weapon")).gameObject.SendMessage("OnTriggerExit", fighter.GetComponent<Collider>());
        Assert.Equal(0, fighter.Health.HP);
        player.FinishedParry();
        Host.Frames(1);
        Assert.False((bool)B.Get(fighter, "isStunned"));
        // A ranged hero at full mana plays its skill instead of the attack and goes on fighting.
        Archer archer = Object.FindObjectsByType<Archer>(FindObjectsSortMode.None).Single();
        B.Set(archer, "_currentMana", B.Get(archer, "_maxMana"));
        archer.Attack(1);
        Assert.False(archer.isAttacking);
        Assert.Equal(0f, (float)B.Get(archer, "_currentMana"));
    }
}
