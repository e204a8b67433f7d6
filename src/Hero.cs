/*
 * Runs a generated hero in the combat simulation. It scales stats by round, walks a NavMeshAgent
 * to a destination in a coroutine that hops across gaps between Floor platforms, and tracks health
 * and mana, raising the change callbacks after each edit. The walk coroutine, PerformJump and
 * IsPathFinished share the _isJumping flag: while it is set, new destinations are refused and the
 * path never counts as finished. Damage paths award hit mana and call Death at zero health, which
 * pays the drops into the services once. PlayAttackAnimation picks an animation by class, then
 * either launches a projectile and waits out its flight or waits for the swing to end.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class Hero : MonoBehaviour, ICombatSimulable
{
    [SerializeField] private DialogSO deathDialog;

    [SerializeField] private Animator animator;
    [SerializeField] private GameObject simulationCanvas;
    [SerializeField] private Transform statsPanel;
    [SerializeField] private GameObject damagePrefab;
    [SerializeField] private Transform projectilePoint;

    [Header("Mana")]
    [SerializeField] private float manaPerSecond;
    [SerializeField] private float manaPerHit;
    [SerializeField] private float manaPerAttack;

    private NavMeshAgent agent;
    private Coroutine destinationCoroutine;
    private HeroFlashDamage flashDamage;
    private SimulableStats stats;
    [HideInInspector] public HeroDrops drops;

    [HideInInspector] public HeroClasses heroClass;
    [HideInInspector] public GameObject simulationProjectilePrefab;

    private bool _isDead;
    private bool _isJumping;
    private bool _canGainMana;

    private Action _onHealthModified;
    private Action _onManaModified;

    public bool IsDead => _isDead;
    public bool Jumping => _isJumping;

    public SimulableStats Stats { get => stats; set => stats = value; }
    public Vector3 Position => transform.position;
    public float AttackRange => stats.attackRange;
    public float DetectionRange => stats.detectionRange;
    public Action OnHealthModified { get => _onHealthModified; set => _onHealthModified = value; }
    public Action OnManaModified { get => _onManaModified; set => _onManaModified = value; }
    public HeroClasses Class => heroClass;
    public bool CanGainMana { get => _canGainMana; set => _canGainMana = value; }

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        if (agent != null)
            agent.avoidancePriority = Random.Range(1, 99);
        flashDamage = GetComponent<HeroFlashDamage>();
    }

    private void OnDisable()
    {
        if (simulationCanvas != null)
            simulationCanvas.SetActive(false);
    }

    public void SetValues(HeroDataSO data)
    {
        // Each round past the first adds 5 percent. On round 3 the multiplier is 1.1, so 47 health
        // becomes CeilToInt(51.7) = 52.
        float statMultiplier = 1 + 0.05f * (GameManager.Instance.CurrentRound - 1);

        stats = data.heroStats;
        // Every value is rounded up, so from round 2 on any positive stat grows by at least one;
        // 10 becomes CeilToInt(10.5) = 11.
        stats.health = Mathf.CeilToInt(stats.health * statMultiplier);
        stats.maxHealth = Mathf.CeilToInt(stats.maxHealth * statMultiplier);
        stats.speed = Mathf.CeilToInt(stats.speed * statMultiplier);
        stats.damage = Mathf.CeilToInt(stats.damage * statMultiplier);
        stats.defense = Mathf.CeilToInt(stats.defense * statMultiplier);
        drops = data.heroDrops;
    }

    public void SetDestination(Vector3 position)
    {
        if (agent == null || _isJumping) return;

        // The stopping distance is reset on every call, and IsPathFinished compares the remaining
        // distance against it.
        agent.stoppingDistance = 0.5f;
        // The earlier walk is stopped so that it cannot reissue its old destination after a jump.
        if (destinationCoroutine != null)
            StopCoroutine(destinationCoroutine);
        destinationCoroutine = StartCoroutine(SetDestinationCoroutine(position));
    }

    private IEnumerator SetDestinationCoroutine(Vector3 position)
    {
        // The height difference is dropped so the hero only turns around the vertical axis and
        // never tilts toward a target above or below it.
        Vector3 dir = position - transform.position;
        dir.y = 0f;
        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }

        // The agent is disabled after each arrival and by StopMoving, so it must be re-enabled
        // before it can take a destination.
        agent.enabled = true;
        agent.isStopped = false;

        agent.SetDestination(position);

        // Each frame the hero checks for a gap ahead while walking, because IsPathFinished keeps
        // the loop alive while a reachable platform lies beyond an edge.
        while (!IsPathFinished())
        {
            if (ShouldJumpToNextPlatform())
            {
                yield return PerformJump();
                // PerformJump moved the hero by hand, so the destination is issued again to plan a
                // fresh path from the landing spot.
                agent.SetDestination(position);
            }

            yield return null;
        }

        // Disabling the agent makes IsPathFinished report true, which turns off the Moving
        // animation in Update.
        agent.enabled = false;
    }

    private bool ShouldJumpToNextPlatform()
    {
        if (_isJumping) return false;

        // The check casts straight down from a point 2 units up and 1 unit ahead. If no Floor
        // collider lies within 30 units below, the ground ahead has ended.
        float forwardDistance = 1f;
        float rayLength = 30f;

        Vector3 baseRayOrigin = transform.position + (Vector3.up * 2f);
        Vector3 forwardCheck = transform.forward;
        Vector3 forwardRayOrigin = baseRayOrigin + (forwardCheck * forwardDistance);

        bool foundPlatform = Physics.Raycast(forwardRayOrigin, Vector3.down, rayLength, LayerMask.GetMask("Floor"));

        return !foundPlatform;
    }

    private IEnumerator PerformJump()
    {
        _isJumping = true;

        // The agent is stopped and disabled so it does not fight the position writes made by hand
        // during the arc.
        agent.isStopped = true;
        agent.enabled = false;

        Vector3 start = transform.position;
        Vector3 jumpTarget = FindNextPlatformJumpTarget();

        // FindNextPlatformJumpTarget returns the current position when it finds no landing spot.
        // In that case the agent is restored and the jump is abandoned.
        if (jumpTarget == transform.position)
        {
            agent.enabled = true;
            agent.isStopped = false;
            _isJumping = false;
            yield break;
        }

        float jumpDuration = 0.5f;
        float elapsed = 0f;

        // Over 0.5 s the hero moves linearly from start to target and rises on a sine arc peaking
        // at 1.5 units. At t = 0.25 the lift is sin(π/4) × 1.5 ≈ 1.06.
        while (elapsed < jumpDuration)
        {
            float t = elapsed / jumpDuration;
            float height = Mathf.Sin(t * Mathf.PI) * 1.5f;

            Vector3 dirToTarget = jumpTarget - transform.position;
            dirToTarget.y = 0f;
            if (dirToTarget.sqrMagnitude > 0.001f)
            {
                transform.rotation = Quaternion.LookRotation(dirToTarget);
            }

            transform.position = Vector3.Lerp(start, jumpTarget, t) + Vector3.up * height;
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop stops with t just under 1, so the hero is snapped onto the target to remove the
        // leftover gap and height.
        transform.position = jumpTarget;
        yield return null;

        // The agent is switched back on one frame after the landing snap, and only then is the
        // jump flag cleared.
        agent.enabled = true;
        agent.isStopped = false;

        _isJumping = false;
    }

    private Vector3 FindNextPlatformJumpTarget()
    {
        Vector3 forward = transform.forward;
        Vector3 rayBase = transform.position + Vector3.up * 1f;

        // Probes run from 1 to 20 units ahead in 0.5 steps, 39 in all. Each is a 10-unit downward
        // ray starting 6 units above the hero's position, so it reaches 4 units below it.
        float maxStepDistance = 20f;
        float stepSize = 0.5f;
        float currentDistance = 1f;

        while (currentDistance <= maxStepDistance)
        {
            Vector3 rayOrigin = rayBase + forward * currentDistance + Vector3.up * 5f;

            if (Physics.Raycast(rayOrigin, Vector3.down, out RaycastHit hit, 10f, LayerMask.GetMask("Floor")))
            {
                Vector3 horizontalPos = new Vector3(hit.point.x, 0f, hit.point.z);
                Vector3 currentPos = new Vector3(transform.position.x, 0f, transform.position.z);
                float horizontalDistance = Vector3.Distance(horizontalPos, currentPos);

                // Hits within 1 unit horizontally are skipped so the hero does not jump in place.
                // A hit also needs NavMesh within 1 unit to serve as a landing spot.
                if (horizontalDistance > 1f && NavMesh.SamplePosition(hit.point, out NavMeshHit navHit, 1f, NavMesh.AllAreas))
                {
                    if (!IsPositionOccupied(navHit.position))
                    {
                        return navHit.position;
                    }
                }
            }

            currentDistance += stepSize;
        }

        // Returning the current position means no target was found; callers compare against it.
        return transform.position;
    }

    private bool IsPositionOccupied(Vector3 position, float radius = 0.5f)
    {
        // Only colliders on the hero's own layer count, so other heroes block a landing spot while
        // colliders on other layers do not.
        Collider[] hits = Physics.OverlapSphere(position, radius, 1 << gameObject.layer);
        return hits.Length > 0;
    }

    /// <summary>
    /// Reports unfinished while jumping or while a gap with a platform beyond it lies ahead even if
    /// the agent has arrived, so the walk loop keeps running and can trigger the jump.
    /// </summary>
    public bool IsPathFinished()
    {
        if (_isJumping) return false;

        // A missing or disabled agent means no walk is under way, as after arrival or StopMoving.
        if (agent == null || !agent.isActiveAndEnabled) return true;

        // While the path is still being computed, remainingDistance is not yet meaningful, so the
        // walk counts as unfinished.
        if (agent.pathPending) return false;

        // The extra 0.05 lets the agent count as arrived when it settles just outside the stopping
        // distance.
        if (agent.remainingDistance > agent.stoppingDistance + 0.05f)
            return false;

        if (ShouldJumpToNextPlatform() && FindNextPlatformJumpTarget() != transform.position)
            return false;

        return true;
    }
    /// <summary>
    /// Health is subtracted without clamping and can go below zero. A zero or negative amount still
    /// raises OnHealthModified but grants no mana, flash or icon.
    /// </summary>
    public void Damage(int amount)
    {
        stats.health -= amount;

        _onHealthModified?.Invoke();

        if (amount > 0)
        {
            // With manaPerHit 10 and 95 of 100 mana, mana becomes 100.
            stats.mana = Mathf.Clamp(stats.mana + manaPerHit, 0f, stats.maxMana);
            OnManaModified?.Invoke();

            flashDamage.FlashAnimation();
            GameObject damageIcon = Instantiate(damagePrefab, statsPanel);
            damageIcon.GetComponent<DamageIcon>().SetDamage(amount);
        }

        // Repeated lethal hits all call Death, which pays out only the first time because of
        // _isDead.
        if (stats.health <= 0)
        {
            Death();
        }
    }

    public void Heal(int amount)
    {
        // With 90 of 100 health, healing 30 leaves 100 health, while the icon still shows 30.
        stats.health = Mathf.Clamp(stats.health + amount, 0, stats.maxHealth);

        OnHealthModified?.Invoke();

        // The flash uses the secondary color to set healing apart from damage.
        flashDamage.FlashAnimation(true);
        GameObject damageIcon = Instantiate(damagePrefab, statsPanel);
        damageIcon.GetComponent<DamageIcon>().SetHeal(amount);
    }

    /// <summary>
    /// This path matches Damage except that it plays no flash.
    /// </summary>
    public void DamageNoReaction(int amount)
    {
        stats.health -= amount;
        OnHealthModified?.Invoke();

        if (amount > 0)
        {
            stats.mana = Mathf.Clamp(stats.mana + manaPerHit, 0f, stats.maxMana);
            OnManaModified?.Invoke();

            GameObject damageIcon = Instantiate(damagePrefab, statsPanel);
            damageIcon.GetComponent<DamageIcon>().SetDamage(amount);
        }

        if (stats.health <= 0)
        {
            Death();
        }
    }

    public void Death()
    {
        // Comparing this to null uses Unity's overloaded equality, so a destroyed hero is skipped
        // as well. _isDead limits the payout to a single time.
        if (this == null || _isDead) return;

        var resourceService = ServiceLocator.Instance.AccessService<ResourcesService>();
        if (resourceService != null)
        {
            resourceService.AddSouls(drops.soulsOnDeath);
            resourceService.AddHeroicSouls(drops.heroicSoulsOnDeath);
            resourceService.AddGold(drops.goldOnDeath);
        }

        var levelService = ServiceLocator.Instance.AccessService<LevelService>();
        if (levelService != null)
        {
            levelService.AddXp(drops.xpOnDeath);
        }

        var heroGroupService = ServiceLocator.Instance.AccessService<HeroGroupService>();
        if (heroGroupService != null)
        {
            heroGroupService.RemoveHeroFromGroup(gameObject, false);
        }

        // The death dialog is queued for after the round only when the current wave has a dialog
        // of its own.
        if (deathDialog != null && ServiceLocator.Instance.AccessService<GuildService>().CurrentWave.dialog != null)
            GameManager.Instance.afterRoundDialog = deathDialog;

        _isDead = true;
    }

    private void Update()
    {
        if (animator != null)
        {
            // Moving follows IsPathFinished, so it stays on through jumps and while a gap is
            // pending ahead.
            animator.SetBool("Moving", !IsPathFinished());
            animator.SetBool("Jumping", _isJumping);
        }

        if (_canGainMana)
        {
            // With manaPerSecond 5 at 60 frames per second, each frame adds about 0.083.
            // OnManaModified fires every frame while mana gain is on, even when mana is already
            // full.
            stats.mana = Mathf.Clamp(stats.mana + (manaPerSecond * Time.deltaTime), 0f, stats.maxMana);
            OnManaModified?.Invoke();
        }
    }

    public void StopMoving()
    {
        // The walk coroutine is not stopped here. Once the agent is disabled, IsPathFinished
        // reports true and the coroutine's loop ends by itself.
        if (agent.isActiveAndEnabled)
        {
            agent.isStopped = true;
            agent.ResetPath();
            agent.velocity = Vector3.zero;
            agent.enabled = false;
        }
    }

    public IEnumerator PlayAttackAnimation(ICombatSimulable target)
    {
        if (target == null) yield break;

        Vector3 pos = target.Position;
        Vector3 dir = pos - transform.position;
        dir.y = 0f;
        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }
        // Bow and magic classes, and a Cleric aiming at another Hero, fire a projectile 0.2 s
        // after the animation starts. All other cases swing and wait for the animation to finish.
        float delay = 0f;
        bool needsProjectile = false;

        string anim;
        if (heroClass == HeroClasses.Archer || heroClass == HeroClasses.Hunter)
        {
            anim = "Bow Attack";
            delay = 0.2f;
            needsProjectile = true;
        }
        else if (heroClass == HeroClasses.Mage || heroClass == HeroClasses.Warlock)
        {
            anim = "Magic Attack";
            delay = 0.2f;
            needsProjectile = true;
        }
        else if (heroClass == HeroClasses.Cleric)
        {
            if (target is Hero)
            {
                anim = "Magic Attack";
                delay = 0.2f;
                needsProjectile = true;
            }
            else
                anim = "Sword Attack";
        }
        else
            anim = "Sword Attack";

        animator.Play(anim);

        // Attack mana is granted when the animation starts, before any hit lands.
        stats.mana = Mathf.Clamp(stats.mana + manaPerAttack, 0f, stats.maxMana);
        OnManaModified?.Invoke();

        yield return new WaitForSeconds(delay);

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (needsProjectile)
        {
            // The position is refreshed only when the target is a MonoBehaviour that still exists.
            // Otherwise the position captured before the delay is used.
            if ((target as MonoBehaviour) != null)
                pos = target.Position;

            Vector3 dirToTarget = (pos - projectilePoint.position).normalized;
            GameObject projectile = Instantiate(simulationProjectilePrefab, projectilePoint.position, Quaternion.LookRotation(dirToTarget));

            // At the fixed speed of 10, a target 15 units away gives 1.5 s. That time goes to the
            // projectile and is waited out, so the coroutine ends with the flight.
            float distance = Vector3.Distance(projectilePoint.position, pos);
            float speed = 10f;
            float travelTime = distance / speed;

            projectile.GetComponent<SimulationProjectileController>().Launch(target, travelTime);

            yield return new WaitForSeconds(travelTime);
        }
        else
        {
            // The loop polls once per frame until layer 0 leaves the attack state, then adds a
            // 0.25 s pause. If the animator is gone, polling stops at once.
            do
            {
                if (animator == null || animator.gameObject == null)
                    break;

                stateInfo = animator.GetCurrentAnimatorStateInfo(0);

                yield return null;
            } while (stateInfo.IsName(anim));

            yield return new WaitForSeconds(0.25f);
        }
    }

    public void PlaySkill(ICombatSimulable target)
    {
        // Using the skill here only empties mana; the target is not used.
        stats.mana = 0f;
        OnManaModified?.Invoke();
    }

    public void AddEffect(Sprite effectIcon)
    {
        // The icon is placed under the simulation canvas. Adding Image gives the object a
        // RectTransform, which is then sized to 0.3 by 0.3.
        GameObject effect = new GameObject("EffectIcon");
        effect.transform.SetParent(simulationCanvas.transform, false);
        effect.SetActive(true);

        Image image = effect.AddComponent<Image>();
        image.sprite = effectIcon;

        effect.GetComponent<RectTransform>().sizeDelta = new Vector2(0.3f, 0.3f);
    }

    public void CampState(bool state)
    {
        animator.SetBool("Camping", state);
    }
}
