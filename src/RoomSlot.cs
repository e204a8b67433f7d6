/*
 * Slot row inside a level panel that removes itself through its RoomLevel and reports its slider
 * as a level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomSlot : MonoBehaviour
{
    [SerializeField] TMP_Text label;
    [SerializeField] Slider slider;

    public void SetLabel(float level)
    {
        label.text = level.ToString();
    }

    public void RemoveSlot()
    {
        // Expects the RoomLevel on the grandparent, which is the slot container's parent.
        transform.parent.parent.GetComponent<RoomLevel>().RemoveSlot(gameObject);
    }

    public RoomSlotData GetSlotData()
    {
        // The cast truncates, so a slider value of 2.7 gives level 2.
        return new RoomSlotData()
        {
            level = (int)slider.value
        };
    }
}
