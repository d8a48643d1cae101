// The insect house: a level of its own, reached from the world map. Its main room is walled off into pens, each with
// the insects of some of the insect jobs, the markup they read (landing points, wander zones, stasis volumes, an
// exit point) and the navigation graphs they fly along. Only the current room runs, so the pens share one; the spider
// starts in the pantry, a teleport in its left corner leads to the yard, one in the yard's right corner to the lawn, a
// room seen from above, and one on the lawn's right side to the porch.
using System.Collections.Generic;
using UnityEngine;
using static Build;

public static class LevelInsects
{
    public const string Name = "InsectHouse";
    public const float PenHeight = 360f;
    public const float RoomWidth = 3300f;
    public const int StingSilk = 2;

    static List<InsectLandingPoint> s_LandingPoints;
    static List<InsectWanderZone> s_WanderZones;
    static List<InsectStasisVolume> s_StasisVolumes;
    static List<InchwormExitPoint> s_ExitPoints;

    public static void Build()
    {
        GameObject level = Obj("LevelData", null, "GameLevel");
        level.AddComponent<LevelData>();
        level.AddComponent<GameMode_Adventure>();
        InsectMarkupContainer markup = Obj("InsectMarkup", null, "InsectMarkupContainer").AddComponent<InsectMarkupContainer>();
        s_LandingPoints = new List<InsectLandingPoint>();
        s_WanderZones = new List<InsectWanderZone>();
        s_StasisVolumes = new List<InsectStasisVolume>();
        s_ExitPoints = new List<InchwormExitPoint>();

        GamePlane plane = LevelScenes.Plane("House", Vector2.zero, new Vector2(RoomWidth, PenHeight));
        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CoopCameraManager>();
        GamePrefabs.Spider(new Vector3(100f, 30f, 0f));

        GameObject lamp = Off("Lamp");
        lamp.transform.position = new Vector2(1400f, 180f);
        GameObject attractor = Off("Attractor");
        attractor.transform.position = new Vector2(1550f, 180f);

        TeleportSpiderTrigger to_yard = Pantry(plane, lamp, attractor);
        TeleportSpiderTrigger to_pantry = Yard(plane);
        to_yard.m_DestinationTrigger = to_pantry;
        to_pantry.m_DestinationTrigger = to_yard;
        Teleport("ToLawn", plane, new Vector2(970f, 30f)).m_DestinationTrigger = Lawn();
        Shelf(plane, lamp, attractor);
        Cellar(plane);
        Attic(plane);
        // Lighting the lamp lets the stasis volumes' insects go.
        foreach (InsectStasisVolume volume in s_StasisVolumes)
        {
            CallMethodOnEnable release = lamp.AddComponent<CallMethodOnEnable>();
            release.callMethodTarget = volume.gameObject;
            release.callMethodString = "ReleaseInsects";
        }

        markup.landing_points = s_LandingPoints.ToArray();
        markup.wander_zones = s_WanderZones.ToArray();
        markup.stasis_volumes = s_StasisVolumes.ToArray();
        markup.inchworm_exit_points = s_ExitPoints.ToArray();
    }

