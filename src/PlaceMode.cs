/*
 * Placement mode for the building system: entering it from another mode unlocks the camera, shows
 * room indicators, grid and glowing outlines, and starts the held object following the pointer. A
 * click then checks the spot and the soul cost, asks for confirmation on a first paid purchase,
 * and places the object. After a paid placement the mode spawns another copy of currentPrefab
 * while souls still cover the price; otherwise it switches to SelectMode. Exit undoes the visuals,
 * cancels any held object and returns the UI to the build page.
 */
using System.Collections;
using UnityEngine;

public class PlaceMode : IBuildingMode
{
    /// <summary>
    /// Prefab handed to CreateObject after a paid placement, so the next copy of the same room is
    /// ready to place.
    /// </summary>
    public GameObject currentPrefab;

    /// <summary>
    /// Returns true only when switching in from a different mode; re-entering PlaceMode returns
    /// false and repeats none of the setup.
    /// </summary>
    public bool Enter()
    {
        bool enteringFromOtherMode = ServiceLocator.Instance.AccessService<BuildingStateService>().currentMode is not PlaceMode;

        if (enteringFromOtherMode)
        {
            CameraMovement.Instance.movementEnabled = true;

            var roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
            roomGraphService.EnableIndicators();

            // Assumes BuildingSystem already holds an object being placed; its outline lines are
            // shown while it moves.
            foreach (GameObject line in BuildingSystem.Instance.placingObject.glowingLines)
            {
                line.SetActive(true);
            }

            BuildingSystem.Instance.ShowGrid();

            BuildingSystem.Instance.placingObject.GetComponent<ObjectActions>().StartMoving();
        }
        return enteringFromOtherMode;
    }

    public void Exit()
    {
        var roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        roomGraphService.DisableIndicators();

        BuildingSystem.Instance.HideGrid();
        // Cancel runs after the grid is hidden so any object still held is dropped when leaving
        // the mode.
        BuildingSystem.Instance.Cancel();
        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("build_mode");
    }

    public void HandleClick(ObjectActions actions, PlaceableObject placeableObject)
    {

        // Objects already placed are ignored here; only the one being carried reacts to a click.
        if (!placeableObject.Placed)
        {
            var resourcesService = ServiceLocator.Instance.AccessService<ResourcesService>();

            if (BuildingSystem.Instance.CanPlaceObject(placeableObject))
            {
                // Objects placed before (being moved) skip the price check; only a first placement
                // must be affordable.
                if (placeableObject.hasBeenPlaced || resourcesService.Souls >= placeableObject.soulsOnBuy)
                {
                    // A first placement with a positive price waits for the dialog, and souls are
                    // removed only inside its confirm callback, so cancelling spends nothing.
                    if (!placeableObject.hasBeenPlaced && placeableObject.soulsOnBuy > 0)
                    {
                        ServiceLocator.Instance.AccessService<BuildingUIService>().OpenConfirmationDialog($"Are you sure you want to buy this room? It will cost {placeableObject.soulsOnBuy} Souls.", () =>
                        {
                            resourcesService.RemoveSouls(placeableObject.soulsOnBuy);
                            ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("place");
                            ServiceLocator.Instance.AccessService<TutorialService>().CloseTutorial();
                            // isMoving false marks a purchase, which lets ConfirmPlace spawn
                            // another copy.
                            ConfirmPlace(actions, placeableObject, false);
                        });
                    }
                    else
                    {
                        ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("place");
                        // Reached for moved objects and for never-placed objects that cost
                        // nothing; isMoving true means no new copy is spawned afterwards.
                        ConfirmPlace(actions, placeableObject, true);
                    }
                }
                else
                {
                    ServiceLocator.Instance.AccessService<NotificationsService>().ShowNotification("not_enough_souls");
                    // Unaffordable: the held object is dropped and the mode falls back to
                    // selection.
                    BuildingSystem.Instance.Cancel();
                    var buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
                    buildingState.PlaySFX("error");
                    buildingState.SetMode(new SelectMode());
                }
            }
            else
            {
                // An invalid spot only plays the error sound; the object stays held so the player
                // can try elsewhere.
                ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("error");
            }
        }
    }

    /// <summary>
    /// Places the object, snaps it to the building height and centres the camera on it, then
    /// decides whether to keep placing.
    /// </summary>
    private void ConfirmPlace(ObjectActions actions, PlaceableObject placeableObject, bool isMoving)
    {
        foreach (GameObject line in placeableObject.glowingLines)
        {
            line.SetActive(false);
        }

        BuildingSystem.Instance.PlaceObject(placeableObject);
        var snappedPosition = placeableObject.transform.position;
        // Only the height is snapped; x and z stay where PlaceObject left them.
        snappedPosition.y = BuildingSystem.Instance.yPos;

        placeableObject.transform.position = snappedPosition;
        CameraMovement.Instance.SetCameraPosition(snappedPosition);

        actions.transparentController.SetOriginal();

        // Checked after the souls were removed: with 250 souls and a cost of 100, 150 remain and a
        // new copy is created; with 150, 50 remain and the mode goes to SelectMode.
        if (!isMoving && ServiceLocator.Instance.AccessService<ResourcesService>().Souls >= placeableObject.soulsOnBuy)
        {
            BuildingSystem.Instance.CreateObject(currentPrefab);
        }
        else
        {
            ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
        }

        // PlaceMode is not a MonoBehaviour, so the camera's MonoBehaviour hosts the coroutine.
        CameraMovement.Instance.StartCoroutine(TriggerTutorial());
    }

    /// <summary>
    /// Runs up to its first yield inside StartCoroutine, so the mode check happens at once and the
    /// tutorial checks follow half a second later.
    /// </summary>
    private IEnumerator TriggerTutorial()
    {
        // A copy still held after a purchase keeps following the pointer.
        if (BuildingSystem.Instance.placingObject == null)
            ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
        // Tutorials are tried only after this delay, not in the same frame as the placement.
        yield return new WaitForSeconds(0.5f);

        var tutorialService = ServiceLocator.Instance.AccessService<TutorialService>();

        // "start_round" is tried only when "buy_unit" does not trigger.
        if (!tutorialService.TryTriggerTutorial("buy_unit"))
        {
            tutorialService.TryTriggerTutorial("start_round");
        }
    }

    /// <summary>
    /// Hover, unhover and per-frame updates need no handling in this mode.
    /// </summary>
    public void HandleHover(ObjectActions actions) { }

    public void HandleUnhover(ObjectActions actions) { }

    public void HandleUpdate() { }
}
