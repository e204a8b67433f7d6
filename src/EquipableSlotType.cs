/// <summary>
/// Five slot kinds that an equipable item can occupy, as reported through IEquipable.
/// </summary>
public enum EquipableSlotType
{
    Ring,
    Necklace,
    Skill,
    Ultimate,
    Power
}
