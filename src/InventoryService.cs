using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Named equipment slots, each taking one kind of equipable.
/// </summary>
public class InventoryService : BaseService
{
    [Serializable]
    public class EquipableSlot
    {
        public string name;
        public EquipableSlotType slotType;
        public IEquipable equipableComponent;
    }

    [SerializeField] private List<EquipableSlot> slots = new()
    {
        new EquipableSlot { name = "Skill1", slotType = EquipableSlotType.Skill },
        new EquipableSlot { name = "Skill2", slotType = EquipableSlotType.Skill },
        new EquipableSlot { name = "Ultimate", slotType = EquipableSlotType.Ultimate },
        new EquipableSlot { name = "Power", slotType = EquipableSlotType.Power }
    };

    public EquipableSlot GetSlot(string slotName)
    {
        return slots.FirstOrDefault(s => s.name == slotName);
    }

    public List<IEquipable> GetEquipablesOfType(EquipableSlotType type)
    {
        return slots.Where(s => s.slotType == type && s.equipableComponent != null)
            .Select(s => s.equipableComponent).ToList();
    }

    /// <summary>
    /// Puts the equipable in the first free slot of its kind; with all of them taken the first one
    /// is replaced, so a pick is never lost. False when no slot takes that kind.
    /// </summary>
    public bool Equip(IEquipable equipable)
    {
        var ofType = slots.Where(s => s.slotType == equipable.EquipableSlotType).ToList();
        if (ofType.Count == 0)
            return false;

        EquipableSlot slot = ofType.FirstOrDefault(s => s.equipableComponent == null) ?? ofType[0];
        slot.equipableComponent = equipable;
        return true;
    }
}
