// What the Credits and RoomBuilder scenes would hold, built in code.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds a canvas holding one text object and hands that text to RollingCredits, which moves
    /// it.
    /// </summary>
    static void Credits()
    {
        GameObject canvas = Ui("Canvas", B.Go("Credits"));
        canvas.AddComponent<Canvas>();
        TMP_Text text = Text("CreditsText", canvas, "A dungeon builder\n\nDesign, code and art: the team\n\nThanks for playing");
        RectTransform rect = (RectTransform)text.transform;
        // The 600 px height feeds the start position below: -840 is -(540 + 300), half the 1080 px
        // screen plus half this height, so with a centred anchor and pivot the text's top edge
        // starts at the screen's bottom.
        rect.sizeDelta = new Vector2(1600, 600);
        // Starts just below the 1080 px screen: its scroll (height + 1080) takes it just past the top.
        rect.anchoredPosition = new Vector2(0, -840);
        // The finish listener only writes a log line, so the end of the scroll shows up in the
        // console and nothing else reacts to it.
        B.Add<RollingCredits>(text.gameObject, "scrollSpeed", 150f).OnCreditsFinished.AddListener(() => Debug.Log("OnCreditsFinished"));
    }

    // A tile: one object with its renderer and collider (what the placer records and the delete ray hits).
    static GameObject Tile(string name, float x, float y, float z) =>
        Content.Renderer(name, (GameObject)null, Vector3.zero, new Vector3(x, y, z), Content.Room, true);

    /// <summary>
    /// Builds the room editor in stages: a grid, a ground plane and a camera, then a set of
    /// templates (base room, tiles, tile button, slot and level rows), then the placer, tile lister
    /// and builder UI that receive those templates, and last the buttons that drive them.
    /// </summary>
    static void RoomBuilder()
    {
        GameObject root = B.Go("RoomBuilder");
        // Cells are 1 by 1 with no depth, the same footprint as the Floor1x1 tile and the base
        // room's collider.
        Grid grid = B.Add<Grid>(B.Go("Grid", root), "cellSize", new Vector3(1, 1, 0));
        // At 0.02 thick and centred on y -0.01, the ground's top face lies exactly at y 0.
        Content.Renderer("Ground", root, new Vector3(0, -0.01f, 0), new Vector3(40, 0.02f, 40), Content.Base, true);
        GameObject camera = B.Go("Main Camera", root, new Vector3(0, 12, -9));
        camera.tag = "MainCamera";
        // With the camera 12 up and 9 back, a 53.13 degree pitch has a slope of 12/9, so its
        // centre line meets the ground at the origin.
        camera.transform.localRotation = Quaternion.Euler(53.13f, 0, 0);
        camera.AddComponent<Camera>();

        // These locals are filled only inside the callback below and read after it returns
        // (tileButton.gameObject, floors, level), so the code after it relies on the callback
        // having run by then.
        GameObject baseRoom = null, level = null, door = null, column = null;
        Button tileButton = null;
        List<GameObject> floors = null, unders = null, walls = null;
        GameObject.BuildPrefabs(() =>
        {
            baseRoom = B.Go("BaseRoom");
            baseRoom.layer = Content.Room;
            // A 1 x 0.1 x 1 collider, the size of Floor1x1; the FitCollider button below calls
            // SetColliderSize to change it.
            B.Add<BoxCollider>(baseRoom, "size", new Vector3(1, 0.1f, 1));
            GameObject model = B.Go("Model", baseRoom);
            B.Add<PlaceableObject>(baseRoom, "doorContainer", B.Go("Doors", baseRoom).transform);
            B.Add<TransparentController>(baseRoom, "renderersParent", model);
            // Floors are 0.1 thick like the room collider, and the crack under-tile is half that.
            floors = new List<GameObject> { Tile("Floor1x1", 1, 0.1f, 1), Tile("Floor2x2", 2, 0.1f, 2) };
            unders = new List<GameObject> { Tile("Crack", 1, 0.05f, 1) };
            walls = new List<GameObject> { Tile("Wall", 1, 2, 0.2f) };
            door = Tile("Door", 1, 2, 0.2f);
            column = Tile("Column", 0.4f, 2, 0.4f);

            tileButton = Btn("TileButton", null);
            B.Add<RoomTileButton>(tileButton.gameObject, "img", Ui("Preview", tileButton.gameObject).AddComponent<RawImage>(),
                "label", tileButton.GetComponentInChildren<TMP_Text>());

            // The slot row is a template: RoomLevel gets it as slotPrefab below, so its button
            // wiring has to survive being copied.
            GameObject slot = Ui("Slot", null);
            Slider slider = Ui("SlotLevel", slot).AddComponent<Slider>();
            // With whole numbers and the slider's default minimum of 0, a slot level is one of 0,
            // 1, 2 or 3; the label text starts at 0 to match.
            slider.maxValue = 3;
            slider.wholeNumbers = true;
            RoomSlot roomSlot = B.Add<RoomSlot>(slot, "label", Text("LevelLabel", slot, "0"), "slider", slider);
            // Persistent listeners are stored with the object, so copies of this template keep
            // them; a listener added with AddListener lives only on this instance and would be
            // missing on the copies.
            UnityEventTools.AddPersistentListener<float>(slider.onValueChanged, roomSlot.SetLabel);
            UnityEventTools.AddPersistentListener(Btn("RemoveSlot", slot).onClick, roomSlot.RemoveSlot);

            level = Ui("Level", null);
            TMP_Dropdown resource = Ui("Resource", level).AddComponent<TMP_Dropdown>();
            // Option indices follow this order: 0 Souls, 1 HeroicSouls, 2 Gold.
            resource.AddOptions(new List<string> { "Souls", "HeroicSouls", "Gold" });
            RoomLevel roomLevel = B.Add<RoomLevel>(level, "label", Text("Label", level), "priceField", Ui("Price", level).AddComponent<TMP_InputField>(),
                "resourceDropdown", resource, "slotContainer", Ui("Slots", level).transform, "slotPrefab", slot);
            UnityEventTools.AddPersistentListener(Btn("AddSlot", level).onClick, roomLevel.AddSlot);
        });

        GameObject canvas = Ui("Canvas", root);
        canvas.AddComponent<Canvas>();
        // The one grid fills both grid fields; the placer gets two masks, one of the Base layer
        // and one of the Room and GroundCrack layers.
        RoomBuilderPlacer placer = B.Add<RoomBuilderPlacer>(B.Go("Placer", root), "currentGridLayout", grid, "currentGrid", grid,
            "layer", LayerMask.GetMask("Base"), "objectLayer", LayerMask.GetMask("Room", "GroundCrack"));
        GameObject tiles = Ui("Tiles", canvas);
        RoomTilesLister lister = B.Add<RoomTilesLister>(tiles, "container", Ui("TileList", tiles).transform, "buttonPrefab", tileButton.gameObject,
            "floorTiles", floors, "underTiles", unders, "wallTiles", walls);
        // The foreach variable is new in each pass, so each list button's lambda keeps its own
        // type string.
        foreach (string type in new[] { "floor", "under", "wall" })
            Btn("List_" + type, tiles).onClick.AddListener(() => lister.ListTiles(type));
        // Listeners run in the order added, so the placing type is set before placing of the
        // prefab starts; these buttons are never copied, so runtime AddListener is enough here.
        foreach ((string type, GameObject prefab) in new[] { ("door", door), ("column", column) })
        {
            Button button = Btn(prefab.name, tiles);
            button.onClick.AddListener(() => placer.SetPlacingType(type));
            button.onClick.AddListener(() => placer.StartPlacingTile(prefab));
        }

        GameObject levelsPanel = Ui("LevelsPanel", canvas);
        RoomLevelsUI levels = B.Add<RoomLevelsUI>(levelsPanel, "levelsContainer", Ui("Levels", levelsPanel).transform, "levelPrefab", level);
        RoomBuilderUI builder = B.Add<RoomBuilderUI>(B.Go("RoomBuilderUI", root), "baseRoomPrefab", baseRoom,
            "roomContainer", B.Go("Room", root).transform, "roomBuilderPlacer", placer, "roomLevelsUI", levels,
            "pathToSave", "Assets/Prefabs/Rooms", "prefabName", Text("PrefabName", canvas), "levelColumnsPrefabs", B.Arr(column));
        // AddLevel and RemoveLevel end in Level and go on the levels panel; NewRoom, CenterRoom
        // and FitCollider go on the main canvas.
        foreach ((string name, UnityAction action) in new (string, UnityAction)[] { ("NewRoom", builder.NewRoom),
            ("CenterRoom", builder.CenterRoom), ("FitCollider", builder.SetColliderSize), ("AddLevel", levels.AddLevel), ("RemoveLevel", levels.RemoveLevel) })
            Btn(name, name.EndsWith("Level") ? levelsPanel : canvas).onClick.AddListener(action);
    }
}

