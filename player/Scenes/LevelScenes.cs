// The world map and the levels, built in code: rooms (GamePlane) with their surface graphs as the editor saves them,
// the object tagged GameLevel, the main camera, the spider and the insects.
using System.Collections.Generic;
using UnityEngine;

public static class LevelScenes
{
    // Room size in world units; each room's lower left corner is its plane's position.
    public const float RoomWidth = 1600f;
    public const float RoomHeight = 900f;
    // The loft is low: a thread (at most SilkMaxPerThread long) reaches its ceiling from its floor.
    public const float LoftHeight = 360f;

    public static void WorldMap()
    {
        GameObject level = Build.Obj("LevelData", null, "GameLevel");
        level.AddComponent<LevelData>().HUDStateForLevel = HUDState.HUD_WorldMap;

        GamePlane plane = Plane("WorldMap", Vector2.zero, new Vector2(RoomWidth, RoomHeight));
        plane.is_world_map_plane = true;

        CameraManager camera = MainCamera();
        CameraBehavior_WorldMapLevelSelect select = camera.gameObject.AddComponent<CameraBehavior_WorldMapLevelSelect>();
        select.game_plane = plane;
        select.update_immediately = true;
        camera.initial_behavior = select;

        GameObject chunk_object = Build.Obj("Chunk_Garden", plane.gameObject);
        WorldMapChunk chunk = chunk_object.AddComponent<WorldMapChunk>();
        chunk.camera_target = Build.Obj("CameraTarget", chunk_object).transform;
        chunk.camera_target.position = new Vector3(RoomWidth * 0.5f, RoomHeight * 0.5f, 0f);

        // The map's buttons sit under the root that the menus switch off while a dialog is over the map.
        GameObject map_ui = Build.Obj("MapUI");
        GameObject button_object = Build.Obj("Button_CarriageHouse", map_ui);
        button_object.AddComponent<tk2dUIItem>();
        WorldMapButton button = button_object.AddComponent<WorldMapButton>();
        button.level_filename = "CarriageHouse";
        LevelRules.MapButtons(map_ui);
        LevelTopDown.MapButton(map_ui);

        WorldMapManager manager = Build.Obj("WorldMapManager", null, "WorldMapManager").AddComponent<WorldMapManager>();
        manager.SettingsScreenUIRoot = map_ui.AddComponent<UIRoot>();
        manager.level_select_camera = select;
        manager.chunks = new[] { chunk };
        WorldMapScreen.Build(manager);
        CameraScenes.WorldMap(camera, map_ui, plane, manager);
        LevelMemTest.MapButton(map_ui);
    }

    // Two rooms joined by a teleport at the right end of the garage's floor and the left end of the loft's; the exit
    // portal is at the left end of the garage's floor. The spider starts on the garage floor, an ant crawls on it. The
    // level tracks its rooms: the spider's first visit of each goes to analytics.
    public static void CarriageHouse()
    {
        GameObject level = GameLevel();

        GamePlane garage = Room("Garage", Vector2.zero, RoomHeight);
        garage.compass_direction = CompassDirection.EAST;
        garage.trackAnalyticsVisitedPlane = true;
        GamePlane loft = Room("Loft", new Vector2(RoomWidth + 800f, 0f), LoftHeight);
        loft.compass_direction = CompassDirection.WEST;
        loft.trackAnalyticsVisitedPlane = true;
        LevelSilk.Loft(loft);

        TeleportSpiderTrigger to_loft = Teleport("ToLoft", garage, new Vector2(RoomWidth - 60f, 60f), TransitionDirection.RIGHT);
        TeleportSpiderTrigger to_garage = Teleport("ToGarage", loft, new Vector2(60f, 60f), TransitionDirection.LEFT);
        to_loft.m_DestinationTrigger = to_garage;
        to_garage.m_DestinationTrigger = to_loft;
        ExitPortal(garage, new Vector2(60f, 60f));
        LevelRooms.CarriageHouse(garage, to_loft, to_garage);

        CameraManager camera = FollowCamera();
        camera.gameObject.AddComponent<CameraBehavior_ShowEntireRoom>().enabled = false;
        camera.gameObject.AddComponent<CoopCameraManager>();

        GamePrefabs.Spider(new Vector3(400f, 200f, 0f));
        GamePrefabs.CrawlingInsect("INSECT_ANT", new Vector3(1000f, 100f, 0f));
        LevelSpider.Den(loft);
        LevelEffects.Dress(level, garage, loft, camera);
    }

    // The object tagged GameLevel with the level's data and its adventure mode, and the insects' markup.
    public static GameObject GameLevel()
    {
        GameObject level = Build.Obj("LevelData", null, "GameLevel");
        level.AddComponent<LevelData>();
        level.AddComponent<GameMode_Adventure>();
        Build.Obj("InsectMarkup", null, "InsectMarkupContainer").AddComponent<InsectMarkupContainer>();
        return level;
    }