    // The spider's pen, 400 wide: three threads close a web around the hovering gnat (a speed power-up; eating it
    // unlocks an achievement and lights the shelf's lamp, which lets the stasis volumes go) and a cluster fly, which
    // breaks out of a weak web; a marsh fly hovering in the upper right corner comes to look at what the web caught.
    // The fruit hangs on the right wall.
    static TeleportSpiderTrigger Pantry(GamePlane plane, GameObject lamp, GameObject attractor)
    {
        Pen(plane, 0f, 400f);

        Insect gnat = Flyer<Insect>("INSECT_GNAT", new Vector2(200f, 115f));
        gnat.is_speed_power_up = true;
        gnat.unlock_achievement = EngineHost.Asset(() => new GameObject("achievement_first_gnat"));
        InsectBehavior_Trapped gnat_trapped = Trap(gnat, 1f);
        InsectBehavior_Hover gnat_hover = Begin<InsectBehavior_Hover>(gnat);
        gnat_hover.hover_distance = 20f;
        gnat_trapped.post_break_out_behavior = gnat_hover;
        ActivateOnInsectEaten on_eaten = gnat.gameObject.AddComponent<ActivateOnInsectEaten>();
        on_eaten.insect = gnat;
        on_eaten.ToActivate = new[] { lamp };

        Insect clusterfly = Flyer<Insect>("INSECT_CLUSTERFLY", new Vector2(215f, 95f));
        InsectBehavior_Trapped breaking = Trap(clusterfly, 3f);
        breaking.can_break_out = true;
        breaking.break_out_time = 0.5f;
        breaking.breakout_anim_info = Anim(clusterfly, "struggle", false);
        InsectBehavior_Hover escape = Behaviour<InsectBehavior_Hover>(clusterfly);
        escape.hover_distance = 60f;
        breaking.post_break_out_behavior = escape;
        Begin<InsectBehavior_Jitter>(clusterfly);

        Insect marshfly = Flyer<Insect>("INSECT_MARSHFLY", new Vector2(330f, 260f));
        marshfly.m_Health = 2;
        InsectBehavior_Trapped marsh_trapped = Trap(marshfly, 1f);
        InsectBehavior_ApproachStuckInsect approach = Behaviour<InsectBehavior_ApproachStuckInsect>(marshfly);
        approach.priority = 1;
        approach.notice_anim = Anim(marshfly, "notice", false);
        approach.fly_anim = Fly(marshfly);
        InsectBehavior_Hover hover = Begin<InsectBehavior_Hover>(marshfly);
        hover.hover_distance = 10f;
        approach.cancel_approach_behavior = hover;
        marsh_trapped.post_break_out_behavior = hover;

        GameObject fruit = Obj("Fruit");
        fruit.transform.position = new Vector2(385f, 230f);
        fruit.AddComponent<BoxCollider>().size = new Vector3(50f, 100f, 200f);
        fruit.GetComponent<BoxCollider>().isTrigger = true;
        fruit.AddComponent<Fruit>().Attractor = attractor;

        return Teleport("ToYard", plane, new Vector2(30f, 30f));
    }

    // The yard, reached by the teleport, which leaves the spider in its left corner: a dragonfly to tackle (stunned
    // by its first tackle, eaten on the second; tackled into a web, trapped in it), a gnat that dodges the spider, a
    // hornets' nest under the ceiling and an angry hornet low in the middle, which attacks a spider that has been five
    // seconds in the yard and is close on its right; its sting costs silk.
    static TeleportSpiderTrigger Yard(GamePlane plane)
    {
        Pen(plane, 500f, 1000f);

        Insect dragonfly = Flyer<Insect>("INSECT_DRAGONFLY", new Vector2(650f, 220f));
        dragonfly.can_be_tackled = true;
        InsectBehavior_Tackled tackled = Behaviour<InsectBehavior_Tackled>(dragonfly);
        tackled.priority = 2;
        tackled.num_tackles_to_kill = 2;
        Trap(dragonfly, 1f);
        InsectBehavior_Stunned stunned = Behaviour<InsectBehavior_Stunned>(dragonfly);
        tackled.post_tackle_behavior = stunned;
        stunned.post_stunned_behavior = Begin<InsectBehavior_Jitter>(dragonfly);

        Insect dodger = Flyer<Insect>("INSECT_GNAT", new Vector2(560f, 300f));
        InsectBehavior_Dodge dodge = Behaviour<InsectBehavior_Dodge>(dodger);
        dodge.priority = 1;
        Begin<InsectBehavior_Hover>(dodger).hover_distance = 10f;

        HornetNest(plane, new Vector2(800f, 300f));

        Insect hornet = Flyer<Hornet>("INSECT_HORNET_ANGRY", new Vector2(700f, 50f));
        GamePrefabs.DamageOnTouch(hornet, StingSilk);
        InsectBehavior_Attack attack = Behaviour<InsectBehavior_Attack>(hornet);
        attack.priority = 1;
        attack.pre_attack_anim_info = Anim(hornet, "wind_up", true);
        attack.attack_anim_info = Anim(hornet, "sting", true);
        attack.post_attack_anim_info = Anim(hornet, "hover_tired", true);
        attack.return_anim_info = Fly(hornet);
        attack.pre_attack_feedback = Feedback("AttackWarning", hornet);
        attack.vulnerable_feedback = Feedback("Vulnerable", hornet);
        InsectBehavior_Hover hornet_hover = Begin<InsectBehavior_Hover>(hornet);
        hornet_hover.hover_distance = 10f;
        hornet_hover.CanAttack = true;

        return Teleport("ToPantry", plane, new Vector2(530f, 30f));
    }

