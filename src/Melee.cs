using UnityEngine;

// Enemy fighting with its weapon: the swing's animation events switch the weapon's collider on and
// off (WeaponAnimController), and the hit is dealt by the Weapon.
public class Melee : Enemy
{
    public override void Attack(int attackNumber)
    {
        isAttacking = true;

        if (Player != null)
            FaceTarget(Player.transform.position);

        // The combo index picks the swing of the combo.
        SetAnimatorInt(AnimationIndex.AttackCountInt, attackNumber);
        PlayAnimation(AnimationIndex.MeleeAttack);

        _currentMana = Mathf.Min(_currentMana + Stats.manaPerAttack, _maxMana);
        UpdateManaBar();
    }

    protected override void OnGotParried()
    {
        base.OnGotParried();
        // A parry cuts the swing short, before its event that would switch the weapon off.
        if (weaponAnimController != null)
            weaponAnimController.DisableWeapon();
    }
}
