/// <summary>
/// Marks a room as the boss room and adds nothing to RoomData's slot handling.
/// </summary>
public class BossRoomData : RoomData
{
}
