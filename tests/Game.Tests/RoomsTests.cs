using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rooms of the carriage house: surface graphs, collision, pathfinding, the current room, teleports and the
// spider's triggers.
public class RoomsTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A new save's Play loads the carriage house; returns its spider once the HUD is up.
    static Spider StartLevel()
    {
        GameRun.Start();
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        return GameObject.FindWithTag("Spider").GetComponent<Spider>();
    }

    static GamePlaneManager Planes
    {
        get { return GameEngine.Singleton.GetComponent<GamePlaneManager>(); }
    }

    static GamePlane Plane(string name)
    {
        return Planes.GamePlanes.First(plane => plane.name == name);
    }

    // The point of the screen at x level with the spider.
    static Vector2 Beside(Spider spider, float screenX)
    {
        return new Vector2(screenX, Camera.main.WorldToScreenPoint(spider.transform.position).y);
    }

    // Holds a finger on the screen until the condition holds, then lifts it.
    static void Walk(Vector2 touch, Func<bool> until)
    {
        Input.TouchDown(touch);
        Assert.True(GameRun.RunUntil(until, 1200));
        Input.TouchRelease();
        EngineHost.RunFrames(30);
    }

    // A swipe from the spider by the given screen offset: a jump.
    static void Swipe(Spider spider, Vector2 offset)
    {
        Vector2 start = Camera.main.WorldToScreenPoint(spider.transform.position);
        Input.TouchDown(start);
        EngineHost.Step();
        Input.TouchMove(start + offset * 0.5f);
        EngineHost.Step();
        Input.TouchMove(start + offset);
        EngineHost.Step();
        Input.TouchRelease();
    }

    // The spider goes through the garage's teleport to the attic at once (as a crushed spider is sent to its
    // teleporter) and stands on the attic's beam.
    public static GamePlane ToAttic(Spider spider)
    {
        GameObject.Find("ToAttic").GetComponent<TeleportSpiderTrigger>().TriggerTeleport(false);
        EngineHost.RunFrames(30);
        return Plane("Attic");
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void TheRoomsGraphsAreBuiltWhenTheLevelLoadsAndTheSpiderAndTheAntStandOnTheirFloor()
    {
        Spider spider = StartLevel();

        GamePlane garage = Plane("Garage");
        TSGraph graph = garage.m_SpiderPaths[0];
        TSGraphEdge floor = graph.GetEdgeForIndex(0, null);
        Assert.Equal(4, graph.GetEdges().Count());
        foreach (TSGraphEdge edge in graph.GetEdges())
        {
            EdgeCollider2D collider = edge.GetComponent<EdgeCollider2D>();
            Assert.Equal(LayerMask.NameToLayer("LevelGeometry"), edge.gameObject.layer);
            Near(edge.GetStartNode().GetPosition2D(), edge.transform.TransformPoint(collider.points[0]));
            Near(edge.GetEndNode().GetPosition2D(), edge.transform.TransformPoint(collider.points[1]));
            Assert.Same(garage, edge.GetEndNode().AssociatedPlane);
        }
        Near(new Vector2(1600f, 900f), graph.GetNodeForIndex(2, floor).PositionAlongPlane);

        Assert.Same(floor, spider.CurrentGraphEdge);
        Near(new Vector2(400f, spider.Radius), spider.Position2);
        Insect ant = UnityEngine.Object.FindObjectOfType<Insect>();
        Assert.Same(floor, ant.CurrentGraphEdge);
        Assert.Equal(ant.Radius, ant.BaseLocation.y, 3);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Pathfinding in the running level: the shortest route along a room's surfaces, from the floor's left corner to
    // the ceiling's, goes up the wall rather than round the room, and its locations end at the destination.
    [Fact]
    public void TheGraphFindsTheShortestRouteAlongARoomsSurfaces()
    {
        StartLevel();
        TSGraph graph = Plane("Garage").m_SpiderPaths[0];
        TSGraphNode floor_left = graph.FindClosestNodeAlongPlane(new Vector2(10f, 10f), Plane("Garage"));
        TSGraphNode ceiling_left = graph.FindClosestNodeAlongPlane(new Vector2(10f, 890f), Plane("Garage"));

        List<TSGraphNode> route = graph.FindPath(floor_left, ceiling_left);
        Assert.Equal(new List<TSGraphNode> { floor_left, ceiling_left }, route);
        List<Vector2> locations = graph.GetPathLocations(route, new Vector2(40f, 880f));
        Assert.Equal(new List<Vector2> { Vector2.zero, new Vector2(0f, 900f), new Vector2(40f, 880f) }, locations);
    }

    // The plane manager puts every object of the level on its plane and makes the spider's room current: the other
    // rooms are hidden, their surfaces with them, and only the current room counts as visited. The HUD shows the
    // room's name and the camera takes the room's properties; walking into the teleport makes the loft current.
    [Fact]
    public void TheSpidersRoomIsCurrentAndShownTheOthersHiddenAndTheHudAndCameraFollowTheChange()
    {
        var visited = new List<string>();
        Action<LogType, string> log = (type, text) =>
        {
            if (text.Contains("GamePlaneVisited:"))
            {
                visited.Add(text.Substring(text.IndexOf(':') + 1).Trim());
            }
        };
        EngineHost.LogWritten += log;
        Spider spider;
        try
        {
            spider = StartLevel();
        }
        finally
        {
            EngineHost.LogWritten -= log;
        }
        GamePlane garage = Plane("Garage");
        GamePlane loft = Plane("Loft");
        Insect ant = UnityEngine.Object.FindObjectOfType<Insect>();
        CameraManager camera = Camera.main.GetComponent<CameraManager>();

        Assert.Same(garage, Planes.CurrentGamePlane);
        Assert.Equal(new[] { "GamePlaneVisited:CarriageHouse_Garage" }, visited);
        Assert.True(garage.gameObject.activeSelf);
        Assert.False(loft.gameObject.activeSelf);
        Assert.False(loft.m_SpiderPaths[0].gameObject.activeSelf);
        Assert.Same(garage, ant.CurrentGamePlane);
        Assert.Contains(ant, garage.m_Insects);
        Assert.Same(garage, spider.CurrentGamePlane);
        Assert.True(garage.bHasShownNameOnUI);
        Assert.Same(garage.camera_properties, camera.GetDefaultCameraProperties());

        Walk(Beside(spider, 1200f), () => Planes.CurrentGamePlane == loft);
        Assert.False(garage.gameObject.activeSelf);
        Assert.True(loft.gameObject.activeSelf);
        Assert.True(loft.m_SpiderPaths[0].gameObject.activeSelf);
        Assert.Same(loft.camera_properties, camera.GetDefaultCameraProperties());
        Assert.True(GameRun.RunUntil(() => loft.bHasShownNameOnUI, 60));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // A teleport sends the spider to its destination trigger, on the floor below it in the destination room, and
    // does not send it straight back; the arrow of a teleport turns to the way through while the spider comes near.
    // Walking out of the loft's trigger and back in returns the spider to the garage.
    [Fact]
    public void ATeleportMovesTheSpiderToItsDestinationOnTheOtherRoomsFloorAndItsArrowPointsTheWay()
    {
        Spider spider = StartLevel();
        GamePlane garage = Plane("Garage");
        GamePlane loft = Plane("Loft");
        TeleportSpiderTrigger to_loft = GameObject.Find("ToLoft").GetComponent<TeleportSpiderTrigger>();
        GameObject rotator = to_loft.GetComponentInChildren<LevelTransitionArrow>().arrow_rotator;
        LevelTransitionArrow.GetRotationsFromDirections(CompassDirection.EAST, CompassDirection.WEST,
            TransitionDirection.RIGHT, TransitionDirection.LEFT, out _, out Quaternion through);
        Assert.Equal(180f, Vector3.Angle(rotator.transform.localRotation * Vector3.right, through * Vector3.right), 2);

        Input.TouchDown(new Vector2(1200f, Camera.main.WorldToScreenPoint(spider.transform.position).y));
        Assert.True(GameRun.RunUntil(() => spider.Position2.x > 1500f));
        Assert.True(Vector3.Angle(rotator.transform.localRotation * Vector3.right, through * Vector3.right) < 150f);
        Assert.True(GameRun.RunUntil(() => spider.CurrentGamePlane == loft));
        Input.TouchRelease();
        EngineHost.RunFrames(60);
        Near(loft.transform.position + new Vector3(60f, spider.Radius), spider.Position2);
        Assert.Same(loft.m_SpiderPaths[0].GetEdgeForIndex(0, null), spider.CurrentGraphEdge);
        Assert.False(spider.IsTeleporting);

        Walk(Beside(spider, 1000f), () => spider.Position2.x > loft.transform.position.x + 200f);
        Walk(Beside(spider, 100f), () => spider.CurrentGamePlane == garage);
        Near(to_loft.transform.position.x * Vector2.right + spider.Radius * Vector2.up, spider.Position2);
        Assert.Same(garage, Planes.CurrentGamePlane);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The attic's triggers act as the spider enters them: walking the beam lights the lamp; after a jump to the floor,
    // walking under the press crushes the spider, which loses silk and falls from the respawn point, slowed once by
    // the trigger it falls through; the floor's left corner simplifies its movement while it is there.
    [Fact]
    public void TheSpiderTriggersActWhenTheSpiderEntersThem()
    {
        Spider spider = StartLevel();
        Vector2 attic = ToAttic(spider).transform.position;
        GameObject lamp = GameObject.Find("LampSwitch").GetComponent<SpiderActivateTrigger>().ToActivate[0];
        Assert.False(lamp.activeSelf);
        Walk(Beside(spider, 1200f), () => lamp.activeSelf);

        Walk(Beside(spider, 1200f), () => spider.Position2.x >= attic.x + 700f);
        Swipe(spider, new Vector2(60f, -50f));
        Assert.True(GameRun.RunUntil(() => spider.GetCurrentBehavior() is SpiderBehavior_Walking && spider.Position2.y < 50f));
        Assert.Equal(20, spider.RemainingSilkThreads);
        Input.TouchDown(new Vector2(1250f, Camera.main.WorldToScreenPoint(spider.transform.position).y));
        Assert.True(GameRun.RunUntil(() => spider.RemainingSilkThreads < 20));
        Input.TouchRelease();
        Assert.Equal(19, spider.RemainingSilkThreads);
        Assert.Equal(attic.x + 900f, spider.Position2.x, 2);
        Assert.True(spider.Position2.y > 590f);
        var speeds = new List<float>();
        Assert.True(GameRun.RunUntil(() =>
        {
            speeds.Add(-spider.FallingVelocity.y);
            return spider.GetCurrentBehavior() is SpiderBehavior_Walking;
        }));
        Assert.Single(Enumerable.Range(1, speeds.Count - 2), i => speeds[i] < speeds[i - 1]);
        Near(attic + new Vector2(900f, spider.Radius), spider.Position2);

        Walk(Beside(spider, 100f), () => spider.SimplifyMovement);
        Assert.True(spider.Position2.x < attic.x + 200f + spider.Radius);
        Walk(Beside(spider, 1000f), () => !spider.SimplifyMovement);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The room's queries: a line through the floor hits it as blocking, with the hit point, the edge's normal and its
    // graph; a line inside the room misses and gives back its start and direction; a circle cast toward the wall stops
    // a radius short of it; a circle round a point near the floor finds the floor's collider, one in the air none.
    [Fact]
    public void ARoomsLineCircleAndPointChecksFindItsSurfaces()
    {
        StartLevel();
        GamePlane garage = Plane("Garage");
        TSGraphEdge floor = garage.m_SpiderPaths[0].GetEdgeForIndex(0, null);

        TSPlaneEdgeHitInfo hit;
        byte result = garage.LineCheck(out hit, new Vector2(300f, 100f), new Vector2(300f, -100f));
        Assert.Equal((byte)CollisionResultType.BLOCKED, result & 1);
        Assert.Same(floor, hit.edge);
        Assert.Same(garage.m_SpiderPaths[0], hit.graph);
        Near(new Vector2(300f, 0f), hit.point);
        Near(Vector2.up, hit.edgeNormal);
        Assert.Equal(10000f, hit.sqrDistance, 1);

        Assert.Equal(0, garage.LineCheck(out hit, new Vector2(300f, 100f), new Vector2(700f, 100f)));
        Assert.False(hit.WasHit);
        Near(new Vector2(300f, 100f), hit.point);
        Near(Vector2.right, hit.edgeNormal);

        Assert.NotEqual(0, garage.CircleCheck(out hit, new Vector2(1400f, 300f), new Vector2(1700f, 300f), 24f));
        Near(new Vector2(1600f, 300f), hit.point);
        Near(new Vector2(1576f, 300f), hit.centroid);

        Assert.Same(floor.GetComponent<EdgeCollider2D>(), garage.PointCheck(new Vector2(800f, 10f), 12f));
        Assert.Null(garage.PointCheck(new Vector2(800f, 400f), 12f));
    }

    // The search keeps the cheapest route to each node, not the first it finds: in the attic, from the floor's left
    // corner to the low end of the sloping ceiling, the route runs along the floor and up the right wall (2100), not up
    // the short left wall and down the slope (2549).
    [Fact]
    public void TheRouteToANodeIsTheCheapestNotTheFirstFound()
    {
        GamePlane attic = ToAttic(StartLevel());
        TSGraph graph = attic.m_SpiderPaths[0];
        Vector2 origin = attic.transform.position;
        TSGraphNode floor_left = graph.FindClosestNodeAlongPlane(origin, attic);
        TSGraphNode slope_low = graph.FindClosestNodeAlongPlane(origin + new Vector2(1600f, 500f), attic);

        List<TSGraphNode> route = graph.FindPath(floor_left, slope_low);
        Assert.Equal(new List<Vector2> { origin, origin + new Vector2(1600f, 0f), origin + new Vector2(1600f, 500f) },
            route.Select(node => node.GetPosition2D()).ToList());
        Assert.Equal(2, TSPathfinding.GetShortestPath(floor_left, slope_low).Count);
    }

    // A walk stops on the last node of a dead end: the spider walking right along the attic's beam stands at its end
    // and never beyond it, frame after frame, while the finger is held.
    [Fact]
    public void AWalkAlongASurfaceStopsAtItsDeadEnd()
    {
        Spider spider = StartLevel();
        float end = ToAttic(spider).transform.position.x + 700f;

        Input.TouchDown(new Vector2(1200f, Camera.main.WorldToScreenPoint(spider.transform.position).y));
        Assert.True(GameRun.RunUntil(() => spider.Position2.x > end - 1f));
        for (int i = 0; i < 30; i++)
        {
            EngineHost.Step();
            Assert.Equal(end, spider.Position2.x, 3);
        }
        Input.TouchRelease();
    }

    // Finding where a thread embeds takes the first surface along the line that is not the edge to ignore: down through
    // the attic's press, the press itself, or the floor under it when the press is ignored; with nothing past the
    // ignored edge, the end of the search.
    [Fact]
    public void AThreadAnchorSkipsTheIgnoredEdgeForTheNextSurface()
    {
        Spider spider = StartLevel();
        GamePlane attic = ToAttic(spider);
        Vector2 origin = attic.transform.position;
        TSGraphEdge press = attic.m_SpiderPaths[2].GetEdges().First(edge => edge.Normal.y < -0.99f);
        TSGraphEdge beam = attic.m_SpiderPaths[1].GetEdgeForIndex(0, null);
        Vector2 above_press = origin + new Vector2(1200f, 30f);
        Vector2 above_beam = origin + new Vector2(400f, 330f);

        Near(origin + new Vector2(1200f, 8f), spider.FindAnchorLocation(above_press, Vector2.down, attic));
        Near(origin + new Vector2(1200f, 0f), spider.FindAnchorLocation(above_press, Vector2.down, attic, 0f, press));
        float search = GameEngine.Singleton.ThreadEmbedMinOffset + GameEngine.Singleton.ThreadEmbedMaxOffset;
        Near(above_beam + Vector2.down * search, spider.FindAnchorLocation(above_beam, Vector2.down, attic, 0f, beam));
    }
}
