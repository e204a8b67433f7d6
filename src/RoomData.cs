/*
 * Holds a room's slots and passes setup and restart calls to each occupied slot, in list order.
 * Slots that are not occupied are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data of the room (i.e. Slots)
/// </summary>
public class RoomData : MonoBehaviour
{
    public List<Slot> slots;

    public void SetupSlots()
    {
        foreach (Slot slot in slots)
        {
            if (slot.isOccupied)
                slot.Setup();
        }
    }

    public void RestartSlots()
    {
        foreach (Slot slot in slots)
        {
            if (slot.isOccupied)
                slot.Restart();
        }
    }
}