    // A sign over the insect, off until the insect shows it; "Dismiss" fades it out and off.
    static GameObject Feedback(string name, Insect insect)
    {
        GameObject go = Off(name, insect.gameObject);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<UIAlphaOverTime>();
        return go;
    }

    // The lawn, a room seen from above past the yard's right corner, where an ant crawls about; a spider's thread on
    // the floor slows it down while it crosses it. The ant is the lawn's, so it only runs while the lawn is shown.
    static TeleportSpiderTrigger Lawn()
    {
        GamePlane lawn = LevelScenes.Plane("Lawn", new Vector2(4000f, 0f), new Vector2(500f, 400f));
        lawn.is_top_down_plane = true;
        LevelScenes.Graph("Lawn Walls", lawn, new[] {
            new Vector2(4000f, 0f), new Vector2(4500f, 0f), new Vector2(4500f, 400f), new Vector2(4000f, 400f) });

        Insect ant = Flyer<Ant_TopDown>("INSECT_ANT", new Vector2(4250f, 200f));
        ant.transform.SetParent(lawn.transform, true);
        ant.is_top_down_insect = true;
        InsectBehavior_TopDownCrawl crawl = Begin<InsectBehavior_TopDownCrawl>(ant);
        crawl.idle_anim_info = Anim(ant, "idle", true);
        crawl.crawl_anim_info = Anim(ant, "walk", true);

        TeleportSpiderTrigger arrival = Teleport("LawnArrival", lawn, new Vector2(4060f, 200f));
        arrival.m_TransitionDirection = TransitionDirection.RIGHT;
        Teleport("ToPorch", lawn, new Vector2(4470f, 200f)).m_DestinationTrigger = Porch();
        return arrival;
    }

    // The porch, past the lawn's right side: two planks float in its middle, a step and a shelf above it. A web spun
    // between them can be closed in by a loop of threads around both planks, which makes a strong web of it. A snakefly
    // hovers where that first web closes; immune to weak webs, it is caught only by the strong one.
    static TeleportSpiderTrigger Porch()
    {
        GamePlane porch = LevelScenes.Plane("Porch", new Vector2(5000f, 0f), new Vector2(360f, 360f));
        LevelScenes.Graph("Porch Walls", porch, new[] {
            new Vector2(5000f, 0f), new Vector2(5360f, 0f), new Vector2(5360f, 360f), new Vector2(5000f, 360f) });
        Plank("Step", porch, 120f);
        Plank("Shelf", porch, 240f);

        Insect snakefly = Flyer<Insect>("INSECT_SNAKEFLY", new Vector2(5186f, 195f));
        snakefly.transform.SetParent(porch.transform, true);
        snakefly.m_bImmuneToWeakWebs = true;
        Trap(snakefly, 1f);
        Begin<InsectBehavior_Hover>(snakefly).hover_distance = 3f;

        TeleportSpiderTrigger arrival = Teleport("PorchArrival", porch, new Vector2(5030f, 30f));
        arrival.m_TransitionDirection = TransitionDirection.RIGHT;
        return arrival;
    }

    // A plank floating across the porch's middle, 30 thick, its underside at y; walked on its outside (clockwise).
    static void Plank(string name, GamePlane porch, float y)
    {
        LevelScenes.Graph(name, porch, new[] {
            new Vector2(5120f, y), new Vector2(5120f, y + 30f), new Vector2(5240f, y + 30f), new Vector2(5240f, y) });
    }

