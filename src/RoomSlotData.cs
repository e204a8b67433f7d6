/*
 * Serializable slot description that holds only a level number.
 */
using UnityEngine;

[System.Serializable]
public struct RoomSlotData
{
    public int level;
}
