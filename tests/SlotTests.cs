/*
 * Plays the game scene from scripted command strings through Play.Run and asserts on the text
 * state dumps it returns. Other tests call Slot methods directly to check how slots are assigned
 * and cleared. The Hall and Fighter scripts are prefixes that later scripts build on. HallSlot
 * reads slots from the last room in the room graph, and Mode reports the type name of the current
 * building mode.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Units, traps and loot in room slots, and the slot rules they rest on.
// The Hall is placed with its pivot at (0,6): slots L0 at (-1.5,4.5), L2 at (1.5,7.5), L3 2x1 over x -2..0 at z 7.5.
public class SlotTests
{
    /// <summary>
    /// Each command is one line. Fighter aims at the coordinates of L0, so Hall has to run before
    /// it.
    /// </summary>
    const string Hall = "wait 1\nui Hall\nmouse 0 6\nclick\nui Confirm\nwait 1\nui CloseTutorial\n";
    const string Fighter = "ui SkeletonFighter\nui CloseTutorial\nmouse -1.5 4.5\nclick\nui Confirm\nwait 1\n";

    /// <summary>
    /// The index is a position in the slots array, not the L label: index 1 is L2 at (1.5,7.5).
    /// </summary>
    static Slot HallSlot(int index) =>
        ServiceLocator.Instance.AccessService<RoomGraphService>().Rooms.Last().RoomData.slots[index];

    static string Mode() => ServiceLocator.Instance.AccessService<BuildingStateService>().currentMode.GetType().Name;

    [Fact]
    public void BoughtUnitDropsIntoAFreeSlotOfItsLevel()
    {
        // State is dumped three times: while hovering, after the click and after the purchase is
        // confirmed.
        string output = Play.Run("game", Hall + "ui SkeletonFighter\nui CloseTutorial\nmouse -1.5 4.5\nstate\nclick\nstate\nui Confirm\nwait 1\nstate\n");

        Assert.Contains("holding SkeletonFighter(Clone) yaw 0 tint green", output);
        Assert.Contains("ConfirmationDialog: Are you sure you want to buy Skeleton Fighter? It will cost 30 Souls.", output);
        // 90 souls are left after the 30-soul cost. The trailing space stops this from also
        // matching a longer number.
        Assert.Contains("souls 90 ", output);
        Assert.Contains("slots [L0:SkeletonFighter L2:free(glow) L3:free(glow)]", output);
        Slot slot = HallSlot(0);
        Transform unit = slot.instancedSlot.transform;
        // The unit is parented to the slot's grandparent, not to the slot itself.
        Assert.Same(slot.transform.parent.parent, unit.parent);
        Assert.True(Vector3.Distance(new Vector3(-1.5f, 0.85f, 4.5f), unit.position) < 1e-3f);
        Assert.True(unit.GetComponent<Collider>().enabled);
        // Once the slot is occupied, its first child is switched off.
        Assert.False(slot.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("PlaceSlotsMode", Mode());
    }

    [Fact]
    public void PlacedUnitMovesToAnotherSlotOrBackOnCancel()
    {
        // Cancel ends the placing mode. A click on the placed unit picks it up and a click on L2
        // moves it. The unit is then picked up again and cancelled over (1,5), which is not a
        // slot.
        string output = Play.Run("game", Hall + Fighter + "key Building/Cancel\nmouse -1.5 4.5\nclick\nwait 0.2\nstate\n" +
            "mouse 1.5 7.5\nclick\nwait 1\nui CloseTutorial\nstate\nclick\nwait 0.2\nmouse 1 5\nkey Building/Cancel\nwait 0.5\nstate\n");

        // A move shows the move_slots_mode page and costs nothing, so souls stay at 90. A pause
        // line may appear before the souls line.
        Assert.Matches(@"page move_slots_mode\n(pause.*\n)?souls 90 ", output);
        Assert.Contains("slots [L0:free(glow) L2:SkeletonFighter L3:free(glow)]", output);
        Assert.Contains("mode SelectMode\n", Play.Last(output));
        Assert.EndsWith("room Hall(Clone) Normal cell (0,6) yaw 0 links [] slots [L0:free(glow) L2:SkeletonFighter L3:free(glow)]\n", output);
        // Only the text after the last round 1 dump is searched, so the souls have to be 90 in the
        // final state too.
        Assert.Contains("souls 90 ", output.Substring(output.LastIndexOf("round 1")));
        Transform unit = HallSlot(1).instancedSlot.transform;
        Assert.True(Vector3.Distance(new Vector3(1.5f, 0.85f, 7.5f), unit.position) < 1e-3f);
        Assert.True(unit.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void FootprintIsTestedAsTurned()
    {
        // The Corridor's 1x2 slot spans x 0..1, z 5..7; the 2x1 tar pit reaches from its cell to +x, turned to -z at 90.
        string rotate = "key Building/Rotate\nwait 0.5\nstate\n";
        string output = Play.Run("game", "wait 1\nui Corridor\nmouse 0 6\nclick\nui Confirm\nwait 1\nui CloseTutorial\n" +
            "ui TarPit\nui CloseTutorial\nmouse 0.5 6.5\nstate\n" + rotate + rotate + rotate);

        // Only the text from "yaw" onward is compared, so each entry reads as an angle and a tint.
        string[] held = output.Split('\n').Where(l => l.Contains("holding TarPit")).ToArray();
        // The held cell spans x 0..1 and z 6..7. At 90 the pit reaches z 5..7, which fits inside
        // the slot. At 270 it reaches z 8, and at 0 and 180 it leaves the slot's x span of 0..1.
        Assert.Equal(new[] { "yaw 0 tint red", "yaw 90 tint green", "yaw 180 tint red", "yaw 270 tint red" },
            held.Select(l => l.Substring(l.IndexOf("yaw"))));
    }

    [Fact]
    public void SlotMustBeFreeLargeEnoughAndOfTheComponentsLevel()
    {
        // The script tries the TarPit at L2, then a DarkCleric at L0 and at L2 (where it is
        // bought), then a second DarkCleric at L3. Last it tries a SkeletonFighter over L3, which
        // is now taken.
        string output = Play.Run("game", Hall + "ui TarPit\nui CloseTutorial\nmouse 1.5 7.5\nclick\nstate\nwait 2.5\n" +
            "ui DarkCleric\nmouse -1.5 4.5\nclick\nstate\nmouse 1.5 7.5\nstate\nclick\nui Confirm\nwait 2.5\n" +
            "mouse -1.5 7.5\nclick\nui Confirm\nwait 1\nstate\nui SkeletonFighter\nmouse -0.5 7.5\nclick\nstate\n");

        // Every state dump begins with "round 1 phase", so each element of states is one dump.
        // Skip(1) drops the text before the first dump.
        string[] states = output.Split("round 1 phase").Skip(1).ToArray();
        Assert.Contains("Notification: It must be inside a free slot", states[0]);
        Assert.Contains("holding TarPit(Clone) yaw 0 tint red", states[0]);
        // L0's level is too low for a DarkCleric, while L2, tested next, turns it green.
        Assert.Contains("Notification: The slot's level is too low", states[1]);
        Assert.Contains("sounds error", states[1]);
        Assert.Contains("holding DarkCleric(Clone) yaw 0 tint red", states[1]);
        Assert.Contains("holding DarkCleric(Clone) yaw 0 tint green", states[2]);
        // The last copy used up the souls: it was placed and the mode left with its slot's glow faded too.
        Assert.Contains("souls 0 ", states[3]);
        Assert.Contains("mode SelectMode\n", states[3]);
        Assert.Contains("slots [L0:free(glow) L2:DarkCleric L3:DarkCleric]", states[3]);
        // L3 is occupied, so the fighter over it is refused.
        Assert.Contains("Notification: It must be inside a free slot", states[4]);
        Assert.Contains("sounds error", states[4]);
        Assert.Contains("holding SkeletonFighter(Clone) yaw 0 tint red", states[4]);
    }

    [Fact]
    public void OccupiedSlotKeepsItsFirstComponent()
    {
        Play.Run("game", "wait 1\n");
        Slot slot = Object.Instantiate(Content.Corridor).GetComponent<RoomData>().slots[0];
        ComponentsDatabaseSO db = Content.Components();
        GameObject first = Object.Instantiate(db.units[0].prefab), second = Object.Instantiate(db.units[1].prefab);

        // The second assignment to an occupied slot has no effect.
        slot.AssignToSlot(db.units[0], first);
        slot.AssignToSlot(db.units[1], second);

        Assert.Equal((db.units[0], first), (slot.slotComponent, slot.instancedSlot));
        // The refused object is left without a parent and without an assigned slot.
        Assert.Null(second.transform.parent);
        Assert.Null(second.GetComponent<ComponentActions>().assignedSlot);
    }

    [Fact]
    public void ClearingRefundsTheSellValueAndDestroysOnlyWhenNotKept()
    {
        Play.Run("game", "wait 1\n");
        ResourcesService res = ServiceLocator.Instance.AccessService<ResourcesService>();
        RoomData room = Object.Instantiate(Content.Hall).GetComponent<RoomData>();
        SlotComponent fighter = Content.Components().units[0];
        // The same prefab goes into two slots: one is cleared with keep set, the other without it.
        GameObject kept = Object.Instantiate(fighter.prefab), dropped = Object.Instantiate(fighter.prefab);
        room.slots[0].AssignToSlot(fighter, kept);
        room.slots[1].AssignToSlot(fighter, dropped);

        room.slots[0].ClearSlot(true);
        room.slots[1].ClearSlot();
        // Clearing an already cleared slot a second time adds no further refund.
        room.slots[1].ClearSlot();
        // Unity destroys objects at the end of the frame, so one frame must pass before dropped
        // compares equal to null.
        Host.Frames(1);

        // Across the three ClearSlot calls, souls end at 200 plus a single soulsOnSell.
        Assert.Equal(200 + fighter.soulsOnSell, res.Souls);
        Assert.True(kept != null);
        Assert.True(dropped == null);
        Assert.All(room.slots, s => Assert.False(s.isOccupied));
        // An object kept through ClearSlot(true) still points at the slot it came from.
        Assert.Same(room.slots[0], kept.GetComponent<ComponentActions>().assignedSlot);
    }
}