    // A nest under the ceiling: touched, it shows its spawner, which sends three hornets out along a one-way path to
    // the floor, where they die.
    static void HornetNest(GamePlane plane, Vector2 position)
    {
        GameObject go = Obj("HornetNest");
        go.transform.position = position;
        GamePrefabs.Skeleton3D("Skeleton", go, true);
        go.AddComponent<AudioSource>();
        go.AddComponent<BoxCollider>().size = new Vector3(60f, 60f, 200f);
        go.GetComponent<BoxCollider>().isTrigger = true;
        HornetNest nest = GamePrefabs.Serialized(go.AddComponent<HornetNest>());
        nest.fade_out_time = 1f;

        nest.SpawnObject = Off("Spawner", go);
        InsectSpawner spawner = nest.SpawnObject.AddComponent<InsectSpawner>();
        spawner.num_to_spawn = 3;
        spawner.spawn_plane = plane;
        spawner.exit_path = Path("Hornet Exit", plane, new[] {
            position + new Vector2(0f, -60f), position + new Vector2(-100f, -200f), position + new Vector2(-150f, -280f) });
        spawner.insect_prefab = EngineHost.Asset(() =>
        {
            Insect hornet = Flyer<Hornet>("INSECT_HORNET_ANGRY", Vector2.zero);
            Behaviour<InsectBehavior_FollowPath>(hornet);
            Behaviour<InsectBehavior_Die>(hornet).time_before_destroy = 0.5f;
            hornet.SpawnedBehavior = Begin<InsectBehavior_Hover>(hornet);
            return hornet;
        });
    }

    // The shelf: landing points on its ceiling and floor, where moths perch. One moth flies from point to point; one
    // orbits the lamp once it is lit; one orbits the fruit's attractor once it is on; one starts frozen in a stasis
    // volume, flies to the lamp when the volume lets it go, and then looks for a landing spot.
    static void Shelf(GamePlane plane, GameObject lamp, GameObject attractor)
    {
        TSGraph pen = Pen(plane, 1100f, 1700f);
        TSGraphEdge[] edges = pen.GetAllEdges();
        foreach (float x in new[] { 1200f, 1400f, 1600f })
        {
            LandingPoint(edges[2], new Vector2(x, PenHeight));
        }
        foreach (float x in new[] { 1300f, 1450f, 1600f })
        {
            LandingPoint(edges[0], new Vector2(x, 0f));
        }
        Grid("Shelf Nav", plane, new Rect(1150f, 60f, 500f, 240f), 6, 4);

        Moth(new Vector2(1200f, 330f));
        Moth(new Vector2(1300f, 30f));
        Moth(new Vector2(1450f, 30f)).orbit_object = lamp;
        Moth(new Vector2(1600f, 30f)).orbit_object = attractor;

        InsectStasisVolume stasis = StasisVolume(new Rect(1560f, 200f, 80f, 80f));
        stasis.post_stasis_destination = lamp.transform;
        s_StasisVolumes.Add(stasis);
        GameObject held = Moth(new Vector2(1600f, 240f), false).gameObject;
        held.name = "HeldMoth";
        GamePrefabs.Behaviour<InsectBehavior_FlyToPointPostStasis>(held);
    }

    // A moth that perches on landing points and, after a few seconds, flies to another; with an orbit object it
    // circles the object while it is on, then looks for a landing spot again. One that does not start perched
    // jitters where it is.
    static InsectBehavior_Orbit Moth(Vector2 position, bool perched = true)
    {
        Insect moth = Flyer<Insect>("INSECT_MOTH", position);
        moth.use_landing_points = true;
        InsectBehavior_FindLandingSpot find = Behaviour<InsectBehavior_FindLandingSpot>(moth);
        find.InitAnim = Fly(moth);
        InsectBehavior_Orbit orbit = Behaviour<InsectBehavior_Orbit>(moth);
        orbit.priority = 1;
        orbit.orbit_object_disabled_behavior = find;
        InsectBehavior_Perch perch = Behaviour<InsectBehavior_Perch>(moth);
        perch.perch_anim_list = new[] { Anim(moth, "perch_a", true), Anim(moth, "perch_b", true) };
        perch.leave_perch_behavior = find;
        perch.leave_perch_time_min = 2f;
        perch.leave_perch_time_max = 3f;
        InsectBehavior_Jitter jitter = Behaviour<InsectBehavior_Jitter>(moth);
        jitter.use_landing_points_if_available = true;
        (perched ? (Behaviour)perch : jitter).enabled = true;
        return orbit;
    }