    // The main camera, following the spider, with free look ready.
    public static CameraManager FollowCamera()
    {
        CameraManager camera = MainCamera();
        camera.initial_behavior = camera.gameObject.AddComponent<CameraBehavior_FollowSpider>();
        camera.gameObject.AddComponent<CameraBehavior_FreeLook>().enabled = false;
        return camera;
    }

    // A room: its walls, floor and ceiling are one closed surface graph, walked inside (counter-clockwise, so the
    // edge normals face into the room).
    public static GamePlane Room(string name, Vector2 origin, float height)
    {
        GamePlane plane = Plane(name, origin, new Vector2(RoomWidth, height));
        plane.m_SpiderPaths.Add(Graph("Spider Path 0", plane, new[] {
            origin, origin + new Vector2(RoomWidth, 0f), origin + new Vector2(RoomWidth, height), origin + new Vector2(0f, height) }));
        return plane;
    }

    // A plane whose camera keeps inside it.
    public static GamePlane Plane(string name, Vector2 origin, Vector2 size)
    {
        GameObject go = Build.Obj(name);
        go.transform.position = origin;
        CameraProperties camera_properties = go.AddComponent<CameraProperties>();
        camera_properties.m_ClampMax = size;
        GamePlane plane = go.AddComponent<GamePlane>();
        plane.camera_properties = camera_properties;
        plane.AssociatedObjects = new GameObject[0];
        plane.HideObjectsWhenActive = new GameObject[0];
        plane.m_SpiderPaths = new List<TSGraph>();
        return plane;
    }

    // A closed surface graph (or an open one, from the first point to the last) as the editor saves it: nodes and
    // edges numbered, each edge placed at its middle and turned to its normal, with its collision data and its edge
    // collider on LevelGeometry.
    public static TSGraph Graph(string name, GamePlane plane, Vector2[] points, bool closed = true)
    {
        TSGraph graph = Build.Obj(name, plane.gameObject).AddComponent<TSGraph>();
        var nodes = new TSGraphNode[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            nodes[i] = Build.GraphNode(graph, points[i]);
            nodes[i].FixToPlane = true;
            nodes[i].AssociatedPlane = plane;
        }
        for (int i = 0; i < (closed ? points.Length : points.Length - 1); i++)
        {
            TSGraphNode start = nodes[i];
            TSGraphNode end = nodes[(i + 1) % points.Length];
            GameObject go = Build.GraphEdge(graph, start, end).gameObject;
            go.layer = LayerMask.NameToLayer("LevelGeometry");
            go.AddComponent<SpiderCollisionGraphEdge>();

            Vector2 a = start.transform.position;
            Vector2 b = end.transform.position;
            Vector2 direction = (b - a).normalized;
            go.transform.rotation = Quaternion.LookRotation(TSMath.RotateVector(direction, 90f), direction);
            go.AddComponent<EdgeCollider2D>().points = new Vector2[] {
                go.transform.InverseTransformPoint(a), go.transform.InverseTransformPoint(b) };
        }
        graph.root = nodes[0];
        graph.MarkVersionUpdated();
        return graph;
    }

    // One end of a teleport: a 3D trigger box in the room, low over the floor.
    public static TeleportSpiderTrigger Teleport(string name, GamePlane plane, Vector2 local_position, TransitionDirection direction)
    {
        GameObject go = Build.Obj(name, plane.gameObject);
        go.transform.localPosition = local_position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(120f, 120f, 200f);
        TeleportSpiderTrigger trigger = go.AddComponent<TeleportSpiderTrigger>();
        trigger.m_AssociatedPlane = plane;
        trigger.m_TransitionDirection = direction;
        return trigger;
    }

    // The level's exit: a 2D trigger box low over the floor; the spider walking in completes the level.
    static void ExitPortal(GamePlane plane, Vector2 local_position)
    {
        GameObject go = Build.Obj("ExitPortal", plane.gameObject);
        go.transform.localPosition = local_position;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(120f, 120f);
        go.AddComponent<Portal>();
    }

    // The main camera: perspective, looking along +z at the z = 0 plane of the game.
    public static CameraManager MainCamera()
    {
        GameObject go = Build.Obj("Main Camera", null, "MainCamera");
        go.transform.position = new Vector3(RoomWidth * 0.5f, RoomHeight * 0.5f, -1000f);
        go.AddComponent<Camera>().fieldOfView = 45f;
        CameraManager manager = go.AddComponent<CameraManager>();
        manager.CameraShakeProfileRoot = Build.Obj("CameraShakeProfileRoot", go);
        return manager;
    }
}
