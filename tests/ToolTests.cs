/*
 * Drives the pause menu, the credits scroll and the room-builder scene from scripted commands and
 * checks the state dumps they print. It also calls room-builder components directly to check level
 * limits, price parsing, tile-type strings and how placement snaps to cells. After cuts the output
 * at a marker, so later assertions see only what follows it.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Pause, credits and the room builder, then the rules they rest on.
public class ToolTests
{
    /// <summary>
    /// If the mark is missing, IndexOf returns -1 and Substring throws, which fails the test.
    /// </summary>
    static string After(string output, string mark) => output.Substring(output.IndexOf(mark));

    [Fact]
    public void PauseStopsTimeIgnoresASecondPressDuringTheFadeSwitchesPagesAndResumes()
    {
        // Two Pause presses back to back: the second one lands during the fade and is ignored, so
        // the game stays paused.
        string output = Play.Run("game", "wait 1\nkey Shared/Pause\nkey Shared/Pause\nwait 0.3\nstate\n" +
            "ui Page_settings\nwait 0.6\nstate\nkey Shared/Pause\nwait 0.1\nstate\nwait 0.3\nstate\n");

        string[] pause = output.Split('\n').Where(l => l.StartsWith("pause ")).ToArray();
        // The clock text is captured so that later lines can be matched against it exactly,
        // showing that time stays frozen while paused.
        string clock = pause[0].Split(" cursor")[0];
        Assert.StartsWith("pause on time scale 0 clock ", clock);
        Assert.EndsWith("cursor None screen alpha 1.00 pages [main 1.00]", pause[0]);
        Assert.Equal(clock + " cursor None screen alpha 1.00 pages [settings 1.00]", pause[1]);
        // 0.1 s after the unpause press, the screen alpha has fallen to 0.47 and the clock is
        // still frozen. By 0.3 s later, pause is off.
        Assert.Equal(clock + " cursor None screen alpha 0.47 pages [settings 1.00]", pause[2]);
        Assert.StartsWith("pause off time scale 1", pause[3]);
        Assert.EndsWith("screen hidden", pause[3]);
        Assert.False(PauseController.Instance.IsPaused);
    }

    [Fact]
    public void CreditsScrollPastTheScreenThenReportFinished()
    {
        string output = Play.Run("credits", "wait 5\nstate\nwait 7\nstate\n");

        // The newline stops -90 from matching a longer number. At 5 s the finished event has not
        // fired yet.
        Assert.Contains("credits y -90\n", output);
        Assert.DoesNotContain("OnCreditsFinished", output.Substring(0, output.IndexOf("credits y -90")));
        Assert.Contains("OnCreditsFinished\ncredits y 840\n", output);
    }

    [Fact]
    public void RoomLayoutPlacesRotatesDeletesCancelsCentresAndFits()
    {
        // The floor clicked at (1.5,0.5) is later removed by a click while Modifier is held. The
        // final Cancel followed by Rotate must not throw.
        string output = Play.Run("roombuilder", "ui List_floor\nstate\nui Floor1x1\nmouse 0.5 0.5\nclick\nmouse 1.5 0.5\nclick\n" +
            "ui List_wall\nui Wall\nmouse 2.5 0.5\nkey Building/Rotate\nclick\nui Door\nmouse 0.5 -0.5\nclick\n" +
            "ui Column\nmouse 1.5 1.5\nclick\nhold Building/Modifier\nmouse 1.5 0.5\nclick\nrelease Building/Modifier\n" +
            "ui Wall\nkey Building/Cancel\nkey Building/Rotate\nstate\nui CenterRoom\nui FitCollider\nstate\n");

        Assert.Contains("tiles [Floor1x1 Floor2x2] type Floor\n", output);
        Assert.DoesNotContain("Exception", output);
        string placed = After(output, "tiles [Wall] type Column\n");
        Assert.Contains("floors [Floor1x1(0.5,0.5)]\ndoors [Door(0.5,-0.9)]\ncolumns [Column(1.2,1.2)]\nother tiles [Wall(2.1,-0.5)@90]\n" +
            "collider center (0,0) size (1,1)\n", placed);
        // Centring shifts every tile by (-1.3,-0.15): the floor moves from (0.5,0.5) to
        // (-0.8,0.35) and the wall from (2.1,-0.5) to (0.8,-0.65). The fitted collider spans x
        // -1.3..0.9 and z -1.15..1.25.
        Assert.Contains("floors [Floor1x1(-0.8,0.35)]\ndoors [Door(-0.8,-1.05)]\ncolumns [Column(-0.1,1.05)]\nother tiles [Wall(0.8,-0.65)@90]\n" +
            "collider center (-0.2,0.05) size (2.2,2.4)\n", After(placed, "level 1"));
    }

    [Fact]
    public void RoomLevelsStayFromOneToFourAndReadPriceResourceAndSlots()
    {
        // Four AddLevel presses stop at 4, and four RemoveLevel presses stop at 1. After that,
        // level 1 gets two slots and level 2 gets one, and RemoveSlot@1 deletes the first slot,
        // whose level was not set.
        string output = Play.Run("roombuilder", "ui AddLevel\nui AddLevel\nui AddLevel\nui AddLevel\nstate\n" +
            "ui RemoveLevel\nui RemoveLevel\nui RemoveLevel\nui RemoveLevel\nstate\nui AddLevel\n" +
            "ui AddSlot@1\nui AddSlot@1\nui AddSlot@2\nset SlotLevel@2 2\nset SlotLevel@3 3\nset Price@1 120\n" +
            "set Resource@1 Gold\nset Resource@2 HeroicSouls\nui RemoveSlot@1\nstate\n");

        Assert.Contains("level 4 price 0 Souls slots []\n", output);
        Assert.DoesNotContain("level 5", output);
        Assert.Contains("level 1 price 0 Souls slots []\ntiles", output);
        Assert.EndsWith("level 1 price 120 Gold slots [2]\nlevel 2 price 0 HeroicSouls slots [3]\n", output);
        // The slot labels show the slot levels, so the two slots that remain read 2 and 3.
        Assert.Equal(new[] { "2", "3" }, Object.FindObjectsByType<RoomSlot>(FindObjectsSortMode.None)
            .Select(s => ((TMP_Text)B.Get(s, "label")).text).OrderBy(t => t));
    }

    [Fact]
    public void ClearLeavesOneLevelAndRemovesOnlyOneLevelAFrame()
    {
        Play.Run("roombuilder", "ui AddLevel\nui AddLevel\n");
        RoomLevelsUI levels = Object.FindObjectsByType<RoomLevelsUI>(FindObjectsSortMode.None).Single();
        // Two removals in the same frame take away only one level, so 3 becomes 2.
        levels.RemoveLevel();
        levels.RemoveLevel();
        Host.Frames(1);
        Assert.Equal(2, levels.GetAllLevels().Count);
        levels.AddLevel();
        levels.AddLevel();
        // Clear keeps exactly one level.
        levels.Clear();
        Assert.Single(levels.GetAllLevels());
    }

    [Fact]
    public void PriceParseFailsToZeroAndTheDropdownMapsItsIndexes()
    {
        Play.Run("roombuilder", "");
        RoomLevel level = Object.FindObjectsByType<RoomLevel>(FindObjectsSortMode.None).Single();
        TMP_InputField price = (TMP_InputField)B.Get(level, "priceField");
        TMP_Dropdown resource = (TMP_Dropdown)B.Get(level, "resourceDropdown");
        // The extra option at index 3 maps to Souls. The indexes map as 0 Souls, 1 HeroicSouls, 2
        // Gold.
        resource.options.Add(new TMP_Dropdown.OptionData("Other"));
        var read = new System.Collections.Generic.List<(int, ResourceType)>();
        // "12x" and "" read as 0, and " 7 " reads as 7 because the surrounding spaces are
        // accepted.
        foreach ((string text, int index) in new[] { ("12x", 0), (" 7 ", 1), ("", 2), ("99", 3) })
        {
            price.text = text;
            resource.value = index;
            RoomLevelData data = level.GetLevelData();
            read.Add((data.price, data.resource));
        }
        Assert.Equal(new[] { (0, ResourceType.Souls), (7, ResourceType.HeroicSouls), (0, ResourceType.Gold), (99, ResourceType.Souls) }, read);
    }

    [Fact]
    public void TileTypeStringsSetThePlacerAndTheListerListsOnlyItsThree()
    {
        Play.Run("roombuilder", "");
        RoomBuilderPlacer placer = RoomBuilderPlacer.Instance;
        RoomTilesLister lister = Object.FindObjectsByType<RoomTilesLister>(FindObjectsSortMode.None).Single();
        var types = new System.Collections.Generic.List<TileType>();
        // "Door" with a capital does not select Door; placingType reads Wall after it.
        foreach (string s in new[] { "wall", "Door", "door", "column", "under", "floor" })
        {
            placer.SetPlacingType(s);
            types.Add(placer.placingType);
        }
        Assert.Equal(new[] { TileType.Wall, TileType.Wall, TileType.Door, TileType.Column, TileType.Under, TileType.Floor }, types);
        lister.ListTiles("wall");
        // After "door", placingType is still Wall and the single button stays "Wall".
        lister.ListTiles("door");
        Host.Frames(1);
        Assert.Equal((TileType.Wall, "Wall"), (placer.placingType, Object.FindObjectsByType<RoomTileButton>(FindObjectsSortMode.None).Single().GetComponentInChildren<TMP_Text>().text));
        // Listing by the Column enum sets the type but leaves no buttons.
        lister.ListTiles(TileType.Column);
        Host.Frames(1);
        Assert.Equal(TileType.Column, placer.placingType);
        Assert.Empty(Object.FindObjectsByType<RoomTileButton>(FindObjectsSortMode.None));
    }

    [Fact]
    public void ThePreviewPutsItsLocalMinimumCornerOnTheCellCorner()
    {
        // With the wall turned to 90, the mouse at (-1.7,-2.2) falls in the cell whose corner is
        // (-2,-3), and the wall's local minimum corner (-0.5,-0.1) lands on it.
        Play.Run("roombuilder", "ui List_wall\nui Wall\nkey Building/Rotate\nmouse -1.7 -2.2\n");
        GameObject held = (GameObject)B.Get(RoomBuilderPlacer.Instance, "placingTile");
        Vector3 corner = held.transform.TransformPoint(new Vector3(-0.5f, 0, -0.1f));
        Assert.Equal((90f, -2f, -3f), (Mathf.Round(held.transform.eulerAngles.y), Mathf.Round(corner.x * 1000) / 1000, Mathf.Round(corner.z * 1000) / 1000));

        // A tile with no box is measured by its renderers.
        GameObject crooked = null;
        // The renderer is centred at (0.3,0.2) with size 1 by 0.6, so its local minimum is
        // (-0.2,-0.1). The cell corner (3,0) minus that minimum gives the position (3.2,0,0.1).
        GameObject.BuildPrefabs(() => Content.Renderer("Part", crooked = B.Go("Crooked"), new Vector3(0.3f, 0, 0.2f), new Vector3(1, 0.1f, 0.6f)));
        RoomBuilderPlacer.Instance.StartPlacingTile(crooked);
        Host.Command("mouse 3.5 0.5", System.IO.TextWriter.Null);
        held = (GameObject)B.Get(RoomBuilderPlacer.Instance, "placingTile");
        Assert.True(held.transform.position == new Vector3(3.2f, 0, 0.1f), held.transform.position.ToString());
        // Turned, its local minimum corner still goes onto the cell corner.
        Host.Command("key Building/Rotate", System.IO.TextWriter.Null);
        Host.Command("mouse 3.5 0.5", System.IO.TextWriter.Null);
        corner = held.transform.TransformPoint(new Vector3(-0.2f, 0, -0.1f));
        Assert.Equal((3f, 0f), (Mathf.Round(corner.x * 1000) / 1000, Mathf.Round(corner.z * 1000) / 1000));
    }
}
