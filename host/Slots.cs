// What the unit, trap and loot assets and prefabs would hold, built in code.
// A component's pivot sits on one grid cell at the middle of its model's height; a footprint wider than a cell
// reaches from that cell to +x.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using SlotType = Slot.SlotType;

public static partial class Content
{
    /// <summary>
    /// Both prefabs are assigned at the start of the Components callback; UnitAsset reads them, so
    /// they must be built before any unit.
    /// </summary>
    public static GameObject DamageIconPrefab, SimulationProjectilePrefab;

    /// <summary>
    /// The lists are filled inside the callback and wrapped into the database asset afterwards, so
    /// the callback must have run before that final step.
    /// </summary>
    public static ComponentsDatabaseSO Components()
    {
        var units = new List<SlotComponent>();
        var traps = new List<SlotComponent>();
        var loot = new List<SlotComponent>();
        GameObject.BuildPrefabs(() =>
        {
            DamageIconPrefab = Scenes.Ui("DamageIcon", null);
            B.Add<DamageIcon>(DamageIconPrefab, "label", Scenes.Text("Amount", DamageIconPrefab));
            SimulationProjectilePrefab = Renderer("SimulationProjectile", null, Vector3.zero, new Vector3(0.1f, 0.1f, 0.3f));
            SimulationProjectilePrefab.AddComponent<SimulationProjectileController>();

            units.Add(UnitAsset("SkeletonFighter", "Skeleton Fighter", HeroClasses.Fighter, 0, 30, false,
                new SimulableStats { health = 60, maxHealth = 60, speed = 3, damage = 8, defense = 3, attackRange = 1.5f, detectionRange = 8, maxMana = 100 }));
            units.Add(UnitAsset("SkeletonArcher", "Skeleton Archer", HeroClasses.Archer, 1, 45, true,
                new SimulableStats { health = 40, maxHealth = 40, speed = 3, damage = 6, defense = 1, attackRange = 6, detectionRange = 10, maxMana = 100 }));
            units.Add(UnitAsset("DarkCleric", "Dark Cleric", HeroClasses.Cleric, 2, 60, true,
                new SimulableStats { health = 45, maxHealth = 45, speed = 3, damage = 5, defense = 2, attackRange = 5, detectionRange = 10, maxMana = 100 }));

            Trap spikes = Component<Trap>("Spikes", "Spikes", SlotType.Trap, 0, 20, new Vector3(0.8f, 0.3f, 0.8f), 0f);
            B.Set(spikes, "damage", 10, "difficulty", 12, "description", "Spikes spring from the floor.");
            TrapParts<TrapController>(spikes);
            traps.Add(spikes);
            // The Tar Pit is 1.8 wide, centred 0.5 to +x, so it spans -0.4 to 1.4: the pivot cell
            // plus the next cell on +x.
            Trap tar = Component<Trap>("TarPit", "Tar Pit", SlotType.Trap, 1, 35, new Vector3(1.8f, 0.2f, 0.8f), 0.5f);
            B.Set(tar, "damage", 4, "difficulty", 14, "description", "Sticky tar slows the heroes down.");
            // Setting statName "speed" with lowerAmount 2 lowers speed by 2.
            B.Set(TrapParts<TrapLowerStat>(tar), "statName", "speed", "lowerAmount", 2, "iconRepresentation", new Sprite("slowed"));
            traps.Add(tar);

            Loot chest = Component<Loot>("Chest", "Treasure Chest", SlotType.Loot, 0, 10, new Vector3(0.8f, 0.6f, 0.6f), 0f);
            B.Set(chest, "difficulty", 10, "loot", "gold");
            // The chest gets a plain SlotController pointing back at its asset, with no animator
            // or sound.
            chest.prefab.AddComponent<SlotController>().slotData = chest;
            loot.Add(chest);
        });
        return B.Asset<ComponentsDatabaseSO>("Components", "units", units, "traps", traps, "loot", loot);
    }

    // The asset and its prefab: collider (a trap's is a trigger), model, TransparentController, ComponentActions.
    static T Component<T>(string name, string display, SlotType type, int level, int price, Vector3 size, float offsetX)
        where T : SlotComponent
    {
        GameObject prefab = B.Go(name);
        Vector3 center = new Vector3(offsetX, 0, 0);
        // Only traps get a trigger collider; units and loot get a solid one.
        B.Add<BoxCollider>(prefab, "center", center, "size", size, "isTrigger", type == SlotType.Trap);
        GameObject model = Renderer("Model", prefab, center, size);
        B.Add<TransparentController>(prefab, "rend", model.GetComponent<Renderer>());
        prefab.AddComponent<ComponentActions>();
        // The sell price is half the buy price by integer division: 45 gives 22 and 35 gives 17.
        return B.Asset<T>(name, "slotType", type, "level", level, "displayName", display, "soulsOnBuy", price,
            "soulsOnSell", price / 2, "prefab", prefab, "img", new Sprite(name));
    }

    static Unit UnitAsset(string name, string display, HeroClasses unitClass, int level, int price, bool ranged, SimulableStats stats)
    {
        Unit unit = Component<Unit>(name, display, SlotType.Unit, level, price, new Vector3(0.8f, 1.6f, 0.8f), 0f);
        B.Set(unit, "unitClass", unitClass, "unitStats", stats);
        GameObject prefab = unit.prefab;
        // The agent takes its speed from the stats and is disabled when built.
        B.Add<NavMeshAgent>(prefab, "speed", stats.speed, "stoppingDistance", 0.1f).enabled = false;
        var controller = new RuntimeAnimatorController(name);
        controller.AddState("Idle", 1f, true);
        controller.AddState("Attack", 0.6f);
        controller.AddState("Sword Attack", 0.6f);
        Transform statsPanel = Scenes.Ui("StatsPanel", prefab).transform;
        // The model is 1.6 tall with the pivot at its middle, so its top is at 0.8 and the panel
        // floats 0.4 above it.
        statsPanel.localPosition = new Vector3(0, 1.2f, 0);
        B.Add<HeroFlashDamage>(prefab, "flashColor", Color.red, "secondaryFlashColor", Color.green);
        // Only ranged units get the projectile prefab; for the Skeleton Fighter it is null.
        B.Add<UnitController>(prefab, "slotData", unit, "animator", B.Add<Animator>(prefab, "runtimeAnimatorController", controller),
            "simulationProjectilePrefab", ranged ? SimulationProjectilePrefab : null,
            "projectilePoint", B.Go("ProjectilePoint", prefab, new Vector3(0, 0.3f, 0.5f)).transform,
            "statsPanel", statsPanel, "damagePrefab", DamageIconPrefab,
            "manaPerSecond", 5f, "manaPerHit", 5f, "manaPerAttack", 10f);
        return unit;
    }

    static T TrapParts<T>(Trap trap) where T : TrapController
    {
        var controller = new RuntimeAnimatorController(trap.name);
        controller.AddState("Idle", 1f, true);
        controller.AddState("Activate", 0.5f);
        // The component type is chosen by T: Spikes uses TrapController itself and the Tar Pit
        // uses TrapLowerStat. The component is returned so the caller can set more fields on it.
        return B.Add<T>(trap.prefab, "slotData", trap, "animator", B.Add<Animator>(trap.prefab, "runtimeAnimatorController", controller),
            "sfx", new AudioClip(trap.name, 0.5f));
    }
}
