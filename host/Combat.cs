// What the boss-combat prefabs and assets would hold, built in code: the player (animator states and events,
// attack actions, weapon, sounds), the skills and the inventory's first picks, the enemy AI graphs with their
// decision trees, the enemies' animator controllers, combat parts and projectiles.
using System;
using System.Collections.Generic;
using KieranCoppins.DecisionTrees;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;

public static partial class Content
{
    // The enemy animator's parameters in AnimationIndex order; the triggers are named as the states they start.
    public static readonly string[] EnemyParams = { "Walk", "MeleeAttack", "ArcherAttack", "MagicianAttack", "Block", "Hit", "Evade", "AttackCount" };

    public static List<BaseSkill> Skills()
    {
        return new List<BaseSkill>
        {
            Skill("Slash", EquipableSlotType.Skill, 35, 2f, 15),
            Skill("Whirlwind", EquipableSlotType.Skill, 25, 3f, 25),
            Skill("Berserk", EquipableSlotType.Ultimate, 0, 0f, 60),
            Skill("Quake", EquipableSlotType.Skill, 40, 3f, 40),
            Skill("Cleave", EquipableSlotType.Skill, 30, 2.5f, 20),
            Skill("Shockwave", EquipableSlotType.Skill, 20, 4f, 30),
        };
    }

    static PlayAnimationSkill Skill(string name, EquipableSlotType slot, int damage, float radius, float mana) =>
        B.Asset<PlayAnimationSkill>(name, "equipableName", name, "slotType", slot, "animationName", name, "damage", damage,
            "radius", radius, "manaCost", mana, "cooldown", 3f);

    // The player starts with the first two skills and the ultimate equipped.
    public static void Equip(InventoryService inventory, List<BaseSkill> skills)
    {
        for (int i = 0; i < 3; i++) inventory.Equip(skills[i]);
    }

    static RuntimeAnimatorController PlayerAnimator()
    {
        var c = new RuntimeAnimatorController("Player");
        c.AddState("Locomotion", 1f, true).behaviours.Add(B.Asset<ResetActionFlag>("ResetActionFlag"));
        c.AddState("Roll", 0.6f).AddEvent(0f, "PlayClip", intParameter: 2);
        foreach (string attack in new[] { "Light1", "Light2", "Light3" })
            c.AddState(attack, 0.7f).AddEvent(0.1f, "PlayClip", intParameter: 1).AddEvent(0.15f, "EnableWeapon")
                .AddEvent(0.3f, "EnableCombo").AddEvent(0.35f, "DisableWeapon").AddEvent(0.6f, "DisableCombo");
        c.AddState("ParryAttack", 0.8f).AddEvent(0f, "PlayClip", intParameter: 3).AddEvent(0.2f, "EnableWeapon")
            .AddEvent(0.45f, "DisableWeapon").behaviours.Add(B.Asset<ResetParry>("ResetParry"));
        foreach (string skill in new[] { "Slash", "Whirlwind", "Quake", "Cleave", "Shockwave" })
            c.AddState(skill, 0.9f).AddEvent(0f, "PlayClip", intParameter: 4).AddEvent(0.4f, "PerformSkillEffect");
        // The charge ends the state itself (BerserkFinished), so it lasts longer than the charge.
        c.AddState("Berserk", 5f).AddEvent(0.2f, "StartBerserk");
        return c;
    }

    static AttackAction Attack(string animation) => B.Asset<AttackAction>(animation, "animationName", animation);

