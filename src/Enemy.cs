/*
 * Base behaviour for AI enemies: it configures itself from hero data, ticks its own FSM, and keeps
 * health and mana bars in step with a health component. SetupFromHeroData must run before a later
 * enable does the real initialisation, because the first OnEnable only marks the object as set up.
 * Damage and heal events drive the health bars, mana gain, blocking refunds, knockback and camera
 * shake. Death hands out drops and removes the hero from its group. Animator parameters are
 * addressed through AnimationIndex into a configured name list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public abstract class Enemy : Character, IBoid {
    /// <summary>
    /// Each value indexes AnimationParamNames, so the list order must match; indices past the end
    /// of the list are ignored by the animator helpers.
    /// </summary>
    protected enum AnimationIndex
    {
        Walk = 0,
        MeleeAttack = 1,
        ArcherAttack = 2,
        MagicianAttack = 3,
        BlockBool = 4,
        HitTrigger = 5,
        EvadeInt = 6,
        AttackCountInt = 7
    }

    private List<string> AnimationParamNames;
    protected EnemyParametersLocator enemyParametersLocator;
    protected Animator animator;
    protected WeaponAnimController weaponAnimController;
    protected FlockingManager flockingManager;
    protected Transform projectilePoint;
    public Rigidbody rb;
    protected GameObject healthBar;
    private Slider healthBarInstant;
    private Slider healthBarDelayed;
    private Slider manaBar;
    public HeroClasses enemyClass;
    public FSMGraph_SO fsm;
    public EnemyStats Stats;
    public NavMeshAgent agent;
    public bool disableUpdate = false;
    protected float _currentMana;
    protected float _maxMana;
    private HeroFlashDamage flashDamage;
    private HeroDrops drops;
    public bool isAttacking;
    protected bool playingAnim;
    private Coroutine delayedHealthCoroutine;
    /// <summary>
    /// Speed of the delayed health bar in bar fractions per second; 0.25 drains a full bar in 4
    /// seconds.
    /// </summary>
    private float delaySpeed = 0.25f;
    private bool _isKnockedBack;
    private bool _isSettedUp;
    public abstract void Attack(int attackNumber);
    public Character Player { get; set; }
    public Vector3 Position => transform.position;
    public Vector3 Forward => transform.forward;
    public Vector3 GetFlockingWaypoint() {
        // Without a flocking manager the enemy's own position is returned as the waypoint.
        if (flockingManager == null) return transform.position;
        return flockingManager.GetNextPosition(this);
    }
    public RoleFlockingController roleFlockingController { get; private set; }

    private void Awake() {
        agent = GetComponent<NavMeshAgent>();
        flashDamage = GetComponent<HeroFlashDamage>();
        // Both flocking components are added at runtime, one of each per Awake.
        flockingManager = gameObject.AddComponent<FlockingManager>();
        roleFlockingController = gameObject.AddComponent<RoleFlockingController>();
    }
    protected virtual void OnEnable() {
        // The first enable only sets the flag and returns. Full initialisation happens on each
        // enable after that, once SetupFromHeroData has supplied the references.
        if (!_isSettedUp) {
            _isSettedUp = true;
            return;
        }

        var hero = GetComponent<Hero>();
        if (hero == null) {
            Debug.LogWarning($"Enemy OnEnable: no Hero component found on {name}");
            return;
        }
        if (rb != null) {
            rb.isKinematic = false;
            // Y position is frozen so knockback impulses stay on the ground plane.
            rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        }
        
        if (healthBar != null)
            healthBar.SetActive(true);
        // A maxHealth of 0 falls back to 100 of 100 HP.
        if(hero.Stats.maxHealth == 0)
            Initialize(100, 100);
        else
            Initialize(hero.Stats.maxHealth, hero.Stats.health);
        InitializeHealthBars();
        _currentMana = hero.Stats.mana;
        _maxMana = hero.Stats.maxMana;
        UpdateManaBar();

        drops = hero.drops;
        if (fsm != null) {
            // The graph asset is cloned so each enemy holds its own FSM state rather than sharing
            // it.
            fsm = Instantiate(fsm);
            fsm.Initialize(this);
        }
        FindPlayerInRange();
        if (agent != null)
            agent.speed = Stats.speed;
        SubscribeEvents();
    }
    protected virtual void OnDisable() {
        UnsubscribeEvents();
    }
    private void Update() {
        // Regeneration is capped at _maxMana: at 5 mana per second and a 0.02-second frame, 0.1 is
        // added. This runs even when disableUpdate is set.
        _currentMana += Stats.manaPerSecond * Time.deltaTime;
        _currentMana = Mathf.Min(_currentMana, _maxMana);
        UpdateManaBar();
    }
    protected virtual void LateUpdate() {
        if (disableUpdate)
            return;
        if (!_isKnockedBack && !isStunned && !isAttacking) {
            // The FSM does not tick while knocked back, stunned or attacking; movement is stopped instead.
            fsm?.Tick();
        } else {
            StopMovement();
        }
    }

    public virtual void SetupFromHeroData(HeroDataSO heroData, FSMGraph_SO fsm, EnemyParametersLocator enemyParameters) {
        enemyClass = heroData.heroClass;
        Stats = heroData.enemyStats;
        this.fsm = fsm;
        AnimationParamNames = enemyParameters.AnimationParamNames;
        animator = enemyParameters.animator;
        weaponAnimController = enemyParameters.weaponAnimController;
        projectilePoint = enemyParameters.projectilePoint;
        healthBar = enemyParameters.healthBar;
        healthBarInstant = enemyParameters.healthBarInstant;
        healthBarDelayed = enemyParameters.healthBarDelayed;
        manaBar = enemyParameters.manaBar;
        rb = enemyParameters.rb;
        delaySpeed = enemyParameters.delaySpeed;
        if (agent != null)
            agent.speed = Stats.speed;
        // The weapon owner is set here, so enemyParameters.weapon must be assigned.
        enemyParameters.weapon.SetOwner(this);
        enemyParametersLocator = enemyParameters;
    }
    public void FinishedAttacking() {
        // Clearing the flag lets LateUpdate tick the FSM again.
        isAttacking = false;
    }
    public void SetBlock(bool isBlocking) {
        this.isBlocking = isBlocking;
        SetAnimatorBool(AnimationIndex.BlockBool, isBlocking);
    }
    public void Evade(bool toRight) {
        // EvadeInt codes: 1 is left, 2 is right, 3 is backwards (GoBackwards) and -1 is none
        // (StopEvading).
        SetAnimatorInt(AnimationIndex.EvadeInt, toRight ? 2 : 1);
    }
    public void GoBackwards() {
        SetAnimatorInt(AnimationIndex.EvadeInt, 3);
    }
    public void StopEvading() {
        SetAnimatorInt(AnimationIndex.EvadeInt, -1);
    }
    /// <summary>
    /// The offset is relative to the current position. The Walk bool is set even when the agent
    /// cannot path.
    /// </summary>
    public void MoveTo(Vector3 offset) {
        if (agent != null && agent.isActiveAndEnabled && agent.isOnNavMesh)
            agent.SetDestination(transform.position + offset);
        SetAnimatorBool(AnimationIndex.Walk, true);
    }
    public void StopMovement() {
        // With no active agent the method returns before the Walk bool and evade state are reset.
        if (agent?.isActiveAndEnabled != true) return;
        agent.ResetPath();
        StopEvading();
        SetAnimatorBool(AnimationIndex.Walk, false);
    }
    protected override void OnBlock() {
    }
    protected override void OnGotParried() {
        // A parry ends the current attack so the FSM resumes, and plays the hit reaction.
        isAttacking = false;
        PlayAnimation(AnimationIndex.HitTrigger);
    }
    protected virtual void SubscribeEvents() {
        // Knockback and the health handler both listen to OnDamage; all four handlers are removed
        // in OnDisable.
        Health.OnDeath += Death;
        Health.OnDamage += OnHealthChanged;
        Health.OnDamage += Knockback;
        Health.OnHeal += OnHealthChanged;
    }

    protected virtual void UnsubscribeEvents() {
        if (Health != null) {
            Health.OnDeath -= Death;
            Health.OnDamage -= OnHealthChanged;
            Health.OnDamage -= Knockback;
            Health.OnHeal -= OnHealthChanged;
        }
    }
    protected virtual void FindPlayerInRange() {
        Collider[] playersInRange = new Collider[2];
        // Only two colliders are read within 50 units on the Player layer. The first with a
        // Character becomes Player, and if none is found Player keeps its previous value.
        Physics.OverlapSphereNonAlloc(transform.position, 50f, playersInRange, LayerMask.GetMask("Player"));
        foreach (var hit in playersInRange) {
            if (hit != null && hit.TryGetComponent(out Character player)) {
                Player = player;
                return;
            }
        }
    }

    protected void FaceTarget(Vector3 targetPosition) {
        Vector3 targetDir = targetPosition - transform.position;
        targetDir.y = 0f;

        if (targetDir.sqrMagnitude <= 0f)
            return;

        transform.rotation = Quaternion.LookRotation(targetDir);
    }
    protected void UpdateManaBar() {
        // Skips a zero or negative maximum so the fill never divides by zero.
        if (manaBar == null || _maxMana <= 0f)
            return;

        manaBar.value = _currentMana / _maxMana;
    }
    protected void PlayAnimation(AnimationIndex index) {
        if (AnimationParamNames == null || (int)index >= AnimationParamNames.Count)
            return;
        string paramName = AnimationParamNames[(int)index];
        animator?.SetTrigger(paramName);
    }

    protected void SetAnimatorBool(AnimationIndex index, bool value) {
        if (AnimationParamNames == null || (int)index >= AnimationParamNames.Count)
            return;
        string paramName = AnimationParamNames[(int)index];
        animator?.SetBool(paramName, value);
    }
    protected void SetAnimatorInt(AnimationIndex index, int value) {
        if (AnimationParamNames == null || (int)index >= AnimationParamNames.Count)
            return;
        string paramName = AnimationParamNames[(int)index];
        animator?.SetInteger(paramName, value);
    }
    protected void PlaySkill() {
        // Casting a skill spends all current mana.
        _currentMana = 0f;
        UpdateManaBar();
    }
    private void Knockback(int before, int after) {
        // Knockback is skipped while a subclass is playing a protected animation, such as the
        // boss's blade spin.
        if (playingAnim) return;
        if (disableUpdate || Player == null)
            return;

        // The push points away from the player and is scaled by distance: a player 3 units away
        // gives an impulse of 6 before height is removed.
        Vector3 direction = (transform.position - Player.transform.position) * 2;
        direction.y = 0f;
        StartCoroutine(KnockbackCoroutine(direction));
    }

    private void InitializeHealthBars() {
        if (healthBarInstant == null || healthBarDelayed == null || Health == null)
            return;

        healthBarInstant.value = (float)Health.HP / Health.MaxHP;
        healthBarDelayed.value = (float)Health.HP / Health.MaxHP;
    }
    private IEnumerator KnockbackCoroutine(Vector3 force) {
        _isKnockedBack = true;

        // The agent is disabled so the rigidbody impulse can move the body during the 0.2-second
        // window.
        if (agent != null)
            agent.enabled = false;

        rb?.AddForce(force, ForceMode.Impulse);

        yield return new WaitForSeconds(0.2f);

        // Velocity is zeroed afterwards so the enemy does not keep sliding once the agent resumes.
        if (rb != null && !rb.isKinematic)
            rb.linearVelocity = Vector3.zero;
        if (agent != null)
            agent.enabled = true;

        _isKnockedBack = false;
    }

    private void OnHealthChanged(int before, int after) {
        if (before == after)
            return;
        if (before > after && isBlocking) {
            // A block refunds 90% of the hit: a drop from 100 to 60 is raised to 96, so only 4 is
            // lost.
            Health.SetHP(after + Mathf.RoundToInt((before - after) * 0.9f), false);
        } else if (before > after) {
            PlayAnimation(AnimationIndex.HitTrigger);

        }

        bool isDamage = after < before;

        // Drawn from the current HP, so a blocked hit shows the health left after the refund.
        float normalized = (float)Health.HP / Health.MaxHP;

        if (healthBarInstant != null)
            healthBarInstant.value = normalized;

        if (delayedHealthCoroutine != null)
            StopCoroutine(delayedHealthCoroutine);

        // Restarting replaces any running animation, so only one coroutine moves the delayed bar.
        delayedHealthCoroutine = StartCoroutine(AnimateDelayedHealthBar(normalized));
        // Mana per hit is gained on any change, heals included.
        _currentMana += Stats.manaPerHit;
        _currentMana = Mathf.Min(_currentMana, _maxMana);
        UpdateManaBar();

        flashDamage.FlashAnimation(!isDamage);
        if (isDamage) {
            Vector3 directionToAttacker = (Player.transform.position - transform.position).normalized;
            float minDmg = 5f;   // damage below this → minimal shake
            float maxDmg = 80f;  // damage at or above this → max shake
            // The shake uses the unrefunded loss, before minus after. 40 damage gives InverseLerp
            // 0.47, eased to about 0.63, so an impulse of about 1.69.
            float dmg = before - after;

            // Normalized 0–1 factor
            float factor = Mathf.InverseLerp(minDmg, maxDmg, dmg);
            factor = Mathf.Pow(factor, 0.6f); // Ease curve → small hits have subtle shake, big hits have big shake

            float impulseForce = Mathf.Lerp(0.3f, 2.5f, factor);

            // Camera shakes mostly backwards + slightly up
            Vector3 shakeDir = (-directionToAttacker * 0.6f) + (Vector3.up * 0.15f);

            ServiceLocator.Instance.AccessService<CameraShakeService>().GenerateImpulse(
                impulseForce,
                shakeDir.normalized,
                Unity.Cinemachine.CinemachineImpulseDefinition.ImpulseShapes.Recoil
            );
        }

    }
    private void OnManaChanged() {
        UpdateManaBar();
    }
    private IEnumerator AnimateDelayedHealthBar(float targetValue) {
        if (healthBarDelayed == null)
            yield break;

        // The bar moves delaySpeed per second toward the target: with 0.25, a drop from 1.0 to 0.5
        // takes 2 seconds.
        while (!Mathf.Approximately(healthBarDelayed.value, targetValue)) {
            healthBarDelayed.value = Mathf.MoveTowards(healthBarDelayed.value, targetValue, Time.deltaTime * delaySpeed);
            yield return null;
        }
    }
    private void Death() {
        // Rewards come from the drops read from the Hero on enable. The resource and level
        // services are each skipped when absent, and then the hero is removed from its group.
        ResourcesService resourcesService = ServiceLocator.Instance.AccessService<ResourcesService>();
        if (resourcesService != null) {
            resourcesService.AddSouls(drops.soulsOnDeath);
            resourcesService.AddHeroicSouls(drops.heroicSoulsOnDeath);
            resourcesService.AddGold(drops.goldOnDeath);
        }

        LevelService levelService = ServiceLocator.Instance.AccessService<LevelService>();
        if (levelService != null) {
            levelService.AddXp(drops.xpOnDeath);
        }
        ServiceLocator.Instance.AccessService<HeroGroupService>()?.RemoveHeroFromGroup(gameObject, true);
    }


}
