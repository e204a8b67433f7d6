/*
 * Drives a player-placed unit in the combat simulation through ICombatSimulable. Awake copies
 * starting stats from the Unit asset, randomizes avoidance priority and gives the flash effect the
 * unit's materials. The NavMesh agent is enabled only for a SetDestination trip and disabled again
 * on arrival. Update drives the "Moving" animator bool and passive mana gain. Damage, Heal,
 * attacks and skills change health and mana and raise the matching events. RestartSlot puts the
 * unit back on its recorded transform with full health and zero mana.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class UnitController : SlotController, ICombatSimulable
{
    [SerializeField] private Animator animator;
    [SerializeField] private string animatorAttackState = "Attack";
    [SerializeField] private string secondaryAnimatorAttackState = "Sword Attack";
    [SerializeField] private GameObject simulationProjectilePrefab;
    [SerializeField] private Transform projectilePoint;
    [SerializeField] private Transform statsPanel;
    [SerializeField] private GameObject damagePrefab;

    [Header("Mana")] [SerializeField] private float manaPerSecond;
    [SerializeField] private float manaPerHit;
    [SerializeField] private float manaPerAttack;

    [HideInInspector] public SimulableStats stats;

    private NavMeshAgent agent;
    private HeroFlashDamage flashDamage;

    private bool _isDead;

    private bool _canGainMana;


    private Action _onHealthModified;
    private Action _onManaModified;

    public bool IsDead => _isDead;
    public bool Jumping => false;

    public SimulableStats Stats { get => stats; set => stats = value; }
    public Vector3 Position => transform.position;
    public float AttackRange => stats.attackRange;
    public float DetectionRange => stats.detectionRange;
    public Action OnHealthModified { get => _onHealthModified; set => _onHealthModified = value; }
    public Action OnManaModified { get => _onManaModified; set => _onManaModified = value; }
    public HeroClasses Class => ((Unit)slotData).unitClass;
    public bool CanGainMana { get => _canGainMana; set => _canGainMana = value; }

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        // The integer Random.Range excludes its upper bound, so priority is 1 to 98 and units
        // rarely share one.
        agent.avoidancePriority = UnityEngine.Random.Range(1, 99);
        // slotData must already hold a Unit on the prefab when Awake runs.
        stats = ((Unit)slotData).unitStats;
        flashDamage = GetComponent<HeroFlashDamage>();

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<Material> materials = new List<Material>();
        // Reading renderer.material gives each renderer its own material instance, and these
        // instances are what flashDamage receives.
        foreach (var renderer in renderers)
        {
            if (!materials.Contains(renderer.material))
                materials.Add(renderer.material);
        }

        flashDamage.Setup(materials);
    }

    public void SetDestination(Vector3 position)
    {
        if (agent == null)
            return;

        StartCoroutine(SetDestinationCoroutine(position));
    }

    private IEnumerator SetDestinationCoroutine(Vector3 position)
    {
        // Y is zeroed so the unit turns only about its vertical axis. A target at the unit's own
        // spot leaves the rotation unchanged.
        var dir = position - transform.position;
        dir.y = 0;
        
        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }

        agent.enabled = true;
        agent.isStopped = false;

        agent.SetDestination(position);
        // The wait also ends if the agent is disabled, for example by StopMoving. The agent is
        // then left disabled.
        yield return new WaitUntil(() => IsPathFinished());

        agent.enabled = false;
    }

    /// <summary>
    /// The pathPending check keeps the frames after SetDestination, before a path is computed, from
    /// counting as arrived. No agent or an inactive agent counts as finished.
    /// </summary>
    public bool IsPathFinished()
    {
        return agent == null ||
               !agent.isActiveAndEnabled
               || (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance);
    }

    /// <summary>
    /// Health is not clamped. Health 5 hit for 8 goes to -3 and triggers Death. Only a positive
    /// amount grants manaPerHit, flashes and spawns a damage icon. A negative amount raises health
    /// past the maxHealth cap that Heal applies.
    /// </summary>
    public void Damage(int amount)
    {
        stats.health -= amount;
        OnHealthModified?.Invoke();
        if (amount > 0)
        {
            stats.mana = Mathf.Clamp(stats.mana + manaPerHit, 0, stats.maxMana);
            OnManaModified?.Invoke();
            flashDamage.FlashAnimation(false);
            GameObject damageInstance = Instantiate(damagePrefab, statsPanel);
            damageInstance.GetComponent<DamageIcon>().SetDamage(amount);
        }

        if (stats.health <= 0)
            Death();
    }

    public void Heal(int amount)
    {
        // Health 8 of 10 healed by 5 becomes 10, while the icon shows the requested 5.
        stats.health = Mathf.Clamp(stats.health + amount, 0, stats.maxHealth);
        OnHealthModified?.Invoke();
        flashDamage.FlashAnimation(true);
        GameObject damageInstance = Instantiate(damagePrefab, statsPanel);
        damageInstance.GetComponent<DamageIcon>().SetHeal(amount);
    }

    public void Death()
    {
        _isDead = true;

        // Death only flags the unit and hides its object.
        gameObject.SetActive(false);
    }

    public override void RestartSlot()
    {
        // The path is cleared while the agent is still active. The transform is then moved with
        // the agent off.
        StopMoving();
        agent.enabled = false;
        transform.SetPositionAndRotation(originalPos, originalRotation);
        _isDead = false;
        stats.health = stats.maxHealth;
        stats.mana = 0;
        _canGainMana = false;
        flashDamage.Restart();
    }

    public void StopMoving()
    {
        // isStopped, ResetPath and velocity are only valid on an active agent, so an inactive one
        // is left alone.
        if (agent.isActiveAndEnabled)
        {
            agent.isStopped = true;
            agent.ResetPath();
            agent.velocity = Vector3.zero;
            agent.enabled = false;
        }
    }

    private void Update()
    {
        if (animator != null)
            animator.SetBool("Moving", !IsPathFinished());

        if (_canGainMana)
        {
            // Uses scaled time, so nothing is gained while paused. With manaPerSecond 5 and a 0.02
            // s frame, mana rises by 0.1, capped at maxMana.
            stats.mana = Mathf.Clamp(stats.mana + manaPerSecond * Time.deltaTime, 0, stats.maxMana);
            OnManaModified?.Invoke();
        }
    }

    /// <summary>
    /// Faces the target and plays the attack state. A Cleric uses the secondary state against any
    /// target that is not a UnitController. It gains manaPerAttack, waits 0.2 s, then waits either
    /// for a projectile's flight time or for the animator to leave the attack state plus 0.25 s.
    /// The coroutine lasts as long as the attack does.
    /// </summary>
    public IEnumerator PlayAttackAnimation(ICombatSimulable target)
    {
        if (target == null) yield break;

        Vector3 pos = target.Position;
        
        Vector3 dir = pos - transform.position;
        dir.y = 0;

        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }

        string animationToPlay = animatorAttackState;

        if (((Unit)slotData).unitClass == HeroClasses.Cleric && target is not UnitController)
        {
            animationToPlay = secondaryAnimatorAttackState;
        }

        animator.Play(animationToPlay);
        stats.mana = Mathf.Clamp(stats.mana + manaPerAttack, 0, stats.maxMana);
        OnManaModified?.Invoke();

        yield return new WaitForSeconds(0.2f);

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (simulationProjectilePrefab != null)
        {
            // Unity's overloaded null check is true for a destroyed target, so in that case the
            // position captured before the wait is kept.
            if ((target as MonoBehaviour) != null)
                pos = target.Position;

            // A Cleric fires its projectile only at UnitController targets. Any other target takes
            // the sword branch.
            if (((Unit)slotData).unitClass == HeroClasses.Cleric)
            {
                if (target is UnitController)
                {
                    // Cleric has a projectile and is using it for ally healing (units)
                    Vector3 dirToTarget = (pos - projectilePoint.position).normalized;
                    GameObject projectileInstance = Instantiate(simulationProjectilePrefab, 
                        projectilePoint.position, Quaternion.LookRotation(dirToTarget));
                    float distanceToTarget = Vector3.Distance(projectilePoint.position, pos);
                    float speed = 10;
                    // Flight speed is 10 units per second, so a target 15 units away gives a 1.5 s
                    // flight and a 1.5 s wait.
                    float timeToTarget = distanceToTarget / speed;
                    projectileInstance.GetComponent<SimulationProjectileController>().Launch(target, timeToTarget);
                    yield return new WaitForSeconds(timeToTarget);
                }
                else
                {
                    // Cleric is doing the attack sword animation because it's going to attack traps
                    do
                    {
                        // The do-while polls layer 0 each frame after yielding and ends on the
                        // first frame the state no longer matches the attack state.
                        if (animator == null || animator.gameObject == null)
                            break;

                        stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                        yield return null;
                    } while (stateInfo.IsName(animationToPlay));

                    yield return new WaitForSeconds(0.25f);
                }
            }
            else
            {
                // Attacks of healer and others general units
                Vector3 dirToTarget = (pos - projectilePoint.position).normalized;
                GameObject projectileInstance = Instantiate(simulationProjectilePrefab, 
                    projectilePoint.position, Quaternion.LookRotation(dirToTarget));
                float distanceToTarget = Vector3.Distance(projectilePoint.position, pos);
                float speed = 10;
                float timeToTarget = distanceToTarget / speed;
                projectileInstance.GetComponent<SimulationProjectileController>().Launch(target, timeToTarget);
                yield return new WaitForSeconds(timeToTarget);
            }
        }
        else
        {
            // Units without a projectile wait out the attack animation the same way as the Cleric
            // sword branch.
            do
            {
                if (animator == null || animator.gameObject == null)
                    break;

                stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                yield return null;
            } while (stateInfo.IsName(animationToPlay));

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Spends the whole mana bar, setting it to 0, and raises OnManaModified.
    /// </summary>
    public void PlaySkill(ICombatSimulable target)
    {
        stats.mana = 0;
        OnManaModified?.Invoke();
    }
}
