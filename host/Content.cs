// What the project's prefab and asset files would hold, built in code: rooms, catalogs, sounds.
// Art is blank: renderers have sizes and materials, no meshes or textures.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public static partial class Content
{
    /// <summary>
    /// These are layer indexes. They match the names that Layers() assigns at the same positions:
    /// Player 3, Room 6, Hero 7, Floor 8, Slot 9 and Base 10. Index 11, GroundCrack, has no
    /// constant here.
    /// </summary>
    public const int PlayerLayer = 3, Room = 6, Hero = 7, Floor = 8, Slot = 9, Base = 10;

    /// <summary>
    /// These are assigned in Build. Renderer gives every part the Lit material, so Build must run
    /// before anything calls Renderer.
    /// </summary>
    public static Material Lit, Glow, RoundFloor;
    public static TileBase BlockedTile;
    public static GameObject BossRoom, EntranceRoom, Corridor, Hall;
    public static RoomsCatalogSO Catalog;
    public static Dictionary<string, AudioClip> Clips;

    public static void Layers()
    {
        string[] names = { "Default", "TransparentFX", "Ignore Raycast", "Player", "Water", "UI", "Room", "Hero", "Floor", "Slot", "Base", "GroundCrack" };
        // Each name's array index becomes its layer number, so reordering the array changes which
        // layer each constant refers to.
        for (int i = 0; i < names.Length; i++) LayerMask.SetLayerName(i, names[i]);
    }

    public static void Build()
    {
        Lit = new Material(Shader.Find("Lit")) { name = "Lit" };
        Glow = new Material(Shader.Find("Glow")) { name = "Glow" };
        RoundFloor = new Material(Shader.Find("RoundFloor")) { name = "RoundFloor" };
        BlockedTile = B.Asset<Tile>("Blocked");
        Clips = new Dictionary<string, AudioClip>();
        // Clips are keyed by name, and each lasts one second.
        foreach (string clip in new[] { "rotate", "place", "error", "builder", "simulation", "combat" })
            Clips[clip] = new AudioClip(clip, 1f);
        GameObject.BuildPrefabs(() =>
        {
            // The arguments are width, depth, souls on buy, souls on sell, data component, doors
            // as (position, yaw) and slots as (position, level, size in cells). The boss room
            // costs and refunds nothing and has no slots.
            BossRoom = RoomPrefab("BossRoom", BuildingType.Boss, 6, 6, 0, 0, typeof(BossRoomData),
                new[] { (new Vector3(0, 0, -3), 180f), (new Vector3(-3, 0, 0), 270f) }, new (Vector3, int, Vector2)[0]);
            EntranceRoom = RoomPrefab("Entrance", BuildingType.Entrance, 4, 4, 50, 25, typeof(EntranceRoomData),
                new[] { (new Vector3(0, 0, 2), 0f) }, new[] { (new Vector3(-1.5f, 0, 1.5f), 0, Vector2.one) });
            Corridor = RoomPrefab("Corridor", BuildingType.Normal, 2, 4, 40, 20, typeof(RoomData),
                new[] { (new Vector3(0, 0, 2), 0f), (new Vector3(0, 0, -2), 180f) }, new[] { (new Vector3(0.5f, 0, 0), 1, new Vector2(1, 2)) });
            Hall = RoomPrefab("Hall", BuildingType.Normal, 4, 6, 80, 40, typeof(RoomData),
                new[] { (new Vector3(0, 0, 3), 0f), (new Vector3(2, 0, 0), 90f), (new Vector3(0, 0, -3), 180f) },
                new[] { (new Vector3(-1.5f, 0, -1.5f), 0, Vector2.one), (new Vector3(1.5f, 0, 1.5f), 2, Vector2.one), (new Vector3(-1, 0, 1.5f), 3, new Vector2(2, 1)) });
            // The four spawn points sit one unit apart at x = -1.5, -0.5, 0.5 and 1.5 and z = -1,
            // inside the 4x4 entrance. They are made after EntranceRoom is assigned, in the same
            // callback.
            var spawns = new List<Transform>();
            for (int i = 0; i < 4; i++)
                spawns.Add(B.Go("Spawn" + i, EntranceRoom, new Vector3(i - 1.5f, 0, -1)).transform);
            B.Set(EntranceRoom.GetComponent<EntranceRoomData>(), "spawnPoints", spawns);
        });
        // The catalog lists the entrance, corridor and hall but not BossRoom, and reads the rooms
        // the callback above assigned.
        Catalog = B.Asset<RoomsCatalogSO>("Rooms", "availableRooms", B.Arr(EntranceRoom, Corridor, Hall));
    }

    public static GameObject Renderer(string name, GameObject parent, Vector3 position, Vector3 size, int layer = 0, bool collider = false)
    {
        GameObject go = B.Go(name, parent, position);
        go.layer = layer;
        MeshRenderer rend = go.AddComponent<MeshRenderer>();
        rend.sharedMaterial = Lit;
        // The renderer gets only a bounds size; the optional box collider below uses the same
        // size, centred on the object.
        rend.localBoundsSize = size;
        if (collider) B.Add<BoxCollider>(go, "size", size);
        return go;
    }

    // A room: footprint box collider centred on the pivot, floor on the Floor layer, doors facing out
    // (yaw 0 = +z), slots (centred on grid cells, width x depth in cells) on the Slot layer under "Slots", with
    // their effect as first child.
    static GameObject RoomPrefab(string name, BuildingType type, int width, int depth, int buy, int sell, Type data,
        (Vector3 position, float yaw)[] doors, (Vector3 position, int level, Vector2 size)[] slots)
    {
        GameObject room = B.Go(name);
        // The footprint box is flat, so the pointer reaches the units standing in the room.
        B.Add<BoxCollider>(room, "center", new Vector3(0, 0.05f, 0), "size", new Vector3(width, 0.1f, depth));
        GameObject model = B.Go("Model", room);
        // The floor has its own collider on the Floor layer. It is also the only renderer passed
        // in "floors" below.
        GameObject floor = Renderer("Floor", model, Vector3.zero, new Vector3(width, 0.1f, depth), Floor, true);
        GameObject doorContainer = B.Go("Doors", room);
        var doorList = new List<Transform>();
        foreach (var (position, yaw) in doors)
        {
            GameObject door = B.Go("Door", doorContainer, position);
            // The yaw turns the door about y. A door at (0, 0, 2) with yaw 0 in a room 4 deep sits
            // on the +z edge, facing out.
            door.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            doorList.Add(door.transform);
        }
        var slotList = new List<Slot>();
        GameObject slotContainer = B.Go("Slots", room);
        foreach (var (position, level, size) in slots)
        {
            // The slot is lifted 0.04 so it sits just above the floor's centre plane.
            GameObject slotObject = B.Go("Slot", slotContainer, position + new Vector3(0, 0.04f, 0));
            slotObject.layer = Slot;
            // The effect is created first so it is the slot's first child, and it starts inactive.
            // Its size in cells maps to x and z, for example (1, 2) becomes 1 by 2 units.
            Renderer("Effect", slotObject, Vector3.zero, new Vector3(size.x, 0.05f, size.y)).SetActive(false);
            B.Add<BoxCollider>(slotObject, "size", new Vector3(size.x, 0.1f, size.y));
            // The slot levels used in these prefabs run from 0 to 3, and four colours are given.
            slotList.Add(B.Add<Slot>(slotObject, "level", level,
                "levelColors", B.Arr(Color.white, Color.green, Color.cyan, Color.red)));
        }
        PlaceableObject placeable = B.Add<PlaceableObject>(room, "buildingType", type, "doorContainer", doorContainer.transform,
            "soulsOnBuy", buy, "soulsOnSell", sell, "DoorObjects", doorList, "floors", new List<Renderer> { floor.GetComponent<Renderer>() },
            "glowingLineMaterial", Glow);
        // The data component's type comes from the caller (RoomData, EntranceRoomData or
        // BossRoomData). B.Set finds "slots" wherever it is declared in that type's chain.
        B.Set(room.AddComponent(data), "slots", slotList);
        // The transparency controller is given the Model object, which holds the floor renderer.
        TransparentController transparent = B.Add<TransparentController>(room, "renderersParent", model);
        B.Add<ObjectActions>(room, "transparentController", transparent, "placeableObject", placeable);
        room.AddComponent<RoomActionsUI>();
        return room;
    }
}
