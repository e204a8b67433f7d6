using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests
{
    readonly ITestOutputHelper log;
    public CombatTests(ITestOutputHelper log) => this.log = log;

    static string Cmds(StringWriter o, string commands)
    {
        foreach (string line in commands.Split('\n')) if (!Host.Command(line, o)) o.WriteLine("? " + line);
        return o.ToString();
    }

    static GameObject SpawnHero(HeroClasses c, Type script, Vector3 at)
    {
        GameObject arrow = null, heal = null;
        GameObject.BuildPrefabs(() => { arrow = Content.Projectile("Arrow", Content.PlayerLayer); heal = Content.Projectile("Heal", Content.Hero); });
        GameObject root = new GameObject(c.ToString());
        root.transform.position = at;
        root.AddComponent<Hero>();
        root.AddComponent<HeroFlashDamage>().Setup(new List<Material>());
        var loc = Content.EnemyParts(root, script == typeof(Boss));
        var enemy = (Enemy)root.AddComponent(script);
        var data = B.Asset<HeroDataSO>(c.ToString(), "heroClass", c, "enemyStats", Content.CombatStats(c, arrow, heal));
        var fsm = Content.FSMs().First(f => f.name == c.ToString());
        enemy.SetupFromHeroData(data, fsm, loc);
        enemy.enabled = false;
        var group = ServiceLocator.Instance.AccessService<HeroGroupService>();
        group.currentGroup.Add(data);
        group.currentGroupInstances.Add(root);
        return root;
    }

    static string Co(object c) => c == null ? "null" : $"done {B.Get(c, "done")} frame {B.Get(c, "frame")}/{Time.frameCount} listed {((System.Collections.IList)typeof(Engine).GetField("coroutines", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Contains(c)} wait {B.Get(c, "wait")} stack {string.Join(",", ((System.Collections.IEnumerable)B.Get(c, "stack")).Cast<object>().Select(x => x.GetType().Name))}";

    static string Pick(Enemy e) { try { return e.fsm.decisionTree.Run()?.name; } catch (Exception x) { return x.Message + " player " + (e.Player == null) + " enemy " + (B.Get(e.fsm.decisionTree.Root.child, "enemy") == null); } }

    static string ScratchInput = File.ReadAllText("/tmp/scratch.txt");

    [Fact]
    public void Scratch()
    {
        var o = new StringWriter();
        Host.Start("game", 1, o);
        Cmds(o, "wait 3");
        SpawnHero(HeroClasses.Fighter, typeof(Melee), new Vector3(0, 0, 0));
        SpawnHero(HeroClasses.Archer, typeof(Archer), new Vector3(1, 0, 0));
        SpawnHero(HeroClasses.Cleric, typeof(Cleric), new Vector3(2, 0, 0));
        B.Set(GameManager.Instance, "roundStarted", true);
        GameManager.Instance.StartBossCombat();
        Cmds(o, ScratchInput);
        log.WriteLine(o.ToString());
    }
}
