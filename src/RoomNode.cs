using System.Collections.Generic;

/// <summary>
/// A placed room in the room graph; links go both ways through facing doors.
/// </summary>
public class RoomNode
{
    public PlaceableObject PlaceableObject { get; }
    public RoomData RoomData { get; }
    public List<RoomNode> ConnectedRooms { get; } = new List<RoomNode>();

    public RoomNode(PlaceableObject placeableObject)
    {
        PlaceableObject = placeableObject;
        RoomData = placeableObject.GetComponent<RoomData>();
    }
}
