/*
 * Drives the build phase of the game: most tests feed a newline-separated script of waits, UI
 * presses, pointer moves, clicks, held input actions and state dumps to Play.Run and match
 * substrings of its text output, and RunMore continues that same session. The rest start a game
 * with Play.Game and call BuildingSystem and RoomGraphService directly on rooms spawned by Room.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class BuildTests
{
    const string Start = "wait 3\n";
    // The entrance with its door on the boss room's south door, bought and confirmed.
    const string Entrance = "ui Entrance\nmouse 0.5 -4.5\nclick\nui Confirm\nwait 1\nui CloseTutorial\n";
    /// <summary>
    /// Buys a Hall at cell (-5, 0), where it links to the boss room (as the move-and-sell test
    /// checks), with the same steps as Entrance.
    /// </summary>
    const string Hall = "ui Hall\nmouse -4.5 0.5\nclick\nui Confirm\nwait 1\nui CloseTutorial\n";

    /// <summary>
    /// The building system's tilemap; bought rooms mark their cells on it with Content.BlockedTile
    /// and sold rooms clear them.
    /// </summary>
    static Tilemap Tiles => (Tilemap)B.Get(BuildingSystem.Instance, "tilemap");

    [Fact]
    public void BuyingARoomSpendsSoulsBlocksCellsLinksDoorsAndLightsSlots()
    {
        // Dumps state while holding, after the click opens the confirmation and after confirming,
        // so the tint, the price and the result each show up.
        string output = Play.Run("game", Start + "ui Entrance\nmouse 0.5 -4.5\nstate\nclick\nstate\nui Confirm\nwait 1\nstate\n");

        Assert.Contains("holding Entrance(Clone) cell (0,-5) yaw 0 tint green", output);
        Assert.Contains("ConfirmationDialog: Are you sure you want to buy this room? It will cost 50 Souls.", output);
        string last = Play.Last(output);
        // 150 left after the 50-soul price means the session starts with 200 souls.
        Assert.Contains("souls 150", last);
        Assert.Contains("room Entrance(Clone) Entrance cell (0,-5) yaw 0 links [BossRoom(Clone)]", last);
        Assert.Contains("sounds place", last);
        // (-2, -7) blocked and (-2, -8) free pins the edge of the footprint of the Entrance placed
        // at cell (0, -5).
        Assert.Equal(Content.BlockedTile, Tiles.GetTile(new Vector3Int(-2, -7, 0)));
        Assert.Null(Tiles.GetTile(new Vector3Int(-2, -8, 0)));
        Slot slot = ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom.RoomData.slots[0];
        Assert.True(slot.transform.GetChild(0).gameObject.activeSelf);

        // While souls last, another copy follows the pointer.
        output = Play.Last(RunMore("ui CloseTutorial\nui Corridor\nmouse 5.5 5.5\nclick\nui Confirm\nwait 1\nstate\n"));
        Assert.Contains("souls 110", output);
        Assert.Contains("mode PlaceMode holding Corridor(Clone)", output);
    }

    [Fact]
    public void BuyingIsRefusedWithoutSoulsOnBlockedCellsAndForASecondEntrance()
    {
        // mouse 0.5 0.5 is the blocked cell (0, 0), so the click is refused and the Hall stays
        // held, also after a second Entrance is asked for.
        string output = Play.Run("game", Start + Entrance + "ui Hall\nmouse 0.5 0.5\nclick\nstate\nui Entrance\nstate\n");
        Assert.Contains("sounds error", output);
        Assert.Contains("Cant be placed", output);
        string last = Play.Last(output);
        Assert.Contains("souls 150", last);
        Assert.Contains("mode PlaceMode holding Hall(Clone)", last);
        Assert.Contains("sounds error", last);

        // 50 souls is below the Hall's price, so the buy is refused and falls back to select mode.
        ServiceLocator.Instance.AccessService<ResourcesService>().RemoveSouls(100);
        output = Play.Last(RunMore("ui Hall\nmouse -4.5 0.5\nclick\nstate\n"));
        Assert.Contains("Notification: Not enough souls", output);
        Assert.Contains("mode SelectMode", output);
        Assert.Contains("souls 50", output);
    }

    [Fact]
    public void HeldRoomRotatesAndCancels()
    {
        string output = Play.Run("game", Start + "ui Hall\nmouse 8.5 -4.5\nkey Building/Rotate\nwait 0.5\nstate\nkey Building/Cancel\nwait 0.2\nstate\n" +
            "ui Hall\nkey Building/Rotate\nwait 0.5\nstate\n");
        // Each state dump contains this header, so states[k] is the k-th dump and states[0] the
        // output before the first.
        string[] states = output.Split("round 1 phase build");

        Assert.Contains("holding Hall(Clone) cell (8,-5) yaw 90", states[1]);
        Assert.Contains("mode SelectMode\n", states[2]);
        Assert.DoesNotContain("Hall", states[2]);
        // One press, one sound, also after select mode was entered again.
        Assert.Contains("sounds rotate\n", states[1]);
        Assert.Contains("sounds rotate\n", states[3]);
    }

    [Fact]
    public void PlacedRoomIsSelectedMovedBackMovedAndSold()
    {
        string output = Play.Run("game", Start + Entrance + Hall +
            "mouse -5.5 -1.5\nstate\nclick\nstate\nui Move\nmouse -4.5 6.5\nkey Building/Cancel\nwait 0.5\nstate\n" +
            "mouse -5.5 -1.5\nclick\nui Move\nmouse -4.5 6.5\nclick\nwait 1\nstate\n" +
            "mouse -4.5 6.5\nclick\nui Sell\nwait 1\nstate\n");
        string[] states = output.Split("round 1 phase build");

        Assert.Contains("page room_actions", states[2]);
        Assert.Contains("room Hall(Clone) Normal cell (-5,0) yaw 0 links [BossRoom(Clone)]", states[3]);
        // Buying and moving the Hall together took 80 souls from the 150 left after the Entrance;
        // at (-5, 6) its doors meet none.
        Assert.Contains("souls 70", states[4]);
        Assert.Contains("room Hall(Clone) Normal cell (-5,6) yaw 0 links []", states[4]);
        // Selling gives back 40, taking souls from 70 to 110.
        Assert.Contains("souls 110", states[5]);
        Assert.DoesNotContain("Hall", states[5]);
        // Selling clears the Hall's cells, while cell (0, 0), refused to the Hall in the other
        // tests, stays blocked.
        Assert.Null(Tiles.GetTile(new Vector3Int(-5, 6, 0)));
        Assert.Equal(Content.BlockedTile, Tiles.GetTile(new Vector3Int(0, 0, 0)));
    }

    [Fact]
    public void BuildCameraPansTurnsZoomsAndDragsInsideItsBounds()
    {
        string output = Play.Run("game", Start + "hold Building/MoveCamera 1 0\nwait 1\nrelease Building/MoveCamera\nstate\n" +
            "hold Building/MoveCamera 1 0\nwait 2\nrelease Building/MoveCamera\nhold Building/RotateCamera 1\nwait 0.5\n" +
            "release Building/RotateCamera\nhold Building/Zoom 1\nwait 1\nrelease Building/Zoom\nstate\n");

        // Held one second the pan reaches x = 10.3; three seconds in all would pass 30, so the
        // 20.0 in the last dump is the pan's bound.
        Assert.Contains("camera (10.3,0.0) yaw 0 zoom 10.0", output);
        Assert.Contains("camera (20.0,0.0) yaw 80 zoom 4.2", Play.Last(output));

        // Dragging with Building/Confirm held moves the camera against the pointer: a 3-unit drag
        // toward +x gives x = -3.
        output = Play.Run("game", Start + "mouse 0 0\nhold Building/Confirm\nmouse 3 0\nrelease Building/Confirm\nstate\n");
        Assert.Contains("camera (-3.0,0.0)", output);
    }

    /// <summary>
    /// Sends each line to the session left by the last Play.Run, so souls and rooms carry over; a
    /// trailing newline yields an empty final line, which is sent too.
    /// </summary>
    static string RunMore(string commands)
    {
        var output = new System.IO.StringWriter();
        foreach (string line in commands.Split('\n')) Host.Command(line, output);
        return output.ToString();
    }
    static PlaceableObject Room(GameObject prefab, float x, float z, float yaw = 0)
    {
        GameObject room = Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.Euler(0, yaw, 0));
        return room.GetComponent<PlaceableObject>();
    }

    [Fact]
    public void FootprintIsCheckedOnBlockedCellsTurnedAndOnTheEdge()
    {
        Play.Game();
        BuildingSystem building = BuildingSystem.Instance;

        // (-5, 0) is where the Hall script buys; turned 90 degrees the Hall only fits one cell
        // further, at -6, and half a cell off the grid, at -4.5, it does not fit.
        Assert.True(building.CanBePlaced(Room(Content.Hall, -5, 0)));
        Assert.False(building.CanBePlaced(Room(Content.Hall, -4.5f, 0)));
        Assert.False(building.CanBePlaced(Room(Content.Hall, -5, 0, 90)));
        Assert.True(building.CanBePlaced(Room(Content.Hall, -6, 0, 90)));
        Assert.False(building.CanBePlaced(Room(Content.Corridor, 7, 7)));
        Assert.True(building.CanBePlaced(Room(Content.Corridor, 8, 7)));
    }

    [Fact]
    public void DoorsMeetOnlyCloseAndFacing()
    {
        Play.Game();
        Transform Door(float x, float yaw)
        {
            Transform door = new GameObject("door").transform;
            door.SetPositionAndRotation(new Vector3(x, 3, 0), Quaternion.Euler(0, yaw, 0));
            return door;
        }
        // Door a faces yaw 90, so a facing door has yaw 270; the others test distance (0.09
        // passes, 0.11 fails) and angle (250 is 20 degrees from 270 and passes, 230 is 40 off and
        // fails, 90 faces the same way).
        DoorInfo a = new DoorInfo(Door(0, 90), Vector3.zero);
        BuildingSystem building = BuildingSystem.Instance;

        Assert.True(building.AreDoorsConnected(a, new DoorInfo(Door(0.09f, 270), Vector3.zero)));
        Assert.True(building.AreDoorsConnected(a, new DoorInfo(Door(0, 250), Vector3.zero)));
        Assert.False(building.AreDoorsConnected(a, new DoorInfo(Door(0.11f, 270), Vector3.zero)));
        Assert.False(building.AreDoorsConnected(a, new DoorInfo(Door(0, 90), Vector3.zero)));
        Assert.False(building.AreDoorsConnected(a, new DoorInfo(Door(0, 230), Vector3.zero)));
    }

    [Fact]
    public void RoundStartsOnlyWhenTheBossIsReachableFromTheEntrance()
    {
        Play.Game();
        RoomGraphService graph = ServiceLocator.Instance.AccessService<RoomGraphService>();
        Assert.False(graph.CanStartRound());

        // An entrance whose door meets only the corridor's far door: linked to it, not to the boss.
        RoomNode entrance = new RoomNode(Room(Content.EntranceRoom, 0, -9));
        graph.AddRoom(entrance);
        graph.EntranceRoom = entrance;
        Assert.False(graph.CanStartRound());

        PlaceableObject corridor = Room(Content.Corridor, 0, -5);
        graph.AddRoom(new RoomNode(corridor));
        Assert.Equal(new[] { "Corridor(Clone)" }, entrance.ConnectedRooms.ConvertAll(r => r.PlaceableObject.name));
        // The entrance has exactly one link, so this total of 2 leaves exactly one on the boss
        // room, giving the path entrance, corridor, boss.
        Assert.Equal(2, graph.BossRoom.ConnectedRooms.Count + entrance.ConnectedRooms.Count);
        Assert.True(graph.CanStartRound());
        Assert.Equal(2, corridor.glowingLines.Count);
        Assert.False(corridor.glowingLines[0].activeSelf);

        graph.RemoveRoom(corridor);
        Assert.False(graph.CanStartRound());
        Assert.Empty(entrance.ConnectedRooms);
        Assert.Empty(corridor.glowingLines);
    }

    [Fact]
    public void HeldRoomTintFollowsFitDoorsAndTutorial()
    {
        string output = Play.Run("game", Start + "ui Hall\nmouse 8.5 0.5\nstate\nmouse -4.5 0.5\nstate\nmouse 0.5 0.5\nstate\n");
        // Green at (-5, 0), where a bought Hall links to the boss room, and red at the blocked
        // cell (0, 0).
        Assert.Contains("cell (8,0) yaw 0 tint white", output);
        Assert.Contains("cell (-5,0) yaw 0 tint green", output);
        Assert.Contains("cell (0,0) yaw 0 tint red", output);

        ServiceLocator.Instance.AccessService<TutorialService>().TryTriggerTutorial("start_round");
        Assert.Contains("cell (9,0) yaw 0 tint red", RunMore("mouse 9.5 0.5\nstate\n"));
    }
}
