// The camera's scenes, built in code: the level "Cellar", whose triggers turn the camera in ways the carriage house
// must not (its touches and threads rest on the follow camera), and the menu screens of the world map with the
// cameras that frame them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Build;

public static class CameraScenes
{
    // The crawlspace is low and wide: the level-complete camera pans along it.
    public const float CrawlspaceHeight = 450f;

    // Two rooms joined by a teleport, as in the carriage house. Left of the spider a biting ant; right of it, along the
    // stairs' floor, the spider walks through a camera shift area, then into the lamp's trigger: a shot of the lamp, a
    // held letterboxed shot, an idle shot that lights it, and a look back at the spider hand the camera back to
    // following. The crawlspace has its own camera properties, a trigger that narrows its camera bounds and the portal
    // that completes the level.
    public static void Cellar()
    {
        GameObject level = LevelScenes.GameLevel();

        GamePlane stairs = LevelScenes.Room("Stairs", Vector2.zero, LevelScenes.RoomHeight);
        stairs.compass_direction = CompassDirection.EAST;
        GamePlane crawlspace = LevelScenes.Room("Crawlspace", new Vector2(LevelScenes.RoomWidth + 800f, 0f), CrawlspaceHeight);
        crawlspace.compass_direction = CompassDirection.WEST;
        SetField(crawlspace.camera_properties, "m_FollowDistance", 0.5f);
        TeleportSpiderTrigger to_crawlspace = LevelScenes.Teleport("ToCrawlspace", stairs,
            new Vector2(LevelScenes.RoomWidth - 60f, 60f), TransitionDirection.RIGHT);
        TeleportSpiderTrigger to_stairs = LevelScenes.Teleport("ToStairs", crawlspace, new Vector2(60f, 60f), TransitionDirection.LEFT);
        to_crawlspace.m_DestinationTrigger = to_stairs;
        to_stairs.m_DestinationTrigger = to_crawlspace;

        // A camera for one player: no coop manager.
        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CameraBehavior_ShowEntireRoom>().enabled = false;
        CameraShakeProfile shake = camera.CameraShakeProfileRoot.AddComponent<CameraShakeProfile>();
        shake.ShakeID = ShakeType.SPIDER_DAMAGE;
        shake.ShakeMinTime = 0.05f;
        shake.ShakeMaxTime = 0.1f;
        shake.ShakeAngleOffsetMin = 120f;
        shake.ShakeAngleOffsetMax = 240f;
        shake.ShakeMinDistance = 10f;
        shake.ShakeMaxDistance = 20f;
        shake.ShakeTime = 0.5f;
        shake.ShakeDamping = 0.7f;
        shake.ShakeDistanceMagnitude = 20f;
        shake.ShakeDistanceTimeScalar = 40f;
        shake.ShakeDistResetInterpolatorTime = 0.4f;
        shake.enabled = false;
        Obj("CameraDust").AddComponent<FollowCameraEffect>();

        // The shift area pulls the camera back twice as far while the spider is in it.
        GameObject area = Trigger("ShiftArea", stairs, new Vector2(900f, 60f), new Vector2(200f, 160f));
        CameraProperties wide = area.AddComponent<CameraProperties>();
        SetField(wide, "m_FollowDistance", 1.4f);
        wide.m_ClampMax = new Vector2(LevelScenes.RoomWidth, LevelScenes.RoomHeight);
        area.AddComponent<CameraShiftArea>().m_CameraProperties = wide;

        Lamp(stairs);

        // Past this trigger the crawlspace's camera stops 400 short of its right wall.
        GameObject bounds = Trigger("CrawlspaceBounds", crawlspace, new Vector2(300f, 60f), new Vector2(100f, 160f));
        CameraProperties narrow = bounds.AddComponent<CameraProperties>();
        narrow.m_ClampMax = new Vector2(LevelScenes.RoomWidth - 400f, CrawlspaceHeight);
        CameraOverridePlaneBounds over = bounds.AddComponent<CameraOverridePlaneBounds>();
        over.plane_to_override = crawlspace;
        over.m_SneakRegionsToDeactivateOnOverride = new CameraProperties[0];
        over.bOnlyOverrideOnce = true;

        GameObject portal = Obj("Portal", crawlspace.gameObject);
        portal.transform.localPosition = new Vector2(LevelScenes.RoomWidth - 200f, 60f);
        portal.AddComponent<BoxCollider2D>().size = new Vector2(100f, 120f);
        portal.GetComponent<BoxCollider2D>().isTrigger = true;
        portal.AddComponent<Portal>();

        GamePrefabs.Spider(new Vector3(300f, 200f, 0f));

        // Left of the spider a biting ant: its bite shakes the camera.
        Insect ant = GamePrefabs.CrawlingInsect("INSECT_ANT", new Vector3(80f, 100f, 0f), stairs.gameObject);
        ant.name = "BitingAnt";
        ant.can_be_tackled = false;
        SetField(ant, "spider_damage_on_touch", 5);
        InsectBehavior_Crawl crawl = ant.GetComponent<InsectBehavior_Crawl>();
        crawl.CanDamageSpider = true;
        crawl.crawl_distance_min = 10f;
        crawl.crawl_distance_max = 30f;
    }

