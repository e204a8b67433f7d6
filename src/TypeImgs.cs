/*
 * Serializable pair that links a Slot.SlotType value to one sprite.
 */
using UnityEngine;

[System.Serializable]
public struct TypeImgs 
{
    public Slot.SlotType type;
    public Sprite img;  
}