    // The cellar: an ant crawls on the floor, another burrows where the exit point is, a cricket on the ceiling lets
    // go and falls, to crawl on where it lands, and an inchworm hangs from the ceiling on its thread.
    static void Cellar(GamePlane plane)
    {
        Pen(plane, 1800f, 2400f);

        Crawler<Ant>(new Vector2(1900f, 30f));
        InsectBehavior_Crawl burrower = Crawler<Ant>(new Vector2(2150f, 30f));
        burrower.lookahead_distance = 20f;
        burrower.check_for_burrow = true;
        burrower.burrow_use_exit_points = true;
        InchwormExitPoint exit = Obj("ExitPoint").AddComponent<InchwormExitPoint>();
        exit.transform.position = new Vector2(2200f, 0f);
        exit.Radius = 40f;
        s_ExitPoints.Add(exit);

        Insect cricket = Flyer<Cricket>("INSECT_CRICKET", new Vector2(2050f, 300f));
        cricket.find_ground_direction = Insect.FindGroundDirection.UP;
        Walk(cricket);
        InsectBehavior_Falling falling = Behaviour<InsectBehavior_Falling>(cricket);
        InsectBehavior_Perch perch = Begin<InsectBehavior_Perch>(cricket);
        perch.perch_anim_list = new[] { Anim(cricket, "idle", true) };
        perch.leave_perch_behavior = falling;
        perch.leave_perch_time_min = 1f;
        perch.leave_perch_time_max = 1.5f;

        Inchworm worm = Flyer<Inchworm>("INSECT_INCHWORM", new Vector2(2300f, 200f));
        Begin<InsectBehavior_Jitter>(worm);
        GameObject thread = Obj("InchwormThread");
        thread.AddComponent<LineRenderer>();
        worm.m_SoftBodyThread = thread.AddComponent<SoftBodyThread>();
        thread.AddComponent<SoftBodyThreadLineRenderer>();
    }

    // An ant that finds the floor below it and crawls along it.
    static InsectBehavior_Crawl Crawler<T>(Vector2 position) where T : Insect
    {
        Insect ant = Flyer<T>("INSECT_ANT", position);
        ant.find_ground_direction = Insect.FindGroundDirection.DOWN;
        InsectBehavior_Crawl crawl = Walk(ant);
        crawl.enabled = true;
        return crawl;
    }

    static InsectBehavior_Crawl Walk(Insect insect)
    {
        InsectBehavior_Crawl crawl = Behaviour<InsectBehavior_Crawl>(insect);
        crawl.crawl_distance_min = 100f;
        crawl.crawl_distance_max = 200f;
        crawl.crawl_idle_anim_info = Anim(insect, "idle", true);
        crawl.crawl_loop_anim_info = Anim(insect, "walk", true);
        return crawl;
    }