    // The lamp's trigger on the stairs' floor starts the shot of the lamp; each shot hands on to the next.
    static void Lamp(GamePlane stairs)
    {
        Transform lamp = Obj("Lamp", stairs.gameObject).transform;
        lamp.localPosition = new Vector2(1300f, 750f);
        GameObject light = Off("LampLight", lamp.gameObject);

        GameObject shots = Obj("LampShots");
        CameraBehavior_LookAtSpider back = shots.AddComponent<CameraBehavior_LookAtSpider>();
        back.behavior_time = 0.5f;
        back.interpolation_time = 0.5f;
        back.target_distance = 0.7f;
        back.letterbox_behavior = LetterboxBehavior.HIDE_LETTERBOX;
        back.enabled = false;
        CameraBehavior_Idle idle = shots.AddComponent<CameraBehavior_Idle>();
        idle.behavior_time = 1f;
        idle.animationsOnEnable = new Animation[0];
        idle.spiderCinematicOnEnable = new CinematicSpiderMovement[0];
        idle.gameObjectsOnEnable = new[] { light };
        idle.next_behavior = back;
        idle.enabled = false;
        CameraBehavior_Cinematic held = shots.AddComponent<CameraBehavior_Cinematic>();
        held.behavior_time = 1f;
        held.next_behavior = idle;
        held.enabled = false;

        GameObject shot = Off("LampShot");
        CameraBehavior_LookAt look = shot.AddComponent<CameraBehavior_LookAt>();
        look.target_transform = lamp;
        look.target_game_plane = stairs;
        look.target_distance = 0.5f;
        look.interpolation_type = INTERP.SmoothStep;
        look.behavior_time = 1f;
        look.letterbox_behavior = LetterboxBehavior.SHOW_LETTERBOX;
        look.next_behavior = held;

        GameObject trigger_object = Trigger("LampTrigger", stairs, new Vector2(1250f, 60f), new Vector2(100f, 160f));
        SpiderActivateTrigger trigger = trigger_object.AddComponent<SpiderActivateTrigger>();
        trigger.ToActivate = new[] { shot };
        trigger.ToActivateUIInterpolators = new GameObject[0];
    }

