/*
 * Gives an enemy its steering behaviours at Awake: separation, alignment and cohesion always, plus
 * an encircle behaviour for Melee or a spread behaviour for Ranged. Each behaviour raises
 * OnSettingsChanged, which is routed to ApplyFlockingToStats; enabling the controller also applies
 * once. That method copies the settings into the enemy's Stats struct: encircle radius becomes
 * attack radius, reposition distance becomes pursuit threshold, and cohesion and alignment weights
 * scale the speed. Stats is read, changed as a copy and assigned back, and only when a value
 * really differs.
 */
using System;
using UnityEngine;

// Mapea tunables de flocking + roles a enemy.Stats (sin aliases ni mirrors).
// Crea los componentes de steering en runtime.
// Nota: aplica al habilitarse y en cada OnSettingsChanged. No hace polling.

[DisallowMultipleComponent]
public class RoleFlockingController : MonoBehaviour
{
    /// <summary>
    /// Awake assigns freshly added components to these fields, so whatever they held before Awake
    /// is replaced.
    /// </summary>
    [Tooltip("Core behaviours (separation/alignment/cohesion) - opcionalmente asignados en inspector")]
    public Separation separation;
    public Alignment alignment;
    public Cohesion cohesion;

    [Tooltip("Behaviores de rol (opcional)")]
    public MeleeEncircleBehavior meleeEncircle;
    public RangedSpreadBehavior rangedSpread;

    [Header("Mapping tunables")]
    [Tooltip("Offset que aplicamos entre encircleRadius y enemy.Stats.attackRadius")]
    public float meleeEncircleToAttackRadiusOffset = 0f; // added to encircleRadius

    Enemy _enemy;
    /// <summary>
    /// The speed seen on the first speed update; null until then.
    /// </summary>
    float? _baseSpeed;

    /// <summary>
    /// Melee is tested before Ranged; an enemy of neither type gets only the three core behaviours.
    /// </summary>
    void Awake()
    {
        _enemy = GetComponent<Enemy>();

        // Create core steering components
        separation = gameObject.AddComponent<Separation>();
        alignment = gameObject.AddComponent<Alignment>();
        cohesion = gameObject.AddComponent<Cohesion>();

        // Create role behavior if we know the role type
        if (_enemy is Melee)
        {
            meleeEncircle = gameObject.AddComponent<MeleeEncircleBehavior>();
        }
        else if (_enemy is Ranged)
        {
            rangedSpread = gameObject.AddComponent<RangedSpreadBehavior>();
        }

        // Awake and OnEnable both subscribe; the removal step in TrySubscribeFlockingEvents keeps
        // that to one handler per behaviour.
        TrySubscribeFlockingEvents();
    }

    void OnEnable()
    {
        // Every behaviour present is switched on together with the controller.
        if (separation != null) separation.enabled = true;
        if (alignment != null) alignment.enabled = true;
        if (cohesion != null) cohesion.enabled = true;
        if (meleeEncircle != null) meleeEncircle.enabled = true;
        if (rangedSpread != null) rangedSpread.enabled = true;

        // Stats are brought in line with current settings before change events start arriving.
        ApplyFlockingToStats();
        TrySubscribeFlockingEvents();
    }

    void OnDisable()
    {
        UnsubscribeFlockingEvents();
    }

    void TrySubscribeFlockingEvents()
    {
        // Removing first makes repeated calls safe: a handler is never attached twice.
        if (separation != null) separation.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (alignment != null) alignment.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (cohesion != null) cohesion.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (meleeEncircle != null) meleeEncircle.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (rangedSpread != null) rangedSpread.OnSettingsChanged -= OnFlockingSettingsChanged;

        if (separation != null) separation.OnSettingsChanged += OnFlockingSettingsChanged;
        if (alignment != null) alignment.OnSettingsChanged += OnFlockingSettingsChanged;
        if (cohesion != null) cohesion.OnSettingsChanged += OnFlockingSettingsChanged;
        if (meleeEncircle != null) meleeEncircle.OnSettingsChanged += OnFlockingSettingsChanged;
        if (rangedSpread != null) rangedSpread.OnSettingsChanged += OnFlockingSettingsChanged;
    }

