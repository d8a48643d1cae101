// The level "Greenhouse", reached from the world map: one room seen from above (a top-down plane). The spider crawls
// its floor; a water pool lies below where it starts, and a crack in the floor, which it must jump over, runs down
// from the upper wall on the right. The top-down insects: an ant near the right wall to trap or tackle, a fire ant that
// bites, an ant that runs from the spider along the room's insect paths, a marsh fly that flies off when touched and an
// ant slowly pacing along the bottom wall, where the spider can squish it.
using UnityEngine;
using static Build;

public static class LevelTopDown
{
    public const string Name = "Greenhouse";

    public static readonly Vector2 SpiderStart = new Vector2(400f, 450f);
    public static readonly Rect WaterPool = new Rect(250f, 80f, 300f, 160f);
    public static readonly Rect Crack = new Rect(1300f, 600f, 60f, 300f);
    public static readonly Vector2 AntPost = new Vector2(1500f, 400f);
    public const int FireAntBite = 5;

    public static void MapButton(GameObject map_ui)
    {
        GameObject go = Text("Button_" + Name, map_ui, Name).gameObject;
        go.AddComponent<tk2dUIItem>();
        go.AddComponent<WorldMapButton>().level_filename = Name;
    }

    public static void Build()
    {
        LevelScenes.GameLevel();

        GamePlane room = LevelScenes.Room(Name, Vector2.zero, LevelScenes.RoomHeight);
        room.is_top_down_plane = true;
        room.compass_direction = CompassDirection.NORTH;
        // The insects' paths over the floor: a grid of 5 by 3 nodes, 300 apart.
        LevelInsects.Grid("InsectPaths", room, new Rect(200f, 150f, 1200f, 600f), 5, 3);

        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CoopCameraManager>();

        // Seen from above the spider is solid: an insect it runs into against a wall is squished.
        Spider spider = GamePrefabs.Spider(SpiderStart);
        spider.GetComponent<CircleCollider2D>().isTrigger = false;
        spider.SFX_TopDownFootstepWater = Sound("FootstepWater");

        BoxCollider2D pool = Area("WaterPool", room, WaterPool);
        pool.sharedMaterial = new PhysicsMaterial2D("TopDownWaterPoolMaterial");
        room.FallZones.Add(Area("Crack", room, Crack).gameObject.AddComponent<TopDownFallZone>());

        Insects(room);
    }

    static void Insects(GamePlane room)
    {
        // Pacing up and down by the right wall. Tackled into a wall it is eaten; let go in the open it paces on.
        Insect ant = TopDownInsect<Ant_TopDown>("Ant", AntPost);
        InsectBehavior_TopDownCrawl crawl = Crawl(ant, 20f);
        crawl.crawl_strategy = InsectBehavior_TopDownCrawl.CrawlStrategy.PATROL_BACK_AND_FORTH;
        crawl.patrol_angle = 90f;
        crawl.patrol_distance = 30f;
        InsectBehavior_TopDownTackled tackled = Disabled<InsectBehavior_TopDownTackled>(ant, 3);
        tackled.InitPhysics = InsectPhysics.RIGID_BODY_KINEMATIC;
        tackled.post_tackle_no_edge_behavior = crawl;
        Disabled<InsectBehavior_TopDownTrapped>(ant, 2);

        Insect fire_ant = TopDownInsect<FireAnt_TopDown>("FireAnt", new Vector2(400f, 800f));
        GamePrefabs.DamageOnTouch(fire_ant, FireAntBite);
        Crawl(fire_ant, 20f).CanDamageSpider = true;

        Insect runner = TopDownInsect<Ant_TopDown>("Runner", new Vector2(1100f, 750f));
        InsectBehavior_TopDownFlee flee = Disabled<InsectBehavior_TopDownFlee>(runner, 1);
        flee.post_flee_behavior = Crawl(runner, 60f);
        flee.respect_wander_zones = false;

        Insect fly = TopDownInsect<Insect>("Marshfly", new Vector2(700f, 750f));
        fly.insect_type_id = "INSECT_MARSHFLY";
        InsectBehavior_TopDownFlyAway fly_away = Disabled<InsectBehavior_TopDownFlyAway>(fly, 1);
        fly_away.post_flight_behavior = Crawl(fly, 20f);
        fly_away.Destinations = new[] { Marker("FlyDestinationA", room, new Vector2(200f, 700f)), Marker("FlyDestinationB", room, new Vector2(1300f, 150f)) };

        // Against the bottom wall, barely moving, a body pushed about by forces.
        Insect pacer = TopDownInsect<Ant_TopDown>("Pacer", new Vector2(1000f, 0f));
        pacer.GetComponent<Rigidbody2D>().gravityScale = 0f;
        InsectBehavior_TopDownCrawlPhysical physical = GamePrefabs.Serialized(pacer.gameObject.AddComponent<InsectBehavior_TopDownCrawlPhysical>());
        physical.InitPhysics = InsectPhysics.RIGID_BODY_FULL_NO_ROTATION;
        physical.is_squishable = true;
        physical.respect_wander_zones = false;
        physical.crawl_acceleration = 20f;
        physical.crawl_max_speed = 2f;
        physical.idle_time_min = 2f;
        physical.idle_time_max = 3f;
        physical.idle_loop_anim = Anim(pacer, "idle");
        physical.crawl_loop_anim = Anim(pacer, "walk");
    }

