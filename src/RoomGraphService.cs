using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Graph of the placed rooms. Two rooms are linked when a door of one meets a door of the other;
/// each link is marked on both rooms by a glowing line from the room's centre to the shared door.
/// </summary>
public class RoomGraphService : BaseService
{
    [SerializeField] private Material roundFloorMaterial;

    private readonly List<RoomNode> rooms = new List<RoomNode>();
    private readonly List<(RoomNode owner, RoomNode other, GameObject line)> linkLines = new List<(RoomNode, RoomNode, GameObject)>();

    public List<RoomNode> Rooms => rooms;
    public RoomNode EntranceRoom { get; set; }
    public RoomNode BossRoom { get; set; }

    public void AddRoom(RoomNode node)
    {
        foreach (RoomNode room in rooms)
        {
            if (room.PlaceableObject == node.PlaceableObject) continue;
            if (!TryFindSharedDoor(node.PlaceableObject, room.PlaceableObject, out Vector3 doorPosition)) continue;

            node.ConnectedRooms.Add(room);
            room.ConnectedRooms.Add(node);
            AddLinkLine(node, room, doorPosition);
            AddLinkLine(room, node, doorPosition);
        }
        rooms.Add(node);
    }

    public void RemoveRoom(PlaceableObject placeableObject)
    {
        RoomNode node = rooms.Find(r => r.PlaceableObject == placeableObject);
        if (node == null) return;

        foreach (RoomNode other in node.ConnectedRooms)
            other.ConnectedRooms.Remove(node);
        node.ConnectedRooms.Clear();
        rooms.Remove(node);

        for (int i = linkLines.Count - 1; i >= 0; i--)
        {
            var (owner, other, line) = linkLines[i];
            if (owner != node && other != node) continue;
            owner.PlaceableObject.glowingLines.Remove(line);
            Destroy(line);
            linkLines.RemoveAt(i);
        }
    }

    /// <summary>
    /// A round can start once an entrance is placed and the boss room can be reached from it.
    /// </summary>
    public bool CanStartRound()
    {
        if (EntranceRoom == null || BossRoom == null) return false;

        HashSet<RoomNode> visited = new HashSet<RoomNode> { EntranceRoom };
        Queue<RoomNode> queue = new Queue<RoomNode>();
        queue.Enqueue(EntranceRoom);
        while (queue.Count > 0)
        {
            RoomNode room = queue.Dequeue();
            if (room == BossRoom) return true;
            foreach (RoomNode next in room.ConnectedRooms)
            {
                if (visited.Add(next)) queue.Enqueue(next);
            }
        }
        return false;
    }

    public void EnableIndicators() => SetIndicators(true);

    public void DisableIndicators() => SetIndicators(false);

    public void SetRoomsShader()
    {
        if (roundFloorMaterial == null) return;
        foreach (RoomNode room in rooms)
        {
            foreach (Renderer floor in room.PlaceableObject.floors)
            {
                if (floor != null) floor.sharedMaterial = roundFloorMaterial;
            }
        }
    }

    public void SetupSlots()
    {
        foreach (RoomNode room in rooms)
            room.RoomData.SetupSlots();
    }

    public void RestartSlots()
    {
        foreach (RoomNode room in rooms)
            room.RoomData.RestartSlots();
    }

    private void SetIndicators(bool state)
    {
        foreach (RoomNode room in rooms)
        {
            foreach (GameObject line in room.PlaceableObject.glowingLines)
            {
                if (line != null) line.SetActive(state);
            }
        }
    }

    private bool TryFindSharedDoor(PlaceableObject a, PlaceableObject b, out Vector3 doorPosition)
    {
        foreach (DoorInfo doorA in a.GetWorldDoorPositions())
        {
            foreach (DoorInfo doorB in b.GetWorldDoorPositions())
            {
                if (BuildingSystem.Instance.AreDoorsConnected(doorA, doorB))
                {
                    doorPosition = doorA.doorTransform.position;
                    return true;
                }
            }
        }
        doorPosition = Vector3.zero;
        return false;
    }

    private void AddLinkLine(RoomNode owner, RoomNode other, Vector3 doorPosition)
    {
        PlaceableObject room = owner.PlaceableObject;
        // CreateGlowingLine starts at the collider centre lifted to 0.1 and takes the end in the
        // room's local space; a door exactly at the centre would give a zero-length line.
        Vector3 start = room.GetComponent<BoxCollider>().center;
        start.y = 0.1f;
        Vector3 end = room.transform.InverseTransformPoint(doorPosition);
        end.y = 0.1f;
        if ((end - start).sqrMagnitude < 0.0001f) return;

        GameObject line = room.CreateGlowingLine(end);
        line.SetActive(false);
        room.glowingLines.Add(line);
        linkLines.Add((owner, other, line));
    }
}
