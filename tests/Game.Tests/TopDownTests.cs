/*
 * Drives the greenhouse's top-down level through simulated touches and keys, then checks spider
 * and insect behaviors, silk, score and scene changes. Every test reaches the level through
 * EnterGreenhouse, which prepares a save in its own folder, starts on the world map and clicks the
 * level's button. Steer is the main driver: it turns world points into screen points with the main
 * camera, holds a touch, follows a moving target after a short delay, and always releases. The
 * last tests call game methods or send messages directly so they can reach branches that touch
 * input reaches only by chance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TopDownTests : IDisposable
{
    /// <summary>
    /// One folder per test instance; Dispose deletes it, so no save carries over from one test to
    /// the next.
    /// </summary>
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A returning player's map button loads the greenhouse, played until its HUD is up.
    Spider EnterGreenhouse()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.True(Program.Click("Button_" + LevelTopDown.Name));
        // The wait needs both the loaded scene name and the HUD's standard play mode before a test
        // starts steering.
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == LevelTopDown.Name && HUDManager.Singleton.IsInStandardPlayMode()));
        return GameObject.FindWithTag("Spider").GetComponent<Spider>();
    }

    static Insect Insect(string name)
    {
        GameObject go = GameObject.Find(name);
        // This returns null when no object has that name, for example when the insect has already
        // been eaten.
        return go == null ? null : go.GetComponent<Insect>();
    }

    static Vector2 OnScreen(Vector2 world)
    {
        // The world point becomes a Vector3 with z 0, and the screen point comes back as a Vector2
        // without its depth.
        return Camera.main.WorldToScreenPoint(world);
    }

    // Holds a finger over the place (followed while it moves, once the touch is too old to be a swipe) until done, or
    // the frames run out; then lifts it.
    static void Steer(Func<Vector2> place, Func<bool> done, int frames = 900)
    {
        Vector2 at = OnScreen(place());
        Program.Run("touch " + at.x + " " + at.y);
        // done() is checked before each frame. If it already holds, no frame runs and the touch is
        // released at once.
        for (int i = 0; i < frames && !done(); i++)
        {
            // For i from 0 to 12 the finger stays where it first landed. From the 14th frame it
            // follows place() every frame.
            if (i > 12)
            {
                at = OnScreen(place());
                Program.Run("move " + at.x + " " + at.y);
            }
            EngineHost.RunFrames(1);
        }
        // The release runs even when the frames run out, so the next step never starts with a
        // finger still down.
        Program.Run("release");
        EngineHost.RunFrames(1);
    }

    // Until the spider is that near the place.
    static void Steer(Spider spider, Func<Vector2> place, float near, int frames = 900)
    {
        // place() is called again on each check, so the distance to a moving target is measured
        // against where it is now.
        Steer(place, () => (spider.Position2 - place()).magnitude <= near, frames);
    }

    static void Steer(Spider spider, Vector2 place, float near, int frames = 900)
    {
        Steer(spider, () => place, near, frames);
    }

    static void TapOn(Spider spider)
    {
        Vector2 at = OnScreen(spider.Position2);
        Program.Run("touch " + at.x + " " + at.y);
        // Three held frames followed by a release make a short tap. The two frames after it let
        // the tap be handled before callers assert.
        EngineHost.RunFrames(3);
        Program.Run("release");
        EngineHost.RunFrames(2);
    }

    // Turns the spider to face right with a step of the D key, then jumps it forward with the space bar.
    static void JumpRight()
    {
        Program.Run("keydown D");
        EngineHost.RunFrames(1);
        Program.Run("keyup D");
        Program.Run("key Space");
        // Two frames let the jump begin, so a caller can check IsTopDownJumping right away.
        EngineHost.RunFrames(2);
    }

    static Type Behavior(GameObject2D owner)
    {
        return owner.GetCurrentBehavior().GetType();
    }

    static string Score()
    {
        return HUDManager.Singleton.InGameHUD.m_pScoreTextObject.GetComponent<tk2dTextMesh>().text;
    }

    [Fact]
    public void AHeldTouchCrawlsTheSpiderTowardTheFingerAndAlongTheWallItRunsInto()
    {
        Spider spider = EnterGreenhouse();
        Assert.Equal(typeof(SpiderBehavior_TopDownCrawl), Behavior(spider));
        Vector2 start = spider.Position2;

        // The target lies past the room's top wall, so nearness 1 is not expected to be reached:
        // Steer runs all 240 frames while the spider slides along the wall.
        Steer(spider, new Vector2(1100f, 1300f), 1f, 240);
        // The spider should rest one unit inside the wall, measured from its centre, within a
        // tolerance of 1.
        Assert.Equal(LevelScenes.RoomHeight - spider.Radius - 1f, spider.Position2.y, 1f);
        Assert.True(spider.Position2.x > start.x + 200f);
        Assert.Equal(typeof(SpiderBehavior_TopDownCrawl), Behavior(spider));
        EngineHost.RunFrames(2);
        // The two frames after the release give the top skeleton time to go back to idle.
        Assert.Equal("idle", spider.SKELETON_Top.animationName);
    }

    [Fact]
    public void AJumpCarriesTheTackledAntIntoTheWallWhereTheSpiderEatsIt()
    {
        Spider spider = EnterGreenhouse();
        Insect ant = Insect("Ant");
        // The spider lines up 80 units left of the ant's post, at the ant's current height, so the
        // jump to the right meets the ant.
        Steer(spider, () => new Vector2(LevelTopDown.AntPost.x - 80f, ant.Position2.y), 4f);
        JumpRight();
        Assert.True(spider.IsTopDownJumping);
        Assert.True(GameRun.RunUntil(() => Behavior(ant) == typeof(InsectBehavior_TopDownTackled), 30));
        // The tackled ant is carried ahead of the spider, on its right.
        Assert.True(ant.Position2.x > spider.Position2.x);

        // Unity's == reports a destroyed object as null, so this waits for the ant to be removed.
        Assert.True(GameRun.RunUntil(() => ant == null, 60));
        Assert.Equal(typeof(SpiderBehavior_TopDownCrawl), Behavior(spider));
        // The spider started with 20 silk, and eating the ant gave it 2 more.
        Assert.Equal(22, spider.RemainingSilkThreads);
        Assert.Equal("100", Score());
    }

    [Fact]
    public void TheFireAntsBiteCostsSilkAndKnocksTheSpiderBackThenItCrawlsAgain()
    {
        Spider spider = EnterGreenhouse();
        Insect fire_ant = Insect("FireAnt");
        // The spider chases the fire ant's current position until the bite knocks it back, for at
        // most 600 frames.
        Steer(() => fire_ant.Position2, () => Behavior(spider) == typeof(SpiderBehavior_TopDownKnockback), 600);
        Assert.Equal(typeof(SpiderBehavior_TopDownKnockback), Behavior(spider));
        Assert.Equal(20 - LevelTopDown.FireAntBite, spider.RemainingSilkThreads);
        Assert.Equal("knockback", spider.SKELETON_Top.animationName);

        Assert.True(GameRun.RunUntil(() => Behavior(spider) == typeof(SpiderBehavior_TopDownCrawl), 30));
        // Recovering from the knockback costs no more silk.
        Assert.Equal(20 - LevelTopDown.FireAntBite, spider.RemainingSilkThreads);
    }

    [Fact]
    public void ATapOnTheSpiderAnchorsAThreadItLaysAlongItsWayAndASecondTapLeavesItOnTheFloorForOneSilk()
    {
        Spider spider = EnterGreenhouse();
        TapOn(spider);
        Assert.True(spider.IsAnchored);
        SilkThread thread = UnityEngine.Object.FindObjectOfType<SilkThread>();
        Assert.Equal("SilkThread", thread.tag);

        Steer(spider, spider.Position2 + new Vector2(200f, 0f), 5f);
        TapOn(spider);
        Assert.False(spider.IsAnchored);
        // 20 silk less one for the laid thread.
        Assert.Equal(19, spider.RemainingSilkThreads);
        Assert.Equal("19", HUDManager.Singleton.InGameHUD.m_pSilkCountTextObject.GetComponent<tk2dTextMesh>().text);
        Vector2[] laid = thread.GetComponent<EdgeCollider2D>().points;
        Assert.True(laid.Length > 10);
        // The spider walked about 200 units with a nearness of 5, so the collider's points should
        // span more than 190.
        Assert.True(laid.Last().x - laid.First().x > 190f);
        // As a trigger, the laid thread reports contacts but does not block movement.
        Assert.True(thread.GetComponent<EdgeCollider2D>().isTrigger);
    }

    [Fact]
    public void AThreadLaidAcrossTheAntsWayTrapsIt()
    {
        Spider spider = EnterGreenhouse();
        Insect ant = Insect("Ant");
        Steer(spider, LevelTopDown.AntPost + new Vector2(0f, 80f), 5f);
        TapOn(spider);
        // Anchored 80 above the ant's post and released 80 below it, the thread crosses the post
        // with a 160-unit span.
        Steer(spider, LevelTopDown.AntPost + new Vector2(0f, -80f), 5f);
        TapOn(spider);
        Assert.True(GameRun.RunUntil(() => ant.IsTrapped(), 300));
        Assert.Equal(typeof(InsectBehavior_TopDownTrapped), Behavior(ant));
    }

    [Fact]
    public void TheSpiderWadesThroughTheWaterPoolWithSplashingSteps()
    {
        Spider spider = EnterGreenhouse();
        Steer(spider, LevelTopDown.WaterPool.center, 5f);
        Assert.True(spider.InTopDownWaterPool);
        AudioSource[] sources = spider.GetComponentsInChildren<AudioSource>();
        // The splash shows up as a child AudioSource that has the FootstepWater clip loaded.
        Assert.Contains(sources, source => source.clip != null && source.clip.name == "FootstepWater");

        Steer(spider, LevelTopDown.SpiderStart, 5f);
        Assert.False(spider.InTopDownWaterPool);
    }

    [Fact]
    public void CrawlingIntoTheCrackTheSpiderFallsToItsDeathAndTheLevelStartsAgain()
    {
        Spider spider = EnterGreenhouse();
        var log = new List<string>();
        Action<LogType, string> listen = (type, text) => log.Add(text);
        // The listener collects every log line. The finally block detaches it, so a failing assert
        // does not leave it listening in later tests.
        EngineHost.LogWritten += listen;
        try
        {
            Steer(() => LevelTopDown.Crack.center, () => spider.IsDead(), 600);
            Assert.True(spider.IsDead());
            Assert.Equal(Spider.DamageType.FALLING, spider.DeathType);
            Assert.Contains(log, text => text.EndsWith("SpiderDeath:Greenhouse:FALLING"));
            Assert.True(Metrics.Singleton.GetSessionStatData_Bool("DIED_FALLING"));
            // The dead spider is destroyed, so this waits up to 1200 frames for it to disappear
            // and for play to resume.
            Assert.True(GameRun.RunUntil(() => spider == null && HUDManager.Singleton.IsInStandardPlayMode(), 1200));
        }
        finally
        {
            EngineHost.LogWritten -= listen;
        }
        Spider again = GameObject.FindWithTag("Spider").GetComponent<Spider>();
        // The restarted level puts a new spider exactly at the start point.
        Assert.Equal(LevelTopDown.SpiderStart, again.Position2);
    }

    [Fact]
    public void TheAntsCrawlAboutAndTheRunnerRunsFromTheSpiderAlongTheInsectPathsThenCrawlsOn()
    {
        Spider spider = EnterGreenhouse();
        Insect runner = Insect("Runner");
        Vector2 before = runner.Position2;
        EngineHost.RunFrames(180);
        Assert.NotEqual(before, runner.Position2);
        Assert.Equal(typeof(InsectBehavior_TopDownCrawl), Behavior(runner));

        // Steering stops as soon as the spider is within 240 units of the runner.
        Steer(spider, () => runner.Position2, 240f);
        Assert.Equal(typeof(InsectBehavior_TopDownFlee), Behavior(runner));
        Vector2 fled_from = runner.Position2;
        Assert.True(GameRun.RunUntil(() => Behavior(runner) == typeof(InsectBehavior_TopDownCrawl), 600));
        Assert.True((runner.Position2 - fled_from).magnitude > 150f);
        TSGraph paths = GameObject.Find("InsectPaths").GetComponent<TSGraph>();
        // When it settles, the runner is within 60 units of a node of the InsectPaths graph.
        Assert.Contains(paths.GetAllNodes(), node => (node.GetPosition2D() - runner.Position2).magnitude < 60f);
    }

    [Fact]
    public void TouchedTheMarshflyTakesOffFliesToAFarPlaceLandsAndCrawlsOn()
    {
        Spider spider = EnterGreenhouse();
        Insect fly = Insect("Marshfly");
        Steer(() => fly.Position2, () => Behavior(fly) == typeof(InsectBehavior_TopDownFlyAway), 600);
        Assert.Equal(typeof(InsectBehavior_TopDownFlyAway), Behavior(fly));
        Vector2 takeoff = fly.Position2;
        // A ZOffset of -50 or lower within 60 frames shows that the fly has lifted off.
        Assert.True(GameRun.RunUntil(() => fly.ZOffset <= -50f, 60));

        Assert.True(GameRun.RunUntil(() => Behavior(fly) == typeof(InsectBehavior_TopDownCrawl), 600));
        Assert.Equal(fly.DefaultZOffset, fly.ZOffset, 3);
        Assert.True((fly.Position2 - takeoff).magnitude > 250f);
    }

    [Fact]
    public void RunIntoThePacerAgainstTheWallTheSpiderSquishesAndEatsIt()
    {
        Spider spider = EnterGreenhouse();
        Insect pacer = Insect("Pacer");
        // The spider first moves 150 units off the pacer, then runs straight at it, with up to 60
        // frames to squish it.
        Steer(spider, pacer.Position2 + new Vector2(0f, 150f), 5f);
        Steer(() => pacer.Position2, () => pacer == null, 60);
        Assert.True(pacer == null);
        Assert.Equal(22, spider.RemainingSilkThreads);
        Assert.Equal("100", Score());
    }

    // Rules and branches the jobs rest on.

    [Fact]
    public void AKnockedBackSpiderIsNotHurtAgainAndOneStandingStillIsPushedAwayFromTheBiter()
    {
        Spider spider = EnterGreenhouse();
        Insect fire_ant = Insect("FireAnt");
        // A zero direction leaves the knockback to be worked out from where the spider and the
        // biter stand.
        spider.TakeDamageFromInsect(fire_ant, Vector2.zero);
        Assert.Equal(typeof(SpiderBehavior_TopDownKnockback), Behavior(spider));
        Vector2 away = (spider.Position2 - fire_ant.Position2).normalized;
        Vector2 before = spider.Position2;
        EngineHost.RunFrames(5);
        // A dot product above 0.9 of the length keeps the movement within about 26 degrees of
        // straight away from the ant.
        Assert.True(Vector2.Dot(spider.Position2 - before, away) > 0.9f * (spider.Position2 - before).magnitude);

        // A bite during the knockback costs nothing: the count still shows a single bite.
        spider.TakeDamageFromInsect(fire_ant, Vector2.zero);
        Assert.Equal(20 - LevelTopDown.FireAntBite, spider.RemainingSilkThreads);
        EngineHost.RunFrames(60);
        spider.TakeDamageFromInsect(fire_ant, Vector2.right);
        // Sixty frames later the knockback is over, so a second bite costs silk again: 20 less two
        // bites.
        Assert.Equal(20 - 2 * LevelTopDown.FireAntBite, spider.RemainingSilkThreads);
    }

    [Fact]
    public void AJumpEndsAtAWallHitHeadOnAndAnInsectLetGoInTheOpenSurvives()
    {
        Spider spider = EnterGreenhouse();
        Steer(spider, new Vector2(LevelScenes.RoomWidth - 60f, 200f), 4f);
        JumpRight();
        Assert.True(GameRun.RunUntil(() => !spider.IsTopDownJumping, 10));
        // The jump stops one unit inside the right wall, measured from the spider's centre.
        Assert.Equal(LevelScenes.RoomWidth - spider.Radius - 1f, spider.Position2.x, 1f);

        Insect ant = Insect("Ant");
        Steer(spider, () => new Vector2(LevelTopDown.AntPost.x - 130f, ant.Position2.y), 4f);
        // Starting 130 units left of the post and jumping at the slow air speed, the spider
        // tackles the ant but releases it before any wall.
        spider.InitTopDownJump(Vector2.right * GameEngine.Singleton.DiscreteAirSpeedSlow);
        Assert.True(GameRun.RunUntil(() => Behavior(ant) == typeof(InsectBehavior_TopDownTackled), 60));
        Assert.True(GameRun.RunUntil(() => !spider.IsTopDownJumping, 60));
        Assert.Equal(typeof(InsectBehavior_TopDownCrawl), Behavior(ant));
        // The ant walks away alive, so the spider gains no silk and stays at 20.
        Assert.Equal(20, spider.RemainingSilkThreads);
    }

    [Fact]
    public void WithoutSilkATapLaysNoThreadAndAJumpingSpiderPassesOverTheCrack()
    {
        Spider spider = EnterGreenhouse();
        // All 20 silk is taken away, so a tap has nothing left to anchor a thread with.
        spider.RemoveSilkThreadResource(20, false);
        TapOn(spider);
        Assert.False(spider.IsAnchored);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SilkThread>());

        Rect crack = LevelTopDown.Crack;
        Steer(spider, new Vector2(crack.xMin - 60f, crack.center.y), 2f);
        // This confirms the spider starts at least 30 units short of the crack, so only the jump
        // can carry it across.
        Assert.True(spider.Position2.x < crack.xMin - 30f);
        JumpRight();
        Assert.True(GameRun.RunUntil(() => !spider.IsTopDownJumping, 60));
        EngineHost.RunFrames(5);
        Assert.False(spider.IsDead());
        // It lands more than 24 units past the crack's far edge and is still alive.
        Assert.True(spider.Position2.x > crack.xMax + 24f);
    }

    [Fact]
    public void TheMarshflyRestsFiveSecondsAfterItLandsBeforeATouchSendsItOffAgain()
    {
        Spider spider = EnterGreenhouse();
        Insect fly = Insect("Marshfly");
        InsectBehavior_TopDownFlyAway fly_away = fly.GetComponent<InsectBehavior_TopDownFlyAway>();
        // Enabling the fly-away component directly makes the fly take off and land without the
        // spider having to touch it.
        fly_away.enabled = true;
        Assert.True(GameRun.RunUntil(() => Behavior(fly) == typeof(InsectBehavior_TopDownCrawl), 600));

        // A touch straight after landing leaves the fly crawling.
        fly.SendMessage("OnTriggerEnter2D", spider.GetComponent<Collider2D>());
        Assert.Equal(typeof(InsectBehavior_TopDownCrawl), Behavior(fly));
        // After 310 more frames, the same touch sends the fly off again.
        EngineHost.RunFrames(310);
        fly.SendMessage("OnTriggerEnter2D", spider.GetComponent<Collider2D>());
        Assert.Equal(typeof(InsectBehavior_TopDownFlyAway), Behavior(fly));
    }
}
