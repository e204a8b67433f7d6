/*
 * Trap component asset with damage and a description. Editor validation forces its slot type to
 * Trap.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Slot Components/New Trap")]
public class Trap : DifficultySlotComponent
{
    public int damage;
    [TextArea] public string description;

    private void OnValidate()
    {
        slotType = Slot.SlotType.Trap;
    }
}
