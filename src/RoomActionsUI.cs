using UnityEngine;

/// <summary>
/// The actions the room-actions page offers for this room. The boss room is neither moved nor sold.
/// </summary>
public class RoomActionsUI : MonoBehaviour
{
    private PlaceableObject placeableObject;

    public bool CanBeModified => placeableObject.buildingType != BuildingType.Boss;

    private void Awake()
    {
        placeableObject = GetComponent<PlaceableObject>();
    }

    /// <summary>
    /// Picks the room up again; placing it back is free and cancelling returns it where it was.
    /// </summary>
    public void Move()
    {
        if (!CanBeModified || !placeableObject.Placed || placeableObject.isAnimating) return;

        BuildingSystem.Instance.UnplaceObject(placeableObject);
        ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new PlaceMode());
        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("build_mode");
    }

    public void Sell()
    {
        if (!CanBeModified || !placeableObject.Placed || placeableObject.isAnimating) return;

        ServiceLocator.Instance.AccessService<ResourcesService>().AddSouls(placeableObject.soulsOnSell);
        // Unplacing frees the cells and drops the room from the graph, but also makes it the held
        // room, which it must not stay while it sinks away.
        BuildingSystem.Instance.UnplaceObject(placeableObject);
        BuildingSystem.Instance.placingObject = null;
        StartCoroutine(placeableObject.DestroyAnimation());
        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("build_mode");
    }
}
