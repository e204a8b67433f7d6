/*
 * Drives the player character: input callbacks write move, sprint and action requests into fields,
 * and each frame moves and turns the CharacterController relative to the camera while spending and
 * regenerating stamina and mana. Light attacks chain through a list of actions, heavy input opens
 * a timed parry window, equipped skills turn the player to face a target before they fire, and the
 * berserk ultimate runs as a charge coroutine that shoves and damages enemies. Shared flags
 * (isPerformingAction, canCombo, isParrying, isInvulnerable) decide which of these may run, and
 * public hooks such as EnableCombo, FinishedParry and ResetFlags open and close those windows from
 * outside. Awake must run before OnEnable, because OnEnable restarts the animations and damage
 * flash that Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class Player : Character
{
    /// <summary>
    /// Blocks movement and dodging while true, and blocks attacks unless a combo window is open;
    /// cleared by ResetFlags and at the end of the berserk charge.
    /// </summary>
    [HideInInspector] public bool isPerformingAction = false;
    [HideInInspector] public PlayerAnimations animations;

    [SerializeField] private GameObject berserkWindVFXPrefab;
    /// <summary>
    /// The instance spawned by BerserkCharge; it is destroyed when the charge ends or the component
    /// is disabled.
    /// </summary>
    private GameObject activeBerserkVFX;

    [Header("Camera Settings")]
    [SerializeField] private PlayerCamera playerCamera;
    [SerializeField] private LockOnTarget lockAbility;
    private Vector2 moveInput;
    private float moveAmount;
    private Vector3 moveDirection;
    private bool isSprinting;
    /// <summary>
    /// Captured once in Awake; OnEnable and OnDisable both put the player back here, so re-enabling
    /// respawns at the starting point.
    /// </summary>
    private Vector3 originalPosition;
    private Quaternion originalRotation;

    [Header("Stats Settings")]
    [SerializeField] private Stats playerStats = new Stats();
    [SerializeField] private float staminaRollCost = 10;
    [SerializeField] private float staminaAttackCost = 15;
    [SerializeField] private float staminaSprintCost = 5;
    [HideInInspector] public Stats PlayerStats => playerStats;

    [Header("Movement Settings")]
    [SerializeField] private float walkingSpeed = 2f;
    [SerializeField] private float runningSpeed = 5f;
    [SerializeField] private float rotationSpeed = 30f;

    [Header("Weapon Settings")]
    [SerializeField] private Weapon weapon;
    [SerializeField] private List<AttackAction> lightAttackActions;
    [SerializeField] private List<AttackAction> parryAttackActions;
    private AttackAction currentLightAttack;
    private AttackAction currentParryAttack;
    /// <summary>
    /// Lets PerformNextAttack start a new attack during an action; each attack clears it, so one
    /// combo window admits one follow-up.
    /// </summary>
    private bool canCombo;

    private InputSystem_Actions inputs;
    private CharacterController characterController;
    private HeroFlashDamage flashDamage;

    /// <summary>
    /// Non-null while a parry window is running; PerformNextAttack starts a new parry only when it
    /// is null.
    /// </summary>
    private Coroutine parryRoutine;
    /// <summary>
    /// Set by SetPerformingSkill and must be set before PerformSkillEffect is called.
    /// </summary>
    private PlayAnimationSkill performingSkill;
    private Coroutine ultimateRoutine;

    private InventoryService inventory;
    /// <summary>
    /// While set, TakeDamage ignores all hits; held for the whole berserk charge.
    /// </summary>
    private bool isInvulnerable;

    private void Awake()
    {
        originalPosition = transform.position;
        originalRotation = transform.rotation;

        characterController = GetComponent<CharacterController>();
        animations = new PlayerAnimations(GetComponent<Animator>(), this);
        inventory = ServiceLocator.Instance.AccessService<InventoryService>();

        // The weapon takes its damage from the same stats object that Initialize receives.
        weapon.SetDamage(playerStats.damage);
        Initialize(playerStats);

        lockAbility.Init(transform);
        flashDamage = GetComponent<HeroFlashDamage>();

        // Renderer.material gives each renderer its own instance, so the flash touches only this
        // character; Contains skips a material already listed.
        var renderers = GetComponentsInChildren<Renderer>();
        var materials = new List<Material>();
        foreach (var r in renderers)
        {
            if (!materials.Contains(r.material)) materials.Add(r.material);
        }
        flashDamage.Setup(materials);
    }

    private void OnEnable()
    {
        transform.SetPositionAndRotation(originalPosition, originalRotation);

        // A fresh action set each enable; the callbacks below only write fields or call methods,
        // and Update reads those fields.
        inputs = new InputSystem_Actions();
        inputs.Player.Enable();

        inputs.Player.Roll.performed += _ => TryDodge();
        inputs.Player.LightAttack.performed += _ => PerformNextAttack(AttackType.Light);
        inputs.Player.HeavyAttack.performed += _ => PerformNextAttack(AttackType.Parry);
        inputs.Player.Move.performed += ctx => moveInput = ctx.ReadValue<Vector2>();
        inputs.Player.Move.canceled += _ => moveInput = Vector2.zero;
        inputs.Player.Sprint.performed += _ => isSprinting = true;
        inputs.Player.Sprint.canceled += _ => isSprinting = false;
        inputs.Player.Lock.performed += _ => lockAbility.LockOnCloseTarget();
        inputs.Player.Skill1.performed += _ => ActivateSkill("Skill1");
        inputs.Player.Skill2.performed += _ => ActivateSkill("Skill2");
        inputs.Player.Ultimate.performed += _ => ActivateSkill("Ultimate");

        // Respawn: heals a tenth of MaxHP (100 gives 10) and refills stamina.
        RegainStats();
        animations.Restart();
        flashDamage.Restart();

        // The death hook is attached only when a GameManager instance exists.
        if (GameManager.Instance != null)
        {
            Health.OnDeath += GameManager.Instance.OnRoundLost;
        }
    }

    private void OnDisable()
    {
        inputs.Player.Roll.performed -= _ => TryDodge();
        inputs.Player.LightAttack.performed -= _ => PerformNextAttack(AttackType.Light);
        inputs.Player.HeavyAttack.performed -= _ => PerformNextAttack(AttackType.Parry);
        inputs.Player.Move.performed -= ctx => moveInput = ctx.ReadValue<Vector2>();
        inputs.Player.Move.canceled -= _ => moveInput = Vector2.zero;
        inputs.Player.Sprint.performed -= _ => isSprinting = true;
        inputs.Player.Sprint.canceled -= _ => isSprinting = false;
        inputs.Player.Lock.performed -= _ => lockAbility.LockOnCloseTarget();
        inputs.Player.Skill1.performed -= _ => ActivateSkill("Skill1");
        inputs.Player.Skill2.performed -= _ => ActivateSkill("Skill2");
        inputs.Player.Ultimate.performed -= _ => ActivateSkill("Ultimate");

        inputs.Player.Disable();

        if (GameManager.Instance != null)
        {
            Health.OnDeath -= GameManager.Instance.OnRoundLost;
        }

        // Disabling stops a running charge or parry before it clears its own flags and effect.
        ultimateRoutine = null;
        isInvulnerable = false;
        parryRoutine = null;
        isParrying = false;
        if (activeBerserkVFX != null) Destroy(activeBerserkVFX);

        transform.SetPositionAndRotation(originalPosition, originalRotation);
    }

    private void RegainStats()
    {
        Health.Heal(Health.MaxHP / 10);
        playerStats.ResetStamina();
    }

    private void Update()
    {
        UpdateMoveAmount();
        HandleMovement();
        animations.Update();
    }

    private void LateUpdate()
    {
        // Stamina regenerates only while sprint is not held, even when the player is standing
        // still; mana always regenerates.
        if (!isSprinting) playerStats.RegenerateStamina();
        playerStats.RegenerateMana();

        // Runs after Update's movement, so lock-on tracking and parry facing use this frame's
        // final position.
        if (lockAbility.IsTargeting())
            lockAbility.Tick();

        if (isParrying && lockAbility.IsTargeting())
            lockAbility.LookAtTarget();
    }

    private void UpdateMoveAmount()
    {
        // Any non-zero input becomes a fixed step: 0.5 to walk or 1 to sprint. For example, input
        // (0.3, 0.2) sums to 0.5 and then becomes 0.5, or 1 if sprint is held.
        moveAmount = Mathf.Clamp01(Mathf.Abs(moveInput.y) + Mathf.Abs(moveInput.x));
        if (moveAmount > 0f) moveAmount = isSprinting ? 1f : 0.5f;
    }

    private void HandleMovement()
    {
        // During actions the player does not move or turn, and the animator blends to idle.
        if (isPerformingAction)
        {
            animations.SetMovement(0f);
            return;
        }

        // Camera-relative direction, flattened to the ground so that moving never climbs.
        moveDirection = playerCamera.transform.forward * moveInput.y;
        moveDirection += playerCamera.transform.right * moveInput.x;
        moveDirection.Normalize();
        moveDirection.y = 0f;

        // Sprinting needs more stamina than this frame's cost, which is per second scaled by
        // deltaTime (5 per second at 60 fps is about 0.083 per frame). A sprint without enough
        // stamina falls through to walking, because 1 is also at least 0.5.
        if (playerStats.Stamina > staminaSprintCost * Time.deltaTime && moveAmount > 0.5f)
        {
            characterController.Move(moveDirection * runningSpeed * Time.deltaTime);
            animations.SetMovement(1f);
            playerStats.UseStamina(staminaSprintCost * Time.deltaTime);
        }
        else if (moveAmount >= 0.5f)
        {
            characterController.Move(moveDirection * walkingSpeed * Time.deltaTime);
            animations.SetMovement(0.5f);
        }
        else
        {
            animations.SetMovement(0f);
        }

        // Turning happens only on frames that reach this point, never during an action.
        HandleRotation();
    }

    private void HandleRotation()
    {
        // With no input the direction is zero, and LookRotation needs a non-zero vector, so the
        // facing is kept.
        if (moveDirection != Vector3.zero)
        {
            var targetRotation = Quaternion.LookRotation(moveDirection);
            // Slerp clamps its factor: 30 × deltaTime is 0.5 at 60 fps, closing half the remaining
            // angle each frame, and at 30 fps or slower it snaps at once.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
    }

    private void TryDodge()
    {
        if (isPerformingAction) return;
        // A dodge needs at least the roll cost (10 by default); having exactly 10 is enough.
        if (playerStats.Stamina < staminaRollCost) return;

        Vector3 rollDir;
        // Rolls toward the pushed direction, or straight ahead when there is no input.
        if (moveInput != Vector2.zero)
        {
            rollDir = playerCamera.transform.forward * moveInput.y + playerCamera.transform.right * moveInput.x;
        }
        else
        {
            rollDir = transform.forward;
        }

        rollDir.y = 0f;
        rollDir.Normalize();

        transform.rotation = Quaternion.LookRotation(rollDir);

        animations.PlayTargetActionAnimation("Roll", true, true);
        playerStats.UseStamina(staminaRollCost);
    }

    public void PerformNextAttack(AttackType attackType)
    {
        // An attack needs either no action running or an open combo window, plus stamina of at
        // least the attack cost; the check applies to parry too, though only light attacks spend
        // stamina.
        if ((isPerformingAction && !canCombo) || playerStats.Stamina < staminaAttackCost) return;
        canCombo = false;
        animations.DisableRootMotion();

        if (!lockAbility.IsTargeting())
        {
            Vector3 dir;
            if (moveInput != Vector2.zero)
            {
                dir = playerCamera.transform.forward * moveInput.y + playerCamera.transform.right * moveInput.x;
                dir.y = 0f;
                dir.Normalize();
                transform.rotation = Quaternion.LookRotation(dir);
            }

            // Uses the forward set just above, so the cone searches the direction the player
            // pushed; an enemy found there overrides that facing.
            var enemy = lockAbility.OverlapCone(transform.position, transform.forward);
            if (enemy != null)
            {
                dir = enemy.transform.position - transform.position;
                dir.y = 0f;
                dir.Normalize();
                transform.rotation = Quaternion.LookRotation(dir);
            }
        }
        else
        {
            lockAbility.LookAtTarget();
        }

        switch (attackType)
        {
            case AttackType.Light:
                // Chains through the list: the first attack is index 0, and each later one is the
                // entry after the current, wrapping. With 3 attacks and the current at index 2, (2
                // + 1) % 3 = 0. If the returned action is null or not in the list, IndexOf gives
                // -1 and the chain restarts at index 0.
                if (currentLightAttack == null)
                {
                    currentLightAttack = lightAttackActions[0].AttemptToPerformAction(this);
                }
                else
                {
                    var index = (lightAttackActions.IndexOf(currentLightAttack) + 1) % lightAttackActions.Count;
                    currentLightAttack = lightAttackActions[index].AttemptToPerformAction(this);
                }
                // Stamina is charged for every light input that passes the gate.
                playerStats.UseStamina(staminaAttackCost);
                break;

            case AttackType.Parry:
                // Heavy input only opens a parry window and spends no stamina.
                if (parryRoutine is null) parryRoutine = StartCoroutine(Parry());
                break;
        }
    }

    /// <summary>
    /// Opens a parry window: isParrying stays true for 0.2 s, and if no hit has started a parry
    /// action by then, the window closes. Otherwise it waits for FinishedParry, then clears the
    /// routine and the parry action so that a later parry can begin.
    /// </summary>
    private IEnumerator Parry()
    {
        // The first step runs inside StartCoroutine before its return value is stored, so a start
        // from PerformNextAttack still sees null here.
        if (parryRoutine != null) yield break;

        isParrying = true;

        yield return new WaitForSeconds(0.2f);

        if (currentParryAttack is null)
        {
            isParrying = false;
            parryRoutine = null;
            yield break;
        }
        else
        {
            yield return new WaitUntil(() => !isParrying);
        }

        parryRoutine = null;
        currentParryAttack = null;
    }

    /// <summary>
    /// Invulnerability ignores hits. While parrying, the first hit starts the parry counter and
    /// deals no damage, and later hits in the same window do nothing. Any other hit deals damage,
    /// flashes the materials and shakes the camera.
    /// </summary>
    public override void TakeDamage(int damage, Vector3 attackerLocation)
    {
        if (isInvulnerable)
        {
            return;
        }

        if (isParrying)
        {
            if (currentParryAttack is null)
            {
                currentParryAttack = parryAttackActions[0].AttemptToPerformAction(this);
            }
        }
        else
        {
            base.TakeDamage(damage, attackerLocation);
            flashDamage.FlashAnimation(false);

            Vector3 knockDir = (attackerLocation - transform.position).normalized;
            float minDamage = 5f;
            float maxDamage = 80f;
            // InverseLerp clamps to 0–1, so damage of 5 or less shakes at 0.3 and damage of 80 or
            // more at 2.5. With damage 40, 35/75 ≈ 0.47, raised to 0.6 gives ≈ 0.63, for a shake
            // of ≈ 1.69. The exponent below 1 makes mid-sized hits shake harder than a straight
            // line would.
            float damageFactor = Mathf.InverseLerp(minDamage, maxDamage, damage);
            damageFactor = Mathf.Pow(damageFactor, 0.6f);
            float shakeForce = Mathf.Lerp(0.3f, 2.5f, damageFactor);
            // knockDir points toward the attacker, so the recoil impulse pushes away from it.
            ServiceLocator.Instance.AccessService<CameraShakeService>()
                .GenerateImpulse(shakeForce, -knockDir, CinemachineImpulseDefinition.ImpulseShapes.Recoil);
        }
    }

    /// <summary>
    /// Public hooks that toggle the combo window, end the parry wait in Parry, and switch the
    /// weapon's hit state.
    /// </summary>
    public void EnableCombo() => canCombo = true;
    public void DisableCombo() => canCombo = false;
    public void FinishedParry() => isParrying = false;
    public void EnableWeapon() => weapon.EnableWeapon();
    public void DisableWeapon() => weapon.DisableWeapon();

    /// <summary>
    /// Time.timeScale is global: every deltaTime-based motion and wait, including the charge and
    /// parry timers, slows to a fifth until RestoreTime runs.
    /// </summary>
    public void SlowTime() => Time.timeScale = 0.2f;
    public void RestoreTime() => Time.timeScale = 1f;

    /// <summary>
    /// Ends the current action and resets both attack chains, so the next light attack starts at
    /// index 0 and the next parry hit can start a new counter.
    /// </summary>
    public void ResetFlags()
    {
        isPerformingAction = false;
        currentLightAttack = null;
        currentParryAttack = null;
    }

    public void SetPerformingSkill(PlayAnimationSkill skill) => performingSkill = skill;
    public void PerformSkillEffect() => performingSkill.PerformSkillEffect();

    /// <summary>
    /// Starts only when no charge or its trailing one-second wait is running, because
    /// ultimateRoutine is cleared only after that wait.
    /// </summary>
    public void StartBerserk()
    {
        if (ultimateRoutine == null)
        {
            GetComponent<SFXPlayer>().PlayClip(8);
            // Set first: a charge that stops at once clears it before StartCoroutine returns.
            isInvulnerable = true;
            ultimateRoutine = StartCoroutine(BerserkCharge());
        }
    }

    private void ActivateSkill(string slotName)
    {
        // Only a slot with something equipped starts the face-then-activate coroutine.
        var slot = inventory.GetSlot(slotName);
        if (slot.equipableComponent != null)
        {
            var skill = slot.equipableComponent as BaseSkill;
            StartCoroutine(FaceThenActivateCoroutine(skill));
        }
    }

    /// <summary>
    /// Turns toward the lock-on target, or else toward the flattened camera forward, over the
    /// duration, then activates the skill. At 60 fps with 0.12 s, t grows by about 0.14 per frame,
    /// so the turn takes about 8 frames. The Max guard keeps a zero duration from dividing by zero,
    /// and with neither lock-on nor camera the skill fires at once.
    /// </summary>
    private IEnumerator FaceThenActivateCoroutine(BaseSkill skill, float duration = 0.12f)
    {
        Quaternion targetRot;
        if (lockAbility != null && lockAbility.IsTargeting())
        {
            targetRot = lockAbility.GetTargetRotation();
        }
        else if (playerCamera != null)
        {
            targetRot = Quaternion.LookRotation(new Vector3(playerCamera.transform.forward.x, 0f, playerCamera.transform.forward.z));
        }
        else
        {
            skill.Activate();
            yield break;
        }

        Quaternion startRot = transform.rotation;
        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / Mathf.Max(0.0001f, duration);
            transform.rotation = Quaternion.Slerp(startRot, targetRot, t);
            yield return null;
        }

        skill.Activate();
    }

    /// <summary>
    /// Dashes along the facing held at the start for up to 2 s at 12 units per second (at most 24
    /// units), ending early at a Room-layer wall within 1.5 units ahead. Each enemy caught in the
    /// sphere ahead takes impact damage once and is pushed every frame it stays inside. Afterwards
    /// every touched enemy gets control back, inputs and flags are restored, and a one-second wait
    /// follows before another charge is allowed.
    /// </summary>
    private IEnumerator BerserkCharge()
    {
        const float chargeSpeed = 12f;
        const float chargeDuration = 2f;
        const float radius = 1.2f;
        const int impactDamage = 40;
        const int wallBonusDamage = 40;
        const float pushForce = 18f;

        var t = 0f;
        var direction = transform.forward;

        if (activeBerserkVFX == null)
        {
            activeBerserkVFX = Instantiate(berserkWindVFXPrefab, transform);
            activeBerserkVFX.transform.localPosition = Vector3.zero;
            activeBerserkVFX.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }

        // Turns off the whole action set, so no movement, attack or skill input arrives
        // mid-charge.
        inputs.Disable();
        isPerformingAction = true;

        // Keys are the enemies touched this charge; a value turns true once that enemy has taken
        // the wall bonus, so each enemy is paid the impact and the wall bonus at most once per
        // charge.
        var pushedEnemies = new Dictionary<Enemy, bool>();

        while (t < chargeDuration)
        {
            t += Time.deltaTime;

            // Raycast returns the nearest hit, so only a Room collider that is the first thing
            // ahead stops the charge.
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, direction, out var wallHit, 1.5f) &&
                wallHit.collider.gameObject.layer == LayerMask.NameToLayer("Room"))
            {
                break;
            }

            characterController.Move(direction * chargeSpeed * Time.deltaTime);
            transform.rotation = Quaternion.LookRotation(direction);

            // A sphere of radius 1.2 centred 0.8 ahead of the player catches colliders on the
            // layer named Hero.
            var hits = Physics.OverlapSphere(transform.position + transform.forward * 0.8f, radius, LayerMask.GetMask("Hero"));
            var enemiesInSphere = new HashSet<Enemy>();

            foreach (var hit in hits)
            {
                if (hit.TryGetComponent<Enemy>(out var enemy))
                {
                    enemiesInSphere.Add(enemy);

                    if (!pushedEnemies.ContainsKey(enemy))
                    {
                        pushedEnemies.Add(enemy, false);
                        enemy.TakeDamage(impactDamage, transform.position);
                    }

                    PushEnemy(enemy, direction, pushForce, wallBonusDamage, ref pushedEnemies);
                }
            }

            // Enemies that have left the sphere resume their own update, get their agent back only
            // if it is on the NavMesh, and return to a kinematic body; this repeats every frame
            // for each of them.
            foreach (var kv in pushedEnemies)
            {
                var enemy = kv.Key;
                if (enemy == null) continue;
                if (!enemiesInSphere.Contains(enemy))
                {
                    enemy.disableUpdate = false;

                    if (enemy.agent != null)
                    {
                        if (enemy.agent.isOnNavMesh) enemy.agent.enabled = true;
                        else enemy.agent.enabled = false;
                    }

                    if (enemy.rb != null) enemy.rb.isKinematic = true;
                }
            }

            yield return null;
        }

        // After the loop every touched enemy still alive is handed back, including those still
        // inside the sphere.
        foreach (var kv in pushedEnemies)
        {
            var enemy = kv.Key;
            if (enemy == null) continue;
            RestoreEnemyState(enemy);
        }

        if (activeBerserkVFX != null)
        {
            Destroy(activeBerserkVFX);
            activeBerserkVFX = null;
        }

        animations.BerserkFinished();
        inputs.Enable();
        isPerformingAction = false;
        isInvulnerable = false;

        // A one-second wait after the flags are cleared acts as the charge's cooldown.
        yield return new WaitForSeconds(1f);
        ultimateRoutine = null;
    }

    /// <summary>
    /// Hands an enemy back to its own update and agent. If the agent is off the NavMesh, it is
    /// warped to the nearest NavMesh point within 2 units; when none is found there, it stays where
    /// it is.
    /// </summary>
    private void RestoreEnemyState(Enemy enemy)
    {
        if (enemy == null) return;

        enemy.disableUpdate = false;

        if (enemy.rb != null)
        {
            enemy.rb.isKinematic = true;
        }

        if (enemy.agent != null)
        {
            if (!enemy.agent.enabled) enemy.agent.enabled = true;

            if (!enemy.agent.isOnNavMesh)
            {
                if (UnityEngine.AI.NavMesh.SamplePosition(enemy.transform.position, out var hit, 2f, UnityEngine.AI.NavMesh.AllAreas))
                {
                    enemy.agent.Warp(hit.position);
                }
            }
        }
    }

    /// <summary>
    /// Takes the enemy off its own update and agent and makes its body dynamic with continuous
    /// collision, so the high velocity does not pass through walls. A horizontal speed of 18 moves
    /// the enemy ahead of the 12-unit charge. The indexer needs the enemy already present in the
    /// dictionary, which the charge loop ensures before calling.
    /// </summary>
    private void PushEnemy(Enemy enemy, Vector3 direction, float pushForce, int wallBonusDamage, ref Dictionary<Enemy, bool> pushedEnemies)
    {
        enemy.disableUpdate = true;
        enemy.agent.enabled = false;
        enemy.rb.isKinematic = false;
        enemy.rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        direction.y = 0;
        direction.Normalize();
        enemy.rb.linearVelocity = direction * pushForce;

        // The wall bonus is paid once, when a Room surface lies within 2 units ahead of the enemy.
        if (Physics.Raycast(enemy.transform.position, direction, out var hit, 2f, LayerMask.GetMask("Room")) && !pushedEnemies[enemy])
        {
            pushedEnemies[enemy] = true;
            enemy.TakeDamage(wallBonusDamage, transform.position);
        }

        var enemyPos = enemy.transform.position;
        // An enemy within 1.5 units of a Room collider is nudged 0.3 units away from the player
        // each frame.
        if (Physics.CheckSphere(enemyPos, 1.5f, LayerMask.GetMask("Room")))
        {
            var awayFromPlayer = (enemyPos - transform.position).normalized;
            awayFromPlayer.y = 0f;
            enemy.transform.position += awayFromPlayer * 0.3f;
        }
    }

    /// <summary>
    /// The player does nothing when blocked or parried.
    /// </summary>
    protected override void OnBlock() { }
    protected override void OnGotParried() { }
}
