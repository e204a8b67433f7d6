// What the guild, wave, dialog, hero-data and hero prefab assets would hold, built in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Content
{
    /// <summary>
    /// BuildHeroes fills these, and Wave reads HeroData and BossData, so the heroes must be built
    /// before any guild wave.
    /// </summary>
    public static GameObject HeroPrefab;
    public static Dictionary<HeroClasses, HeroDataSO> HeroData;
    public static HeroDataSO BossData;
    /// <summary>
    /// HeroAsset reads HealBolt through CombatStats, so BuildHeroes creates it before the per-class
    /// loop.
    /// </summary>
    static GameObject HealBolt;

    // health, speed (whole: stats are rounded up), damage, defense, exploration, attack range; a ranged class attacks from afar.
    static readonly Dictionary<HeroClasses, (int hp, float speed, int damage, int defense, int exploration, float range)> ClassStats = new()
    {
        [HeroClasses.Archer] = (28, 2, 6, 1, 50, 6f),
        [HeroClasses.Fighter] = (35, 2, 7, 2, 40, 2f),
        [HeroClasses.Hunter] = (30, 2, 7, 1, 70, 6f),
        [HeroClasses.Knight] = (45, 1, 7, 3, 30, 2f),
        [HeroClasses.Mage] = (22, 1, 9, 0, 45, 6f),
        [HeroClasses.Rogue] = (26, 3, 5, 1, 90, 2f),
        [HeroClasses.Cleric] = (30, 1, 5, 1, 50, 5f),
        [HeroClasses.Swordsman] = (34, 2, 8, 2, 40, 2f),
        [HeroClasses.Warlock] = (24, 1, 10, 0, 45, 6f),
    };

    public static List<GuildSO> Guilds()
    {
        // BuildHeroes runs first because the Wave calls below look up HeroData and BossData.
        GameObject.BuildPrefabs(BuildHeroes);
        CharacterData captain = Speaker("Captain Aldric"), smuggler = Speaker("Vessa the Smuggler"), boss = Speaker("Sir Gravemourn");
        // The second line offers two choices, and each leads to a one-line dialog of its own.
        DialogSO arrival = Dialog("Arrival", Line(captain, "So this is the lair of the Dungeon Lord."),
            Line(captain, "How do we go in?", ("Charge!", Dialog("Charge", Line(captain, "Then charge! For the guild!"))),
                ("Carefully.", Dialog("Careful", Line(captain, "Stay together and watch for traps.")))));
        // The spawn chances add up to 100 (30 + 25 + 20 + 15 + 10). The boss wave lists no
        // classes, so it holds only BossData.
        var silver = B.Asset<GuildSO>("SilverBlades", "guildName", "Silver Blades", "guildColor", new Color(0.7f, 0.7f, 0.8f),
            "spawnChances", Chances((HeroClasses.Fighter, 30), (HeroClasses.Archer, 25), (HeroClasses.Cleric, 20), (HeroClasses.Knight, 15), (HeroClasses.Mage, 10)),
            "waves", new List<Wave>
            {
                Wave(arrival, false, false, HeroClasses.Fighter, HeroClasses.Archer, HeroClasses.Cleric),
                Wave(Dialog("Caravan", Line(smuggler, "Psst... a smugglers' caravan passes by. Care to trade?")), true, false, HeroClasses.Rogue),
                Wave(Dialog("Second", Line(captain, "The recruits fell. Now the veterans go in.")), false, false, HeroClasses.Knight, HeroClasses.Mage),
                Wave(Dialog("BossArrival", Line(boss, "Your reign of terror ends today.")), false, true),
            });
        // The chances again add up to 100 (30 + 30 + 20 + 20). These waves have no dialog and no
        // boss.
        var wolves = B.Asset<GuildSO>("IronWolves", "guildName", "Iron Wolves", "guildColor", new Color(0.5f, 0.3f, 0.2f),
            "spawnChances", Chances((HeroClasses.Rogue, 30), (HeroClasses.Hunter, 30), (HeroClasses.Swordsman, 20), (HeroClasses.Warlock, 20)),
            "waves", new List<Wave> { Wave(null, false, false, HeroClasses.Rogue, HeroClasses.Hunter), Wave(null, false, false, HeroClasses.Swordsman, HeroClasses.Hunter, HeroClasses.Warlock) });
        return new List<GuildSO> { silver, wolves };
    }

    /// <summary>
    /// Each call makes a new CharacterData and Sprite, so speakers with the same name elsewhere are
    /// separate objects.
    /// </summary>
    static CharacterData Speaker(string name) => new CharacterData { characterName = name, characterSprite = new Sprite(name) };

    static DialogLine Line(CharacterData speaker, string text, params (string text, DialogSO next)[] choices)
    {
        // hasChoices is true only when at least one choice is given; the choices are appended to
        // the list the DialogLine already holds.
        var line = new DialogLine { character = speaker, line = text, hasChoices = choices.Length > 0 };
        foreach (var (choiceText, next) in choices)
            line.choices.Add(new DialogChoice { choiceText = choiceText, nextDialog = next });
        return line;
    }

    /// <summary>
    /// The lines arrive as an array, and B's conversion turns them into a list if the field is a
    /// List.
    /// </summary>
    static DialogSO Dialog(string name, params DialogLine[] lines) => B.Asset<DialogSO>(name, "dialogName", name, "dialogLines", lines);

    static List<ClassSpawnChance> Chances(params (HeroClasses c, float chance)[] chances)
    {
        var list = new List<ClassSpawnChance>();
        foreach (var (c, chance) in chances) list.Add(new ClassSpawnChance { heroClass = c, spawnChance = chance });
        return list;
    }

    // A boss wave holds the boss alone.
    static Wave Wave(DialogSO dialog, bool caravan, bool isBoss, params HeroClasses[] classes)
    {
        var heroes = new List<HeroDataSO>();
        // Heroes keep the order of the classes given, and each class maps to the single shared
        // HeroDataSO built for it.
        foreach (HeroClasses c in classes) heroes.Add(HeroData[c]);
        if (isBoss) heroes.Add(BossData);
        return new Wave { heroes = heroes, dialog = dialog, isCaravan = caravan, isBoss = isBoss };
    }

    static HeroDataSO HeroAsset(string name, HeroClasses c, string script, int hp, float speed, int damage, int defense, int exploration,
        float range, HeroDrops drops, GameObject projectile)
    {
        // Health starts at its maximum. Detection range and maximum mana are the same for every
        // hero.
        var stats = new SimulableStats { health = hp, maxHealth = hp, speed = speed, damage = damage, defense = defense,
            exploration = exploration, attackRange = range, detectionRange = 15f, maxMana = 100f };
        // CombatStats chooses melee, cleric or ranged stats by class. The projectile argument is
        // used only for ranged classes, and HealBolt only for the cleric.
        EnemyStats enemy = CombatStats(c, projectile, HealBolt);
        // The class speed scales the combat speed. For example, Rogue 3 × 3.5 = 10.5, Knight 1 ×
        // 3.5 = 3.5, and Archer 2 × 3 = 6.
        enemy.speed *= speed;
        // Every asset points at HeroPrefab, and the boss's asset is switched to its own prefab at
        // the end of BuildHeroes.
        return B.Asset<HeroDataSO>(name, "heroClass", c, "heroName", name, "prefab", HeroPrefab, "heroStats", stats, "heroDrops", drops,
            "enemyStats", enemy, "enemyScriptToAttach", script);
    }

    static object Nested(string type, params object[] fields)
    {
        // The type is a non-public type nested in HeroGenerator and found by name. A wrong name
        // makes GetNestedType return null, and then Activator throws.
        object o = Activator.CreateInstance(typeof(HeroGenerator).GetNestedType(type, BindingFlags.NonPublic));
        B.Set(o, fields);
        return o;
    }

    static void BuildHeroes()
    {
        // The two materials are separate copies of Lit, so changing the colour of one leaves the
        // other and Lit unchanged.
        Material body = new Material(Lit) { name = "HeroBody" }, objects = new Material(Lit) { name = "HeroObjects" };
        GameObject Part(string name, GameObject parent, Material material, Vector3 position, Vector3 size)
        {
            GameObject go = Renderer(name, parent, position, size);
            go.GetComponent<Renderer>().sharedMaterial = material;
            return go;
        }
        // Simulation projectiles have no parent and no collider, unlike the combat bolts below.
        GameObject SimProjectile(string name)
        {
            GameObject p = Renderer(name, null, Vector3.zero, new Vector3(0.1f, 0.1f, 0.4f));
            p.AddComponent<SimulationProjectileController>();
            return p;
        }
        GameObject arrow = SimProjectile("Arrow"), spell = SimProjectile("Spell");
        GameObject bolt = Renderer("EnemyBolt", null, Vector3.zero, new Vector3(0.2f, 0.2f, 0.4f));
        B.Add<SphereCollider>(bolt, "radius", 0.2f, "isTrigger", true);
        // This bolt targets the player's layer and keeps Projectile's default speed, whereas
        // Projectile() sets 15.
        B.Add<Projectile>(bolt, "body", bolt.AddComponent<Rigidbody>(), "targetLayer", PlayerLayer);
        // This must come before the loop, whose HeroAsset calls pass HealBolt to CombatStats.
        HealBolt = Projectile("HealBolt", Hero);

        GameObject icon = Scenes.Ui("DamageIcon", null);
        B.Add<DamageIcon>(icon, "label", Scenes.Text("Amount", icon));

        // HeroPrefab is assigned here, before HeroAsset stores it in every class asset.
        GameObject hero = HeroPrefab = B.Go("Hero");
        // The agent is added first; EnemyParts reuses the agent it finds on the root instead of
        // adding a second one.
        B.Add<NavMeshAgent>(hero, "speed", 3.5f, "angularSpeed", 720f);
        // Body, model with the animator and the weapon, projectile point (host/Combat.cs).
        EnemyParametersLocator locator = EnemyParts(hero, false);
        hero.AddComponent<HeroFlashDamage>();

        Part("Body", hero, body, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f));
        Part("Clothes", hero, objects, new Vector3(0, 1, 0), new Vector3(0.9f, 1, 0.9f));
        GameObject hair = B.Go("Hair", hero), beard = B.Go("Beard", hero), classes = B.Go("Classes", hero);
        foreach (string h in new[] { "Short", "Long", "Tail" }) Part(h, hair, body, new Vector3(0, 2, 0), new Vector3(0.5f, 0.2f, 0.5f));
        foreach (string b in new[] { "Full", "Goatee" }) Part(b, beard, body, new Vector3(0, 1.7f, 0.3f), new Vector3(0.3f, 0.2f, 0.1f));
        GameObject canvas = B.Go("SimulationCanvas", hero, new Vector3(0, 2.5f, 0));
        canvas.AddComponent<Canvas>();
        GameObject bar = Scenes.Ui("HealthBar", canvas, false);
        GameObject pictureCamera = B.Go("PictureCamera", hero, new Vector3(0, 1.8f, 1.5f));
        pictureCamera.transform.localRotation = Quaternion.Euler(0, 180, 0);
        // The picture camera starts disabled and is facing back at the hero's head.
        B.Add<Camera>(pictureCamera, "enabled", false);

        HeroData = new Dictionary<HeroClasses, HeroDataSO>();
        var heroClasses = new List<object>();
        foreach (var (c, s) in ClassStats)
        {
            // A range over 2 counts as ranged. For example, Archer at 6 is ranged and Fighter at 2
            // is melee. Cleric at 5 is also over 2, but the script choice below checks Cleric
            // first.
            bool ranged = s.range > 2f;
            string script = HeroDataSO.IsCleric(c) ? "Cleric" : ranged ? "Archer" : "Melee";
            // Every class drops the same souls, experience and gold.
            HeroData[c] = HeroAsset(c.ToString(), c, script, s.hp, s.speed, s.damage, s.defense, s.exploration, s.range,
                new HeroDrops { soulsOnDeath = 20, xpOnDeath = 25, goldOnDeath = 10 }, bolt);
            GameObject container = Part(c.ToString(), classes, objects, new Vector3(0.4f, 1, 0.3f), new Vector3(0.2f, 0.2f, 0.9f));
            // Archers get the arrow, other classes with range over 2 get the spell, and melee
            // classes get none.
            heroClasses.Add(Nested("HeroClass", "classContainer", container, "heroData", HeroData[c],
                "simulationProjectile", HeroDataSO.IsArcher(c) ? arrow : ranged ? spell : null));
        }
        // The boss uses the Knight class with range 2, so CombatStats gives it melee stats; its
        // speed 2 makes its combat speed 7.
        BossData = HeroAsset("Sir Gravemourn", HeroClasses.Knight, "Boss", 200, 2f, 15, 5, 100, 2f,
            new HeroDrops { soulsOnDeath = 150, heroicSoulsOnDeath = 5, xpOnDeath = 100, goldOnDeath = 50 }, bolt);

        // Captain Aldric is made again here as a new CharacterData, separate from the one in
        // Guilds.
        B.Add<Hero>(hero, "deathDialog", Dialog("Retreat", Line(Speaker("Captain Aldric"), "We will be back... and we will be more.")),
            "animator", locator.animator, "simulationCanvas", canvas, "statsPanel", Scenes.Ui("Stats", canvas).transform, "damagePrefab", icon,
            "projectilePoint", locator.projectilePoint, "manaPerSecond", 5f, "manaPerHit", 10f, "manaPerAttack", 10f);
        // The bars and the boss death dialog go on the locator that EnemyParts built, after the
        // Hero component exists.
        B.Set(locator, "healthBar", bar,
            "healthBarInstant", Scenes.Ui("Instant", bar).AddComponent<Slider>(), "healthBarDelayed", Scenes.Ui("Delayed", bar).AddComponent<Slider>(),
            "manaBar", Scenes.Ui("Mana", bar).AddComponent<Slider>(), "previousWeapon", B.Go("PreviousWeapon", hero),
            "deathDialog", Dialog("BossDeath", Line(Speaker("Sir Gravemourn"), "Impossible... the guild will avenge me.")));
        // The beard container may be left empty. FSMs() builds the AI graphs here, after fsmStates
        // has no earlier contents to reuse.
        B.Add<HeroGenerator>(hero, "bodyParts", Nested("BodyParts",
                "skinColors", new List<Color> { new Color(1f, 0.85f, 0.7f), new Color(0.8f, 0.6f, 0.45f), new Color(0.45f, 0.3f, 0.2f) },
                "hairColors", new List<Color> { Color.black, new Color(0.6f, 0.4f, 0.1f), new Color(0.9f, 0.8f, 0.3f), Color.red }),
            "partsContainers", new[] { Nested("Parts", "container", hair.transform), Nested("Parts", "container", beard.transform, "canBeNone", true) },
            "heroClasses", heroClasses.ToArray(), "FSMs", FSMs(), "enemyParametersLocator", locator, "pictureCamera", pictureCamera.GetComponent<Camera>());
        // The boss is the same hero with the boss's animator (its entrance and the blade throw).
        GameObject boss = UnityEngine.Object.Instantiate(hero);
        // The copy is made after every component above is set, so the boss carries the generator,
        // locator, bars and dialogs.
        boss.name = "Boss";
        boss.GetComponentInChildren<Animator>().runtimeAnimatorController = EnemyAnimator(true);
        // This replaces the HeroPrefab reference that HeroAsset gave the boss asset.
        BossData.prefab = boss;
    }
}
