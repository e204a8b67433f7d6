/*
 * Keeps a lock on one enemy for the owner transform given to Init, and finds nearby enemies.
 * LockOnCloseTarget toggles the lock. Tick drops a target that has died or moved past
 * maxLockDistance, and LookAtTarget turns the owner toward the target on the horizontal plane
 * only. Both the lock and OverlapCone go through FindNearest, which picks the closest living enemy
 * by flat distance within a given range and angle.
 */
using System;
using UnityEngine;

[Serializable]
public class LockOnTarget
{
    [SerializeField] private float lockRadius = 15f;
    /// <summary>
    /// Tick releases a target beyond this distance, so a lock taken within the lockRadius of 15
    /// holds until the target is 20 away.
    /// </summary>
    [SerializeField] private float maxLockDistance = 20f;
    [SerializeField] private float coneRange = 4f;
    [SerializeField] private float coneAngle = 90f;

    private Transform owner;
    private Enemy target;

    public void Init(Transform owner) => this.owner = owner;

    public bool IsTargeting() => target != null;

    // The lock button toggles: a held target is released, otherwise the nearest living enemy in
    // range is taken (none found leaves the lock off).
    public void LockOnCloseTarget()
    {
        target = IsTargeting() ? null : FindNearest(owner.position, owner.forward, lockRadius, 360f);
    }

    public void Tick()
    {
        if (!IsTargeting()) return;
        if (!IsAlive(target) || Vector3.Distance(owner.position, target.transform.position) > maxLockDistance)
            target = null;
    }

    public void LookAtTarget()
    {
        if (IsTargeting()) owner.rotation = GetTargetRotation();
    }

    public Quaternion GetTargetRotation()
    {
        if (!IsTargeting()) return owner.rotation;
        Vector3 dir = target.transform.position - owner.position;
        dir.y = 0f;
        // A target almost straight above or below gives a near-zero flat direction, so the current
        // rotation is kept instead of calling LookRotation.
        return dir.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(dir) : owner.rotation;
    }

    public Enemy OverlapCone(Vector3 origin, Vector3 forward)
    {
        return FindNearest(origin, forward, coneRange, coneAngle);
    }

    private static Enemy FindNearest(Vector3 origin, Vector3 forward, float range, float angle)
    {
        Enemy nearest = null;
        float nearestSqrDistance = float.MaxValue;
        forward.y = 0f;

        foreach (var hit in Physics.OverlapSphere(origin, range, LayerMask.GetMask("Hero")))
        {
            if (!hit.TryGetComponent(out Enemy enemy) || !IsAlive(enemy)) continue;

            Vector3 dir = enemy.transform.position - origin;
            dir.y = 0f;
            // Only enemies within half the cone angle either side of forward count.
            if (dir.sqrMagnitude > 0.0001f && Vector3.Angle(forward, dir) > angle * 0.5f) continue;

            // Squared flat distances are compared, so height differences never affect which enemy
            // counts as nearest.
            if (dir.sqrMagnitude < nearestSqrDistance)
            {
                nearestSqrDistance = dir.sqrMagnitude;
                nearest = enemy;
            }
        }

        return nearest;
    }

    private static bool IsAlive(Enemy enemy) => enemy != null && enemy.Health != null && enemy.Health.HP > 0;
}
