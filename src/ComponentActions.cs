/*
 * Lets the player pick up a component that is already placed in the building scene. Hover tinting
 * and click selection react only while the building mode is SelectMode. A click that is not the
 * end of a camera drag records the current position and switches to a new PlaceSlotsMode. One
 * frame later, that mode receives the object and its slot, and the "move_slots_mode" UI page
 * opens. ReturnToOriginalPos undoes a move: it restores the recorded position and colour, then
 * reassigns the object to its slot.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Maintain behavior of in-scene components when placing slot components
/// </summary>
public class ComponentActions : MonoBehaviour
{
    private TransparentController transparentController;
    private Vector3 originalPos;

    [HideInInspector] public Slot assignedSlot;

    private void Awake()
    {
        transparentController = GetComponent<TransparentController>();
    }

    private void OnMouseEnter()
    {
        var buildingStateService = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingStateService.currentMode is not SelectMode)
            return;

        transparentController.SetTransparent(new Color(1, 1, 1, 0.75f));
    }

    private void OnMouseExit() => transparentController.SetOriginal();

    private void OnMouseUp()
    {
        var buildingStateService = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingStateService.currentMode is not SelectMode)
            return;

        // Releasing the mouse after dragging the camera does not count as selecting this
        // component.
        if (CameraMovement.Instance.hasDraggedCamera)
            return;

        originalPos = transform.position;

        PlaceSlotsMode placeSlotsMode = new PlaceSlotsMode();
        StartCoroutine(ChangeMode(buildingStateService, placeSlotsMode, () =>
        {
            placeSlotsMode.StartMovingComponent(gameObject, assignedSlot);
            ServiceLocator.Instance
                .AccessService<BuildingUIService>()
                .ChangePage("move_slots_mode");
        }));
    }

    private IEnumerator ChangeMode(
        BuildingStateService buildingStateService, 
        IBuildingMode mode, 
        System.Action callback)
    {
        buildingStateService.SetMode(mode);
        // The callback runs one frame after SetMode, so the new mode is in place before
        // StartMovingComponent is called on it.
        yield return null;

        callback?.Invoke();
    }

    public void ReturnToOriginalPos()
    {
        // originalPos is written only in OnMouseUp. If this runs before any click, the object
        // moves to the world origin.
        transform.position = originalPos;
        transparentController.SetOriginal();
        assignedSlot.AssignToSlot(GetComponent<SlotController>().slotData, gameObject);
        assignedSlot.RefreshEffect();
    }
}
