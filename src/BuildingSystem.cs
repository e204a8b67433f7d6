/*
 * Handles room placement on a grid, using a 500 by 500 tilemap as the occupancy map: a cell
 * holding blockedTile is taken, and any other cell is free. CreateObject spawns a prefab as
 * placingObject. CanBePlaced turns that object's BoxCollider footprint into cells and tests them.
 * PlaceObject registers the object in RoomGraphService and marks its cells, while UnplaceObject
 * undoes both and hands the object back as placingObject. Start places the boss room prefab at the
 * origin through CreateStartingContent. Rotate and cancel input is bound while building, unbound
 * when a round starts and bound again when it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using DG.Tweening;

public class BuildingSystem : MonoBehaviour
{
    /// <summary>
    /// Set in every Awake with no duplicate check, so the last instance to wake wins.
    /// GetMouseWorldPosition and SnapCoordinatesToGrid read yPos through it rather than through
    /// this.
    /// </summary>
    public static BuildingSystem Instance;
    public GridLayout gridLayout;
    /// <summary>
    /// Height that every snapped and mouse position is forced to; CreateObject lifts a new preview
    /// 0.05 above it.
    /// </summary>
    public float yPos;

    [SerializeField] private Tilemap tilemap;
    public TileBase blockedTile;

    [SerializeField] private Transform parentTransform;
    [SerializeField] private GameObject bossRoom;
    [SerializeField] private GameObject baseObj;

    [SerializeField] private LayerMask baseLayermask;
    private Grid grid;
    private InputSystem_Actions inputs;

    /// <summary>
    /// Object currently held for positioning, or null when nothing is held; rotate and cancel input
    /// do nothing while it is null.
    /// </summary>
    [HideInInspector] public PlaceableObject placingObject;

    public UnityEvent OnRoundStarted;
    public UnityEvent OnRoundEnded;
    
    private void Awake()
    {
        Instance = this;
        grid = gridLayout.gameObject.GetComponent<Grid>();

        // Fixes the tilemap bounds at 500 by 500 cells from cell (0,0,0); ResizeBounds applies the
        // new origin and size.
        tilemap.origin = Vector3Int.zero;
        tilemap.size = new Vector3Int(500, 500, 1);
        tilemap.ResizeBounds();

        // Created here because OnEnable runs after Awake on the same component and calls Bind,
        // which needs these actions.
        inputs = new InputSystem_Actions();
    }
    private void Start()
    {
        PlaceStartingContent();
    }

    private void OnEnable()
    {
        Bind();
        // While a round runs, HandleRoundStarted unbinds building input, and HandleRoundEnded
        // binds it again.
        GameEvents<OnRoundStart>.Subscribe(HandleRoundStarted);

        GameEvents<OnRoundEnd>.Subscribe(HandleRoundEnded);
    }

    private void OnDisable()
    {
        Unbind();
        GameEvents<OnRoundStart>.Unsubscribe(HandleRoundStarted);

        GameEvents<OnRoundEnd>.Unsubscribe(HandleRoundEnded);
    }

    private void HandleRoundStarted()
    {
        OnRoundStarted?.Invoke();
        Unbind();
    }

    private void HandleRoundEnded()
    {
        OnRoundEnded?.Invoke();
        Bind();
    }

    /// <summary>
    /// The handlers are removed before they are added, so Bind calls with no Unbind between them
    /// keep one of each and a press fires once.
    /// </summary>
    public void Bind()
    {
        inputs.Building.Enable();
        inputs.Building.Rotate.performed -= Rotate;
        inputs.Building.Rotate.performed += Rotate;
        inputs.Building.Cancel.performed -= CancelPerformed;
        inputs.Building.Cancel.performed += CancelPerformed;
        
    }

    public void Unbind()
    {
        inputs.Building.Rotate.performed -= Rotate;
        inputs.Building.Cancel.performed -= CancelPerformed;

        // Disabling the Building map comes after the handlers are removed, so a later Bind starts
        // from zero handlers.
        inputs.Building.Disable();
    }

    private void CancelPerformed(InputAction.CallbackContext _)
    {
        if (placingObject == null) return;
        // Cancel input is ignored during the tutorial; otherwise the held object is cancelled and
        // the building state returns to SelectMode.
        if (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying) return;
        Cancel();
        ServiceLocator.Instance.AccessService<BuildingStateService>().SetMode(new SelectMode());
    }

    public void ShowGrid()
    {
        baseObj.SetActive(true);
    }
    public void HideGrid()
    {
        baseObj.SetActive(false);
    }

    private void PlaceStartingContent()
    {
        CreateStartingContent(bossRoom, Vector3.zero);
    }

    private void CreateStartingContent(GameObject prefab, Vector3 position)
    {
        // Spawned at the snapped origin first; the block below then shifts it so that its
        // footprint center, not its pivot, sits on the snapped point.
        GameObject startRoom = Instantiate(prefab, SnapCoordinatesToGrid(position), Quaternion.identity);
        startRoom.transform.SetParent(parentTransform, true);

        PlaceableObject placeableComponent = startRoom.GetComponent<PlaceableObject>();
        // Starts with zero size at the local origin and is filled in local space of the spawned
        // room.
        Bounds combinedBounds = new Bounds();

        // Prefers one BoxCollider's local box on the PlaceableObject's own object, and falls back
        // to the union of child renderer bounds.
        if (placeableComponent.TryGetComponent<BoxCollider>(out BoxCollider box)) 
        {
            Vector3 colliderLocalCenter = box.center;
            Vector3 halfSize = box.size * 0.5f;
            
            Vector3 localMin = colliderLocalCenter - halfSize;
            Vector3 localMax = colliderLocalCenter + halfSize;
            
            combinedBounds.SetMinMax(localMin, localMax);
        }
        else
        {
            Renderer[] renderers = startRoom.GetComponentsInChildren<Renderer>();

            foreach (var rend in renderers)
            {
                // Renderer bounds are world-space boxes, so their min and max corners are brought
                // into the room's local space before being merged.
                Vector3 rendLocalMin = startRoom.transform.InverseTransformPoint(rend.bounds.min);
                Vector3 rendLocalMax = startRoom.transform.InverseTransformPoint(rend.bounds.max);

                // The first renderer seeds the box; calling Encapsulate on the empty default would
                // also pull the local origin into the result.
                if (combinedBounds.size == Vector3.zero)
                {
                    combinedBounds.SetMinMax(rendLocalMin, rendLocalMax);
                }
                else
                {
                    combinedBounds.Encapsulate(rendLocalMin);
                    combinedBounds.Encapsulate(rendLocalMax);
                }
            }
        }

        Vector3 targetPivotPos = SnapCoordinatesToGrid(position);

        Vector3 localCenter = combinedBounds.center;
        Vector3 centerWorldPos = startRoom.transform.TransformPoint(localCenter);

        Vector3 pivotWorldPos = startRoom.transform.position;
        Vector3 offsetFromCenterToPivot = pivotWorldPos - centerWorldPos;

        // Example with no rotation and pivot at (0, yPos, 0): a local center of (2,0,3) lies at
        // world (2,y,3), the offset is (-2,0,-3), and the room moves to (-2,y,-3), so its center
        // lands on the snapped point. The height is then kept as spawned.
        Vector3 finalPosition = targetPivotPos + offsetFromCenterToPivot;
        finalPosition.y = startRoom.transform.position.y; 

        startRoom.transform.position = finalPosition;
        // Order matters here: the object is flagged and its colliders collected, then TakeArea
        // blocks its cells, then Place runs, and only after that is it added to the room graph.
        placeableComponent.Placed = true;
        placeableComponent.GetColliders();
        TakeArea(placeableComponent);
        placeableComponent.Place();
        RoomNode newNode = new RoomNode(placeableComponent);
        RoomGraphService roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        roomGraphService.AddRoom(newNode);
        // Only entrance and boss rooms get a named slot in the graph; other types are just added.
        if (placeableComponent.buildingType == BuildingType.Entrance)
        {
            roomGraphService.EntranceRoom = newNode;
        }
        else if (placeableComponent.buildingType == BuildingType.Boss)
        {
            roomGraphService.BossRoom = newNode;
        }
    }

    #region Build Methods

    private void Rotate(InputAction.CallbackContext context)
    {
        if (placingObject == null) return;
        if (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying) return;
        ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("rotate");
        placingObject.Rotate();
    }

    public void Cancel()
    {
        if (placingObject != null)
            placingObject.Cancel();
    }
    public Vector3 GetMouseWorldPosition()
    {
        // Casts from the pointer onto baseLayermask only. On a miss, x and z stay negative
        // infinity, which CameraMovement checks with float.IsInfinity. y is overwritten with yPos
        // in both cases.
        Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
        Vector3 point = Vector3.negativeInfinity;

        if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, baseLayermask))
        {
            point = hit.point;
        }

        point.y = Instance.yPos;
        return point;
    }
    public Vector3 SnapCoordinatesToGrid(Vector3 position)
    {
        // Round-tripping through the cell gives the world position of the containing cell's origin
        // corner, not its center, with height replaced by yPos.
        Vector3Int cellPos = gridLayout.WorldToCell(position);
        position = gridLayout.CellToWorld(cellPos);
        position.y = Instance.yPos;

        return position;
    }

    public void CreateObject(GameObject prefab)
    {
        // Any object already held is cancelled before a new one is spawned.
        if (placingObject != null)
            Cancel();

        GameObject obj = Instantiate(prefab);
        PlaceableObject placeObject = obj.GetComponent<PlaceableObject>();

        // Only one entrance may exist; if the graph already has one, the new instance is destroyed
        // and nothing becomes placingObject.
        if (placeObject.buildingType == BuildingType.Entrance)
        {
            if (ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom != null)
            {
                Destroy(obj);
                return;
            }
        }

        // The preview starts at the cell of the world origin, raised 0.05 above yPos.
        Vector3 position = SnapCoordinatesToGrid(Vector3.zero);
        position.y = Instance.yPos + 0.05f;
        obj.transform.position = position;
        obj.transform.SetParent(parentTransform, true);
        placingObject = placeObject;
    }


    public bool CanBePlaced(PlaceableObject obj)
    {
        // Footprint: for each BoxCollider on the object itself, the four corners of its horizontal
        // face are taken to world space, rotation included, and the axis-aligned box around them
        // is converted to cells. The HashSet merges cells shared by overlapping colliders.
        BoxCollider[] colliders = obj.GetComponents<BoxCollider>();
        HashSet<Vector3Int> occupiedCells = new HashSet<Vector3Int>();
        foreach (var collider in colliders)
        {
            Vector3 halfSize = collider.size * 0.5f;

            // Компенсируем rotation (если коллайдер не 0,0,0)
            Vector3[] localCorners = new Vector3[]
            {
            new Vector3(-halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, halfSize.z),
            new Vector3(-halfSize.x, 0, halfSize.z)
            };

            Vector3[] rotatedCorners = new Vector3[4];

            for (int i = 0; i < 4; i++)
            {
                rotatedCorners[i] = obj.transform.TransformPoint(collider.center + localCorners[i]);
            }

            float minX = Mathf.Min(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float maxX = Mathf.Max(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float minZ = Mathf.Min(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);
            float maxZ = Mathf.Max(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);

            Vector3Int min = gridLayout.WorldToCell(new Vector3(minX, 0, minZ));
            // The 0.01 pullback keeps an edge lying exactly on a cell boundary from claiming the
            // next cell. With 1-unit cells, a box from x 0 to 2 reaches 1.99, giving cells 0 and 1
            // rather than 0 to 2.
            Vector3Int max = gridLayout.WorldToCell(new Vector3(maxX - 0.01f, 0, maxZ - 0.01f));

            // World x and z go in, and the cell x and y that come back are walked inclusively at
            // tilemap layer z 0.
            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    occupiedCells.Add(new Vector3Int(x, y, 0));
                }
            }
        }

        // A single blocked cell anywhere in the footprint rejects the placement.
        foreach (var pos in occupiedCells)
        {
            TileBase tile = tilemap.GetTile(pos);
            if (tile == blockedTile)
                return false;
        }

        // During the tutorial, the object must also have a door meeting a door of an already
        // registered room.
        if (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying)
        {
            return AreDoorsConnected(obj);
        }

        return true;
    }

    /// <summary>
    /// Compares each door of the object with each door of every other registered room and returns
    /// on the first match. It returns false when no other room is registered. The object itself is
    /// skipped so that it is not matched against its own doors if it is already in the graph.
    /// </summary>
    public bool AreDoorsConnected(PlaceableObject objectToPlace)
    {
        List<DoorInfo> newObjectDoors = objectToPlace.GetWorldDoorPositions();
        foreach (var room in ServiceLocator.Instance.AccessService<RoomGraphService>().Rooms)
        {
            if (room.PlaceableObject == objectToPlace) continue;

            List<DoorInfo> existingObjectDoors = room.PlaceableObject.GetWorldDoorPositions();

            foreach (var newDoor in newObjectDoors)
            {
                foreach (var existingDoor in existingObjectDoors)
                {
                    if (AreDoorsConnected(newDoor, existingDoor))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Two doors meet when they are within 0.1 of each other in x and z (height is ignored) and
    /// face nearly opposite ways. A dot below -0.9 means an angle above about 154 degrees: forwards
    /// (0,0,1) and (0,0,-1) give -1 and connect, while two doors facing the same way give 1 and do
    /// not.
    /// </summary>
    public bool AreDoorsConnected(DoorInfo doorA, DoorInfo doorB)
    {
        Vector3 posA = doorA.doorTransform.position;
        Vector3 posB = doorB.doorTransform.position;

        Vector2 posA2D = new Vector2(posA.x, posA.z);
        Vector2 posB2D = new Vector2(posB.x, posB.z);

        float distance = Vector2.Distance(posA2D, posB2D);
        if (distance > 0.1f) return false;

        Vector3 forwardA = doorA.doorTransform.forward;
        Vector3 forwardB = doorB.doorTransform.forward;

        float dot = Vector3.Dot(forwardA, forwardB);

        return dot < -0.9f;
    }

    /// <summary>
    /// Builds the same footprint as CanBePlaced and writes blockedTile into each cell.
    /// </summary>
    private void TakeArea(PlaceableObject obj)
    {
        BoxCollider[] colliders = obj.GetComponents<BoxCollider>();
        HashSet<Vector3Int> occupiedCells = new HashSet<Vector3Int>();
        foreach (var collider in colliders)
        {
            Vector3 halfSize = collider.size * 0.5f;

            // Компенсируем rotation (если коллайдер не 0,0,0)
            Vector3[] localCorners = new Vector3[]
            {
            new Vector3(-halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, halfSize.z),
            new Vector3(-halfSize.x, 0, halfSize.z)
            };

            Vector3[] rotatedCorners = new Vector3[4];

            for (int i = 0; i < 4; i++)
            {
                rotatedCorners[i] = obj.transform.TransformPoint(collider.center + localCorners[i]);
            }

            float minX = Mathf.Min(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float maxX = Mathf.Max(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float minZ = Mathf.Min(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);
            float maxZ = Mathf.Max(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);

            Vector3Int min = gridLayout.WorldToCell(new Vector3(minX, 0, minZ));
            Vector3Int max = gridLayout.WorldToCell(new Vector3(maxX - 0.01f, 0, maxZ - 0.01f));

            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    occupiedCells.Add(new Vector3Int(x, y, 0));
                }
            }
        }
        foreach (var pos in occupiedCells)
        {
            tilemap.SetTile(pos, blockedTile);
        }
    }

    /// <summary>
    /// Builds the same footprint and clears each cell to no tile, which CanBePlaced treats as free.
    /// </summary>
    private void UntakeArea(PlaceableObject obj)
    {
        BoxCollider[] colliders = obj.GetComponents<BoxCollider>();
        HashSet<Vector3Int> occupiedCells = new HashSet<Vector3Int>();
        foreach (var collider in colliders)
        {
            Vector3 halfSize = collider.size * 0.5f;

            // Компенсируем rotation (если коллайдер не 0,0,0)
            Vector3[] localCorners = new Vector3[]
            {
            new Vector3(-halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, -halfSize.z),
            new Vector3(halfSize.x, 0, halfSize.z),
            new Vector3(-halfSize.x, 0, halfSize.z)
            };

            Vector3[] rotatedCorners = new Vector3[4];

            for (int i = 0; i < 4; i++)
            {
                rotatedCorners[i] = obj.transform.TransformPoint(collider.center + localCorners[i]);
            }

            float minX = Mathf.Min(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float maxX = Mathf.Max(rotatedCorners[0].x, rotatedCorners[1].x, rotatedCorners[2].x, rotatedCorners[3].x);
            float minZ = Mathf.Min(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);
            float maxZ = Mathf.Max(rotatedCorners[0].z, rotatedCorners[1].z, rotatedCorners[2].z, rotatedCorners[3].z);

            Vector3Int min = gridLayout.WorldToCell(new Vector3(minX, 0, minZ));
            Vector3Int max = gridLayout.WorldToCell(new Vector3(maxX - 0.01f, 0, maxZ - 0.01f));

            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    occupiedCells.Add(new Vector3Int(x, y, 0));
                }
            }
        }
        foreach (var pos in occupiedCells)
        {
            tilemap.SetTile(pos, null);
        }
    }
    public void PlaceObject(PlaceableObject objectToPlace)
    {
        if (!CanPlaceObject(objectToPlace))
        {
            return;
        }

        // Cells are only blocked at the end, after validation, so the check above never sees the
        // object's own footprint as taken.
        RoomNode newNode = new RoomNode(placingObject);
        ServiceLocator.Instance.AccessService<RoomGraphService>().AddRoom(newNode);

        if (objectToPlace.buildingType == BuildingType.Entrance)
        {
            ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom = newNode;
        }

        placingObject = null;
        objectToPlace.Place();
        TakeArea(objectToPlace);
    }

    public bool CanPlaceObject(PlaceableObject objectToPlace)
    {
        if (objectToPlace == null)
        {
            return false;
        }
        if (!CanBePlaced(objectToPlace))
        {
            Debug.Log("Cant be placed");
            return false;
        }

        return true;
    }
    /// <summary>
    /// Reverses PlaceObject: the object becomes the held object again, leaves the graph (and the
    /// entrance slot if it filled it), and its cells are freed so it does not block itself when
    /// placed again.
    /// </summary>
    public void UnplaceObject(PlaceableObject objectToPlace)
    {
        if (objectToPlace == null)
        {
            return;
        }

        placingObject = objectToPlace;

        if (objectToPlace.buildingType == BuildingType.Entrance)
        {
            ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom = null;
        }

        ServiceLocator.Instance.AccessService<RoomGraphService>().RemoveRoom(objectToPlace);

        objectToPlace.Unplace();
        UntakeArea(objectToPlace);
    }
    #endregion
}