// The state lines of the pause screen and the room builder.
public static class Tools
{
    /// <summary>
    /// Writes one state line, or nothing when no PauseController instance exists, e.g. "pause on
    /// time scale 0 clock 12.34 cursor None screen hidden"; the 0.## format drops trailing zeros,
    /// so a time scale of 1 prints as 1.
    /// </summary>
    public static void Pause(TextWriter o)
    {
        PauseController pause = PauseController.Instance;
        if (pause == null) return;
        GameObject screen = (GameObject)B.Get(pause, "pauseScreen");
        CanvasGroup group = (CanvasGroup)B.Get(pause, "pauseScreenGroup");
        // Each active page must carry a CanvasGroup, whose alpha is printed after the page's name.
        string pages = string.Join(" ", ((List<UIPage>)B.Get(pause, "pages")).Where(p => p.page.activeSelf)
            .Select(p => $"{p.name} {p.page.GetComponent<CanvasGroup>().alpha:0.00}"));
        o.WriteLine($"pause {(pause.IsPaused ? "on" : "off")} time scale {Time.timeScale:0.##} clock {Time.time:0.00} cursor {Cursor.lockState}" +
            (screen.activeSelf ? $" screen alpha {group.alpha:0.00} pages [{pages}]" : " screen hidden"));
    }

