/*
 * Places melee enemies in evenly spaced slots on a ring around the player, then circles the player
 * once a slot is reached. Each call rebuilds the melee group from the given neighbours plus self,
 * ranks the group by hash code to pick this boid's slot, and steers toward that slot or along the
 * ring. A push away from close melee neighbours is then added. The orbit direction is chosen at
 * random once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class MeleeEncircleBehavior : MonoBehaviour, IFlocking
{
    [SerializeField] private MeleeEncircleSettings settings;
    private Enemy _enemy;
    private IBoid _self;

    private int formationIndex = -1;
    private float orbitDirection = 1f;
    private bool isOrbiting;

    public bool IsActive { get; set; } = true;
    public event Action OnSettingsChanged;
    public object CurrentSettings => settings;

    private void Awake()
    {
        _enemy = GetComponent<Enemy>();
        _self = GetComponent<IBoid>();
        orbitDirection = UnityEngine.Random.value > 0.5f ? 1f : -1f;
    }

    public Vector3 GetDir(List<IBoid> allBoids, IBoid self)
    {
        if (!IsActive || settings.weight <= 0f || _enemy?.Player == null || _self == null)
            return Vector3.zero;

        // Filter melee enemies nearby
        List<IBoid> meleeBoids = allBoids.Where(b => b is Melee).ToList();
        // Self is added if missing, so the slot count always includes this boid.
        if (!meleeBoids.Contains(self)) meleeBoids.Add(self);
        
        // Assign formation index deterministically (unique per boid per frame)
        AssignFormationIndex(meleeBoids, self);

        Vector3 playerPos = _enemy.Player.transform.position;
        int total = meleeBoids.Count;
        // With 4 melee boids and index 2, the angle is 360/4*2 = 180°, which puts the slot radius
        // units from the player along -z.
        float angle = 360f / total * formationIndex;
        Vector3 targetPos = GetPositionOnCircle(playerPos, settings.encircleRadius, angle);

        // Determine whether we are close enough to start orbiting
        Vector3 toTarget = targetPos - self.Position;
        float distToTarget = toTarget.magnitude;
        
        // Add hysteresis so it doesn't toggle rapidly
        // Enter the orbit when close, leave only if farther than threshold
        if (isOrbiting && distToTarget > settings.slotReachedThreshold * 1.5f)
            isOrbiting = false;
        else if (distToTarget <= settings.slotReachedThreshold)
            isOrbiting = true;

        Vector3 moveDir;
        if (isOrbiting)
        {
            // Crossing the direction to the player with up gives a horizontal vector perpendicular
            // to that direction, so following it circles the player. The sign set in Awake picks
            // the way round.
            Vector3 tangent = Vector3.Cross((playerPos - self.Position).normalized, Vector3.up) * orbitDirection;
            moveDir = tangent.normalized;
        }
        else
        {
            // Move toward the ring slot
            moveDir = toTarget.normalized;
        }

        // Separation (helps avoid overlapping and jittering)
        Vector3 sep = GetSeparationVector(meleeBoids, self);
        // Each separation term scales as 1/distance², so a neighbour 0.5 units away contributes 4
        // while one 2 units away contributes 0.25. Close neighbours can therefore outweigh the
        // slot direction even after halving.
        Vector3 finalDir = (moveDir + sep * 0.5f).normalized;
        
        return finalDir * settings.weight;
    }

    private void AssignFormationIndex(List<IBoid> meleeBoids, IBoid self)
    {
        // Deterministic ordering by unique hash to reduce collisions
        List<IBoid> sorted = meleeBoids.OrderBy(b => b.GetHashCode()).ToList();
        formationIndex = sorted.IndexOf(self);
    }

    private Vector3 GetPositionOnCircle(Vector3 center, float radius, float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        // Sin drives x and cos drives z, so 0° points along +z and 90° along +x.
        return center + new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad)) * radius;
    }

    private Vector3 GetSeparationVector(List<IBoid> meleeBoids, IBoid self)
    {
        Vector3 force = Vector3.zero;
        foreach (var other in meleeBoids)
        {
            if (other == self) continue;
            Vector3 diff = self.Position - other.Position;
            float dist2 = diff.sqrMagnitude;
            // Pairs closer than 0.1 units (squared 0.01) or beyond minSeparation contribute
            // nothing.
            if (dist2 > 0.01f && dist2 < settings.minSeparation * settings.minSeparation)
            {
                force += diff.normalized / dist2;
            }
        }
        return force;
    }
    
    public void ChangeValues(MeleeEncircleSettings encircle)
    {
        // Replaces all encircle settings at once and notifies listeners unconditionally.
        settings = encircle;
        OnSettingsChanged?.Invoke();
    }
    public void SetWeight(float newWeight)
    {
        settings.weight = newWeight;
        OnSettingsChanged?.Invoke();
    }
}
