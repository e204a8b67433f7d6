/*
 * Full rounds are scripted as typed commands through `Play.Run`, cut into state blocks with
 * `States`, and checked for phase, page, dialog, party, gains and level. Rule tests then rebuild a
 * bare world with `Engine.Reset` and helpers (`Group`, `Room`, `Unit`, `Guild`) and call the
 * game's classes directly. Private members are reached through `B` and reflection. `Group` creates
 * the damage icon that `Unit` looks up by name, so `Unit` needs `Group` to have run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// A round (start, exploration, end, level-up) and the rules it rests on.
// The Hall (pivot 0,-6) meets the boss room's south door and the Entrance (0,-11) the Hall's south door.
public class RoundTests
{
    /// <summary>
    /// Waits for loading, then places and confirms the Hall and then the Entrance by clicking world
    /// points, closing each tutorial. The cancel between them drops the builder's current selection
    /// before the Entrance is picked. Shared with the combat tests.
    /// </summary>
    internal const string Rooms = "wait 3\nui Hall\nmouse 0.5 -5.5\nclick\nui Confirm\nwait 1\nui CloseTutorial\nkey Building/Cancel\n" +
        "ui Entrance\nmouse 0.5 -10.5\nclick\nui Confirm\nwait 1\nui CloseTutorial\n";
    /// <summary>
    /// Places one Skeleton Fighter inside the Hall's area, west of its centre line, then cancels
    /// out of placement.
    /// </summary>
    internal const string Fighter = "ui SkeletonFighter\nui CloseTutorial\nmouse -1.5 -7.5\nclick\nui Confirm\nwait 1\nkey Building/Cancel\n";
    // The tar pit fills the Hall's 2x1 slot, on the way to the boss room.
    const string TarPit = "ui TarPit\nui CloseTutorial\nmouse -1.5 -4.5\nclick\nui Confirm\nwait 1\nkey Building/Cancel\n";
    /// <summary>
    /// Starts the round and clicks through the first wave's dialog with the first choice. It adds
    /// no wait after the last click, so callers add their own.
    /// </summary>
    internal const string Dialog = "ui StartRound\nwait 0.5\nui Next\nui choice_1\nui Next\n";
    // Round 1 is lost in the Hall; after the gains the caravan wave starts by itself and is sent off.
    const string Wipe = Rooms + Fighter + TarPit + Dialog + "wait 4\nstate\nwait 4\nstate\nwait 4\nstate\nwait 6\nstate\n" +
        "ui Continue\nwait 1\nstate\nui Next\nwait 0.5\nstate\nui LeaveCaravan\nwait 3\nstate\n";

    /// <summary>
    /// The lookahead keeps each "round N phase" heading at the start of its block. `Skip(1)` drops
    /// whatever was printed before the first block, such as a refused start. Only a single-digit
    /// round number matches, so other text containing "round" never splits a block.
    /// </summary>
    static string[] States(string output) => Regex.Split(output, "(?=round \\d phase)").Skip(1).ToArray();

    /// <summary>
    /// The live instance list held by the service, not a copy: it reflects spawns and clears made
    /// after the call.
    /// </summary>
    static List<GameObject> Party() => ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroupInstances;

    [Fact]
    public void RoundNeedsAnEntranceThenThePartySpawnsAndTheWaveDialogPlays()
    {
        // The first `StartRound` comes before any Entrance is placed, so it is refused. That is
        // why the output opens with the refusal line rather than a state block.
        string output = Play.Run("game", "wait 3\nui StartRound\n" + Rooms + Fighter +
            "ui StartRound\nwait 1.5\nstate\nui Next\nstate\nui choice_2\nstate\nui Next\nwait 0.5\nstate\n");

        // The refusal is printed ahead of every state block, so it sits in the text that `States`
        // skips.
        Assert.StartsWith("Round cannot be started\n", output);
        string[] s = States(output);
        Assert.StartsWith("round 1 phase round\npage none\n", s[0]);
        Assert.Contains("\nDialog: Captain Aldric: So this is the lair of the Dungeon Lord.\n", s[0]);
        // Three heroes spawn with no mana, each at a half-unit x on the row z -12, just south of
        // the Entrance.
        Assert.Equal(3, Regex.Matches(s[0], @"hero \w+ hp \d+/\d+ mana 0 speed \d at \(-?\d\.5,-12\.0\)").Count);
        Assert.Contains("Dialog: Captain Aldric: How do we go in? [choice_1: Charge!] [choice_2: Carefully.]\n", s[1]);
        Assert.Contains("Dialog: Captain Aldric: Stay together and watch for traps.\n", s[2]);
        Assert.Contains("page simulation_mode\n", s[3]);
        Assert.DoesNotContain("Dialog:", s[3]);

        // For each spawned hero, the loop checks the following. Its class is one the guild can
        // spawn. Its max health comes from that class's data. The enemy script the data names is
        // attached but disabled while the party explores. Its FSM is named after the class.
        GuildSO guild = ServiceLocator.Instance.AccessService<GuildService>().CurrentGuild;
        foreach (GameObject go in Party())
        {
            Hero hero = go.GetComponent<Hero>();
            HeroDataSO data = Content.HeroData[hero.heroClass];
            Assert.Contains(guild.spawnChances, c => c.heroClass == hero.heroClass);
            Assert.Equal(data.heroStats.maxHealth, hero.Stats.maxHealth);
            Enemy enemy = go.GetComponent<Enemy>();
            Assert.False(enemy.enabled);
            Assert.Equal(data.EnemyScriptToAttach, enemy.GetType().Name);
            Assert.Equal(hero.heroClass.ToString(), enemy.fsm.name);
            // The generator goes once the portrait is taken and the explorer listed.
            Assert.Null(go.GetComponent<HeroGenerator>());
        }
        // One explorer entry per hero is listed in the simulation page.
        Assert.Equal(3, GameObject.Find("Main/Canvas/simulation_mode/Explorers").transform.childCount);
    }

    [Fact]
    public void PartyExploresTheHallCampsSetsOffTheTrapAndReachesTheBoss()
    {
        // With no unit placed and seed 6, nothing stops the party on its way to the boss.
        string output = Play.Run("game", Rooms + TarPit + Dialog + "wait 4\nstate\nwait 14\nstate\n", 6);

        // Comparing the indexes checks the order of the log lines: the Hall is explored before the
        // party decides to camp.
        int explored = output.IndexOf("Exploring room: Hall(Clone)"), camped = output.IndexOf("Heroes decided to camp");
        Assert.True(explored >= 0 && camped > explored);
        string[] s = States(output);
        // Three heroes in formation 4 units past the Hall's door, nearest slots to its centre first.
        foreach (string at in new[] { "(-1.0,-5.5)", "(-1.0,-7.5)", "(1.0,-5.5)" })
            Assert.Contains(" at " + at + "\n", s[0]);
        // Reaching the boss room raises the combat tutorial.
        Assert.Contains("Tutorial: The heroes reached your lair: fight them!\n", s[1]);
        Assert.Contains("sounds TarPit", s[1]);
        List<Hero> heroes = Party().Select(h => h.GetComponent<Hero>()).ToList();
        // Every hero has passed z -3, on the boss room's side of the Hall.
        Assert.All(heroes, h => Assert.True(h.transform.position.z > -3f));
        // The tar pit took 2 speed (down to 0 for a speed 1 hero), hurt it and marked it.
        Hero slowed = heroes.First(h => h.Stats.speed == 0);
        Assert.True(slowed.Stats.health < slowed.Stats.maxHealth);
        Assert.NotNull(slowed.transform.Find("SimulationCanvas/EffectIcon"));
    }

    [Fact]
    public void WipedPartyEndsTheRoundShowsTheGainsAndTheCaravanWaveStartsByItself()
    {
        // `Wipe` prints seven state blocks: four during round 1, the build page after the gains,
        // the caravan round, and the build phase after the caravan leaves.
        string output = Play.Run("game", Wipe);

        string[] s = States(output);
        // By the third block the unit has killed the whole group.
        Assert.Contains("Group was killed\n", s[2]);
        Assert.Contains("unit SkeletonFighter hp", s[0]);
        // The Skeleton Fighter was hurt during round 1.
        Assert.DoesNotContain("unit SkeletonFighter hp 60/60", s[2]);
        Assert.StartsWith("round 2 phase build\npage build_mode\n", s[3]);
        // The gains line is followed by the resulting totals: 60 souls gained against 65 held, and
        // 75 of 100 xp toward level 2.
        Assert.Contains("\nGained: gold 30 souls 60 heroic 0\nsouls 65 heroic 0 gold 30 level 1 xp 75/100", s[3]);
        Assert.StartsWith("round 2 phase round\npage none\n", s[4]);
        Assert.Contains("\nDialog: Vessa the Smuggler: Psst... a smugglers' caravan passes by. Care to trade?\n", s[4]);
        // The caravan stands at the entrance room's own place.
        Assert.Single(Regex.Matches(s[4], @"hero \w+ hp .* at \(0\.0,-11\.0\)"));
        // The unit stands again at full health when the next round starts.
        Assert.Contains("unit SkeletonFighter hp 60/60 mana 0\n", s[4]);
        Assert.Contains("page smugglin_caravan\n", s[5]);
        Assert.StartsWith("round 3 phase build\npage build_mode\n", s[6]);
        Assert.DoesNotContain("hero ", s[6]);
        // Once the caravan leaves, the service's party list is empty.
        Assert.Empty(Party());
        Wave next = ServiceLocator.Instance.AccessService<GuildService>().GetNextWave();
        // The next wave comes from the second guild: the dialog asset "Second" with two heroes.
        Assert.Equal(("Second", 2), (next.dialog.name, next.heroes.Count));
        // The fade overlay is fully transparent again after the caravan round.
        Assert.Equal(0f, Object.FindObjectsByType<CanvasGroup>(FindObjectsSortMode.None).First(g => g.name == "Fade").alpha);
    }

    [Fact]
    public void LevelUpOpensTheSkillTreeAtTheRoundEndAndAPickEquipsItAndSpendsThePoint()
    {
        // After `Wipe`, a Dark Cleric is placed in the Hall. Round 3 then runs for 18 seconds,
        // after which `Continue` closes the round screen and the offered Cleave is picked.
        string output = Play.Run("game", Wipe + "ui DarkCleric\nmouse 1.5 -4.5\nclick\nui Confirm\nwait 1\nkey Building/Cancel\n" +
            "ui StartRound\nwait 0.5\nui Next\nwait 18\nstate\nui Continue\nwait 1\nstate\nui CloseTutorial\nui Cleave\nwait 0.5\nstate\n");

        // Skips the seven blocks that `Wipe` printed, so index 0 is the block printed after the
        // 18-second wait of round 3.
        string[] s = States(output).Skip(7).ToArray();
        // Level 2 is reached with 25 xp carried over toward a threshold of 110 and one unspent
        // point. The skill tree is not shown during the round itself.
        Assert.Contains("level 2 xp 25/110 points 1 skills Slash,Whirlwind,Berserk,-\n", s[0]);
        Assert.DoesNotContain("SkillTree", s[0]);
        Assert.Contains("Tutorial: You levelled up: pick a skill\n", s[1]);
        // The hero's death dialog of a wave with a dialog plays after the round.
        Assert.Contains("Dialog: Captain Aldric: We will be back... and we will be more.\n", s[1]);
        string offered = Regex.Match(s[1], "SkillTree:(.*)\n").Groups[1].Value;
        // The three offered skills are read from the bracketed names and sorted, so the order they
        // are printed in does not matter.
        Assert.Equal(new[] { "Cleave", "Quake", "Shockwave" }, Regex.Matches(offered, @"\[(\w+)\]").Select(m => m.Groups[1].Value).OrderBy(n => n));
        // Cleave takes the first slot in place of Slash, and the point is spent.
        Assert.Contains("points 0 skills Cleave,Whirlwind,Berserk,-\n", s[2]);
        Assert.DoesNotContain("SkillTree", s[2]);
    }

    // ---- Rules

    static HeroGroupAI Group(params int[] exploration)
    {
        // Builds a bare world: a service locator with a `HeroGroupService`, and one hero per
        // exploration value added to that service's instance list. Each hero gets a flash
        // component, a disabled agent, an animator, and the shared damage icon as its damage
        // prefab.
        Engine.Reset();
        Content.Layers();
        GameObject services = new GameObject("services");
        services.AddComponent<ServiceLocator>();
        HeroGroupService group = services.AddComponent<HeroGroupService>();
        // The icon is found later by its name "Icon" (see `Unit`), so this name must stay as it
        // is.
        GameObject icon = Scenes.Ui("Icon", null);
        B.Add<DamageIcon>(icon, "label", Scenes.Text("Label", icon));
        foreach (int e in exploration)
        {
            GameObject go = new GameObject("hero");
            go.AddComponent<HeroFlashDamage>().Setup(new List<Material>());
            go.AddComponent<NavMeshAgent>().enabled = false;
            Hero hero = B.Add<Hero>(go, "animator", go.AddComponent<Animator>(), "damagePrefab", icon, "statsPanel", go.transform);
            // Health starts at 10 of 50 so heals show. For example, a camp heal of 25% of 50 gives
            // 12, for 22 in all. It also marks these heroes as wounded for ally searches.
            hero.Stats = new SimulableStats { exploration = e, health = 10, maxHealth = 50, speed = 1 };
            group.currentGroupInstances.Add(go);
        }
        return new GameObject("party").AddComponent<HeroGroupAI>();
    }

    static RoomNode Room(BuildingType type, params RoomNode[] links)
    {
        // Each room's only door is its own transform. Links are added on both nodes, so the graph
        // can be walked either way.
        GameObject go = new GameObject(type.ToString());
        PlaceableObject placeable = B.Add<PlaceableObject>(go, "buildingType", type, "DoorObjects", new List<Transform> { go.transform });
        var node = new RoomNode(placeable);
        foreach (RoomNode link in links)
        {
            node.ConnectedRooms.Add(link);
            link.ConnectedRooms.Add(node);
        }
        return node;
    }

    static RoomNode Decide(HeroGroupAI party, RoomNode from, params RoomNode[] explored)
    {
        // Sets the room and the explored list on the party, enters a new `DecidePathState`, and
        // returns the room that state chose, read from its private `targetRoom`. Callers list the
        // current room among the explored ones.
        party.currentRoom = from;
        party.exploredRooms = explored.ToList();
        var state = new DecidePathState();
        state.Enter(party);
        return (RoomNode)B.Get(state, "targetRoom");
    }

    [Fact]
    public void PathGoesToUnexploredRoomsTheBossByExplorationAndFallsBackTowardUnexploredOnes()
    {
        // The total exploration is 60 + 60 + (total - 120), so the two passes sit just at and just
        // above 180.
        foreach (int total in new[] { 180, 181 })
        {
            HeroGroupAI party = Group(60, 60, total - 120);
            // The entrance links to an explored room, an unexplored room and the boss room.
            RoomNode entrance = Room(BuildingType.Entrance), done = Room(BuildingType.Normal, entrance), fresh = Room(BuildingType.Normal, entrance);
            RoomNode boss = Room(BuildingType.Boss, entrance);
            // Up to the threshold the party heads for a neighbouring boss at once; above it, it explores first.
            Assert.Same(total > 180 ? fresh : boss, Decide(party, entrance, entrance, done));
            // With no unexplored neighbour left, both totals head for the boss.
            Assert.Same(boss, Decide(party, entrance, entrance, done, fresh));
        }

        // Builds a tree: a links to b and d, b links to c, and d links to e and f.
        HeroGroupAI group = Group(50);
        RoomNode a = Room(BuildingType.Normal), d = Room(BuildingType.Normal, a), b = Room(BuildingType.Normal, a);
        RoomNode c = Room(BuildingType.Normal, b), e = Room(BuildingType.Normal, d), f = Room(BuildingType.Normal, d);
        // From a with d explored, b is the only unexplored neighbour.
        Assert.Same(b, Decide(group, a, a, d));
        // All neighbours explored: toward the one leading to the fewest unexplored rooms (b: c; d: e and f), but some.
        Assert.Same(b, Decide(group, a, a, b, d));
        // Nothing left anywhere near: a random neighbour.
        Assert.Same(b, Decide(group, c, a, b, c, d, e, f));
    }

    [Fact]
    public void CampingChanceGrowsPerExploredRoomToItsCapAndCampingResetsItAndHeals()
    {
        // Two heroes, in a room with one neighbour.
        HeroGroupAI party = Group(10, 10);
        RoomNode room = Room(BuildingType.Normal, Room(BuildingType.Normal));
        // Eleven room exits push the chance up, and it stops at 50.
        for (int i = 0; i < 11; i++) new ExploreRoomState().Exit(party);
        Assert.Equal(50f, party.campingChance);

        // A chance of 100 makes the next path decision camp; the empty explored list is enough for
        // that.
        party.campingChance = 100f;
        Decide(party, room);
        Assert.IsType<CampingState>(B.Get(party, "currentState"));
        Assert.Equal(0f, party.campingChance);
        ((CampingState)B.Get(party, "currentState")).Exit(party);
        // 25% of 50 is 12.5, rounded to 12.
        Assert.All(Party(), h => Assert.Equal(22, h.GetComponent<Hero>().Stats.health));
    }

    [Fact]
    public void HeroJumpsAGapTowardItsLatestDestinationAndStopsAtALedgeWithNothingBeyond()
    {
        // One hero of exploration 0, placed at x -3 on the first floor.
        Group(0);
        Hero hero = Party()[0].GetComponent<Hero>();
        hero.transform.position = new Vector3(-3, 0, 0);
        // Two floors with a gap of 3 between x 0 and 3.
        Content.Renderer("Floor", null, new Vector3(-3, -0.05f, 0), new Vector3(6, 0.1f, 2), Content.Floor, true);
        // The second floor spans x 3 to 9, so x 8.9 sits just inside its far edge.
        Content.Renderer("Floor", null, new Vector3(6, -0.05f, 0), new Vector3(6, 0.1f, 2), Content.Floor, true);
        // Sets a destination and then runs 120 frames.
        void Walk(Vector3 to) { hero.SetDestination(to); for (int i = 0; i < 120; i++) Engine.Frame(Host.FrameTime); }

        // Sent on toward another point before the gap, the hero jumps it and ends at the latest point.
        hero.SetDestination(new Vector3(7, 0, 0));
        // One frame passes so the first destination takes hold before the hero is redirected.
        Engine.Frame(Host.FrameTime);
        Walk(new Vector3(5, 0, 0.8f));
        // The hero must end within 0.55 of the newer point, which lies beyond the gap.
        Assert.True(Vector3.Distance(hero.transform.position, new Vector3(5, 0, 0.8f)) <= 0.55f, hero.transform.position.ToString());
        // Arrived at the far edge with no floor ahead: the walk ends.
        Walk(new Vector3(8.9f, 0, 0.8f));
        // Past the ledge there is nothing to walk to, so the path counts as finished and the agent
        // is switched off.
        Assert.True(hero.IsPathFinished());
        Assert.False(hero.GetComponent<NavMeshAgent>().enabled);
    }

    /// <summary>
    /// Invokes a private instance method on a new `ExploreRoomState`, so target searches run
    /// without any party state.
    /// </summary>
    static object Call(string method, params object[] args) =>
        typeof(ExploreRoomState).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new ExploreRoomState(), args);

    static UnitController Unit(float x, SimulableStats stats = default)
    {
        // The object stays inactive while its parts and fields are set. In Unity, `Awake` runs
        // only when the object is activated, so the `UnitController` sees its slot data and panel
        // from its first callback. Without stats the unit gets 20 of 20 health.
        GameObject go = new GameObject("unit");
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<HeroFlashDamage>();
        UnitController unit = go.AddComponent<UnitController>();
        unit.slotData = B.Asset<Unit>("Skeleton", "unitStats", stats.maxHealth > 0 ? stats : new SimulableStats { health = 20, maxHealth = 20 });
        // The damage prefab is the icon `Group` made, found by name.
        B.Set(unit, "statsPanel", go.transform, "damagePrefab", GameObject.Find("Icon"));
        go.SetActive(true);
        return unit;
    }

    [Fact]
    public void HealerWithNobodyToHealStrikesTheNearestFoeWithinMeleeReach()
    {
        // One hero is made a cleric with 5 damage, an attack range of 5 and a detection range of
        // 15.
        HeroGroupAI party = Group(0);
        Hero cleric = Party()[0].GetComponent<Hero>();
        cleric.heroClass = HeroClasses.Cleric;
        cleric.Stats = new SimulableStats { health = 50, maxHealth = 50, damage = 5, attackRange = 5, detectionRange = 15, speed = 1 };
        // The unit stands 1.5 away and neither moves nor hits back.
        UnitController unit = Unit(1.5f, new SimulableStats { health = 12, maxHealth = 20, detectionRange = 0 });
        // A UI service with an entry prefab holding a picture, a health slider and a mana slider,
        // which the explore state uses for the unit's entry.
        GameObject entry = Scenes.Ui("Entry", null);
        Scenes.Ui("Picture", entry).AddComponent<UnityEngine.UI.Image>();
        Scenes.Ui("Health", entry).AddComponent<UnityEngine.UI.Slider>();
        Scenes.Ui("Mana", entry).AddComponent<UnityEngine.UI.Slider>();
        B.Add<SimulationUIService>(ServiceLocator.Instance.gameObject, "entryPrefab", entry, "unitsContainer", new GameObject("units").transform);
        // An occupied slot whose instance is the unit. The room's `RoomData` lists it, so
        // exploring the room finds the unit as a foe.
        GameObject slotObject = new GameObject("slot");
        slotObject.SetActive(false);
        Slot slot = B.Add<Slot>(slotObject, "isOccupied", true, "slotComponent", unit.slotData, "instancedSlot", unit.gameObject);
        GameObject room = new GameObject("room");
        B.Add<RoomData>(room, "slots", new List<Slot> { slot });
        party.currentRoom = new RoomNode(room.AddComponent<PlaceableObject>());

        // Sixty frames of exploring.
        party.SetState(new ExploreRoomState());
        for (int i = 0; i < 60; i++) Engine.Frame(Host.FrameTime);

        // One swing in two seconds: 5 damage less no defense, not a heal.
        Assert.Equal(7, unit.Stats.health);
    }

    [Fact]
    public void FightersTargetTheNearestLivingFoeAndHealersTheNearestWoundedAlly()
    {
        // Heroes stand at x 0, -1 and -2; units stand at x 1 and 3.
        Group(0, 0, 0);
        List<Hero> heroes = Party().Select(h => h.GetComponent<Hero>()).ToList();
        for (int i = 0; i < 3; i++) heroes[i].transform.position = new Vector3(-i, 0, 0);
        UnitController near = Unit(1), far = Unit(3);
        var all = new List<ICombatSimulable>(heroes) { near, far };

        // From x -2 the nearest foe is the unit at 1, three units away. `heroes[0]` is closer but
        // is an ally.
        Assert.Same(near, Call("FindNearestTarget", heroes[2], all));
        // From x 3, the unit at 1 is closer but is on the same side, so `heroes[0]` at 0 is
        // chosen.
        Assert.Same(heroes[0], Call("FindNearestTarget", far, all));
        near.Death();
        // A dead foe is skipped in favour of the next one.
        Assert.Same(far, Call("FindNearestTarget", heroes[2], all));

        // A healer looks for a wounded ally, never a foe; with everyone whole it finds none and fights instead.
        Assert.Same(heroes[1], Call("FindNearestAlly", heroes[2], all));
        // Until here all three heroes held 10 of 50 from `Group`, so `heroes[1]`, one unit away,
        // was the nearest wounded ally apart from the searcher itself.
        foreach (Hero h in heroes) h.Stats = new SimulableStats { health = 50, maxHealth = 50 };
        Assert.Null(Call("FindNearestAlly", heroes[2], all));
        // A wounded foe is still never taken as an ally.
        far.Stats = new SimulableStats { health = 5, maxHealth = 20 };
        Assert.Null(Call("FindNearestAlly", heroes[2], all));
    }

    /// <summary>
    /// Each wave is a list of n empty hero entries plus a dialog asset named after the guild.
    /// </summary>
    static GuildSO Guild(string name, params int[] waveSizes) => B.Asset<GuildSO>(name, "guildName", name,
        "waves", waveSizes.Select(n => new Wave { heroes = new HeroDataSO[n].ToList(), dialog = B.Asset<DialogSO>(name) }).ToList());

    [Fact]
    public void GuildsUseTheirWavesInTurnRotateWhenSpentAndADiscardedOneComesBack()
    {
        Engine.Reset();
        new GameObject("locator").AddComponent<ServiceLocator>();
        // "First" has waves of 1 and 2 heroes, and "Second" has one wave of 3.
        GuildSO first = Guild("First", 1, 2), second = Guild("Second", 3);
        GameObject go = new GameObject("guilds");
        // The guild list is set while the object is inactive, so the service's `Awake` sees it on
        // activation.
        go.SetActive(false);
        GuildService guilds = B.Add<GuildService>(go, "guilds", new List<GuildSO> { first, second });
        go.SetActive(true);
        // Calls the service's private round-end handler directly.
        void RoundEnd() => typeof(GuildService).GetMethod("HandleRoundEnd", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(guilds, null);

        (string, int, bool, bool) Drawn() => (guilds.CurrentGuild.guildName, guilds.GetWave().heroes.Count, guilds.CurrentGuild.cleared, guilds.CurrentWave.dialog != null);
        // Lost on its first run, the guild comes back as a first run.
        guilds.DiscardCurrentGuild();
        // The discarded first-run guild comes back, so the draws start again from its first wave.
        RoundEnd();
        var draws = new List<(string, int, bool, bool)>();
        for (int i = 0; i < 4; i++)
        {
            draws.Add(Drawn());
            RoundEnd();
        }
        // A guild drawn again is cleared and plays without its dialogs.
        Assert.Equal(new[] { ("First", 1, false, true), ("First", 2, false, true), ("Second", 3, false, true), ("First", 1, true, false) }, draws);
        // The assets keep their waves: each guild is used as a copy.
        Assert.Equal((2, 1), (first.waves.Count, second.waves.Count));

        // Lost once cleared, it comes back cleared.
        guilds.DiscardCurrentGuild();
        // With the current guild discarded, no next wave is offered until the round ends.
        Assert.Null(guilds.GetNextWave());
        RoundEnd();
        Assert.Equal(("First", 1, true, false), Drawn());
    }

    [Fact]
    public void DamageLeavesAtLeastOneAndTheTrapRollIsSpeedPlusOneToTwenty()
    {
        // Damage is reduced by defense with a minimum of 1: 10 - 3 = 7, while 3 - 3 and 2 - 9 both
        // give 1.
        Assert.Equal((7, 1, 1), (GameFormulas.CalculateDamage(10, 3), GameFormulas.CalculateDamage(3, 3), GameFormulas.CalculateDamage(2, 9)));
        // A fixed seed makes the 2000 rolls repeat the same way on every run.
        Random.InitState(3);
        int[] rolls = Enumerable.Range(0, 2000).Select(_ => GameFormulas.CalculateTrapDeactivation(4)).ToArray();
        // With speed 4 the lowest roll is 5 and the highest is 24, which is speed plus 1 to 20.
        Assert.Equal((5, 24), (rolls.Min(), rolls.Max()));
    }

    [Fact]
    public void TrapFiresOnlyOnHeroesWhoFailTheRollAndLowersTheStatToNoLessThanZero()
    {
        foreach (int difficulty in new[] { 21, 1 })
        {
            Group(0);
            // An audio service with a non-autoplaying source, so the trap has sound to play when
            // it fires.
            GameObject services = ServiceLocator.Instance.gameObject;
            B.Add<AudioSource>(services, "playOnAwake", false);
            services.AddComponent<AudioService>();
            Hero hero = Party()[0].GetComponent<Hero>();
            // Defense 1 turns the trap's 5 damage into 4. An exploration of 7 is lower than the
            // trap's reduction of 10.
            hero.Stats = new SimulableStats { health = 30, maxHealth = 30, speed = 0, defense = 1, exploration = 7 };
            GameObject canvas = new GameObject("canvas");
            // The effect icon is parented to this canvas, which lets the test find it by name.
            B.Set(hero, "simulationCanvas", canvas);
            // The hero layer is set so the trap reacts to this collider.
            hero.gameObject.layer = Content.Hero;
            // The trap's animator needs Idle and Activate states.
            var controller = new RuntimeAnimatorController("Tar");
            controller.AddState("Idle", 1f, true);
            controller.AddState("Activate", 0.5f);
            TrapLowerStat tar = B.Add<TrapLowerStat>(new GameObject("tar"), "slotData", B.Asset<Trap>("Tar", "damage", 5, "difficulty", difficulty),
                "statName", "exploration", "lowerAmount", 10, "animator", B.Add<Animator>(new GameObject("model"), "runtimeAnimatorController", controller));
            // The private trigger is invoked with a plain rock first, then the hero.
            MethodInfo enter = typeof(TrapController).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);
            enter.Invoke(tar, new object[] { new GameObject("rock").AddComponent<BoxCollider>() });
            enter.Invoke(tar, new object[] { hero.gameObject.AddComponent<CapsuleCollider>() });

            // Speed 0 rolls 1 to 20: difficulty 21 is never beaten, difficulty 1 always is; the rock is no hero.
            bool fired = difficulty == 21;
            // When the trap fires: 30 - 4 = 26 health, and 7 - 10 is held at 0 exploration.
            // Otherwise both stay as they were.
            Assert.Equal(fired ? (26, 0) : (30, 7), (hero.Stats.health, hero.Stats.exploration));
            Assert.Equal(fired, canvas.transform.Find("EffectIcon") != null);
        }
    }

    [Fact]
    public void HeroStatsGrowFivePercentARoundRoundedUp()
    {
        // The manager object stays inactive, so only the round value set below matters when stats
        // are computed.
        Engine.Reset();
        GameObject managerObject = new GameObject("manager");
        managerObject.SetActive(false);
        GameManager.Instance = managerObject.AddComponent<GameManager>();
        HeroDataSO data = B.Asset<HeroDataSO>("Fighter", "heroStats",
            new SimulableStats { health = 27, maxHealth = 27, speed = 1.2f, damage = 7, defense = 0, exploration = 40 },
            "heroDrops", new HeroDrops { soulsOnDeath = 20 });
        Hero hero = new GameObject("hero").AddComponent<Hero>();
        var grown = new List<(int, int, float, int, int, int)>();
        foreach (int round in new[] { 1, 5 })
        {
            // Sets the private round before each `SetValues`. In round 5, damage 7 × 1.2 = 8.4
            // rounds up to 9, and defense 0 stays 0.
            B.Set(GameManager.Instance, "currentRound", round);
            hero.SetValues(data);
            SimulableStats s = hero.Stats;
            grown.Add((s.health, s.maxHealth, s.speed, s.damage, s.defense, s.exploration));
        }
        // Round 5 is 1.2 times: 27 -> 32.4 -> 33; speed is rounded up already in round 1; exploration does not grow.
        Assert.Equal(new[] { (27, 27, 2f, 7, 0, 40), (33, 33, 2f, 9, 0, 40) }, grown);
        // The hero keeps the drops from its data.
        Assert.Equal(20, hero.drops.soulsOnDeath);
    }
}
