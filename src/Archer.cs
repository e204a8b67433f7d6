/*
 * Runs one attack turn for a ranged archer unit. Each call either spends a full mana bar on the
 * skill and ends the attack at once, or plays the bow animation, turns toward the player and gains
 * mana. ThrowProjectile spawns the arrow aimed at the player's current position.
 */
using UnityEngine;

public class Archer : Ranged
{
    public override void Attack(int attackNumber)
    {
        isAttacking = true;

        // Mana is capped at the maximum below, so reaching the cap exactly is what selects the
        // skill on the next call.
        if (_currentMana >= _maxMana)
        {
            PlaySkill();
            // The skill has no animation to finish the attack, so it ends here.
            FinishedAttacking();
            return;
        }

        PlayAnimation(AnimationIndex.ArcherAttack);

        // The count is written only for multi-shot attacks; with a single attack the animator
        // keeps whatever value it already holds.
        if (Stats.attackTimes > 1)
        {
            SetAnimatorInt(AnimationIndex.AttackCountInt, Stats.attackTimes);
        }

        if (Player != null)
        {
            FaceTarget(Player.transform.position);
        }

        _currentMana += Stats.manaPerAttack;
        // With 90 of 100 mana and 25 per attack, mana becomes 100 rather than 115, so the next
        // call fires the skill.
        _currentMana = Mathf.Min(_currentMana, _maxMana);
        UpdateManaBar();
    }

    protected override void ThrowProjectile()
    {
        // Without a spawn point, prefab or target there is nothing to fire, so the shot is
        // silently dropped.
        if (projectilePoint == null || Stats.projectilePrefab == null)
        {
            return;
        }

        if (Player == null)
        {
            return;
        }

        Vector3 origin = projectilePoint.position;
        GameObject prefab = Stats.projectilePrefab;

        // The projectile is spawned at the projectile point with identity rotation and no parent.
        // FireToward then supplies its direction and damage.
        var projGO = Instantiate(prefab, origin, Quaternion.identity, null);

        var projectile = projGO.GetComponent<Projectile>();
        if (projectile != null)
        {
            projectile.FireToward(Player.transform.position, Stats.damage);
        }
    }
}
