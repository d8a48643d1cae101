using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Silk threads and webs, played in the carriage house's loft as player/examples/silk.txt does.
public class SilkTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A new save's Play, then a touch held to the right walks the spider into the loft and on along its floor.
    public static readonly string[] ToTheLoft =
    {
        "wait 10", "click PlayButton", "wait 200", "touch 940 83", "wait 300", "release", "wait 30",
        "touch 1200 83", "wait 90", "release", "wait 120",
    };

    // A tap on the spider, on the floor in the middle of the screen, anchors it.
    public static readonly string[] AnchorOnFloor = { "touch 640 83", "wait 2", "release", "wait 30" };

    // A fast swipe up and to the right: a thread from the floor to the ceiling.
    public static readonly string[] FirstThread = { "touch 640 83", "wait 1", "move 708 271", "wait 1", "release", "wait 120" };

    // Along the ceiling to the left, anchored, a swipe down and to the right: a thread to the floor crossing the first.
    public static readonly string[] SecondThread =
    {
        "touch 340 637", "wait 60", "release", "wait 90", "touch 640 637", "wait 2", "release", "wait 30",
        "touch 640 637", "wait 1", "move 734 460", "wait 1", "release", "wait 120",
    };

    // A little to the left on the floor, anchored, a swipe straight up: the third thread closes the web.
    public static readonly string[] ThirdThread =
    {
        "touch 340 83", "wait 35", "release", "wait 90", "touch 640 83", "wait 2", "release", "wait 30",
        "touch 640 83", "wait 1", "move 640 283", "wait 1", "release", "wait 130",
    };

    // Along the ceiling to the left, then a tap below the spider: it drops onto the web.
    public static readonly string[] DropOntoTheWeb = { "touch 440 637", "wait 30", "release", "wait 90", "touch 640 400", "wait 2", "release" };

    // A touch held below the spider crawls it down to the gnat.
    public static readonly string[] CrawlToTheGnat = { "wait 90", "touch 640 200", "wait 30", "release", "wait 60" };

    // A tap on the spider anchors it at the web's edge; a swipe down spins a thread from there to the floor.
    public static readonly string[] ThreadFromTheWeb =
    {
        "touch 840 360", "wait 10", "release", "wait 60", "touch 640 360", "wait 2", "release", "wait 30",
        "touch 640 359", "wait 1", "move 640 159", "wait 1", "release", "wait 90",
    };

    // A tap up and to the right hops the spider onto the second web.
    public static readonly string[] HopOntoTheSecondWeb = { "touch 700 200", "wait 2", "release", "wait 50" };

    // The three threads of the loft's first web, from the start.
    public static void SpinTheWeb()
    {
        GameRun.Start();
        Play(ToTheLoft, AnchorOnFloor, FirstThread, SecondThread, ThirdThread);
    }

    public static void Play(params string[][] parts)
    {
        foreach (string line in parts.SelectMany(p => p))
        {
            Program.Run(line);
        }
    }

    public static Spider TheSpider()
    {
        return UnityEngine.Object.FindObjectOfType<Spider>();
    }

    public static List<SilkThread> Threads()
    {
        return SilkThreadContainer.Singleton.GetAllSilkThreads();
    }

    public static List<SpiderWeb> Webs()
    {
        return SpiderWebContainer.Singleton.GetAllSpiderWebs();
    }

    static string HudText(Func<InGameHUDManager, GameObject> text)
    {
        return text(HUDManager.Singleton.InGameHUD).GetComponent<tk2dTextMesh>().text;
    }

    // A tap on the spider anchors it; an anchored jump spins a thread behind it, which connects where the spider lands
    // on the ceiling, for one silk, shown on the HUD.
    [Fact]
    public void AnAnchoredJumpSpinsAThreadThatConnectsOnTheCeilingForOneSilk()
    {
        GameRun.Start();
        Play(ToTheLoft, AnchorOnFloor);
        Spider spider = TheSpider();
        Assert.Equal("Loft", spider.CurrentGamePlane.name);
        Assert.True(spider.IsAnchored);

        Play(new[] { "touch 640 83", "wait 1", "move 708 271", "wait 2" });
        Assert.IsType<SpiderBehavior_SpinningSilk>(spider.GetCurrentBehavior());
        SilkThread thread = Assert.Single(Threads());
        Assert.False(thread.IsFinished());

        Play(new[] { "release", "wait 120" });
        Assert.Same(thread, Assert.Single(Threads()));
        Assert.True(thread.IsFinished());
        Assert.Equal(0f, thread.AnchorInfo.real_location.y);
        Assert.Equal(LevelScenes.LoftHeight, thread.TargetInfo.real_location.y, 2);
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Equal(-1f, spider.NormalVector.y, 3);
        Assert.Equal(19, spider.RemainingSilkThreads);
        Assert.Equal("19", HudText(hud => hud.m_pSilkCountTextObject));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Three threads crossing each other close a web around the hovering gnat, which is trapped in it; the game mode
    // scores the web by its sides and Metrics counts it.
    [Fact]
    public void ThreeCrossingThreadsCloseAWebThatTrapsTheGnatAndScoresItsSides()
    {
        SpinTheWeb();

        SpiderWeb web = Assert.Single(Webs());
        Assert.Equal(3, web.NumSides);
        Assert.Equal(0, web.NumVirtualThreads);
        Assert.False(web.StrongWeb);
        Assert.All(Threads(), t => Assert.Equal(new[] { web }, t.ConnectedWebs));
        Insect gnat = GameObject.Find("INSECT_GNAT").GetComponent<Insect>();
        Assert.True(web.Poly.Contains(gnat.Position2));
        Assert.IsType<InsectBehavior_Trapped>(gnat.GetCurrentBehavior());
        Assert.Same(web, gnat.CurrentSpiderWeb);
        Assert.Equal(17, TheSpider().RemainingSilkThreads);
        Assert.Equal("10", HudText(hud => hud.m_pScoreTextObject));
        Assert.Equal(1, Metrics.Singleton.GetNumWebsInLevel());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The spider drops onto the web and crawls in it, eats the trapped gnat, anchors at the web's edge and spins a
    // thread from there to the floor; back on the web that thread closed, it crawls down and walks off onto the floor.
    [Fact]
    public void OnTheWebTheSpiderCrawlsEatsTheGnatSpinsFromTheEdgeAndWalksOffOntoTheFloor()
    {
        SpinTheWeb();
        SpiderWeb web = Assert.Single(Webs());
        Play(DropOntoTheWeb, new[] { "wait 30" });
        Spider spider = TheSpider();
        Assert.IsType<SpiderBehavior_WebCrawl>(spider.GetCurrentBehavior());
        Assert.Same(web, spider.CurrentSpiderWeb);
        Vector2 landed = spider.Position2;

        Play(CrawlToTheGnat);
        Assert.True(spider.Position2.y < landed.y);
        Assert.Null(GameObject.Find("INSECT_GNAT"));
        Assert.Equal(19, spider.RemainingSilkThreads);
        Assert.Equal("60", HudText(hud => hud.m_pScoreTextObject));

        Play(ThreadFromTheWeb.Take(8).ToArray());
        Assert.True(spider.IsAnchored);
        Assert.Same(web, spider.AnchoredSpiderWeb);
        Play(ThreadFromTheWeb.Skip(8).ToArray());
        SilkThread fromWeb = Threads().Single(t => t.AnchorInfo.bOnWeb);
        Assert.Same(web, fromWeb.AnchorInfo.associatedWeb);
        Assert.Equal(0f, fromWeb.TargetInfo.real_location.y, 2);
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Equal(18, spider.RemainingSilkThreads);
        SpiderWeb second = Webs().Single(w => w != web);

        Play(HopOntoTheSecondWeb);
        Assert.Same(second, spider.CurrentSpiderWeb);
        Play(new[] { "touch 640 20", "wait 60", "release", "wait 5" });
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Null(spider.CurrentSpiderWeb);
        Assert.Equal(1f, spider.NormalVector.y, 3);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The dragonfly trapped in the second web breaks out and tears it: the web is taken away at once, its threads and
    // the web they also held break into falling strands, the spider on it falls, and the web fades out and is gone.
    [Fact]
    public void AnInsectBreakingOutTearsItsWebWhoseThreadsBreakAndTheSpiderFalls()
    {
        SpinTheWeb();
        Play(DropOntoTheWeb, CrawlToTheGnat, ThreadFromTheWeb, HopOntoTheSecondWeb);
        Spider spider = TheSpider();
        SpiderWeb second = spider.CurrentSpiderWeb;
        Insect dragonfly = GameObject.Find("INSECT_DRAGONFLY").GetComponent<Insect>();
        Assert.Same(second, dragonfly.CurrentSpiderWeb);
        Assert.Equal(2, Webs().Count);
        Assert.Equal(5, Threads().Count);

        Assert.True(GameRun.RunUntil(() => Webs().Count == 0, 600));
        Assert.IsType<SpiderBehavior_Falling>(spider.GetCurrentBehavior());
        Assert.Null(spider.CurrentSpiderWeb);
        Assert.IsType<InsectBehavior_Hover>(dragonfly.GetCurrentBehavior());
        Assert.Null(dragonfly.CurrentSpiderWeb);
        Assert.True(second);
        Color32 background = second.GetComponent<MeshFilter>().mesh.colors32[0];
        Assert.Equal(2, Metrics.Singleton.GetLevelStat(Metrics.STAT_NUM_WEBS_BROKEN, StatDataType.Integer).IntData);

        EngineHost.RunFrames(30);
        Assert.True(second.GetComponent<MeshFilter>().mesh.colors32[0].a < background.a);
        Assert.Single(Threads());
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<SoftBodyThread>().Length);
        EngineHost.RunFrames(60);
        Assert.False(second);
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The web wobbles when the spider lands on it: its soft body is pushed away from the landing point, swings, and
    // settles back.
    [Fact]
    public void TheWebWobblesWhenTheSpiderLandsOnItAndSettlesBack()
    {
        SpinTheWeb();
        SpiderWeb web = Assert.Single(Webs());
        Play(new[] { "wait 150" });
        Vector3 center = Settled(web);

        Play(DropOntoTheWeb);
        Assert.True(GameRun.RunUntil(() => TheSpider().CurrentSpiderWeb == web, 60));
        float swing = 0f;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Step();
            swing = Mathf.Max(swing, (web.GetWebSpiralPointPosition(0) - center).magnitude);
        }
        Assert.True(swing > 15f);
        Assert.True((Settled(web) - center).magnitude < 5f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The web's centre once it has kept still for ten frames.
    static Vector3 Settled(SpiderWeb web)
    {
        Vector3 last = web.GetWebSpiralPointPosition(0);
        int still = 0;
        Assert.True(GameRun.RunUntil(() =>
        {
            Vector3 now = web.GetWebSpiralPointPosition(0);
            still = now == last ? still + 1 : 0;
            last = now;
            return still >= 10;
        }, 900));
        return last;
    }

    // Spins a thread without the jump: anchored on the loft's floor or ceiling at from, connected on the other at to,
    // each end embedded into its surface as a spider's thread is; runs until it has looked for webs and helpers.
    static SilkThread Spin(Vector2 from, Vector2 to)
    {
        Spider spider = TheSpider();
        spider.AnchoredGraphEdge = LoftEdge(from);
        SilkThread thread = spider.AddNewSilkThread(Embedded(from), from, false, spider);
        thread.ConnectThreadToTarget(Embedded(to), to, false, LoftEdge(to), null);
        EngineHost.RunFrames(40);
        return thread;
    }

    static Vector2 Embedded(Vector2 end)
    {
        return end + (end.y > 0f ? Vector2.up : Vector2.down) * 17f;
    }

    static TSGraphEdge LoftEdge(Vector2 end)
    {
        GamePlane loft = GameObject.Find("Loft").GetComponent<GamePlane>();
        return loft.m_SpiderPaths[0].GetAllEdges().Single(e => e.Normal.y * (end.y > 0f ? -1f : 1f) > 0.9f);
    }

    // A thread spun ahead of the jump would have left the anchored spider; this one has thrown its thread too far or
    // back onto the surface it left, so the thread is abandoned: it breaks into a short strand that trails the spider
    // and fades, costs no silk, and the spider falls or walks on.
    [Fact]
    public void AThreadRunningTooLongOrLandingOnItsOwnSideIsAbandonedForFree()
    {
        GameRun.Start();
        Play(ToTheLoft, AnchorOnFloor, FirstThread);
        Spider spider = TheSpider();
        SilkThread first = Assert.Single(Threads());

        // From the ceiling, a fast swipe to the right: the thread runs out in the air.
        Play(new[] { "touch 640 637", "wait 2", "release", "wait 30", "touch 640 637", "wait 1", "move 840 637", "wait 1", "release", "wait 1" });
        Assert.Equal(2, Threads().Count);
        Assert.True(GameRun.RunUntil(() => Threads().Count == 1, 120));
        Assert.IsType<SpiderBehavior_Falling>(spider.GetCurrentBehavior());
        SoftBodyThread strand = UnityEngine.Object.FindObjectOfType<SoftBodyThread>();
        Assert.Same(spider.gameObject, strand.m_StartObjectToFollow);
        Assert.All(strand.GetComponentsInChildren<TSSoftBodyLink>(), link => Assert.Equal(0.05f, link.Stiffness));
        Play(new[] { "wait 90" });
        Assert.False(strand);
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Equal(1f, spider.NormalVector.y, 3);
        Assert.Equal(19, spider.RemainingSilkThreads);

        // On the floor, a short, flat swipe to the left: the spider lands on the floor again.
        Play(AnchorOnFloor, new[] { "touch 640 83", "wait 1", "move 582 98", "wait 1", "release", "wait 10" });
        Assert.IsType<SpiderBehavior_SpinningSilk>(spider.GetCurrentBehavior());
        Assert.True(GameRun.RunUntil(() => spider.GetCurrentBehavior() is SpiderBehavior_Walking, 120));
        Assert.Same(first, Assert.Single(Threads()));
        Assert.Equal(19, spider.RemainingSilkThreads);
        Assert.Equal("19", HudText(hud => hud.m_pSilkCountTextObject));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // A thread is abandoned for free where its straight line, from where the spider left to where it landed, would
    // cross a surface its flight passed by: here a small box under the arc of a jump to the loft's left wall.
    [Fact]
    public void AThreadWhoseStraightLineWouldCrossASurfaceIsAbandoned()
    {
        GameRun.Start();
        Play(ToTheLoft);
        GamePlane loft = GameObject.Find("Loft").GetComponent<GamePlane>();
        Vector2 box = new Vector2(2556f, 141.5f);
        loft.m_SpiderPaths.Add(LevelScenes.Graph("Box", loft, new[] {
            box + new Vector2(-2f, -8.5f), box + new Vector2(-2f, 8.5f), box + new Vector2(2f, 8.5f), box + new Vector2(2f, -8.5f) }));
        Spider spider = TheSpider();
        Play(AnchorOnFloor, new[] { "touch 640 83", "wait 1", "move 499 224", "wait 1", "release", "wait 60" });
        Assert.Empty(Threads());
        Assert.IsType<SpiderBehavior_Walking>(spider.GetCurrentBehavior());
        Assert.Equal(1f, spider.NormalVector.x, 3);
        Assert.Equal(20, spider.RemainingSilkThreads);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // A thread landing on a slippery surface (the den's slope, beyond the loft) is abandoned for free, and the spider
    // slips off the slope.
    [Fact]
    public void AThreadLandingOnASlipperySurfaceIsAbandonedAndTheSpiderSlipsOff()
    {
        GameRun.Start();
        Play(ToTheLoft, new[] { "touch 1200 83", "wait 310", "release", "wait 120", "touch 340 83", "wait 80", "release", "wait 120" });
        Spider spider = TheSpider();
        Assert.Equal("Den", spider.CurrentGamePlane.name);
        Play(AnchorOnFloor, new[] { "touch 640 83", "wait 1", "move 450 145", "wait 1", "release" });
        Assert.True(GameRun.RunUntil(() => !(spider.GetCurrentBehavior() is SpiderBehavior_SpinningSilk), 60));
        Assert.Empty(Threads());
        Assert.IsType<SpiderBehavior_Falling>(spider.GetCurrentBehavior());
        Assert.True(spider.IsSlipping);
        Assert.Equal(20, spider.RemainingSilkThreads);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // A thread spun from a web that comes back into that same web is abandoned for free (a new one can be fired at
    // once). The touch input lets an anchored spider jump only away from its web, so the jump into it is made here
    // through the spider's jump input.
    [Fact]
    public void AThreadSpunFromAWebBackIntoItIsAbandoned()
    {
        SpinTheWeb();
        SpiderWeb web = Assert.Single(Webs());
        Play(DropOntoTheWeb, new[] { "wait 30", "touch 640 358", "wait 2", "release", "wait 30" });
        Spider spider = TheSpider();
        Assert.Same(web, spider.AnchoredSpiderWeb);

        spider.SpiderInput.m_JumpInputDirection = new Vector2(0.9f, -0.3f).normalized;
        spider.SpiderInput.m_JumpInputSpeed = GameEngine.Singleton.DiscreteAirSpeedSlow;
        spider.InitJump(JumpType.WITH_THREAD, Vector2.zero);
        Assert.Equal(4, Threads().Count);
        Assert.True(GameRun.RunUntil(() => !(spider.GetCurrentBehavior() is SpiderBehavior_SpinningSilk), 30));
        Assert.Equal(3, Threads().Count);
        Assert.Null(spider.AnchoredSpiderWeb);
        Assert.Equal(17, spider.RemainingSilkThreads);
        Assert.Same(web, Assert.Single(Webs()));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // A surface switched off in play breaks the threads tied to it: a thread spun from the attic's beam to its ceiling
    // breaks as the spider, walking on along the ceiling, passes the peg that switches the beam off; a finished thread
    // breaks into a loose, floppy strand that falls.
    [Fact]
    public void SwitchingOffASurfaceBreaksItsThreadsIntoLooseStrands()
    {
        GameRun.Start();
        Play(new[] { "wait 10", "click PlayButton", "wait 200" });
        RoomsTests.ToAttic(TheSpider());
        Play(new[] { "touch 1200 360", "wait 200", "release", "wait 30", "touch 640 360", "wait 2", "release", "wait 30",
            "touch 640 360", "wait 1", "move 689 554", "wait 1", "release", "wait 120" });
        Assert.Single(Threads());
        Play(new[] { "touch 1000 330", "wait 90", "release" });

        Assert.Empty(Threads());
        SoftBodyThread strand = Assert.Single(UnityEngine.Object.FindObjectsOfType<SoftBodyThread>());
        Assert.Null(strand.m_StartObjectToFollow);
        Assert.All(strand.m_SoftBodyPoints, point => Assert.False(point.FixedPosition));
        Assert.All(strand.GetComponentsInChildren<TSSoftBodyLink>(), link => Assert.Equal(0.2f, link.Stiffness));
        Vector3 middle = strand.m_SoftBodyPoints[strand.m_SoftBodyPoints.Length / 2].Position;
        EngineHost.RunFrames(30);
        Assert.True(strand.m_SoftBodyPoints[strand.m_SoftBodyPoints.Length / 2].Position.y < middle.y - 10f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Whether a thread between two surfaces snaps at once: never between still ones; always when one of two moves;
    // inside one surface that moves, as the surface allows. A surface that allows threads always keeps them.
    [Fact]
    public void AThreadSnapsAtOnceOnlyWhereAMovingSurfaceDoesNotAllowIt()
    {
        GameRun.Start();
        DynamicSpiderPath still = Path("Still", false);
        DynamicSpiderPath moving = Path("Moving", true);
        EngineHost.RunFrames(1);

        Assert.False(SilkThread.WillThreadImmediatelySnap(null, null));
        Assert.False(SilkThread.WillThreadImmediatelySnap(still, null));
        Assert.True(SilkThread.WillThreadImmediatelySnap(null, moving));
        Assert.True(SilkThread.WillThreadImmediatelySnap(still, moving));
        Assert.False(SilkThread.WillThreadImmediatelySnap(still, still));
        Assert.True(SilkThread.WillThreadImmediatelySnap(moving, moving));
        moving.allowedInternalSilkThreadType = DynamicSpiderPath.InternalSilkThreadType.ALLOW_ALWAYS;
        Assert.False(SilkThread.WillThreadImmediatelySnap(moving, moving));
        still.allowedInternalSilkThreadType = DynamicSpiderPath.InternalSilkThreadType.ALLOW_ALWAYS;
        Assert.False(SilkThread.WillThreadImmediatelySnap(still, still));
    }

    class MovingPath : DynamicSpiderPath
    {
        public override bool ApplyMove(float deltaTime)
        {
            transform.position += Vector3.right;
            return true;
        }
    }

    static DynamicSpiderPath Path(string name, bool moves)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<TSGraph>();
        return moves ? go.AddComponent<MovingPath>() : go.AddComponent<DynamicSpiderPath>();
    }

    // A web is scored by the sides its real threads make: a helper thread along the floor is one of its sides but not
    // scored, whichever thread closed the loop.
    [Fact]
    public void AWebWithAHelperThreadScoresOnlyTheSidesOfItsRealThreads()
    {
        GameRun.Start();
        Play(ToTheLoft);
        Spin(new Vector2(3000f, 0f), new Vector2(2850f, 360f));
        Spin(new Vector2(3050f, 0f), new Vector2(3200f, 360f));
        SilkThread helper = Assert.Single(Threads(), t => t.Virtual);
        Spin(new Vector2(3250f, 0f), new Vector2(2950f, 360f));
        Spin(new Vector2(2800f, 0f), new Vector2(3100f, 360f));

        SpiderWeb web = Assert.Single(Webs());
        Assert.Equal(5, web.Poly.NumVerts);
        Assert.Contains(web, helper.ConnectedWebs);
        Assert.Equal(1, web.NumVirtualThreads);
        Assert.Equal(4, web.NumSides);
        Assert.Equal("50", HudText(hud => hud.m_pScoreTextObject));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }
}
