using UnityEngine;

/// <summary>
/// Base class for slot components to work as scriptable objects holding information
/// </summary>
public abstract class SlotComponent : ScriptableObject
{
    public Slot.SlotType slotType;

    /// <summary>
    /// Levels run from 0 to 3.
    /// </summary>
    [Range(0, 3)]
    public int level;

    public string displayName;
    public int soulsOnBuy;
    public int soulsOnSell;

    public GameObject prefab;
    public Sprite img;
}
