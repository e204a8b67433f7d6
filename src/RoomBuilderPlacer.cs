/*
 * Room editor placement tool. A ghost copy of a chosen tile prefab follows the mouse in Update,
 * snapped so the corner of its bounds sits on the grid cell under the cursor. A plain Confirm
 * click commits the ghost into the current room's list for its tile type and spawns a fresh ghost
 * of the same prefab. A Confirm with Modifier held raycasts the object layer and deletes what it
 * hits from those lists and the scene, while Cancel and Modifier discard the ghost and Rotate
 * turns it by 90 degrees.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class RoomBuilderPlacer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read by RoomTileButton; the last instance to wake is the one used.
    /// </summary>
    public static RoomBuilderPlacer Instance;

    InputSystem_Actions inputs;

    [SerializeField] GridLayout currentGridLayout;
    [SerializeField] Grid currentGrid;
    /// <summary>
    /// Assigned by RoomBuilderUI.NewRoom; new ghosts are created under it.
    /// </summary>
    [HideInInspector] public Transform tilesContainer;
    /// <summary>
    /// Read when a ghost is spawned, for its layer, and when it is committed, for the list it
    /// joins, so it must be set before StartPlacingTile.
    /// </summary>
    [HideInInspector] public TileType placingType;
    [SerializeField] LayerMask layer;
    [SerializeField] LayerMask objectLayer;
    [HideInInspector] public List<GameObject> columns;
    /// <summary>
    /// The ghost that currently follows the mouse, or null when nothing is being placed.
    /// </summary>
    GameObject placingTile;
    /// <summary>
    /// Kept so NormalClick can spawn the next ghost from the same prefab.
    /// </summary>
    GameObject placingTilePrefab;

    void Awake()
    {
        Instance = this;
        inputs = new();
        inputs.Building.Enable();
        // Subscribed once: ClearEvents cannot remove these lambdas.
        inputs.Building.Confirm.performed += (ctx) => HandleClick();
        inputs.Building.Cancel.performed += (ctx) => HandleCancel();
        inputs.Building.Rotate.performed += (ctx) => HandleRotate();
        // Pressing Modifier alone discards the ghost, which is why ModifiedClick works without
        // one.
        inputs.Building.Modifier.performed += (ctx) =>
        {
            Destroy(placingTile);
            placingTile = null;
            ClearEvents();
        };
    }

    /// <summary>
    /// Maps the UI identifier strings to TileType; any other string leaves the current type
    /// unchanged.
    /// </summary>
    public void SetPlacingType(string placingType)
    {
        switch (placingType)
        {
            case "floor":
                SetPlacingType(TileType.Floor);
                return;
            case "under":
                SetPlacingType(TileType.Under);
                return;
            case "wall":
                SetPlacingType(TileType.Wall);
                return;
            case "door":
                SetPlacingType(TileType.Door);
                return;
            case "column":
                SetPlacingType(TileType.Column);
                return;
        }
    }

    public void SetPlacingType(TileType placingType) => this.placingType = placingType;

    public void StartPlacingTile(GameObject tilePrefab)
    {
        // Any earlier ghost is removed, so only one follows the mouse at a time.
        Destroy(placingTile);
        placingTile = null;
        ClearEvents();
        placingTilePrefab = tilePrefab;
        placingTile = Instantiate(tilePrefab, tilesContainer);
        // Under tiles go on the GroundCrack layer and every other type on Room, so the layer
        // depends on the placingType set beforehand.
        if (placingType == TileType.Under)
        {
            placingTile.layer = LayerMask.NameToLayer("GroundCrack");
        }
        else
        {
            placingTile.layer = LayerMask.NameToLayer("Room");
        }
    }

    void ClearEvents()
    {
        inputs.Building.Confirm.performed -= (ctx) => HandleClick();
        inputs.Building.Cancel.performed -= (ctx) => HandleCancel();
        inputs.Building.Rotate.performed -= (ctx) => HandleRotate();
        inputs.Building.Modifier.performed -= (ctx) =>
        {
            Destroy(placingTile);
            placingTile = null;
            ClearEvents();
        };
    }

    public void HandleCancel()
    {
        if (!IsMouseInsideScreen()) return;
        // A pointer over a UI element means the input was meant for the UI, so the scene is left
        // alone.
        if (EventSystem.current.IsPointerOverGameObject()) return;
        Cancel();
    }

    public void Cancel()
    {
        Destroy(placingTile);
        placingTile = null;
        ClearEvents();
    }

    public void HandleRotate()
    {
        if (placingTile == null) return;
        if (!IsMouseInsideScreen()) return;
        if (EventSystem.current.IsPointerOverGameObject()) return;
        Vector3 rotation = placingTile.transform.eulerAngles;
        // Example: a tile at y 270 becomes 360, which is the same heading as 0.
        rotation.y += 90;
        placingTile.transform.rotation = Quaternion.Euler(rotation);
    }

    public void HandleClick()
    {
        if (!IsMouseInsideScreen()) return;
        if (EventSystem.current.IsPointerOverGameObject()) return;
        // Holding Modifier at the moment of Confirm selects deletion instead of placement.
        if (inputs.Building.Modifier.IsPressed())
        {
            ModifiedClick();
        }
        else
        {
            NormalClick();
        }
    }

    void ModifiedClick()
    {
        // The ghost is dropped first, so deleting also leaves placement mode.
        if (placingTile != null) Destroy(placingTile);
        placingTile = null;
        ClearEvents();

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, objectLayer))
        {
            // Destroy Floors
            PlaceableObject placeableObject = RoomBuilderUI.Instance.currentRoom.GetComponent<PlaceableObject>();
            // IndexOf returns -1 when the object is not in a list, so a removal happens only in
            // the list that holds it; a hit wall is destroyed without touching any list.
            int renIndex = placeableObject.floors.IndexOf(hit.collider.gameObject.GetComponent<Renderer>());
            if (renIndex != -1) placeableObject.floors.RemoveAt(renIndex);
            // Destroy Doors
            int doorIndex = placeableObject.DoorObjects.IndexOf(hit.collider.gameObject.transform);
            if (doorIndex != -1) placeableObject.DoorObjects.RemoveAt(doorIndex);
            // Destroy Columns
            int colIndex = columns.IndexOf(hit.collider.gameObject);
            if (colIndex != -1) columns.RemoveAt(colIndex);

            Destroy(hit.collider.gameObject);
        }
    }

    void NormalClick()
    {
        if (placingTile == null) return;
        PlaceableObject placeableObject = RoomBuilderUI.Instance.currentRoom.GetComponent<PlaceableObject>();
        // Floors are recorded by Renderer, and doors by Transform and also moved under the room's
        // door container. Columns go into this component's list, while Under and Wall tiles stay
        // only as children of tilesContainer.
        if (placingType == TileType.Floor) placeableObject.floors.Add(placingTile.GetComponent<Renderer>());
        else if (placingType == TileType.Door)
        {
            placeableObject.DoorObjects.Add(placingTile.transform);
            placingTile.transform.parent = placeableObject.doorContainer;
        }
        else if (placingType == TileType.Column) columns.Add(placingTile);
        // Clearing the reference before StartPlacingTile stops its Destroy call from removing the
        // tile that was just committed.
        placingTile = null;
        ClearEvents();
        StartPlacingTile(placingTilePrefab);
    }

    bool IsMouseInsideScreen()
    {
        Vector3 mousePos = Input.mousePosition;
        return mousePos.x >= 0 && mousePos.x <= Screen.width && mousePos.y >= 0 && mousePos.y <= Screen.height;
    }

    void Update()
    {
        if (placingTile == null) return;
        if (!IsMouseInsideScreen()) return;
        var mousePosition = Mouse.current.position.ReadValue();

        if (Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out RaycastHit hit, 100, layer))
        {
            // CellToWorld gives the cell's origin, which is the point the tile's bounds corner is
            // aligned to.
            Vector3Int cellPos = currentGridLayout.WorldToCell(hit.point);
            Vector3 targetPos = currentGridLayout.CellToWorld(cellPos);
            // Built in the tile's local space, from either the BoxCollider or all child renderers.
            Bounds totalBounds = new();

            // Prefer single BoxCollider
            if (placingTile.TryGetComponent(out BoxCollider box))
            {
                Vector3 boxLocalMin = box.center - box.size * 0.5f;
                Vector3 boxLocalMax = box.center + box.size * 0.5f;
                totalBounds.SetMinMax(boxLocalMin, boxLocalMax);
            }
            else
            {
                Renderer[] rens = placingTile.GetComponentsInChildren<Renderer>();
                if (rens.Length == 0)
                {
                    // With nothing to measure, the pivot itself is snapped to the cell while the
                    // height is kept.
                    targetPos.y = placingTile.transform.position.y;
                    placingTile.transform.position = targetPos;
                    return;
                }
                bool first = true;
                foreach (Renderer ren in rens)
                {
                    // Renderer bounds are world-aligned boxes; converting their corners into local
                    // space lets them be measured against the tile's pivot whatever its rotation.
                    Vector3 min = placingTile.transform.InverseTransformPoint(ren.bounds.min);
                    Vector3 max = placingTile.transform.InverseTransformPoint(ren.bounds.max);
                    if (first)
                    {
                        // A turned tile swaps the corners' components, so each is sorted first.
                        totalBounds.SetMinMax(Vector3.Min(min, max), Vector3.Max(min, max));
                        first = false;
                    }
                    else
                    {
                        totalBounds.Encapsulate(min);
                        totalBounds.Encapsulate(max);
                    }
                }
            }

            // Only the footprint corner matters; y is zero because the height is restored from the
            // current position below.
            Vector3 localBottomBackLeft = new Vector3(totalBounds.min.x, 0, totalBounds.min.z);

            Vector3 pivotWorldFromBounds = placingTile.transform.TransformPoint(localBottomBackLeft);
            // Example: an unrotated tile with scale 1 and a box of center (0,0.5,0) and size
            // (2,1,2) has local min (-1,0,-1), so the offset is (1,0,1). A cell origin of (2,0,3)
            // then gives x 3 and z 4, putting the box corner on the cell corner.
            Vector3 pivotOffset = placingTile.transform.position - pivotWorldFromBounds;

            Vector3 newPosition = targetPos + pivotOffset;
            // Only x and z follow the grid; the ghost keeps its current height.
            newPosition.y = placingTile.transform.position.y;

            placingTile.transform.position = newPosition;
        }
    }
}