    static string At(Component c)
    {
        if (c == null) return "gone";
        Vector3 p = c.transform.position;
        float yaw = c.transform.eulerAngles.y;
        return $"{c.name.Replace("(Clone)", "")}({p.x:0.##},{p.z:0.##}){(Mathf.Abs(yaw) > 0.5f ? $"@{yaw:0}" : "")}";
    }

    /// <summary>
    /// Writes the editor state over several lines: tile buttons with the placing type, floors,
    /// doors, columns, remaining tiles, the room collider and one line per level; it needs the
    /// placer and builder UI instances and a current room.
    /// </summary>
    public static void RoomBuilder(TextWriter o)
    {
        RoomBuilderPlacer placer = RoomBuilderPlacer.Instance;
        GameObject room = RoomBuilderUI.Instance.currentRoom;
        PlaceableObject placeable = room.GetComponent<PlaceableObject>();
        // FindObjectsSortMode.None leaves the order of the button labels unspecified.
        string tiles = string.Join(" ", Object.FindObjectsByType<RoomTileButton>(FindObjectsSortMode.None).Select(b => b.GetComponentInChildren<TMP_Text>().text));
        GameObject held = (GameObject)B.Get(placer, "placingTile");
        o.WriteLine($"tiles [{tiles}] type {placer.placingType}{(held != null ? " holding " + At(held.transform) : "")}");
        o.WriteLine($"floors [{string.Join(" ", placeable.floors.Select(At))}]");
        o.WriteLine($"doors [{string.Join(" ", placeable.DoorObjects.Select(At))}]");
        // Column entries may be destroyed; the bool test turns those into null, which At prints as
        // gone.
        o.WriteLine($"columns [{string.Join(" ", placer.columns.Select(c => At(c ? c.transform : null)))}]");
        // Transform enumerates its children untyped, hence Cast; children already shown as held,
        // as floors or as columns are left out of this line.
        o.WriteLine($"other tiles [{string.Join(" ", placer.tilesContainer.Cast<Transform>().Where(t => t.gameObject != held
            && !placeable.floors.Contains(t.GetComponent<Renderer>()) && !placer.columns.Contains(t.gameObject)).Select(At))}]");
        BoxCollider box = room.GetComponent<BoxCollider>();
        o.WriteLine($"collider center ({box.center.x:0.##},{box.center.z:0.##}) size ({box.size.x:0.##},{box.size.z:0.##})");
        // Levels are numbered from 1 because i is incremented before printing; slots print as
        // their levels joined by commas, e.g. slots [0,2,3].
        int i = 0;
        foreach (RoomLevelData level in ((RoomLevelsUI)B.Get(RoomBuilderUI.Instance, "roomLevelsUI")).GetAllLevels())
            o.WriteLine($"level {++i} price {level.price} {level.resource} slots [{string.Join(",", level.slots.Select(s => s.level))}]");
    }
}