    // A top-down insect: it keeps where it is placed (no ground to find), on a body its behaviours may make solid.
    static T TopDownInsect<T>(string name, Vector2 position) where T : Insect
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 12f;
        GameObject skeleton = Obj("Skeleton", go);
        skeleton.AddComponent<MeshFilter>();
        skeleton.AddComponent<MeshRenderer>();
        skeleton.AddComponent<SkeletonAnimation>().skeletonDataAsset = GamePrefabs.Skeleton;
        Obj("AudioSourcePool", go).AddComponent<AudioSourcePool>();

        T insect = GamePrefabs.Serialized(go.AddComponent<T>());
        insect.insect_type_id = "INSECT_ANT";
        insect.is_top_down_insect = true;
        insect.find_ground_direction = Insect.FindGroundDirection.UNDEFINED;
        insect.m_Size = 40f;
        insect.m_SilkValue = 2;
        insect.m_ScoreValue = 100;
        insect.can_be_tackled = true;
        return insect;
    }

    // A slow wander, the insect's behaviour at start.
    static InsectBehavior_TopDownCrawl Crawl(Insect insect, float speed)
    {
        InsectBehavior_TopDownCrawl crawl = GamePrefabs.Serialized(insect.gameObject.AddComponent<InsectBehavior_TopDownCrawl>());
        crawl.crawl_max_speed = speed;
        crawl.idle_time_min = 1f;
        crawl.idle_time_max = 2f;
        crawl.idle_anim_info = Anim(insect, "idle");
        crawl.crawl_anim_info = Anim(insect, "walk");
        return crawl;
    }

    // A behaviour that takes over when enabled, over those of lower priority.
    static T Disabled<T>(Insect insect, int priority) where T : InsectBehavior
    {
        T behaviour = GamePrefabs.Serialized(insect.gameObject.AddComponent<T>());
        behaviour.priority = priority;
        behaviour.enabled = false;
        return behaviour;
    }

    static AnimInfo Anim(Insect insect, string name)
    {
        return new AnimInfo { Skeleton = insect.GetComponentInChildren<SkeletonAnimation>(), AnimName = name, bLooping = true };
    }

    // A trigger area of the floor.
    static BoxCollider2D Area(string name, GamePlane room, Rect area)
    {
        GameObject go = Obj(name, room.gameObject);
        go.transform.position = area.center;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(area.width, area.height);
        return box;
    }

    static Transform Marker(string name, GamePlane room, Vector2 position)
    {
        Transform marker = Obj(name, room.gameObject).transform;
        marker.position = position;
        return marker;
    }

    // A sound of the spider's: one placeholder clip.
    static AudioGroup Sound(string clip)
    {
        return new AudioGroup { m_clipList = new[] { AudioClip.Create(clip, 11025, 1, 44100, false) } };
    }

}
