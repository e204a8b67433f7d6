/*
 * Loot component asset. Editor validation forces its slot type to Loot.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Slot Components/New Loot")]
public class Loot : DifficultySlotComponent
{
    public string loot;

    private void OnValidate()
    {
        slotType = Slot.SlotType.Loot;
    }
}