    // The world map's menu screens, each with its button on the map and the camera that frames it, switched by the
    // map's manager; a screen's back button hides it and brings back the level select camera. The insect browser's
    // entries zoom in on their insect.
    public static void WorldMap(CameraManager camera, GameObject map_ui, GamePlane plane, WorldMapManager manager)
    {
        GameObject button_object = Text("Button_Cellar", map_ui, "Cellar").gameObject;
        button_object.AddComponent<tk2dUIItem>();
        button_object.AddComponent<WorldMapButton>().level_filename = "Cellar";

        var buttons = new List<WorldMapManager.ScreenButton>();
        Screen<CameraBehavior_Achievements>("Achievements", new Vector2(200f, 700f), camera, map_ui, manager, buttons);
        // The leaderboards screen shows the total game score board, which its button hands to the list.
        GameObject leaderboards = Screen<CameraBehavior_Leaderboards>("Leaderboards", new Vector2(600f, 700f), camera, map_ui, manager, buttons);
        HighScoresList.Make(leaderboards).gameObject.AddComponent<GameAction>();
        map_ui.transform.Find("ShowLeaderboardsButton").GetComponent<MenuButton>().activation_data =
            new GameActionData { message = "LoadAndShowScores", parameter = LevelList.kTotalGameScoreLevelID };
        Screen<CameraBehavior_SkinSelector>("Skins", new Vector2(1000f, 700f), camera, map_ui, manager, buttons);
        Screen<CameraBehavior_Puzzleboard>("Puzzles", new Vector2(1400f, 700f), camera, map_ui, manager, buttons);
        LevelCoop.LaunchButton(Screen<CameraBehavior_CoopLauncher>("Coop", new Vector2(200f, 200f), camera, map_ui, manager, buttons));

        GameObject screen = Screen<CameraBehavior_Settings>("Settings", new Vector2(600f, 200f), camera, map_ui, manager, buttons);
        // The options are a toggle-button group; the shadow behind them stretches over them and is left out of the
        // contents' bounds.
        tk2dUIToggleButton music = Text("MusicOption", screen, "Music").gameObject.AddComponent<tk2dUIToggleButton>();
        music.transform.localPosition = new Vector2(-100f, 80f);
        tk2dUIToggleButton sound = Text("SoundOption", screen, "Sound").gameObject.AddComponent<tk2dUIToggleButton>();
        sound.transform.localPosition = new Vector2(150f, -40f);
        tk2dUIToggleButtonGroup options = screen.AddComponent<tk2dUIToggleButtonGroup>();
        SetField(options, "m_ToggleBtns", new[] { music, sound });
        GameObject shadow = Obj("OptionsShadow", screen);
        shadow.AddComponent<tk2dSprite>();
        shadow.AddComponent<AutoSizeShadow>().levelButtonsRoot = options;
        shadow.AddComponent<UIIgnoreForBoundsCalculations>();
        SetBackgroundUIItemsToMatchContents contents = screen.AddComponent<SetBackgroundUIItemsToMatchContents>();
        contents.contents_root = screen.transform;
        contents.background_items = new tk2dSprite[0];
        // The settings camera centres on the contents, not on a target.
        camera.GetComponent<CameraBehavior_Settings>().target_object = null;
        camera.GetComponent<CameraBehavior_Settings>().UIContentsManager = contents;

        screen = Screen<CameraBehavior_WeatherWindowsill>("Windowsill", new Vector2(1000f, 200f), camera, map_ui, manager, buttons);
        CameraBehavior_WeatherWindowsill windowsill = camera.GetComponent<CameraBehavior_WeatherWindowsill>();
        windowsill.game_plane = plane;
        windowsill.ZoomDistance4x3 = 1.5f;
        windowsill.ZoomDistance16x9 = 2f;
        windowsill.target_object_4x3 = Obj("Windowsill4x3", screen).transform;
        windowsill.target_object_16x9 = Obj("Windowsill16x9", screen).transform;
        windowsill.target_object_16x9.localPosition = new Vector2(100f, 0f);

        // The insects hang on a wall of their own, wider than the map camera's view, which the browser pans.
        GamePlane wall = LevelScenes.Plane("InsectWall", new Vector2(0f, 2000f), new Vector2(8000f, 4000f));
        wall.is_world_map_plane = true;
        screen = Screen<CameraBehavior_InsectBrowser>("Insects", new Vector2(1400f, 200f), camera, map_ui, manager, buttons);
        CameraBehavior_InsectBrowser browser = camera.GetComponent<CameraBehavior_InsectBrowser>();
        browser.game_plane = wall;
        CameraBehavior_InsectBrowserZoomedIn zoomed = camera.gameObject.AddComponent<CameraBehavior_InsectBrowserZoomedIn>();
        zoomed.game_plane = wall;
        zoomed.ZoomDistance_SmallScreen = zoomed.ZoomDistance_MediumScreen = zoomed.ZoomDistance_BigScreen = 0.3f;
        zoomed.insect_info_text = Text("InsectInfo", screen);
        zoomed.enabled = false;
        string[] insects = { "INSECT_ANT", "INSECT_GNAT", "INSECT_HORNET_ANGRY" };
        for (int i = 0; i < insects.Length; i++)
        {
            tk2dTextMesh label = Text("Entry_" + insects[i], screen);
            label.textKey = insects[i];
            tk2dUIItem item = label.gameObject.AddComponent<tk2dUIItem>();
            item.transform.position = new Vector2(3800f + 200f * i, 4000f);
            item.sendMessageTarget = camera.gameObject;
            item.SendMessageOnClickMethodName = "SetSelectedInsectItem";
            buttons.Add(Switch(item, zoomed));
            if (i == 0)
            {
                browser.initial_transform = item.transform;
            }
        }
        MenuButton zoom_out = Button("ZoomOutButton", screen, "All insects", null, null);
        buttons.Add(Switch(zoom_out, browser));

        manager.screen_buttons = buttons.ToArray();
    }

    // A menu screen of the map (off until its button shows it) and its camera on the main camera.
    static GameObject Screen<T>(string name, Vector2 position, CameraManager camera, GameObject map_ui, WorldMapManager manager,
        List<WorldMapManager.ScreenButton> buttons) where T : CameraBehavior
    {
        GameObject screen = Off(name + "Screen");
        screen.transform.position = position;
        Text(name + "ScreenTitle", screen, name);
        T screen_camera = camera.gameObject.AddComponent<T>();
        screen_camera.enabled = false;
        if (screen_camera is CameraBehavior_Fixed)
        {
            (screen_camera as CameraBehavior_Fixed).target_object = screen.transform;
        }
        MenuButton open = Button("Show" + name + "Button", map_ui, name, null, null, screen);
        buttons.Add(Switch(open, screen_camera));
        MenuButton back = Button("Close" + name + "Button", screen, "Back", null, null, screen);
        buttons.Add(Switch(back, manager.level_select_camera));
        return screen;
    }

    // A button of the map's manager that switches the main camera to screen_camera.
    static WorldMapManager.ScreenButton Switch(Component button, CameraBehavior screen_camera)
    {
        return new WorldMapManager.ScreenButton { button = button.GetComponent<tk2dUIItem>(), screen_camera = screen_camera };
    }

    // A 3D trigger box low over a room's floor, which the spider's child sphere enters.
    static GameObject Trigger(string name, GamePlane plane, Vector2 local_position, Vector2 size)
    {
        GameObject go = Obj(name, plane.gameObject);
        go.transform.localPosition = local_position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(size.x, size.y, 200f);
        return go;
    }

    // An inspector value of a private serialized field.
    static void SetField(Object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
