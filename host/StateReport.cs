// Prints what the screen shows, for the `state` command.
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class StateReport
{
    /// <summary>
    /// reported counts the AudioSource.played entries already printed, and reportedGame is the
    /// GameManager of that print. A different GameManager means a new start, which resets the count
    /// to 0.
    /// </summary>
    static int reported;
    static GameManager reportedGame;

    /// <summary>
    /// False when nothing is found or the object is inactive in the hierarchy.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) is GameObject go && go.activeInHierarchy;

    static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        // Null when the object is missing or inactive. A found, active object without a TMP_Text
        // throws.
        return go != null && go.activeInHierarchy ? go.GetComponent<TMP_Text>().text : null;
    }


    public static void Print(TextWriter o)
    {
        GameManager gm = GameManager.Instance;
        // Without a GameManager the report is the room builder's, the credits scroll, or "no
        // game", in that order.
        if (gm == null)
        {
            if (RoomBuilderUI.Instance != null) Tools.RoomBuilder(o);
            else if (Find<RollingCredits>() is RollingCredits credits) o.WriteLine($"credits y {((RectTransform)credits.transform).anchoredPosition.y:0}");
            else o.WriteLine("no game");
            return;
        }
        Scene boss = SceneManager.GetSceneByName("Boss");
        // The phase is combat when the Boss scene is loaded and its first root object is active;
        // otherwise it is round or build.
        bool combat = boss.IsValid() && boss.GetRootGameObjects()[0].activeSelf;
        o.WriteLine($"round {gm.CurrentRound} phase {(combat ? "combat" : gm.RoundStarted ? "round" : "build")}" +
            $"{(Shown("LoadingScreen") ? " loading" : "")}");
        ServiceLocator sl = ServiceLocator.Instance;
        // This takes the first page whose own object is active (activeSelf, not
        // activeInHierarchy).
        UIPage page = ((System.Collections.Generic.List<UIPage>)B.Get(Find<BuildingUIService>(), "pages")).FirstOrDefault(p => p.page.activeSelf);
        o.WriteLine($"page {page?.name ?? "none"}");
        Tools.Pause(o);
        foreach (string panel in new[] { "ConfirmationDialog/Message", "Notification/Text", "Tutorial/Text" })
            if (Text("Main/Canvas/" + panel) is string t) o.WriteLine($"{panel.Split('/')[0]}: {t}");
        if (Text("Main/Canvas/Dialog/Line") is string line)
            o.WriteLine($"Dialog: {Text("Main/Canvas/Dialog/Speaker")}: {line}{Buttons("Dialog/Choices")}");
        if (Text("Main/Canvas/GainedPanel/Souls") is string souls)
            o.WriteLine($"Gained: gold {Text("Main/Canvas/GainedPanel/Gold")} souls {souls} heroic {Text("Main/Canvas/GainedPanel/HeroicSouls")}");
        if (Shown("Main/Canvas/LostPage")) o.WriteLine($"Lost:{Buttons("LostPage")}");
        if (Shown("Main/Canvas/SkillTree")) o.WriteLine($"SkillTree:{Buttons("SkillTree/Skills")}");
        ResourcesService res = Find<ResourcesService>();
        LevelService lvl = Find<LevelService>();
        o.Write($"souls {res.Souls} heroic {res.HeroicSouls} gold {res.Gold}");
        o.WriteLine(lvl != null ? $" level {lvl.Level} xp {lvl.currentXp}/{lvl.currentXpToLevelUp} points {lvl.availableSkillPoints}{Equipped()}" : "");
        // Only looping sources that are playing are listed, with their volume to two decimals.
        foreach (AudioSource music in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Where(a => a.isPlaying && a.loop))
            o.WriteLine($"music {music.clip.name} volume {music.volume:0.00}");
        // One-shot sounds since the last report.
        if (!ReferenceEquals(reportedGame, gm)) reported = 0;
        reportedGame = gm;
        // Only one-shot entries after index reported are listed; an entry with a null clip adds an
        // empty name between the commas.
        string sounds = string.Join(",", AudioSource.played.Skip(reported).Where(p => p.oneShot).Select(p => p.clip?.name));
        reported = AudioSource.played.Count;
        if (sounds != "") o.WriteLine($"sounds {sounds}");
        BuildingStateService bs = sl.AccessService<BuildingStateService>();
        // Prints the current mode's type name, plus the held room (cell, yaw, tint) or the held
        // component while PlaceSlotsMode is placing one.
        if (bs != null) o.WriteLine($"mode {bs.currentMode?.GetType().Name ?? "none"}" +
            $"{(BuildingSystem.Instance.placingObject != null ? Held(BuildingSystem.Instance.placingObject) : "")}" +
            $"{(bs.currentMode is PlaceSlotsMode { placingComponent: GameObject held } ? $" holding {held.name} yaw {held.transform.eulerAngles.y:0} tint {Tint(held.GetComponent<TransparentController>().rend.material.color)}" : "")}");
        if (CameraMovement.Instance != null && CameraMovement.Instance.isActiveAndEnabled)
        {
            Transform rig = CameraMovement.Instance.transform;
            float zoom = ((Unity.Cinemachine.CinemachinePositionComposer)B.Get(CameraMovement.Instance, "cam")).CameraDistance;
            o.WriteLine($"camera ({rig.position.x:0.0},{rig.position.z:0.0}) yaw {rig.eulerAngles.y:0} zoom {zoom:0.0}");
        }
        RoomGraphService graph = sl.AccessService<RoomGraphService>();
        if (graph != null)
        {
            foreach (RoomNode room in graph.Rooms)
            {
                Transform t = room.PlaceableObject.transform;
                // The room's world position is mapped to the grid cell it falls in.
                Vector3Int cell = BuildingSystem.Instance.gridLayout.WorldToCell(t.position);
                string links = string.Join(",", room.ConnectedRooms.Select(r => r.PlaceableObject.name));
                // Each slot reads like "L1:free" or "L0:Spikes(glow)", where "(glow)" means the
                // slot's first child is active.
                string slots = string.Join(" ", room.RoomData.slots.Select(s => $"L{s.level}:{(s.isOccupied ? s.slotComponent.name : "free")}{(s.transform.GetChild(0).gameObject.activeSelf ? "(glow)" : "")}"));
                o.WriteLine($"room {room.PlaceableObject.name} {room.PlaceableObject.buildingType} cell ({cell.x},{cell.y}) yaw {t.eulerAngles.y:0} links [{links}] slots [{slots}]");
            }
        }
        Actors(o);
    }

    static void Actors(TextWriter o)
    {
        // Heroes that have been destroyed are skipped.
        HeroGroupService group = ServiceLocator.Instance.AccessService<HeroGroupService>();
        foreach (GameObject hero in group.currentGroupInstances)
        {
            if (hero == null) continue;
            Hero h = hero.GetComponent<Hero>();
            Enemy e = hero.GetComponent<Enemy>();
            Vector3 p = hero.transform.position;
            // In combat an enemy not yet enabled (the boss's entrance) shows only its animation.
            string state = e != null && e.enabled ? $"enemy hp {e.Health?.HP} {Ai(e)}"
                : e != null && !h.enabled ? $"enemy off anim {((Animator)B.Get(e, "animator"))?.CurrentStateName}"
                : $"hp {h.Stats.health}/{h.Stats.maxHealth} mana {h.Stats.mana:0} speed {h.Stats.speed:0}";
            o.WriteLine($"hero {h.heroClass} {state} at ({p.x:0.0},{p.z:0.0})");
        }
        // Units are listed only while a round runs, inactive ones included.
        if (GameManager.Instance.RoundStarted)
            foreach (UnitController u in Object.FindObjectsByType<UnitController>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                o.WriteLine($"unit {u.slotData.name} {(u.IsDead ? "dead" : $"hp {u.Stats.health}/{u.Stats.maxHealth} mana {u.Stats.mana:0}")}");
        Player player = Find<Player>();
        if (player != null && player.gameObject.activeInHierarchy)
        {
            Vector3 p = player.transform.position;
            // " locked" is added while the lock-on ability has a target.
            string locked = ((LockOnTarget)B.Get(player, "lockAbility")).IsTargeting() ? " locked" : "";
            o.WriteLine($"player hp {player.Health.HP}/{player.Health.MaxHP} stamina {player.PlayerStats.Stamina:0} mana {player.PlayerStats.Mana:0}" +
                $" at ({p.x:0.0},{p.z:0.0}) anim {player.GetComponent<Animator>().CurrentStateName}{locked}");
        }
    }

    // The enemy's FSM state and animation.
    static string Ai(Enemy e) => $"state {e.fsm?.CurrentState?.GetType().Name.Replace("State", "") ?? "none"} anim {((Animator)B.Get(e, "animator"))?.CurrentStateName}";

    // The player's skill, ultimate and power slots, as the skill tree fills them.
    static string Equipped() => ServiceLocator.Instance.AccessService<InventoryService>() is InventoryService inv
        ? " skills " + string.Join(",", new[] { "Skill1", "Skill2", "Ultimate", "Power" }.Select(n => (inv.GetSlot(n)?.equipableComponent as BaseSkill)?.equipableName ?? "-")) : "";

    // The active buttons under that canvas object, by name.
    static string Buttons(string path) => GameObject.Find("Main/Canvas/" + path) is GameObject go
        ? string.Concat(go.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<TMP_Text>()?.text is string label && label != t.name ? $" [{t.name}: {label}]" : $" [{t.name}]")) : "";

    static string Held(PlaceableObject held)
    {
        Vector3Int cell = BuildingSystem.Instance.gridLayout.WorldToCell(held.transform.position);
        // The tint comes from the first floor's material colour.
        return $" holding {held.name} cell ({cell.x},{cell.y}) yaw {held.transform.eulerAngles.y:0} tint {Tint(held.floors[0].material.color)}";
    }

    /// <summary>
    /// An alpha of 1 reads as "none". Otherwise (0.2,1,0.2,0.5) reads green, (1,0.2,0.2,0.5) red
    /// and (1,1,1,0.5) white.
    /// </summary>
    static string Tint(Color c) => c.a < 1f ? (c.g > c.r ? "green" : c.b < 0.5f ? "red" : "white") : "none";

    /// <summary>
    /// With FindObjectsSortMode.None, which instance comes back when several exist is unspecified.
    /// </summary>
    static T Find<T>() where T : Component => Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
}
