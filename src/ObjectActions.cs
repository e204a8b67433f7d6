using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles moving, hovering and clicking of a placeable room while building
/// </summary>
public class ObjectActions : MonoBehaviour
{
    [HideInInspector] public RoomActionsUI roomActions;
    public TransparentController transparentController;
    public PlaceableObject placeableObject;

    public Vector3 mouseOffset = new Vector3(0, 0, 0);
    private Vector3 lastMouseCheck = Vector3.negativeInfinity;

    private void Awake()
    {
        // Every ObjectActions handler returns early while a RoomBuilderUI instance exists, so
        // rooms in that scene are inert and get no cancel hook.
        if (RoomBuilderUI.Instance) return;

        roomActions = GetComponent<RoomActionsUI>();
        // A cancel of an already placed room restores its transform first, then this drops the
        // transparency and hands it back to the building system to place again.
        placeableObject.OnCancel += () =>
        {
            transparentController.SetOriginal();
            BuildingSystem.Instance.PlaceObject(placeableObject);
        };
    }

    public void StartMoving()
    {
        // Resetting the cache forces the next Update to reposition even if the mouse has not moved
        // since the last drag.
        lastMouseCheck = Vector3.negativeInfinity;
    }

    private void Update()
    {
        if (RoomBuilderUI.Instance) return;

        // Pointer over UI or outside the window leaves the room where it is, so dragging onto a
        // panel does not drag the room too.
        if (!EventSystem.current || EventSystem.current.IsPointerOverGameObject() || !IsMouseInsideScreen())
            return;

        if (placeableObject.Placed || placeableObject.isAnimating)
            return;

        Vector3 mouseWorldPosition = BuildingSystem.Instance.GetMouseWorldPosition();
        // Skips the bounds and placement checks when the mouse world position is unchanged since
        // the last frame.
        if (lastMouseCheck != Vector3.negativeInfinity && lastMouseCheck.Equals(mouseWorldPosition))
            return;

        Vector3 snappedPosition = BuildingSystem.Instance.SnapCoordinatesToGrid(mouseWorldPosition);

        // Calculate the local bounds of the object from its colliders, or from its renderers if it has none
        Bounds localBounds = default(Bounds);
        bool boundsInitialized = false;
        // Only colliders on this object itself count; renderer bounds of children are the fallback
        // when there are none.
        BoxCollider[] boxColliders = GetComponents<BoxCollider>();
        if (boxColliders.Length != 0)
        {
            foreach (BoxCollider boxCollider in boxColliders)
            {
                Vector3 min = boxCollider.center - boxCollider.size * 0.5f;
                Vector3 max = boxCollider.center + boxCollider.size * 0.5f;
                Transform colliderTransform = boxCollider.transform;
                // Corners go collider-local to world to this object's local space, so bounds stay
                // in the room's own frame whatever its rotation.
                min = transform.InverseTransformPoint(colliderTransform.TransformPoint(min));
                max = transform.InverseTransformPoint(colliderTransform.TransformPoint(max));

                if (!boundsInitialized)
                {
                    localBounds.SetMinMax(min, max);
                    boundsInitialized = true;
                }
                else
                {
                    localBounds.Encapsulate(min);
                    localBounds.Encapsulate(max);
                }
            }
        }
        else
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers)
            {
                Vector3 min = transform.InverseTransformPoint(rend.bounds.min);
                Vector3 max = transform.InverseTransformPoint(rend.bounds.max);

                if (!boundsInitialized)
                {
                    localBounds.SetMinMax(min, max);
                    boundsInitialized = true;
                }
                else
                {
                    localBounds.Encapsulate(min);
                    localBounds.Encapsulate(max);
                }
            }
        }

        // Offset the object so that its bounds center sits on the snapped position
        Vector3 worldCenter = transform.TransformPoint(localBounds.center);
        // Shifts the pivot so the bounds centre, not the transform origin, lands on the snapped
        // cell; e.g. a pivot 1.5 units off the centre is moved back by 1.5.
        Vector3 centerOffset = transform.position - worldCenter;
        Vector3 worldMouseOffset = transform.TransformDirection(mouseOffset);
        Vector3 newPosition = snappedPosition + centerOffset + worldMouseOffset;
        // Height is kept so dragging only slides the room across the floor.
        newPosition.y = transform.position.y;
        transform.position = newPosition;

        // Green means it fits and doors connect; white means it fits without a door link; red
        // means it does not fit, or fits unlinked during the tutorial.
        if (BuildingSystem.Instance.CanBePlaced(placeableObject))
        {
            if (BuildingSystem.Instance.AreDoorsConnected(placeableObject))
            {
                transparentController.SetTransparent(new Color(0f, 1f, 0f, 0.45f));
                return;
            }

            if (ServiceLocator.Instance.AccessService<TutorialService>().TutorialPlaying)
            {
                transparentController.SetTransparent(new Color(1f, 0f, 0f, 0.45f));
                return;
            }

            transparentController.SetTransparent(new Color(1f, 1f, 1f, 0.45f));
            return;
        }

        transparentController.SetTransparent(new Color(1f, 0f, 0f, 0.45f));
    }

    private void OnMouseUp()
    {
        if (RoomBuilderUI.Instance) return;

        if (EventSystem.current.IsPointerOverGameObject() || !IsMouseInsideScreen())
            return;

        if (placeableObject.isAnimating)
            return;

        // A release that ended a camera drag is not treated as a click on the room.
        if (CameraMovement.Instance.hasDraggedCamera)
            return;

        BuildingStateService buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingState != null)
        {
            buildingState.HandleClick(this, placeableObject);
        }
    }

    private void OnMouseOver()
    {
        if (RoomBuilderUI.Instance) return;

        if (EventSystem.current.IsPointerOverGameObject() || !IsMouseInsideScreen())
            return;

        if (placeableObject.isAnimating)
            return;

        BuildingStateService buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingState != null)
        {
            buildingState.HandleHover(this);
        }
    }

    private void OnMouseExit()
    {
        if (RoomBuilderUI.Instance) return;

        BuildingStateService buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingState != null)
        {
            buildingState.HandleUnhover(this);
        }
    }

    private bool IsMouseInsideScreen()
    {
        Vector3 mousePosition = Input.mousePosition;
        return mousePosition.x >= 0f && mousePosition.x <= Screen.width && mousePosition.y >= 0f && mousePosition.y <= Screen.height;
    }
}

