/*
 * One level panel in the room editor. It numbers itself from its sibling position and lets slots
 * be added or removed with an immediate layout rebuild. GetLevelData gathers the price, the
 * resource and every slot's data into a RoomLevelData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RoomLevel : MonoBehaviour
{
    [SerializeField] TMP_Text label;
    [SerializeField] TMP_InputField priceField;
    [SerializeField] TMP_Dropdown resourceDropdown;
    [SerializeField] Transform slotContainer;
    [SerializeField] GameObject slotPrefab;
    RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // The first sibling is labeled Level 1; the label is set only once, so it does not
        // renumber if siblings change later.
        label.text = "Level " + (transform.GetSiblingIndex() + 1);
    }

    public void AddSlot()
    {
        Instantiate(slotPrefab, slotContainer);
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    public void RemoveSlot(GameObject slot)
    {
        // DestroyImmediate removes the slot before the rebuild below; a deferred Destroy would
        // leave it in the layout until the frame ends.
        DestroyImmediate(slot);
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    public RoomLevelData GetLevelData()
    {
        RoomLevelData levelData = new();
        // An empty or non-numeric price leaves 0.
        int.TryParse(priceField.text, out levelData.price);
        switch (resourceDropdown.value)
        {
            // Options are matched by index: 0 is Souls, 1 is HeroicSouls, 2 is Gold and anything
            // else is Souls.
            case 0:
                levelData.resource = ResourceType.Souls;
                break;
            case 1:
                levelData.resource = ResourceType.HeroicSouls;
                break;
            case 2:
                levelData.resource = ResourceType.Gold;
                break;
            default:
                levelData.resource = ResourceType.Souls;
                break;
        }
        List<RoomSlotData> slots = new();
        foreach (Transform slot in slotContainer)
        {
            // Slots are read in on-screen order, and each child must carry a RoomSlot.
            slots.Add(slot.gameObject.GetComponent<RoomSlot>().GetSlotData());
        }
        levelData.slots = slots;
        return levelData;
    }
}
