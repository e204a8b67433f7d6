/*
 * Lets the player drag a slot component over the grid and drop it into a room slot, either as a
 * new instance or by moving one that is already placed. Enter binds Cancel and Rotate, unbinds the
 * building system and shows the grid. Exit undoes all of this and destroys any object still held.
 * StartPlacingComponent or StartMovingComponent must run after entry to set the held object; until
 * then update, click, cancel and rotate do nothing. Each frame the object follows the mouse,
 * tinted green or red by validity. A click places it, after a confirmation dialog for paid
 * purchases, then either starts another copy or returns to select mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlaceSlotsMode : IBuildingMode
{
    private InputSystem_Actions inputs;
     // used to calculate size, it contains all the data of the current object
    private SlotComponent slotComponent;
    public bool IsPlacing => placingComponent != null;
    /// <summary>
    /// The held object; it is set to null once placed so that Exit, which destroys whatever is
    /// still held, leaves the placed object alone.
    /// </summary>
    [HideInInspector] public GameObject placingComponent;
    private TransparentController transparentController; // needed for changing opacity
    private Renderer currentRenderer;
    /// <summary>
    /// True while relocating an existing object: cancel then returns it instead of destroying it,
    /// placing costs nothing, and placement never chains into another copy.
    /// </summary>
    private bool isMoving;

    public bool Enter()
    {
        // A fresh action map per entry, so Cancel and Rotate are bound only while this mode is
        // active and unbound and disposed again in Exit.
        inputs = new InputSystem_Actions();
        inputs.Building.Enable();
        inputs.Building.Cancel.performed += OnCancel;
        
        inputs.Building.Rotate.performed += OnRotate;
        ServiceLocator.Instance.AccessService<TutorialService>().TryTriggerTutorial("placing_slot");
        // Unbind here is paired with Bind in Exit.
        BuildingSystem.Instance.Unbind();
        BuildingSystem.Instance.ShowGrid();
        return true;
    }

    private void OnCancel(InputAction.CallbackContext context)
    {
        if (placingComponent != null)
        {
            // Cancel is ignored while a tutorial plays, and also when nothing is held.
            if  (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying) return;
            if (!isMoving) Object.Destroy(placingComponent);
            else
            {
                placingComponent.GetComponent<ComponentActions>().ReturnToOriginalPos();
                placingComponent.GetComponent<Collider>().enabled = true;
            }
            // Cleared before SetMode, because SetMode calls this mode's Exit, which would
            // otherwise destroy the object that was just returned.
            placingComponent = null;
            // SetMode runs Exit from inside this input callback, so the handlers are removed and
            // the action map disposed at this point.
            ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
        }
    }

    private void OnRotate(InputAction.CallbackContext context)
    {
        if (placingComponent != null)
        {
            if (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying) return;
            ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("rotate");
            placingComponent.GetComponent<SlotController>().RotateSlot();
        }
    }

    public void Exit()
    {
        // Any object still held is destroyed here, whether it is new or being moved.
        if (placingComponent != null)
        {
            Object.Destroy(placingComponent);
        }
        inputs.Building.Cancel.performed -= OnCancel;
        
        inputs.Building.Rotate.performed -= OnRotate;
        inputs.Dispose();
        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("build_mode");
        BuildingSystem.Instance.Bind();
        BuildingSystem.Instance.HideGrid();
    }

    public void StartPlacingComponent (SlotComponent slotComponent)
    {
        // Starting again replaces any previous held object.
        if (placingComponent != null) Object.Destroy(placingComponent);
        foreach (RoomNode roomNode in ServiceLocator.Instance.AccessService<RoomGraphService>().Rooms)
        {
            foreach (Slot slot in roomNode.RoomData.slots)
            {
                slot.RefreshEffect();
            }
        }
        this.slotComponent = slotComponent;
        placingComponent = Object.Instantiate(slotComponent.prefab);
        placingComponent.GetComponent<Collider>().enabled = false;
        transparentController = placingComponent.GetComponent<TransparentController>();
        // Used in HandleUpdate to lift the object by half its height.
        currentRenderer = transparentController.rend;
        isMoving = false;
        
    }

    public void StartMovingComponent(GameObject instancedObject, Slot assignedSlot)
    {
        // The original slot is freed first, so the object can be dropped back into it without
        // being rejected as occupied.
        assignedSlot.ClearSlot(true);
        isMoving = true;
        foreach (RoomNode roomNode in ServiceLocator.Instance.AccessService<RoomGraphService>().Rooms)
        {
            foreach (Slot slot in roomNode.RoomData.slots)
            {
                slot.RefreshEffect();
            }
        }
        placingComponent = instancedObject;
        placingComponent.GetComponent<Collider>().enabled = false;
        transparentController = placingComponent.GetComponent<TransparentController>();
        // Levels and costs are then checked against the moved object's own data.
        slotComponent = instancedObject.GetComponent<SlotController>().slotData;
        currentRenderer = transparentController.rend;
    }

    public void HandleClick(ObjectActions actions, PlaceableObject placeableObject)
    {
        // prevent the click event if the camera has been dragged
        if (CameraMovement.Instance.hasDraggedCamera) return;
        
        // can't specify one variable and null it
        if (placingComponent == null) return;
        
        //selecting which slot we want to place our object in
        Slot selectedSlot = null;
        Vector2 screenPos = Mouse.current.position.ReadValue();
        // Only colliders on the Slot layer within 100 units of the camera ray can be picked.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out RaycastHit hit, 100f, LayerMask.GetMask("Slot")))
        {
            selectedSlot = hit.collider.GetComponent<Slot>();
        }
        // if the slot isn't null, the player has sufficient level, the slot isn't occupied
        // and the component fits inside the slot
        if (selectedSlot != null && selectedSlot.level >= slotComponent.level && !selectedSlot.isOccupied && IsInsideSlot(selectedSlot, placingComponent))
        {
            ResourcesService resourcesService = ServiceLocator.Instance.AccessService<ResourcesService>();
            // The position and object are captured at click time because the dialog callback runs
            // later, while HandleUpdate keeps moving the still-held object; the position is
            // restored after assignment.
            Vector3 savedPosition = placingComponent.transform.position;
            GameObject savedComponent = placingComponent;
            // Only new purchases that cost souls ask for confirmation; moves and free items are
            // placed at once. If the dialog is never confirmed, nothing changes and placement
            // continues.
            if (!isMoving && slotComponent.soulsOnBuy > 0)
            {
                ServiceLocator.Instance.AccessService<BuildingUIService>().OpenConfirmationDialog($"Are you sure you want to buy {slotComponent.displayName}? It will cost {slotComponent.soulsOnBuy} Souls.", () =>
                {
                    resourcesService.RemoveSouls(slotComponent.soulsOnBuy);
                    transparentController.SetOriginal();
                    savedComponent.GetComponent<Collider>().enabled = true;
                    selectedSlot.AssignToSlot(slotComponent, savedComponent);
                    selectedSlot.RefreshEffect();
                    SlotController sc = savedComponent.GetComponent<SlotController>();
                    placingComponent = null;
                    savedComponent.transform.position = savedPosition;
                    sc.Place();
                    ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("place");
                    // Example: with a cost of 50 and 120 souls, 70 remain after paying, so another
                    // copy starts; with 70 souls, 20 remain, so it returns to select mode.
                    if (resourcesService.Souls >= slotComponent.soulsOnBuy) StartPlacingComponent(slotComponent);
                    else ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
                });
            }
            else
            {
                transparentController.SetOriginal();
                placingComponent.GetComponent<Collider>().enabled = true;
                selectedSlot.AssignToSlot(slotComponent, placingComponent);
                SlotController sc = placingComponent.GetComponent<SlotController>();
                placingComponent = null;
                savedComponent.transform.position = savedPosition;
                sc.Place();
                ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("place");
                // The tutorial check is evaluated first, so it is tried on every immediate
                // placement and ends placement when it triggers. Moving, or too few souls for
                // another copy, also ends it.
                if (ServiceLocator.Instance.AccessService<TutorialService>().TryTriggerTutorial("open_shop_entrance") || isMoving || resourcesService.Souls < slotComponent.soulsOnBuy)
                {
                    foreach (RoomNode roomNode in ServiceLocator.Instance.AccessService<RoomGraphService>().Rooms)
                    {
                        foreach (Slot slot in roomNode.RoomData.slots)
                        {
                            slot.RefreshEffect();
                        }
                    }
                    slotComponent = null;
                    ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
                }
                else if (!isMoving && resourcesService.Souls >= slotComponent.soulsOnBuy) StartPlacingComponent(slotComponent);
            }
        }
        else
        {
            NotificationsService notificationService = ServiceLocator.Instance.AccessService<NotificationsService>();
            // A missing, occupied or too-small slot shows "inside_slot". Only a valid, empty,
            // fitting slot of too low a level shows "slot_level". The error sound plays in every
            // failure case.
            if (selectedSlot == null || selectedSlot.isOccupied || !IsInsideSlot(selectedSlot, placingComponent))
                notificationService.ShowNotification("inside_slot");
            else if (selectedSlot.level < slotComponent.level) notificationService.ShowNotification("slot_level");
            ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("error");
        }
    }

    public void HandleHover(ObjectActions actions)
    {
    }

    public void HandleUpdate()
    {
        // if it doesn't contain a targeted component to add, return
        if (placingComponent == null) return;

        // Three layers are tried in order: Slot decides the colour, Floor gives the position, and
        // Base is a fallback position when neither is hit. If nothing is hit, the object stays
        // where it was.
        Vector2 screenPos = Mouse.current.position.ReadValue();
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        if (Physics.Raycast(ray, out RaycastHit hit, 100f, LayerMask.GetMask("Slot")))
        {
            Slot slot = hit.collider.GetComponent<Slot>();
            // calculating position
            if (Physics.Raycast(ray, out RaycastHit floorHit, 100f, LayerMask.GetMask("Floor")))
            {
                Vector3 exactPoint = floorHit.point;
                // Snapped coordinates are shifted by half a tile on x and z to centre the object
                // in its tile.
                Vector3 gridPosition = BuildingSystem.Instance.SnapCoordinatesToGrid(exactPoint);
                
                // middle of the tile
                gridPosition += new Vector3(0.5f, 0f, 0.5f);

                // adjusting so that it stays above the floor
                // offset is the bound extents (so that it doesn't collide with the ground)
                gridPosition.y = exactPoint.y + currentRenderer.bounds.extents.y;
                
                placingComponent.transform.position = gridPosition;
            }

            // change color accordingly
            if (IsInsideSlot(slot, placingComponent) && slot.level >= slotComponent.level && !slot.isOccupied)
                transparentController.SetTransparent(new Color(0, 1, 0, 0.75f));
            else transparentController.SetTransparent(new Color(1, 0, 0, 0.75f));
        }
        // calculating position if the component isn't in a slot
        else if (Physics.Raycast(ray, out RaycastHit floorHit, 100f, LayerMask.GetMask("Floor")))
        {
            Vector3 exactPoint = floorHit.point;
            Vector3 gridPosition = BuildingSystem.Instance.SnapCoordinatesToGrid(exactPoint);
            
            gridPosition += new Vector3(0.5f, 0f, 0.5f);
            gridPosition.y = exactPoint.y + currentRenderer.bounds.extents.y;

            placingComponent.transform.position = gridPosition;
            transparentController.SetTransparent(new Color(1, 0, 0, 0.75f));
        }
        else
        {
            // The Base layer is the last fallback, so the object keeps following the cursor off
            // the floor.
            if (Physics.Raycast(ray, out RaycastHit floorHit2, 100f, LayerMask.GetMask("Base")))
            {
                Vector3 exactPoint = floorHit2.point;
                Vector3 gridPosition = BuildingSystem.Instance.SnapCoordinatesToGrid(exactPoint);
            
                gridPosition += new Vector3(0.5f, 0f, 0.5f);
                gridPosition.y = exactPoint.y + currentRenderer.bounds.extents.y;

                placingComponent.transform.position = gridPosition;
                transparentController.SetTransparent(new Color(1, 0, 0, 0.75f));
            }
        }
    }
    
    /// <summary>
    /// Compares world-space axis-aligned bounds on x and z only, ignoring height; touching edges
    /// count as inside. Example: slot x 0 to 2 and component x 0.5 to 1.5 fits, but component x 1.5
    /// to 2.5 does not.
    /// </summary>
    private bool IsInsideSlot(Slot slot, GameObject component)
    {
        var slotCollider = slot.GetComponent<Collider>();
        var componentCollider = component.GetComponent<Collider>();

        bool xAxis = componentCollider.bounds.min.x >= slotCollider.bounds.min.x && componentCollider.bounds.max.x <= slotCollider.bounds.max.x;
        bool zAxis = componentCollider.bounds.min.z >= slotCollider.bounds.min.z && componentCollider.bounds.max.z <= slotCollider.bounds.max.z;

        return xAxis && zAxis;
    }

    public void HandleUnhover(ObjectActions actions)
    {
    }
}
