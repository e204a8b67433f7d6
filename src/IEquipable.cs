/// <summary>
/// Any equipable item reports the slot kind it fits through this one property.
/// </summary>
public interface IEquipable
{
    EquipableSlotType EquipableSlotType { get; }
}
