using System;
using UnityEngine;

// Animation-event receiver on an enemy's model (the animator's object): the attack animations call
// ThrowProjectile at the release, and EnableWeapon/DisableWeapon around a melee swing.
public class WeaponAnimController : MonoBehaviour
{
    [SerializeField] private Weapon weapon;

    public event Action OnProjectileAnimation;

    public void ThrowProjectile() => OnProjectileAnimation?.Invoke();

    public void EnableWeapon()
    {
        if (weapon != null) weapon.EnableWeapon();
    }

    public void DisableWeapon()
    {
        if (weapon != null) weapon.DisableWeapon();
    }
}