/// <summary>
/// Represents a POCO class of door data - to be used at runtime only
/// </summary>
public struct DoorInfo
{
    public Transform doorTransform;    // Transform of the door in world space
    public Vector3 gridPosition;       // Position of the door

    // Constructor to initialize all fields
    public DoorInfo(Transform doorTransform, Vector3 gridPosition)
    {
        this.doorTransform = doorTransform;
        this.gridPosition = gridPosition;
    }
}

/// <summary>
/// Should be attached to buildings that can be placed, rotated and cancelled in the room builder
/// </summary>
public class PlaceableObject : MonoBehaviour
{
    public BuildingType buildingType;
    public Transform doorContainer;
    public Sprite icon;
    public int level;
    public int soulsOnBuy;
    public int soulsOnSell;
    public int soulsToUpgrade;
    public ResourceType resourceToUpgrade;
    public GameObject roomUpgrade; // next upgrade
    public bool Placed { get; set; } = false;

    public List<Transform> DoorObjects = new List<Transform>();

    public List<Renderer> floors = new List<Renderer>();

    [HideInInspector]
    public List<GameObject> glowingLines = new List<GameObject>();
    [SerializeField] private Material glowingLineMaterial;
    // Last Placed information - REQUIRED FOR SELL-CANCELING
    [HideInInspector] public bool hasBeenPlaced = false;
    private Vector3 lastPlacedPosition;
    private Quaternion lastPlacedRotation;
    [HideInInspector] public bool isAnimating = false;
    private void Awake()
    {
        // Collider caching is skipped while the RoomBuilderUI instance exists or no BuildingSystem
        // is present.
        if (RoomBuilderUI.Instance || !BuildingSystem.Instance) return;
        GetColliders();
    }
    [HideInInspector] public BoxCollider[] colliders;
    public void GetColliders()
    {
        colliders = GetComponents<BoxCollider>();
    }
    public System.Action OnCancel;
    public GameObject CreateGlowingLine(Vector3 end)
    {
        // The strip starts at the first box collider's local centre, lifted to 0.1 so it sits
        // above the floor; end is taken in the same local space.
        Vector3 start = GetComponent<BoxCollider>().center;
        start.y = 0.1f;

        // Create a new GameObject to hold our line
        GameObject lineObj = new GameObject("GlowingLine");
        lineObj.transform.parent = transform;

        // Calculate the direction vector and its magnitude (which will be used as the line's length)
        Vector3 direction = end - start;
        float length = direction.magnitude;
        // A zero-length direction divides by zero here, so end must differ from start.
        Vector3 directionNormalized = direction / length;

        // Get an arbitrary perpendicular vector
        Vector3 width = Vector3.Cross(directionNormalized, Vector3.up).normalized;
        if (width == Vector3.zero) // Handle the edge case where direction is parallel to 'up'
        {
            // If up was parallel, use the forward vector instead
            width = Vector3.Cross(directionNormalized, Vector3.forward).normalized;
        }

        // Set the half-width of the strip
        float halfWidth = .025f;

        // Create vertices for the thick strip
        Vector3[] vertices = new Vector3[4];
        vertices[0] = start - width * halfWidth;
        vertices[1] = start + width * halfWidth;
        vertices[2] = end - width * halfWidth;
        vertices[3] = end + width * halfWidth;

        // Create UV coordinates for the vertices
        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(0, 1);
        uvs[2] = new Vector2(1, 0);
        uvs[3] = new Vector2(1, 1);

        // Create triangles for the thick strip
        int[] triangles = new int[]
        {
        0, 1, 2,
        2, 1, 3
        };

        // Create new mesh for this line segment
        Mesh mesh = new Mesh();
        mesh.name = "GlowingLineMesh";
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        // Apply the mesh to our line GameObject
        lineObj.AddComponent<MeshFilter>().mesh = mesh;
        MeshRenderer lineRenderer = lineObj.AddComponent<MeshRenderer>();

        // Set the material for this line segment
        lineRenderer.material = new Material(glowingLineMaterial);

        return lineObj;
    }