    public static GameObject Player(GameObject root)
    {
        GameObject player = B.Go("Player", root, new Vector3(0, 0, -8));
        player.layer = PlayerLayer;
        B.Add<CharacterController>(player, "center", new Vector3(0, 1, 0));
        // Kinematic: the controller moves it; the enemies' pursuit and measure steer from its body.
        B.Add<Rigidbody>(player, "isKinematic", true, "useGravity", false);
        B.Add<Animator>(player, "runtimeAnimatorController", PlayerAnimator());
        player.AddComponent<HeroFlashDamage>();
        var clips = new List<AudioClip>();
        foreach (string clip in new[] { "step", "swing", "roll", "parry", "skill", "hurt", "lock", "death", "berserk" })
            clips.Add(new AudioClip(clip, 0.5f));
        B.Add<SFXPlayer>(player, "clips", clips);
        Renderer("Model", player, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f));
        // The swing's reach in front of the player, off until an attack's event turns it on.
        GameObject weaponObject = B.Go("Weapon", player, new Vector3(0, 1, 1.2f));
        BoxCollider blade = B.Add<BoxCollider>(weaponObject, "size", new Vector3(1.4f, 0.5f, 1.6f), "isTrigger", true, "enabled", false);
        GameObject cameraObject = B.Go("PlayerCamera", root, new Vector3(0, 8, -16));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(35, 0, 0);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CinemachineImpulseSource>();
        cameraObject.AddComponent<CameraShakeService>();
        GameObject wind = null;
        GameObject.BuildPrefabs(() => wind = Renderer("BerserkWind", null, Vector3.zero, new Vector3(2, 2, 2)));
        Player p = player.AddComponent<Player>();
        B.Set(p, "weapon", B.Add<Weapon>(weaponObject, "myOwner", p, "damage", 20, "col", blade),
            "playerCamera", B.Add<PlayerCamera>(cameraObject, "target", player.transform), "berserkWindVFXPrefab", wind,
            "lightAttackActions", new List<AttackAction> { Attack("Light1"), Attack("Light2"), Attack("Light3") },
            "parryAttackActions", new List<AttackAction> { Attack("ParryAttack") });
        return player;
    }

    // The heroes' animator in combat. The boss enters with "Combat Start" and throws its blade as its ranged attack
    // (released at ThrowProjectile, caught with the magician trigger once it is back).
    public static RuntimeAnimatorController EnemyAnimator(bool boss)
    {
        var c = new RuntimeAnimatorController(boss ? "Boss" : "Hero");
        c.AddState("Locomotion", 1f, true).behaviours.Add(B.Asset<ResetAttack>("ResetAttack"));
        // The attacks of the exploration (Hero), played by name.
        foreach (string attack in new[] { "Sword Attack", "Bow Attack", "Magic Attack" }) c.AddState(attack, 0.5f);
        c.AddState("MeleeAttack", 0.9f).AddEvent(0.3f, "EnableWeapon").AddEvent(0.55f, "DisableWeapon");
        // A hit cuts a swing short, before its event that would switch the weapon off.
        c.AddState("Hit", 0.4f).AddEvent(0f, "DisableWeapon");
        if (boss)
        {
            c.AddState("Combat Start", 2f).behaviours.Add(B.Asset<ActivateBoss>("ActivateBoss"));
            c.AddState("ArcherAttack", 4f).AddEvent(0.4f, "EnableWeapon").AddEvent(0.45f, "ThrowProjectile");
            c.AddState("MagicianAttack", 0.5f).AddEvent(0.1f, "DisableWeapon");
        }
        else
        {
            c.AddState("ArcherAttack", 0.9f).AddEvent(0.5f, "ThrowProjectile");
            c.AddState("MagicianAttack", 1f).AddEvent(0.6f, "ThrowProjectile");
        }
        return c;
    }

    // The combat parts of a hero or boss prefab: body on the Hero layer, agent, model with the animator, the event
    // receiver and the weapon, projectile point, and the references the enemy script takes from them.
    public static EnemyParametersLocator EnemyParts(GameObject root, bool boss)
    {
        root.layer = Hero;
        B.Add<CapsuleCollider>(root, "center", new Vector3(0, 1, 0), "radius", 0.5f, "height", 2f);
        Rigidbody rb = B.Add<Rigidbody>(root, "isKinematic", true, "useGravity", false);
        NavMeshAgent agent = root.GetComponent<NavMeshAgent>() ?? root.AddComponent<NavMeshAgent>();
        GameObject model = B.Go("Model", root);
        Animator animator = B.Add<Animator>(model, "runtimeAnimatorController", EnemyAnimator(boss));
        GameObject weaponObject = B.Go("Weapon", model, new Vector3(0, 1, 1.1f));
        BoxCollider blade = B.Add<BoxCollider>(weaponObject, "size", new Vector3(1f, 0.5f, 1.4f), "isTrigger", true, "enabled", false);
        Weapon weapon = B.Add<Weapon>(weaponObject, "col", blade);
        return B.Add<EnemyParametersLocator>(root, "agent", agent, "AnimationParamNames", new List<string>(EnemyParams),
            "animator", animator, "weaponAnimController", B.Add<WeaponAnimController>(model, "weapon", weapon),
            "projectilePoint", B.Go("ProjectilePoint", model, new Vector3(0, 1.2f, 1.1f)).transform, "rb", rb, "weapon", weapon);
    }

    // Arrows hit the player (layer 3); healing bolts home on an ally (Hero layer). Walls (Room layer) stop both.
    public static GameObject Projectile(string name, int targetLayer)
    {
        GameObject p = B.Go(name);
        B.Add<SphereCollider>(p, "radius", 0.2f, "isTrigger", true);
        B.Add<Projectile>(p, "body", p.AddComponent<Rigidbody>(), "targetLayer", targetLayer, "speed", 15f);
        return p;
    }

    // Per role: melee swings, ranged shoot from afar, the cleric keeps its distance and heals.
    public static EnemyStats CombatStats(HeroClasses heroClass, GameObject arrow, GameObject heal)
    {
        if (HeroDataSO.IsMelee(heroClass))
            return new EnemyStats { attackRadius = 2f, attackDelay = 2f, attackTimes = 2, speed = 3.5f, damage = 8, pursuitThreshold = 1.5f, manaPerHit = 5 };
        if (HeroDataSO.IsCleric(heroClass))
            return new EnemyStats { attackRadius = 5f, attackDelay = 3f, attackTimes = 1, speed = 3f, damage = 15, pursuitThreshold = 2f, projectilePrefab = heal };
        return new EnemyStats { attackRadius = 9f, attackDelay = 2.5f, attackTimes = 1, speed = 3f, damage = 6, pursuitThreshold = 3f, projectilePrefab = arrow };
    }

    // ---- Enemy AI: one FSM graph per hero class (named as the class) and one for the boss (named as its script).

    static Dictionary<string, FSMState_SO> fsmStates;

    public static List<FSMGraph_SO> FSMs()
    {
        fsmStates = new Dictionary<string, FSMState_SO>();
        foreach (string s in new[] { "Idle", "Pursue", "Attack", "Block", "Evade", "Measure", "Heal" })
            fsmStates[s] = B.Asset<FSMState_SO>(s, "stateName", s);
        DecisionTree melee = Tree(MeleeTree()), ranged = Tree(RangedTree()), cleric = Tree(ClericTree());
        var graphs = new List<FSMGraph_SO>();
        foreach (HeroClasses c in Enum.GetValues<HeroClasses>())
        {
            if (HeroDataSO.IsMelee(c)) graphs.Add(Graph(c.ToString(), melee, "Idle", "Pursue", "Attack", "Block", "Evade", "Measure"));
            else if (HeroDataSO.IsCleric(c)) graphs.Add(Graph(c.ToString(), cleric, "Idle", "Heal", "Evade"));
            else graphs.Add(Graph(c.ToString(), ranged, "Idle", "Pursue", "Attack", "Evade"));
        }
        graphs.Add(Graph("Boss", Tree(BossTree()), "Idle", "Pursue", "Attack"));
        return graphs;
    }

    static FSMGraph_SO Graph(string name, DecisionTree tree, params string[] states)
    {
        var list = new List<FSMState_SO>();
        foreach (string s in states) list.Add(fsmStates[s]);
        return B.Asset<FSMGraph_SO>(name, "decisionTree", tree, "States", list);
    }

    static DecisionTree Tree(DecisionTreeNode top) => B.Asset<DecisionTree>("Tree", "Root", B.Asset<RootNode>("Root", "child", top));

    static DecisionTreeNode If<T>(DecisionTreeNode yes, DecisionTreeNode no, params object[] fields) where T : Decision
    {
        T d = B.Asset<T>(typeof(T).Name, fields);
        d.TrueNode = yes;
        d.FalseNode = no;
        return d;
    }

    // A decision on a condition node (ShouldMove routes on any Function<bool>).
    static DecisionTreeNode When<F>(DecisionTreeNode yes, DecisionTreeNode no, params object[] fields) where F : Function<bool> =>
        If<ShouldMove>(yes, no, "Condition", B.Asset<F>(typeof(F).Name, fields));

    static DecisionTreeNode Go(string state, DecisionTreeNode then = null) =>
        B.Asset<ChangeStateAction>("Go" + state, "stateToEnter", fsmStates[state], "optionalNode", then);

    static DecisionTreeNode Nothing() => B.Asset<DoNothing>("DoNothing");

    // Starting a chase sets the flocking the chase steers with: melee encircle the player at attack range
    // (its radius gives the attack radius), ranged spread out (the check distance gives the pursuit threshold).
    static DecisionTreeNode Flocking() => B.Asset<ModifyFlockingValues>("Flocking",
        "separation", new SeparationSettings { weight = 1f, separationRadius = 2f },
        "cohesion", new CohesionSettings { weight = 0.35f },
        "alignment", new AlignmentSettings { weight = 0.5f, smoothing = 0.8f },
        "meleeEncircle", new MeleeEncircleSettings { weight = 1f, encircleRadius = 2f, minSeparation = 1.5f, slotReachedThreshold = 0.5f },
        "rangedSpread", new RangedSpreadSettings { weight = 1f, repositionCheckDistance = 3f, inertiaBonus = 1f, minSeparation = 2f, separationWeight = 1f, distanceWeight = 1f });

    // Out of range: measure the player or chase (a far player makes measuring likelier); in range and close:
    // attack, then block or evade while the next combo waits.
    static DecisionTreeNode MeleeTree() =>
        If<IsPlayerInRange>(
            When<IsGapClosing>(
                When<HasAttacked>(
                    If<RandomOutput>(Go("Block"), Go("Evade"), "falseProbability", 50, "trueProbability", 50),
                    When<IsBlocking>(Nothing(), When<IsEvading>(Nothing(), Go("Attack")))),
                Go("Pursue")),
            When<IsMeasuring>(Nothing(),
                When<IsMoving>(Nothing(),
                    If<DinamicDistanceRoulette>(Go("Pursue", Flocking()), Go("Measure"), "weightTrue", 70))));

    // Chase into range, shoot, and move to a new spot when it has been quiet since the shot.
    static DecisionTreeNode RangedTree() =>
        If<IsPlayerInRange>(
            When<HasAttacked>(
                When<HasBeenQuiet>(Go("Evade"), Nothing(), "roamDelay", 1.5f),
                When<IsEvading>(Nothing(), Go("Attack"))),
            When<IsMoving>(Nothing(), Go("Pursue", Flocking())));

    // Keep away from the player and heal the allies; with no ally left the cleric closes in and hits weakly.
    static DecisionTreeNode ClericTree() =>
        If<CheckAlliesAlive>(
            When<IsGapClosing>(
                When<IsEvading>(Nothing(), Go("Evade", Flocking())),
                When<IsEvading>(Nothing(), If<WaitFor>(Go("Heal"), Nothing(), "waitingTime", 1f))),
            Nothing(), "Condition", B.Asset<AlliesRemain>("AlliesRemain"));

    // Close in and strike; from afar it throws its blade every few seconds.
    static DecisionTreeNode BossTree() =>
        If<IsPlayerInRange>(
            When<IsGapClosing>(Go("Attack"), Go("Pursue")),
            If<WaitFor>(Go("Attack"), When<HasAttacked>(Nothing(), When<IsMoving>(Nothing(), Go("Pursue"))), "waitingTime", 1.5f));
}
