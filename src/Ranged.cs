// Enemy that fires projectiles when its attack animation reaches the release.
public abstract class Ranged : Enemy
{
    protected abstract void ThrowProjectile();

    // Subscribed once in Start, which runs only when the enemy is first enabled for combat. Boss
    // has its own Start, hiding this one, and subscribes in its OnEnable, so it is never
    // subscribed twice.
    private void Start()
    {
        if (weaponAnimController != null)
            weaponAnimController.OnProjectileAnimation += ThrowProjectile;
    }

    private void OnDestroy()
    {
        if (weaponAnimController != null)
            weaponAnimController.OnProjectileAnimation -= ThrowProjectile;
    }
}
