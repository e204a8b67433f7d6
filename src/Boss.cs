/*
 * Drives a boss enemy that fights in melee or at range depending on how far the player is, and
 * switches to a blade when it starts. SetupFromHeroData supplies the blade, the replaced weapon
 * and a death dialog. Until all three are set, enabling and disabling do nothing, and the base
 * setup is skipped too. A projectile animation event from the weapon animation controller starts a
 * blade spin, after which a magic attack plays. On death, the dialog is queued for after the round
 * if the current wave has one.
 */
using System.Collections;
using UnityEngine;

public class Boss : Ranged {
    [SerializeField] private Weapon blade;
    [SerializeField] private GameObject previousWeapon;
    [SerializeField] private DialogSO deathDialog;
    protected override void OnEnable() {
        if (deathDialog == null || blade == null || previousWeapon == null) return;
        base.OnEnable();
        // With an attack radius of 2 the agent stops at 1.7, which is inside the 2.1 range that
        // Attack treats as melee.
        agent.stoppingDistance = Stats.attackRadius - 0.3f;
        agent.autoBraking = false;
        weaponAnimController.OnProjectileAnimation += ThrowProjectile;
        if( Health is null)
            return;
        Health.OnDeath += SetDeathDialog;
    }
    protected override void OnDisable() {
        if (deathDialog == null || blade == null || previousWeapon == null) return;
        weaponAnimController.OnProjectileAnimation -= ThrowProjectile;
        if (Health != null)
            Health.OnDeath -= SetDeathDialog;
        base.OnDisable();
    }
    private void SetDeathDialog() {
        if(ServiceLocator.Instance.AccessService<GuildService>().CurrentWave.dialog != null)
            GameManager.Instance.afterRoundDialog = deathDialog;
    }
    public override void SetupFromHeroData(HeroDataSO heroData, FSMGraph_SO fsm, EnemyParametersLocator enemyParameters) {
        base.SetupFromHeroData(heroData, fsm, enemyParameters);
        previousWeapon = enemyParameters.previousWeapon;
        blade = enemyParameters.weapon;
        deathDialog = enemyParameters.deathDialog;
    }
    void Start() {
        previousWeapon.SetActive(false);
        blade.gameObject.SetActive(true);
        animator.Play("Combat Start");
        // Turning the component off runs OnDisable straight away, which removes the subscriptions
        // made on enable.
        enabled = false;
    }
    public override void Attack(int attackNumber) {
        isAttacking = true;
        playingAnim = true;
        if (Vector3.Distance(transform.position, Player.transform.position) <= Stats.attackRadius + 0.1f)
            PlayAnimation(AnimationIndex.MeleeAttack);
        else
            PlayAnimation(AnimationIndex.ArcherAttack);

        Vector3 dirToPlayer = Player.transform.position - transform.position;
        dirToPlayer.y = 0;
        transform.rotation = Quaternion.LookRotation(dirToPlayer);
    }
    protected override void ThrowProjectile() {
        playingAnim = true;
        StartCoroutine(SpinThenTrigger());
    }
    private IEnumerator SpinThenTrigger() {
        float distance = Vector3.Distance(transform.position, Player.transform.position);
        // The spin value grows with distance: at 6 units it is 1080. playingAnim stays true until
        // the spin ends, which blocks knockback.
        yield return StartCoroutine(blade.SwingAndSpin(distance, 3f, Vector3.up, 360f * (distance / 2), transform.forward));
        PlayAnimation(AnimationIndex.MagicianAttack);
        playingAnim = false;
    }
}
