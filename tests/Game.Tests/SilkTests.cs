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
        Assert.True(swing > 5f);
        Assert.True((Settled(web) - center).magnitude < 2f);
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
}