    public List<DoorInfo> GetWorldDoorPositions()
    {
        List<DoorInfo> doorInfos = new List<DoorInfo>();
        foreach(var door in DoorObjects)
        {
            doorInfos.Add(new DoorInfo(door, door.position));
        }
        return doorInfos;
    }

    /// <summary>
    /// Records the pose used by Cancel before the rise animation starts.
    /// </summary>
    public virtual void Place()
    {
        Placed = true;
        hasBeenPlaced = true;
        lastPlacedPosition = transform.position;
        lastPlacedRotation = transform.rotation;
        StartCoroutine(BuildAnimation());
    }

    private System.Collections.IEnumerator BuildAnimation()
    {
        isAnimating = true; // Begin the animation

        yield return new WaitForEndOfFrame();

        // Get the height of the building and determine start/end positions for the animation
        BoxCollider box = GetComponent<BoxCollider>();
        Vector3 startPos = transform.position;
        float heightRise = box.size.y * transform.localScale.y;
        // The room starts five times its scaled collider height below its place and rises back up;
        // e.g. height 2 at scale 1 starts 10 units down.
        transform.position = startPos - new Vector3(0, heightRise * 5, 0);

        // DOTween call to animate the building up
        transform.DOMoveY(startPos.y, .45f).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            isAnimating = false; // End the animation
            
            // Update navigation mesh
            ServiceLocator.Instance.AccessService<NavMeshService>().Build();

            // Make slots glow
            foreach (Slot slot in GetComponent<RoomData>().slots)
            {
                slot.SlotEffectState(true);
            }
        });

        yield return new WaitForSeconds(.45f);
    }

    public System.Collections.IEnumerator DestroyAnimation()
    {
        isAnimating = true; // Begin the animation

        yield return new WaitForEndOfFrame();

        // Get the height of the building and determine start/end positions for the animation
        BoxCollider box = GetComponent<BoxCollider>();
        Vector3 startPos = transform.position;
        float heightRise = box.size.y * transform.localScale.y;
        Vector3 endPos = startPos - new Vector3(0, heightRise * 5, 0);

        // DOTween call to animate the building down
        transform.DOMoveY(endPos.y, 0.45f).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            isAnimating = false; // End the animation
            // The object is destroyed in the tween callback, so nothing should touch it after this
            // coroutine ends.
            Destroy(gameObject);
        });

        yield return new WaitForSeconds(.45f);
    }

    public virtual void Unplace()
    {
        Placed = false;
    }

    private bool rotating = false;
    public void Rotate()
    {
        // Further presses during the 0.3 second turn are ignored so quarter turns cannot stack
        // mid-tween.
        if (rotating)
            return;

        rotating = true;
        transform.DORotate((transform.rotation * Quaternion.Euler(0, 90, 0)).eulerAngles, 0.3f, RotateMode.Fast).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            rotating = false;
        });
    }

    public void Cancel()
    {
        // A room that was never placed has no pose to return to and is simply removed.
        if (!hasBeenPlaced)
        {
            Destroy(gameObject);
        }
        else
        {
            // Placed is set back to true so Update stops dragging the restored room.
            Placed = true;
            transform.position = lastPlacedPosition;
            transform.rotation = lastPlacedRotation;

            foreach (var line in glowingLines)
            {
                line.SetActive(false);
            }

            OnCancel?.Invoke();
        }
    }
}
