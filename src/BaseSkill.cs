using UnityEngine;

// A skill the player equips in a skill, ultimate or power slot. Activate spends its mana and
// starts its cooldown only when the skill really started.
public abstract class BaseSkill : ScriptableObject, IEquipable
{
    public string equipableName;
    [SerializeField] private EquipableSlotType slotType = EquipableSlotType.Skill;
    [SerializeField] private float manaCost;
    [SerializeField] private CooldownType cooldownType;
    [Tooltip("Seconds for a Time cooldown, rounds for a Round cooldown.")]
    [SerializeField] private float cooldown;

    private float readyTime;
    private int readyRound;

    public EquipableSlotType EquipableSlotType => slotType;

    public void Activate()
    {
        var players = FindObjectsByType<Player>(FindObjectsSortMode.None);
        if (players.Length == 0 || !IsReady() || players[0].PlayerStats.Mana < manaCost) return;

        var player = players[0];
        if (!Perform(player)) return;

        player.PlayerStats.UseMana(manaCost);
        if (cooldownType == CooldownType.Time)
            readyTime = Time.time + cooldown;
        else if (GameManager.Instance != null)
            readyRound = GameManager.Instance.CurrentRound + Mathf.RoundToInt(cooldown);
    }

    private bool IsReady()
    {
        if (cooldownType == CooldownType.Time) return Time.time >= readyTime;
        return GameManager.Instance == null || GameManager.Instance.CurrentRound >= readyRound;
    }

    // Starts the skill on the player; false when it cannot start now.
    protected abstract bool Perform(Player player);
}