    // The attic: a marsh fly wanders in the left wander zone; a dragonfly patrols a loop; another waits in a stasis
    // volume to fly its loop when let go; a gnat hovers far and flies home along the navigation graph now and then; a
    // ladybug hovers by force; a firefly hovers after a timer; a mosquito does what the weather and time of day say.
    static void Attic(GamePlane plane)
    {
        Pen(plane, 2500f, 3300f);
        Grid("Attic Nav", plane, new Rect(2550f, 60f, 700f, 240f), 8, 4);
        InsectWanderZone zone = Obj("WanderZone").AddComponent<InsectWanderZone>();
        zone.transform.position = new Vector2(2650f, 180f);
        zone.transform.localScale = new Vector3(250f, 300f, 1f);
        s_WanderZones.Add(zone);

        Insect wanderer = Flyer<Insect>("INSECT_MARSHFLY", new Vector2(2650f, 180f));
        InsectBehavior_Wander wander = Begin<InsectBehavior_Wander>(wanderer);
        wander.follow_path_type = FollowPathType.RANDOM;
        wander.max_wander_distance = 1000f;

        TSGraph loop = Path("Patrol Loop", plane, new[] {
            new Vector2(2850f, 100f), new Vector2(3000f, 100f), new Vector2(3000f, 250f), new Vector2(2850f, 250f) }, true);
        Patroller(new Vector2(2850f, 100f), loop);
        InsectStasisVolume stasis = StasisVolume(new Rect(3150f, 200f, 100f, 100f));
        InsectBehavior_FollowPath frozen = Patroller(new Vector2(3200f, 250f), loop);
        frozen.fly_speed_min = 50f;
        s_StasisVolumes.Add(stasis);

        Insect homebody = Flyer<Insect>("INSECT_GNAT", new Vector2(2900f, 180f));
        InsectBehavior_Dodge home = Behaviour<InsectBehavior_Dodge>(homebody);
        home.dodge_distance = 0f;
        InsectBehavior_Hover far = Begin<InsectBehavior_Hover>(homebody);
        far.hover_distance = 600f;
        far.ReturnHomeDodgeBehavior = home;

        Insect ladybug = Flyer<Insect>("INSECT_LADYBUG", new Vector2(2950f, 320f));
        Rigidbody2D body = ladybug.gameObject.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        body.drag = 2f;
        Begin<InsectBehavior_HoverPhysical>(ladybug).InitPhysics = InsectPhysics.RIGID_BODY_FULL_NO_ROTATION;

        Insect firefly = Flyer<Insect>("INSECT_FIREFLY", new Vector2(2700f, 300f));
        InsectBehavior_Hover after = Behaviour<InsectBehavior_Hover>(firefly);
        InsectBehavior_Timer timer = Begin<InsectBehavior_Timer>(firefly);
        timer.behavior_time = 2f;
        timer.make_tackleable = true;
        timer.post_timer_behavior = after;

        Insect mosquito = Flyer<Insect>("INSECT_MOSQUITO", new Vector2(3200f, 100f));
        InsectBehavior_SwitchOnConditions choice = Behaviour<InsectBehavior_SwitchOnConditions>(mosquito);
        choice.Behavior_ClearDay = Behaviour<InsectBehavior_Hover>(mosquito);
        choice.Behavior_RainyDay = Behaviour<InsectBehavior_Jitter>(mosquito);
        choice.Behavior_ClearNight = Behaviour<InsectBehavior_Orbit>(mosquito);
        ((InsectBehavior_Orbit)choice.Behavior_ClearNight).orbit_object = zone.gameObject;
        choice.Behavior_RainyNight = Behaviour<InsectBehavior_Timer>(mosquito);
        ((InsectBehavior_Timer)choice.Behavior_RainyNight).post_timer_behavior = (InsectBehavior)choice.Behavior_ClearDay;
        choice.enabled = true;
    }

    // A dragonfly flying round the patrol loop.
    static InsectBehavior_FollowPath Patroller(Vector2 position, TSGraph loop)
    {
        Insect dragonfly = Flyer<Insect>("INSECT_DRAGONFLY", position);
        dragonfly.gameObject.AddComponent<InsectPatrolPath>().m_PatrolPath = loop;
        return Begin<InsectBehavior_FollowPath>(dragonfly);
    }

    // A walled-off pen of the room, from left to right: its floor, right wall, ceiling and left wall are one closed
    // surface graph, whose edges come in that order.
    static TSGraph Pen(GamePlane plane, float left, float right)
    {
        return LevelScenes.Graph("Pen " + left, plane, new[] {
            new Vector2(left, 0f), new Vector2(right, 0f), new Vector2(right, PenHeight), new Vector2(left, PenHeight) });
    }

