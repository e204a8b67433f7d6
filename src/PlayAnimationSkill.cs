using UnityEngine;

// A skill played as a player action: its animation calls Player.PerformSkillEffect at the moment
// of impact, which strikes the enemies in a sphere in front of the player. An ultimate's
// animation can call Player.StartBerserk instead.
[CreateAssetMenu(fileName = "NewSkill", menuName = "Skills/Play Animation Skill")]
public class PlayAnimationSkill : BaseSkill
{
    [SerializeField] private string animationName;
    [SerializeField] private bool applyRootMotion;
    [SerializeField] private int damage;
    [SerializeField] private float radius = 2f;
    [SerializeField] private float reach = 1.5f;
    [SerializeField] private GameObject effectPrefab;
    [SerializeField] private float effectLifetime = 2f;

    private Player player;

    protected override bool Perform(Player player)
    {
        if (player.isPerformingAction || string.IsNullOrEmpty(animationName)) return false;

        this.player = player;
        player.SetPerformingSkill(this);
        player.animations.PlayTargetActionAnimation(animationName, true, applyRootMotion);
        return true;
    }

    public void PerformSkillEffect()
    {
        if (player == null) return;

        Transform origin = player.transform;
        Vector3 center = origin.position + origin.forward * reach;

        if (effectPrefab != null)
            Destroy(Instantiate(effectPrefab, center, origin.rotation), effectLifetime);

        if (damage == 0) return;
        foreach (var hit in Physics.OverlapSphere(center, radius, LayerMask.GetMask("Hero")))
        {
            // An enemy not yet set up for combat (the boss during its entrance) has no health.
            if (hit.TryGetComponent(out Enemy enemy) && enemy.Health != null)
                enemy.TakeDamage(damage, origin.position);
        }
    }
}
