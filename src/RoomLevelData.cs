/*
 * One room level: its price, the currency that pays it, and its list of slots.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct RoomLevelData
{
    public int price;
    public ResourceType resource;
    public List<RoomSlotData> slots;
}