    void UnsubscribeFlockingEvents()
    {
        if (separation != null) separation.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (alignment != null) alignment.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (cohesion != null) cohesion.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (meleeEncircle != null) meleeEncircle.OnSettingsChanged -= OnFlockingSettingsChanged;
        if (rangedSpread != null) rangedSpread.OnSettingsChanged -= OnFlockingSettingsChanged;
    }

    void OnFlockingSettingsChanged()
    {
        ApplyFlockingToStats();
    }

    [Tooltip("Rango multiplicador de velocidad aplicado por cohesion/alignment. Min,Max")]
    [SerializeField] private Vector2 cohesionSpeedMulRange = new Vector2(0.9f, 1.25f);

    public void ApplyFlockingToStats()
    {
        // defensive: if Stats struct is empty/zero, skip
        if (_enemy == null || _enemy.Stats.Equals(default(EnemyStats)))
        {
            return;
        }

        // 1) Melee → attackRadius (desde encircleRadius)
        if (meleeEncircle != null)
        {
            var s = (MeleeEncircleSettings)meleeEncircle.CurrentSettings;
            // Radius 1.5 with offset 0.3 gives 1.8; any sum below 0.01, such as -0.5 with offset
            // 0, becomes 0.01.
            float newAttack = Mathf.Max(0.01f, s.encircleRadius + meleeEncircleToAttackRadiusOffset);
            if (!Mathf.Approximately(_enemy.Stats.attackRadius, newAttack))
            {
                var st = _enemy.Stats;
                st.attackRadius = newAttack;
                // Stats is a struct, so the edited copy has to be assigned back for the enemy to
                // see it.
                _enemy.Stats = st; // trigger setter
            }
        }

        // 2) Ranged → pursuitThreshold (repositionCheckDistance)
        if (rangedSpread != null)
        {
            // The setting is used as is, with no offset or clamp.
            float newThreshold = ((RangedSpreadSettings)rangedSpread.CurrentSettings).repositionCheckDistance;
            if (!Mathf.Approximately(_enemy.Stats.pursuitThreshold, newThreshold))
            {
                var st = _enemy.Stats;
                st.pursuitThreshold = newThreshold;
                _enemy.Stats = st;
            }
        }

        // 3) Cohesion/Alignment → speed multiplier (normalizo source weights into 0..1 multiplier)
        if (cohesion != null || alignment != null)
        {
            // A missing component counts with a fixed weight: 0.6 for cohesion, 1.0 for alignment.
            float cW = cohesion != null ? ((CohesionSettings)cohesion.CurrentSettings).weight : 0.6f;
            float aW = alignment != null ? ((AlignmentSettings)alignment.CurrentSettings).weight : 1.0f;
            // Weights 1 and 1 give (0.5 + 0.5) / 1.5 = 0.667, so the default range yields 0.9 +
            // 0.35 × 0.667 ≈ 1.13, and a base speed of 4 becomes about 4.53; sums above 3 clamp to
            // 1.
            float norm = Mathf.Clamp01((cW * 0.5f + aW * 0.5f) / 1.5f);
            float mul = Mathf.Lerp(cohesionSpeedMulRange.x, cohesionSpeedMulRange.y, norm);

            var st = _enemy.Stats;
            // The multiplier applies to the speed first seen here, so repeated calls do not
            // compound it; the resulting speed is held within 0.01..100.
            _baseSpeed ??= st.speed;
            float newSpeed = Mathf.Clamp(_baseSpeed.Value * mul, 0.01f, 100f);
            if (!Mathf.Approximately(st.speed, newSpeed))
            {
                st.speed = newSpeed;
                _enemy.Stats = st;
            }
        }
    }
}
