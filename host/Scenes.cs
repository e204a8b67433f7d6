// What the scene files would hold, built in code: Main, Builder, Boss, Credits and RoomBuilder.
using System.Collections.Generic;
using TMPro;
using Unity.AI.Navigation;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Content.Build runs ahead of the registrations. The names registered are the ones Host.Start
    /// loads, plus "Builder" and "Boss", which MainScene hands to GameManager.
    /// </summary>
    public static void Register()
    {
        Content.Build();
        SceneManager.RegisterScene("Main", MainScene);
        SceneManager.RegisterScene("Builder", Builder);
        SceneManager.RegisterScene("Boss", Boss);
        SceneManager.RegisterScene("Credits", Credits);
        SceneManager.RegisterScene("RoomBuilder", RoomBuilder);
    }

    // UI pieces: objects with a RectTransform, texts, buttons.
    public static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        // SetParent with worldPositionStays false keeps the default local layout. A null parent
        // leaves the object at the root, which is how the prefab callbacks build their pieces.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static TMP_Text Text(string name, GameObject parent, string text = "")
    {
        TMP_Text t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The child text is always named "Label" and holds the label, or the object name when none is
    /// given; Host's ui fallback matches on this text.
    /// </summary>
    public static Button Btn(string name, GameObject parent, string label = null)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        Text("Label", go, label ?? name);
        return button;
    }

    /// <summary>
    /// The source is named after the clip plus "Music", loops, does not play on awake and starts at
    /// volume 0.
    /// </summary>
    static AudioSource Music(GameObject parent, string clip)
    {
        AudioSource source = B.Add<AudioSource>(B.Go(clip + "Music", parent), "clip", Content.Clips[clip], "loop", true, "playOnAwake", false);
        source.volume = 0f;
        return source;
    }

    static void MainScene()
    {
        // The object paths built here ("Main/Canvas/...") are the ones StateReport looks up by
        // string, so renaming a piece here silently drops it from the report.
        GameObject root = B.Go("Main");
        GameObject canvas = Ui("Canvas", root);
        canvas.AddComponent<Canvas>();
        GameObject loading = Ui("LoadingScreen", canvas);
        RectTransform bar = (RectTransform)Ui("LoadingBar", loading).transform;
        // The loading bar starts with zero width and a height of 40.
        bar.sizeDelta = new Vector2(0, 40);

        GameObject services = B.Go("Services", root);
        services.AddComponent<ServiceLocator>();
        B.Add<AudioSource>(services, "playOnAwake", false);
        services.AddComponent<AudioService>();
        // A start begins with 200 souls and no gold or heroic souls.
        B.Add<ResourcesService>(services, "initialSouls", 200, "initialGold", 0, "initialHeroicSouls", 0);
        services.AddComponent<HeroGroupService>();
        B.Add<GuildService>(services, "guilds", Content.Guilds());
        List<BaseSkill> skills = Content.Skills();
        Content.Equip(services.AddComponent<InventoryService>(), skills);
        GameObject tree = Ui("SkillTree", canvas, false);
        Button skill = null;
        // skill is assigned inside this callback and read straight after in the LevelService
        // setup, so the callback has to have run by then or skill.gameObject throws.
        GameObject.BuildPrefabs(() =>
        {
            skill = Btn("Skill", null);
            B.Add<SkillTreeBtn>(skill.gameObject, "label", skill.GetComponentInChildren<TMP_Text>());
        });
        // The pool fills the "Skills" container under SkillTree, which StateReport lists as the
        // SkillTree buttons.
        B.Add<LevelService>(services, "skillTree", B.Add<SkillTreePool>(tree, "skillsContainer", Ui("Skills", tree).transform,
            "skillPrefab", skill.gameObject, "availableSkills", skills));

        // builderScene and bossScene name the scenes registered in Register. The three music
        // sources are children of the Main root.
        B.Add<GameManager>(B.Go("GameManager", root), "builderScene", "Builder", "bossScene", "Boss", "soulsOnLost", 0, "tutorialToTrigger", "",
            "loadingScreen", loading, "loadingBar", bar, "builderMusic", Music(root, "builder"),
            "simulationMusic", Music(root, "simulation"), "combatMusic", Music(root, "combat"));
        BuildingUi(services, canvas);
        MessagesUi(services, canvas);
        GameObject lost = Ui("LostPage", canvas, false);
        Text("Text", lost, "You have fallen. The guild will come back.");
        // Respawn is a child of LostPage, which starts inactive, so Host's ui command can only
        // reach it while that page is shown.
        B.Add<CombatLostPage>(canvas, "page", lost, "respawnButton", Btn("Respawn", lost));
        PauseUi(root, canvas);
    }

    static void BuildingUi(GameObject services, GameObject canvas)
    {
        // Each page is recorded by name in the order created, and only build_mode starts active.
        // StateReport reports the first page whose object is active.
        var pages = new List<UIPage>();
        GameObject Page(string name, bool active = false)
        {
            GameObject page = Ui(name, canvas, active);
            pages.Add(new UIPage { name = name, page = page });
            return page;
        }
        GameObject shop = Page("build_mode", true);
        GameObject shopList = Ui("Shop", shop);
        GameObject actions = Page("room_actions");
        GameObject moveSlots = Page("move_slots_mode");
        GameObject simulation = Page("simulation_mode");
        GameObject caravan = Page("smugglin_caravan");
        var filters = new List<Button>();
        foreach (string filter in new[] { "All", "Rooms", "Units", "Traps" })
            filters.Add(Btn("Filter" + filter, shop));
        Button shopButton = null;
        GameObject.BuildPrefabs(() => shopButton = Btn("ShopItem", null));

        GameObject gained = Ui("GainedPanel", canvas);
        GameObject confirm = Ui("ConfirmationDialog", canvas);
        // StartRound sits on the build_mode page and LeaveCaravan on smugglin_caravan, so each is
        // pickable only while its page is active.
        B.Add<BuildingUIService>(services, "pages", pages,
            "roomActions", new BuildingUIService.RoomActionsPage { moveButton = Btn("Move", actions), sellButton = Btn("Sell", actions), backButton = Btn("Back", actions) },
            "roomsCatalog", Content.Catalog, "componentsDatabase", Content.Components(), "shopButtonPrefab", shopButton,
            "shopContainer", shopList.transform, "filterButtons", filters, "startRoundButton", Btn("StartRound", shop),
            "leaveCaravanButton", Btn("LeaveCaravan", caravan),
            "gainedPanel", gained, "goldGainedText", Text("Gold", gained), "soulsGainedText", Text("Souls", gained),
            "heroicSoulsGainedText", Text("HeroicSouls", gained), "continueButton", Btn("Continue", gained),
            "confirmationDialog", confirm, "confirmationText", Text("Message", confirm),
            "confirmButton", Btn("Confirm", confirm), "cancelButton", Btn("Cancel", confirm));
        GameObject entry = null;
        GameObject.BuildPrefabs(() =>
        {
            // Each entry prefab carries a Picture image plus Health and Mana sliders.
            entry = Ui("Entry", null);
            Ui("Picture", entry).AddComponent<Image>();
            Ui("Health", entry).AddComponent<Slider>();
            Ui("Mana", entry).AddComponent<Slider>();
        });
        B.Add<SimulationUIService>(services, "explorersContainer", Ui("Explorers", simulation).transform,
            "unitsContainer", Ui("Units", simulation).transform, "entryPrefab", entry);
    }

    static void MessagesUi(GameObject services, GameObject canvas)
    {
        GameObject notification = Ui("Notification", canvas);
        // The keys map to the texts shown; StateReport prints Notification/Text while that panel
        // is active.
        B.Add<NotificationsService>(services, "notificationPanel", notification, "notificationText", Text("Text", notification),
            "notifications", B.Arr(
                new NotificationsService.Notification { key = "not_enough_souls", text = "Not enough souls" },
                new NotificationsService.Notification { key = "inside_slot", text = "It must be inside a free slot" },
                new NotificationsService.Notification { key = "slot_level", text = "The slot's level is too low" }));

        GameObject tutorial = Ui("Tutorial", canvas);
        var combat = new TutorialService.Tutorial { key = "combat", text = "The heroes reached your lair: fight them!" };
        // When the combat tutorial's onClose fires, the listener calls
        // GameManager.Instance.StartBossCombat.
        combat.onClose.AddListener(() => GameManager.Instance.StartBossCombat());
        B.Add<TutorialService>(services, "tutorialPanel", tutorial, "tutorialText", Text("Text", tutorial), "closeButton", Btn("CloseTutorial", tutorial),
            "tutorials", B.Arr(
                new TutorialService.Tutorial { key = "buy_unit", text = "Buy a unit in the shop and put it in a slot" },
                new TutorialService.Tutorial { key = "start_round", text = "Start the round when you are ready" },
                new TutorialService.Tutorial { key = "placing_slot", text = "Drop it on a free slot of its level" },
                new TutorialService.Tutorial { key = "open_shop_entrance", text = "Open the shop and buy the entrance" },
                combat,
                new TutorialService.Tutorial { key = "level_up", text = "You levelled up: pick a skill" }));

        GameObject dialog = Ui("Dialog", canvas);
        Button choice = null;
        GameObject.BuildPrefabs(() => choice = Btn("Choice", null));
        B.Add<DialogsService>(services, "dialogPanel", dialog, "speakerName", Text("Speaker", dialog),
            "speakerImage", Ui("Portrait", dialog).AddComponent<Image>(), "dialogText", Text("Line", dialog),
            "nextButton", Btn("Next", dialog), "choicesContainer", Ui("Choices", dialog).transform, "choicePrefab", choice);

        GameObject fade = Ui("Fade", canvas);
        // The fade takes 0.5 s.
        B.Add<TransitionsService>(services, "fadeGroup", fade.AddComponent<CanvasGroup>(), "fadeDuration", 0.5f);
    }

    static void PauseUi(GameObject root, GameObject canvas)
    {
        GameObject pause = Ui("PauseScreen", canvas);
        GameObject group = Ui("PauseGroup", pause);
        group.AddComponent<CanvasGroup>();
        var pages = new List<UIPage>();
        foreach (string page in new[] { "main", "settings" })
        {
            // Only "main" starts active, so pages[1] is the inactive settings page.
            GameObject p = Ui(page, group, page == "main");
            p.AddComponent<CanvasGroup>();
            pages.Add(new UIPage { name = page, page = p });
        }
        Slider sensitivity = Ui("Sensitivity", pages[1].page).AddComponent<Slider>();
        // Sensitivity ranges from 0.1 to 3.
        sensitivity.minValue = 0.1f;
        sensitivity.maxValue = 3f;
        PauseController controller = B.Add<PauseController>(B.Go("Pause", root), "pauseScreen", pause, "pages", pages);
        foreach (UIPage page in pages)
            Btn("Page_" + page.name, group).onClick.AddListener(() => controller.ChangePage(page.name));
        Btn("Resume", group).onClick.AddListener(controller.HidePauseScreen);
        B.Add<SettingsManager>(B.Go("Settings", root), "buildingSensitivitySlider", sensitivity);
    }

    static void Builder()
    {
        GameObject root = B.Go("Builder");
        GameObject gridObject = B.Go("Grid", root);
        // Cells are 1 unit wide on x and y.
        Grid grid = B.Add<Grid>(gridObject, "cellSize", new Vector3(1, 1, 0));
        Tilemap tilemap = B.Go("Tilemap", gridObject).AddComponent<Tilemap>();
        // The base plane takes the pointer rays; its grid is what BuildingSystem shows while placing.
        GameObject basePlane = Content.Renderer("Base", root, new Vector3(0, -0.01f, 0), new Vector3(80, 0.02f, 80), Content.Base, true);
        // GridLines is a child of the base plane with the same 80 by 80 footprint.
        GameObject gridLines = Content.Renderer("GridLines", basePlane, Vector3.zero, new Vector3(80, 0.02f, 80));
        GameObject rooms = B.Go("Rooms", root);
        // Shifting 1 left by Content.Base gives a mask with only that one bit set.
        B.Add<BuildingSystem>(B.Go("BuildingSystem", root), "gridLayout", grid, "yPos", 0f, "tilemap", tilemap,
            "blockedTile", Content.BlockedTile, "parentTransform", rooms.transform, "bossRoom", Content.BossRoom,
            "baseObj", gridLines, "baseLayermask", 1 << Content.Base);

        GameObject services = B.Go("BuilderServices", root);
        // First, so that as the builder closes its mode exits while the other builder services are still reachable.
        B.Add<BuildingStateService>(services, "sfxs", B.Arr(Sfx("rotate"), Sfx("place"), Sfx("error")));
        B.Add<RoomGraphService>(services, "roundFloorMaterial", Content.RoundFloor);
        services.AddComponent<NavMeshSurface>();
        services.AddComponent<NavMeshService>();
        B.Go("HeroGroupAI", root).AddComponent<HeroGroupAI>();

        GameObject rig = B.Go("CameraRig", root);
        // With the camera at height 12 and 9 behind the rig, tilting down by atan(12/9) = 53.13°
        // aims it at the rig's origin.
        GameObject camera = B.Go("Main Camera", rig, new Vector3(0, 12, -9));
        // The MainCamera tag is what lets Camera.main, used by Host's mouse command, find this
        // camera.
        camera.tag = "MainCamera";
        camera.transform.localRotation = Quaternion.Euler(53.13f, 0, 0);
        camera.AddComponent<Camera>();
        // StateReport reads this composer's CameraDistance as the zoom.
        B.Add<CameraMovement>(rig, "cam", camera.AddComponent<CinemachinePositionComposer>());
        // A blocked cell beside the boss room, as the level design leaves one.
        tilemap.SetTile(new Vector3Int(6, 6, 0), Content.BlockedTile);
    }

    static BuildingSFX Sfx(string name) => new BuildingSFX { soundName = name, audioClip = Content.Clips[name] };

    static void Boss()
    {
        GameObject root = B.Go("Boss");
        GameObject arena = B.Go("Arena", root);
        Content.Renderer("Floor", arena, new Vector3(0, -0.05f, 0), new Vector3(30, 0.1f, 30), Content.Floor, true);
        for (int i = 0; i < 4; i++)
        {
            // Rotating (0, 1.5, 15) by 0, 90, 180 and 270 degrees places the walls at z 15, x 15,
            // z -15 and x -15. Even walls run 30 along x, and odd walls run 30 along z.
            Vector3 side = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 1.5f, 15);
            Content.Renderer("Wall" + i, arena, side, i % 2 == 0 ? new Vector3(30, 3, 1) : new Vector3(1, 3, 30), Content.Room, true);
        }
        var spawns = new List<Transform>();
        for (int i = 0; i < 6; i++)
            spawns.Add(B.Go("Spawn" + i, arena, new Vector3(i * 2 - 5, 0, 8)).transform);
        B.Add<BossRoomController>(B.Go("BossRoom", root), "spawnPositions", spawns);
        Content.Player(root);
    }
}
