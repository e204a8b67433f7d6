/*
 * Controls a support enemy that aims its casts at allies instead of the player. When enabled it
 * records nearby enemies once. Each attack picks the ally missing the most HP, faces it and plays
 * the cast animation, and the projectile event then fires a homing projectile at that ally. Allies
 * that appear after enabling are not considered until the next enable.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cleric : Ranged {
    private List<Enemy> fellowEnemies;
    private Enemy currentTarget;

    protected override void OnEnable() {
        base.OnEnable();
        FindFellowEnemies();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    public override void Attack(int attackNumber) {
        isAttacking = true;

        currentTarget = GetMoreDamagedAlly() ?? GetClosestFellow();

        if (currentTarget == null) {
            // Clearing the flag lets the base LateUpdate resume ticking the FSM.
            isAttacking = false;
            return;
        }

        // rotate towards ally
        Vector3 dir = currentTarget.transform.position - transform.position;
        dir.y = 0;
        if (dir.sqrMagnitude > 0f)
            transform.rotation = Quaternion.LookRotation(dir);

        PlayAnimation(AnimationIndex.MagicianAttack);
    }

    protected override void ThrowProjectile() {
        if (currentTarget == null || projectilePoint == null || Stats.projectilePrefab == null) return;

        // Returns without firing if there is no chosen target, spawn point or prefab. The damage
        // stat is passed negated to the homing projectile, so a damage of 10 becomes -10.
        var projGO = Instantiate(Stats.projectilePrefab, projectilePoint.position, Quaternion.identity);
        var proj = projGO.GetComponent<Projectile>();

        // fire at the chosen ally
        if (proj != null)
            proj.FireHoming(currentTarget.transform, -Stats.damage);
    }

    // ---------------- Helpers ----------------

    private void FindFellowEnemies() {
        // The buffer holds 6 colliders, so at most six hits are read, and this enemy's own
        // collider may take one of the slots.
        Collider[] hits = new Collider[6];
        int hitCount = Physics.OverlapSphereNonAlloc(transform.position, 10f, hits, LayerMask.GetMask("Hero"));
        fellowEnemies = new List<Enemy>(hitCount);

        for (int i = 0; i < hitCount; i++) {
            if (hits[i] != null && hits[i].TryGetComponent(out Enemy enemy) && enemy != this)
                fellowEnemies.Add(enemy);
        }
    }
    public Enemy GetMoreDamagedAlly() {
        if (fellowEnemies == null || fellowEnemies.Count == 0) return null;

        Enemy chosenTarget = null;
        // Tracks the most HP missing, so the ally furthest below its max HP is chosen; with nobody
        // hurt the first living ally is.
        float maxDamage = float.MinValue;

        foreach (var ally in fellowEnemies) {
            if (ally == null) continue;
            float damage = ally.Health.MaxHP - ally.Health.HP;
            // The strict comparison keeps the earlier ally on ties. For allies at 80/100 and
            // 50/120 HP, 20 and 70 are missing, so the second ally is chosen.
            if (damage > maxDamage) {
                maxDamage = damage;
                chosenTarget = ally;
            }
        }

        return chosenTarget;
    }

    private Enemy GetClosestFellow() {
        Enemy closest = null;
        float closestDist = float.MaxValue;
        Vector3 pos = transform.position;

        if (fellowEnemies == null) return null;

        foreach (var f in fellowEnemies) {
            if (f == null) continue;
            // Squared distances keep the same order as real distances without a square root.
            float dist = (f.transform.position - pos).sqrMagnitude;
            if (dist < closestDist) {
                closestDist = dist;
                closest = f;
            }
        }

        return closest;
    }
}
