using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class SelectMode : IBuildingMode
{
    private ObjectActions lastHovered;
    
    public bool Enter()
    {
        // If the instance is null, the grid has been unloaded (the instance gets unloaded with the grid)
        // so there is nothing to rebind
        if (BuildingSystem.Instance != null) BuildingSystem.Instance.Bind();
        return true;
    }

    public void Exit()
    {
        // Only the last hovered object is restored, so its highlight does not linger after
        // switching mode.
        if (lastHovered != null) lastHovered.transparentController.SetOriginal();
    }

    public void HandleClick(ObjectActions actions, PlaceableObject placeableObject)
    {
        // A click in select mode opens the room actions page for the clicked object.
        BuildingUIService buildingUIService = ServiceLocator.Instance.AccessService<BuildingUIService>();
        buildingUIService.ChangePage("room_actions");
        buildingUIService.roomActions.SetRoomActions(actions.roomActions);
    }

    public void HandleHover(ObjectActions actions)
    {
        lastHovered = actions;
        actions.transparentController.SetTransparent(new Color(1, 1, 1, 0.45f));
    }

    public void HandleUnhover(ObjectActions actions)
    {
        actions.transparentController.SetOriginal();
    }

    public void HandleUpdate()
    {
    }
}
