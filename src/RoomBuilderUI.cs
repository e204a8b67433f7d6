/*
 * Owns the room being edited. NewRoom replaces it with a fresh base prefab, resets the levels
 * panel and points the placer at the room's renderer parent, so new tiles land inside it.
 * CenterRoom and SetColliderSize, which can also be run from the context menu, move the tiles
 * around the origin and fit the room's BoxCollider to its floors.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RoomBuilderUI : MonoBehaviour
{
    public static RoomBuilderUI Instance;

    [SerializeField] GameObject baseRoomPrefab;
    [SerializeField] Transform roomContainer;
    [SerializeField] RoomBuilderPlacer roomBuilderPlacer;
    [SerializeField] RoomLevelsUI roomLevelsUI;
    [SerializeField] string pathToSave;
    [SerializeField] TMP_Text prefabName;
    [SerializeField] List<GameObject> levelColumnsPrefabs;

    [HideInInspector] public GameObject currentRoom;

    void Awake()
    {
        Instance = this;
        // Runs at startup, so currentRoom is set before the placer commits any tile.
        NewRoom();
    }

    public void NewRoom()
    {
        if (currentRoom != null)
        {
            Destroy(currentRoom);
        }
        roomLevelsUI.Clear();
        currentRoom = Instantiate(baseRoomPrefab, roomContainer);
        // Layer 0 is Unity's Default layer.
        currentRoom.layer = 0;
        roomBuilderPlacer.tilesContainer = currentRoom.GetComponent<TransparentController>().renderersParent.transform;
    }

    [ContextMenu("Try Center Room")]
    public void CenterRoom()
    {
        if (currentRoom == null) return;

        PlaceableObject room = currentRoom.GetComponent<PlaceableObject>();
        if (room == null) return;

        Transform floorsParent = currentRoom.GetComponent<TransparentController>().renderersParent.transform;
        Transform doorContainer = room.doorContainer;
        List<Transform> allChildren = new List<Transform>();
        foreach (Transform child in floorsParent)
        {
            allChildren.Add(child);
        }
        foreach (Transform child in doorContainer)
        {
            allChildren.Add(child);
        }

        if (allChildren.Count == 0) return;

        // Starting from the first child with zero size keeps the origin out of the box unless a
        // child sits there.
        Bounds bounds = new Bounds(allChildren[0].position, Vector3.zero);

        for (int i = 1; i < allChildren.Count; i++)
        {
            bounds.Encapsulate(allChildren[i].position);
        }

        // Example: children at (0,0,0) and (4,0,2) give a center of (2,0,1), and after the shift
        // they sit at (-2,0,-1) and (2,0,1), around the world origin. Only direct children are
        // moved, by their pivots.
        Vector3 centerOffset = bounds.center;

        foreach (Transform child in floorsParent)
        {
            child.position -= centerOffset;
        }
        foreach (Transform child in doorContainer)
        {
            child.position -= centerOffset;
        }
    }

    [ContextMenu("Try Set Collider Size")]
    public void SetColliderSize()
    {
        if (currentRoom == null) return;

        Transform floorsParent = currentRoom.GetComponent<TransparentController>().renderersParent.transform;

        if (floorsParent.childCount == 0) return;

        Renderer[] renderers = floorsParent.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0) return;

        Bounds combinedBounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            combinedBounds.Encapsulate(renderers[i].bounds);
        }

        Vector3 localCenter = currentRoom.transform.InverseTransformPoint(combinedBounds.center);
        // InverseTransformVector applies the room's rotation and scale, which can flip signs,
        // hence the Abs below; for a room scaled by 2, a world size of (10,1,6) becomes (5,0.5,3).
        Vector3 localSize = currentRoom.transform.InverseTransformVector(combinedBounds.size);

        BoxCollider collider = currentRoom.GetComponent<BoxCollider>();

        // Only x and z are refitted; the collider's height and vertical center stay as they were.
        Vector3 size = collider.size;
        size.x = Mathf.Abs(localSize.x);
        size.z = Mathf.Abs(localSize.z);

        Vector3 center = collider.center;
        center.x = localCenter.x;
        center.z = localCenter.z;

        collider.size = size;
        collider.center = center;
    }
}