    // One end of the teleport between the pantry and the yard: a small box in a floor corner.
    static TeleportSpiderTrigger Teleport(string name, GamePlane plane, Vector2 position)
    {
        GameObject go = Obj(name, plane.gameObject);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 200f);
        go.GetComponent<BoxCollider>().isTrigger = true;
        TeleportSpiderTrigger trigger = go.AddComponent<TeleportSpiderTrigger>();
        trigger.m_AssociatedPlane = plane;
        trigger.m_TransitionDirection = TransitionDirection.LEFT;
        return trigger;
    }

    // A navigation graph for the flyers: a grid of nodes over the area, each joined to its right and upper neighbour.
    public static TSGraph Grid(string name, GamePlane plane, Rect area, int columns, int rows)
    {
        var points = new List<Vector2>();
        var links = new List<int[]>();
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < columns; c++)
            {
                points.Add(new Vector2(area.x + area.width * c / (columns - 1), area.y + area.height * r / (rows - 1)));
                int i = r * columns + c;
                if (c > 0)
                {
                    links.Add(new[] { i - 1, i });
                }
                if (r > 0)
                {
                    links.Add(new[] { i - columns, i });
                }
            }
        }
        TSGraph graph = Nodes(name, plane, points.ToArray(), links);
        graph.gameObject.tag = "InsectNavGraph";
        return graph;
    }

    // A patrol path: its nodes joined one after the other from the first, and back to it when closed.
    static TSGraph Path(string name, GamePlane plane, Vector2[] points, bool closed = false)
    {
        var links = new List<int[]>();
        for (int i = 1; i < points.Length; i++)
        {
            links.Add(new[] { i - 1, i });
        }
        if (closed)
        {
            links.Add(new[] { points.Length - 1, 0 });
        }
        return Nodes(name, plane, points, links);
    }

    // A graph of nodes and the edges between them, with no surface to collide with.
    static TSGraph Nodes(string name, GamePlane plane, Vector2[] points, List<int[]> links)
    {
        TSGraph graph = Obj(name, plane.gameObject).AddComponent<TSGraph>();
        var nodes = new TSGraphNode[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            nodes[i] = GraphNode(graph, points[i]);
            nodes[i].FixToPlane = true;
            nodes[i].AssociatedPlane = plane;
        }
        foreach (int[] link in links)
        {
            GraphEdge(graph, nodes[link[0]], nodes[link[1]]);
        }
        graph.root = nodes[0];
        graph.MarkVersionUpdated();
        return graph;
    }

    static void LandingPoint(TSGraphEdge edge, Vector2 position)
    {
        InsectLandingPoint point = Obj("LandingPoint").AddComponent<InsectLandingPoint>();
        point.transform.position = position;
        point.graph_edge = edge;
        s_LandingPoints.Add(point);
    }

    static InsectStasisVolume StasisVolume(Rect area)
    {
        GameObject go = Obj("StasisVolume");
        go.transform.position = area.center;
        go.AddComponent<BoxCollider2D>().size = new Vector2(area.width, area.height);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        return go.AddComponent<InsectStasisVolume>();
    }

    // An insect of the library's kind, placed where it flies: a trigger circle for the spider's contacts, its
    // skeleton, a sound pool and a jitter child. Its behaviours are added after it, the one it starts with last.
    static T Flyer<T>(string type_id, Vector2 position) where T : Insect
    {
        GameObject go = Obj(type_id);
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().radius = 12f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        GamePrefabs.Skeleton3D("Skeleton", go, true);
        Obj("AudioSourcePool", go).AddComponent<AudioSourcePool>();
        Obj("Jitter", go).AddComponent<InsectJitter>().enabled = false;

        T insect = GamePrefabs.Serialized(go.AddComponent<T>());
        insect.insect_type_id = type_id;
        insect.m_Size = 30f;
        insect.m_SilkValue = 2;
        insect.m_ScoreValue = 100;
        insect.find_ground_direction = Insect.FindGroundDirection.UNDEFINED;
        return insect;
    }

    // The web holds the insect; it may be eaten after the time given.
    static InsectBehavior_Trapped Trap(Insect insect, float immune_to_eating_time)
    {
        InsectBehavior_Trapped trapped = Behaviour<InsectBehavior_Trapped>(insect);
        trapped.m_ImmuneToEatingTime = immune_to_eating_time;
        return trapped;
    }

    // A behaviour that another one switches on.
    static B Behaviour<B>(Insect insect) where B : InsectBehavior
    {
        return GamePrefabs.Behaviour<B>(insect.gameObject);
    }

    // The behaviour the insect starts with, playing its flight loop.
    static B Begin<B>(Insect insect) where B : InsectBehavior
    {
        B behaviour = GamePrefabs.Serialized(insect.gameObject.AddComponent<B>());
        behaviour.InitAnim = Fly(insect);
        return behaviour;
    }

    static AnimInfo Fly(Insect insect)
    {
        return Anim(insect, "fly", true);
    }

    static AnimInfo Anim(Insect insect, string name, bool looping)
    {
        return GamePrefabs.Anim(insect.GetComponentInChildren<SkeletonAnimation>(), name, looping);
    }
}
