using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The insect jobs, in the insect house (player/Scenes/LevelInsects.cs), reached from a trained save's world map.
public class InsectTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // The pantry's three threads, as player/examples/insects.txt spins them: they close a web around the gnat.
    static readonly string[] SpinWeb =
    {
        "touch 348 83", "wait 3", "release", "wait 20", "touch 598 710", "wait 3", "release", "wait 90",
        "touch 682 10", "wait 3", "release", "wait 90",
        "touch 640 83", "wait 3", "release", "wait 20", "touch 362 710", "wait 3", "release", "wait 90",
        "touch 43 10", "wait 3", "release", "wait 90",
        "touch 83 360", "wait 3", "release", "wait 20", "touch 1270 376", "wait 3", "release",
    };

    // A jump onto the web, then a crawl over the gnat's corner of it.
    static readonly string[] CrawlToGnat = { "touch 28 400", "wait 3", "release", "wait 30", "touch 451 400", "wait 60", "release" };

    // A touch held left of the spider walks it into the pantry's teleport, which leaves it in the yard's left corner.
    static readonly string[] ToYard = { "touch 10 83", "wait 45", "release", "wait 30" };

    // From the yard's left corner, a touch held right walks the spider into the lawn and to its lower right corner,
    // one held up into the teleport to the porch.
    static readonly string[] ToPorch =
    {
        "touch 1270 83", "wait 300", "release", "wait 30", "touch 1270 600", "wait 36", "release", "wait 60",
    };

    // The porch's first web, as player/examples/insects.txt spins it: three threads between the step and the shelf.
    static readonly string[] PorchWeb =
    {
        "touch 502 661", "wait 3", "release", "wait 60", "touch 1270 360", "wait 23", "release", "wait 30",
        "touch 470 360", "wait 3", "release", "wait 20", "touch 710 590", "wait 3", "release", "wait 60",
        "touch 10 360", "wait 46", "release", "wait 30", "touch 483 360", "wait 3", "release", "wait 20",
        "touch 814 130", "wait 3", "release", "wait 60", "touch 362 360", "wait 28", "release", "wait 30",
        "touch 693 360", "wait 3", "release", "wait 20", "touch 692 590", "wait 3", "release", "wait 60",
    };

    // Then four threads around both planks, the last across the bottom.
    static readonly string[] PorchLoop =
    {
        "touch 883 444", "wait 40", "release", "wait 30", "touch 983 10", "wait 3", "release", "wait 60",
        "touch 1040 83", "wait 3", "release", "wait 20", "touch 1040 710", "wait 3", "release", "wait 60",
        "touch 1266 582", "wait 3", "release", "wait 40", "touch 1183 566", "wait 3", "release", "wait 20",
        "touch 292 710", "wait 3", "release", "wait 60", "touch 279 710", "wait 3", "release", "wait 40",
        "touch 319 637", "wait 3", "release", "wait 20", "touch 305 10", "wait 3", "release", "wait 60",
        "touch 1266 451", "wait 3", "release", "wait 60", "touch 1183 310", "wait 3", "release", "wait 20",
        "touch 14 470", "wait 3", "release", "wait 90",
    };

    // A returning, trained player: the map's button loads the insect house; with bPlay, until the HUD is up.
    void EnterHouse(bool bPlay = true, Action beforeLoad = null)
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
        beforeLoad?.Invoke();
        Assert.True(Program.Click("Button_InsectHouse"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == LevelInsects.Name));
        Assert.True(!bPlay || GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
    }

    // A tap toward the world point, where the screen shows it or on the screen's edge on the way to it: away from
    // the spider it jumps there, anchored it spins a thread.
    static void TapToward(Vector2 point)
    {
        Vector2 from = Camera.main.WorldToScreenPoint(Spider().transform.position);
        Vector2 to = Camera.main.WorldToScreenPoint(point);
        Vector2 d = to - from;
        float t = 1f;
        t = Mathf.Min(t, d.x > 0f ? (Screen.width - 10f - from.x) / d.x : d.x < 0f ? (10f - from.x) / d.x : 1f);
        t = Mathf.Min(t, d.y > 0f ? (Screen.height - 10f - from.y) / d.y : d.y < 0f ? (10f - from.y) / d.y : 1f);
        Vector2 tap = from + d * t;
        Play(string.Format("touch {0} {1}", Mathf.Round(tap.x), Mathf.Round(tap.y)), "wait 3", "release");
    }

    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    // The insect of that kind in the pen that starts at x: the pantry at 0, the yard at 500, the shelf at 1100, the
    // cellar at 1800 (their insects lie within 500 of it), the attic at 2500 (within 800), the lawn at 4000, the porch
    // at 5000.
    static Insect Find(string type_id, float x)
    {
        float width = x < 2500f ? 500f : 800f;
        return Insects().First(i => i.insect_type_id == type_id && i.Position2.x >= x && i.Position2.x < x + width);
    }

    static Insect[] Insects()
    {
        return UnityEngine.Object.FindObjectsOfType<Insect>();
    }

    static Insect Nearest(string type_id, Vector2 point)
    {
        return Insects().Where(i => i.insect_type_id == type_id).OrderBy(i => (i.Position2 - point).sqrMagnitude).First();
    }

    // The orbit behaviour of the moth that circles the named object.
    static InsectBehavior_Orbit Orbiting(string name)
    {
        return Insects().Select(i => i.GetComponent<InsectBehavior_Orbit>()).First(o => o && o.orbit_object && o.orbit_object.name == name);
    }

    static Spider Spider()
    {
        return GameObject.FindWithTag("Spider").GetComponent<Spider>();
    }

    static GameMode Mode()
    {
        return GameEngine.Singleton.CurrentLevelData.CurrentGameMode;
    }

    static bool Is<T>(Insect insect)
    {
        return insect.GetCurrentBehavior() is T;
    }

    // Runs the frames and returns, for each insect, the behaviours it ran, in order, without repeats.
    static List<string>[] Track(int frames, params Insect[] insects)
    {
        var runs = insects.Select(i => new List<string>()).ToArray();
        for (int f = 0; f <= frames; f++)
        {
            for (int i = 0; i < insects.Length; i++)
            {
                AbstractBehavior current = insects[i] ? insects[i].GetCurrentBehavior() : null;
                string name = current ? current.GetType().Name.Replace("InsectBehavior_", "") : "-";
                if (runs[i].Count == 0 || runs[i][runs[i].Count - 1] != name)
                {
                    runs[i].Add(name);
                }
            }
            EngineHost.Step();
        }
        return runs;
    }

    // Behaviours: each insect starts the behaviour its prefab ends with and hands over as the level sets it up.
    [Fact]
    public void TheInsectsRunTheirBehavioursAndHandOver()
    {
        EnterHouse(false);
        Insect moth = Nearest("INSECT_MOTH", new Vector2(1200f, 330f));
        Insect cricket = Find("INSECT_CRICKET", 1800f);
        Insect firefly = Find("INSECT_FIREFLY", 2500f);
        Assert.True(GameRun.RunUntil(() => moth.GetCurrentBehavior(), 2));
        InsectLandingPoint first = moth.CurrentLandingPoint;

        List<string>[] runs = Track(180, cricket, firefly);
        Assert.Equal(new[] { "Perch", "Falling", "Crawl" }, runs[0]);
        Assert.True(cricket.Position2.y < 20f);
        Assert.Equal(new[] { "Timer", "Hover" }, runs[1]);

        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_FindLandingSpot>(moth), 120));
        InsectLandingPoint next = moth.CurrentLandingPoint;
        Assert.NotSame(first, next);
        Assert.Same(moth, next.Occupant);
        Assert.NotSame(moth, first.Occupant);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Perch>(moth), 600));
        Assert.Equal(next.transform.position.x, moth.Position2.x, 1);
        Assert.All(Insects(), i => Assert.Equal(i.insect_type_id, i.InsectType.name_string_id));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Caught: the web closed around the gnat takes its one health point and traps it; a second later it is edible.
    [Fact]
    public void AWebClosedAroundTheGnatTrapsItAndASecondLaterItIsEdible()
    {
        EnterHouse();
        Insect gnat = Find("INSECT_GNAT", 0f);
        Play(SpinWeb);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Trapped>(gnat), 120));

        SpiderWeb web = SpiderWebContainer.Singleton.GetAllSpiderWebs().Single();
        Assert.Same(web, gnat.CurrentSpiderWeb);
        Assert.Equal(0, gnat.m_Health);
        Assert.DoesNotContain(gnat, GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects());
        EngineHost.RunFrames(61);
        Assert.Contains(gnat, GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Eaten: crawling over the trapped gnat and marsh fly eats them for their silk, the first with the web
    // multiplier at 1 and the second at 2; the gnat speeds the spider up, its first eating is announced and
    // counted, it unlocks its achievement, and it lights the lamp a moth then orbits.
    [Fact]
    public void EatingTrappedInsectsGivesSilkAndScoresWithTheRisingWebMultiplier()
    {
        EnterHouse();
        Insect gnat = Find("INSECT_GNAT", 0f);
        Insect marshfly = Find("INSECT_MARSHFLY", 0f);
        InsectBehavior_Orbit lamp_orbit = Orbiting("Lamp");
        Play(SpinWeb);
        Assert.True(GameRun.RunUntil(() => GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects().Contains(marshfly), 400));
        Spider spider = Spider();
        int silk = spider.RemainingSilkThreads;
        int score = Mode().m_CurrentScore_P1;

        Play(CrawlToGnat);

        Assert.True(gnat == null && marshfly == null);
        Assert.Equal(silk + 4, spider.RemainingSilkThreads);
        Assert.Equal(score + 100 + 200, Mode().m_CurrentScore_P1);
        Assert.Equal(3, Mode().GetCurrentWebMultiplier(spider));
        Assert.True(spider.IsSpeedPowerUpActive());
        Assert.Equal(1, Metrics.GetNumInsectsEatenByType(InsectLibrary.Singleton.GetInsectTypeByID("INSECT_GNAT")));
        Assert.Contains("achievement_first_gnat", BrasaVik.AchievementsManager.Singleton.DebugPrint());
        Assert.True(lamp_orbit.orbit_object.activeSelf);
        Assert.True(GameRun.RunUntil(() => lamp_orbit.enabled, 2));
        tk2dTextMesh banner = GameObject.Find("AchievementTitle").GetComponent<tk2dTextMesh>();
        tk2dTextMesh name = GameObject.Find("AchievementText").GetComponent<tk2dTextMesh>();
        var shown = new HashSet<string>();
        Assert.True(GameRun.RunUntil(() =>
        {
            shown.Add(banner.text + ": " + name.text);
            return shown.Contains("Achievement unlocked: First Gnat") && shown.Contains("New insect discovered: Marsh Fly");
        }, 900));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Tackled: a jump into the dragonfly carries it ahead until it meets an edge; the first tackle stuns it, the
    // second is its last: it is eaten, scored with the tackle multiplier, which then rises.
    [Fact]
    public void AJumpIntoTheDragonflyTacklesItIntoAnEdgeFirstStunningItThenEatingIt()
    {
        EnterHouse();
        Play(ToYard);
        Insect dragonfly = Find("INSECT_DRAGONFLY", 500f);
        TapToward(dragonfly.Position2);

        List<string> run = Track(300, dragonfly)[0];
        Assert.Equal(new[] { "Jitter", "Tackled", "Stunned", "Jitter" }, run);
        Spider spider = Spider();
        Assert.Equal(1, Mode().GetCurrentTackleMultiplier(spider));

        TapToward(dragonfly.Position2 + Vector2.up * 200f);
        Assert.True(GameRun.RunUntil(() => dragonfly == null, 60));
        Assert.Equal(100, Mode().m_CurrentScore_P1);
        Assert.Equal(2, Mode().GetCurrentTackleMultiplier(spider));
        Assert.Equal(1, Mode().GetCurrentWebMultiplier(spider));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Spawning: the spider's touch shows the nest's spawner, which sends three hornets out along the exit path,
    // where each dies at its end; then the nest fades out.
    [Fact]
    public void TouchingTheNestSpawnsItsHornetsWhichFlyTheirPathOutAndDie()
    {
        EnterHouse();
        Play(ToYard);
        HornetNest nest = UnityEngine.Object.FindObjectOfType<HornetNest>();
        InsectSpawner spawner = nest.GetComponentInChildren<InsectSpawner>(true);
        Play("touch 1222 710", "wait 3", "release", "wait 30");

        Assert.True(spawner.gameObject.activeSelf);
        Insect[] hornets = Insects().Where(h => h.bSpawned).ToArray();
        Assert.NotEmpty(hornets);
        Assert.All(hornets, h => Assert.True(h is Hornet && Is<InsectBehavior_FollowPath>(h)));
        Assert.True(GameRun.RunUntil(() => spawner.IsDone() && !Insects().Any(h => h.bSpawned), 600));
        Assert.True(GameRun.RunUntil(() => nest.GetComponentInChildren<SkeletonAnimation>().skeleton.A == 0f, 120));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The cluster fly breaks out of the weak web half a second after it is caught: it hovers off, its health back,
    // never edible, and the web does not take it again while its immunity lasts.
    [Fact]
    public void AnInsectThatBreaksOutOfAWeakWebFliesOffImmuneToIt()
    {
        EnterHouse();
        Insect clusterfly = Find("INSECT_CLUSTERFLY", 0f);
        Play(SpinWeb);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Trapped>(clusterfly), 120));
        Assert.False(clusterfly.CurrentSpiderWeb.StrongWeb);

        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Hover>(clusterfly), 120));
        EngineHost.Step();
        Assert.Null(clusterfly.CurrentSpiderWeb);
        Assert.Equal(1, clusterfly.m_Health);
        Assert.True(clusterfly.ImmuneToWeb);
        Assert.DoesNotContain(clusterfly, GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects());
        Assert.Single(SpiderWebContainer.Singleton.GetAllSpiderWebs());
        Assert.False(GameRun.RunUntil(() => Is<InsectBehavior_Trapped>(clusterfly), 60));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The marsh fly, which has two health points, notices the edible gnat, flies to it and is caught on the second
    // hit of the web.
    [Fact]
    public void AFlyApproachesAStuckInsectAndTwoHitsOfTheWebCatchIt()
    {
        EnterHouse();
        Insect marshfly = Find("INSECT_MARSHFLY", 0f);
        Play(SpinWeb);
        var health = new List<int>();
        Assert.True(GameRun.RunUntil(() =>
        {
            if (health.Count == 0 || health[health.Count - 1] != marshfly.m_Health)
            {
                health.Add(marshfly.m_Health);
            }
            return Is<InsectBehavior_Trapped>(marshfly);
        }, 400));
        Assert.Equal(new[] { 2, 1, 0 }, health);
        Assert.Same(typeof(InsectBehavior_ApproachStuckInsect), marshfly.GetPreviousBehavior().GetType());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Attack: five seconds after the spider came into the yard, the hornet on its left winds up under its warning
    // sign, lunges at it and stings it, which costs silk, then flies straight back and hovers again, never vulnerable.
    [Fact]
    public void TheHornetWindsUpStingsTheSpiderForSilkAndFliesBack()
    {
        EnterHouse();
        Play(ToYard);
        Insect hornet = Find("INSECT_HORNET_ANGRY", 500f);
        InsectBehavior_Attack attack = hornet.GetComponent<InsectBehavior_Attack>();
        Vector2 home = hornet.Position2;
        int silk = Spider().RemainingSilkThreads;
        TapToward(new Vector2(1000f, 40f));

        Assert.True(GameRun.RunUntil(() => attack.enabled, 400));
        Assert.True(Spider().GetTimeOnCurrentGamePlane() >= 5f);
        Assert.True(attack.pre_attack_feedback.activeSelf);
        Assert.True(GameRun.RunUntil(() => Spider().RemainingSilkThreads < silk, 120));
        Assert.Equal(silk - LevelInsects.StingSilk, Spider().RemainingSilkThreads);
        Assert.True((hornet.Position2 - home).magnitude > 30f);
        Assert.False(attack.pre_attack_feedback.activeSelf);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Hover>(hornet), 400));
        Assert.True((hornet.Position2 - home).magnitude < 20f);
        Assert.False(attack.vulnerable_feedback.activeSelf);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Dodge: the gnat high in the yard flies off when the spider jumps up close, then hovers again.
    [Fact]
    public void AGnatDodgesTheSpiderJumpingCloseAndHoversAgain()
    {
        EnterHouse();
        Play(ToYard);
        Insect gnat = Find("INSECT_GNAT", 500f);
        Vector2 start = gnat.Position2;
        TapToward(start);

        Assert.Equal(new[] { "Hover", "Dodge", "Hover" }, Track(120, gnat)[0].Take(3));
        Assert.True((gnat.Position2 - start).magnitude > 50f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Specials: the spider's touch on the fruit turns its attractor on five seconds later, and the moth it draws
    // leaves its perch to orbit it.
    [Fact]
    public void TouchingTheFruitTurnsItsAttractorOnAndAMothOrbitsIt()
    {
        EnterHouse();
        InsectBehavior_Orbit orbit = Orbiting("Attractor");
        TapToward(UnityEngine.Object.FindObjectOfType<Fruit>().transform.position);
        EngineHost.RunFrames(60);
        Assert.False(orbit.orbit_object.activeSelf);

        Assert.True(GameRun.RunUntil(() => orbit.orbit_object.activeSelf, 300));
        Assert.True(GameRun.RunUntil(() => orbit.enabled, 2));
        Insect moth = orbit.GetInsect();
        EngineHost.RunFrames(180);
        Assert.True((moth.Position2 - (Vector2)orbit.orbit_object.transform.position).magnitude < 160f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The attic's far hoverer, more than 150 from home at its ten-second check, flies home along the navigation
    // graph and hovers there again.
    [Fact]
    public void AHovererFarFromHomeFliesBackAlongTheNavigationGraph()
    {
        EnterHouse(false);
        Insect gnat = Find("INSECT_GNAT", 2500f);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Dodge>(gnat), 700));
        Assert.True((gnat.HomeLocation - gnat.Position2).magnitude > 150f);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Hover>(gnat), 600));
        Assert.True((gnat.HomeLocation - gnat.Position2).magnitude < 30f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The ladybug hovers by force: its body is dynamic and solid, and the pushes take it both ways.
    [Fact]
    public void AHovererByForceMovesItsBodyBothWays()
    {
        EnterHouse(false);
        Insect ladybug = Find("INSECT_LADYBUG", 2500f);
        var xs = new List<float>();
        for (int f = 0; f < 180; f++)
        {
            EngineHost.Step();
            xs.Add(ladybug.Position2.x);
        }
        Rigidbody2D body = ladybug.GetComponent<Rigidbody2D>();
        Assert.False(body.isKinematic);
        Assert.False(ladybug.GetComponent<Collider2D>().isTrigger);
        Assert.Contains(xs.Zip(xs.Skip(1), (a, b) => b - a), d => d > 0.5f);
        Assert.Contains(xs.Zip(xs.Skip(1), (a, b) => b - a), d => d < -0.5f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The mosquito's switch starts the behaviour set for the conditions the level is played in.
    [Fact]
    public void TheConditionsPickTheBehaviourASwitchStarts()
    {
        EnterHouse(false);
        Insect mosquito = Find("INSECT_MOSQUITO", 2500f);
        InsectBehavior_SwitchOnConditions choice = mosquito.GetComponent<InsectBehavior_SwitchOnConditions>();
        GameConditions conditions = GameEngine.Singleton.GetComponent<GameConditions>();
        EngineHost.RunFrames(2);

        bool day = conditions.CurrentTime == Condition_Time.DAY;
        bool clear = conditions.CurrentWeather == Condition_Weather.CLEAR;
        AbstractBehavior expected = day ? (clear ? choice.Behavior_ClearDay : choice.Behavior_RainyDay)
            : (clear ? choice.Behavior_ClearNight : choice.Behavior_RainyNight);
        Assert.Same(expected, mosquito.GetCurrentBehavior());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The attic's dragonfly, which starts on the first node of its patrol loop, flies the loop node after node.
    [Fact]
    public void APatrollerFliesItsLoopNodeAfterNode()
    {
        EnterHouse(false);
        Insect dragonfly = Nearest("INSECT_DRAGONFLY", new Vector2(2850f, 100f));
        InsectPatrolPath patrol = dragonfly.GetComponent<InsectPatrolPath>();
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_FollowPath>(dragonfly), 2));
        var targets = new List<Vector2> { patrol.GetCurrentPathNodeLoc() };
        Assert.True(GameRun.RunUntil(() =>
        {
            if (targets[targets.Count - 1] != patrol.GetCurrentPathNodeLoc())
            {
                Assert.True((dragonfly.Position2 - targets[targets.Count - 1]).magnitude < 30f);
                targets.Add(patrol.GetCurrentPathNodeLoc());
            }
            return targets.Count == 6;
        }, 1200));
        Vector2[] loop = { new Vector2(2850f, 100f), new Vector2(3000f, 100f), new Vector2(3000f, 250f), new Vector2(2850f, 250f) };
        Assert.Equal(new[] { loop[1], loop[2], loop[3], loop[0], loop[1], loop[2] }, targets);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The marsh fly in the attic wanders between navigation nodes of the wander zone it starts in, never leaving it.
    [Fact]
    public void AWandererStaysInItsWanderZone()
    {
        EnterHouse(false);
        Insect marshfly = Find("INSECT_MARSHFLY", 2500f);
        InsectWanderZone zone = UnityEngine.Object.FindObjectOfType<InsectWanderZone>();
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Wander>(marshfly), 2));
        Assert.Equal(new[] { zone }, marshfly.ValidWanderZones);
        for (int f = 0; f < 900; f++)
        {
            EngineHost.Step();
            Assert.True(zone.Contains(marshfly.Position2));
        }
        Assert.True((marshfly.Position2 - zone.GetCenter()).magnitude > 1f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Stasis: the moth and the dragonfly inside stasis volumes stay frozen, with no behaviour, until the spider eats
    // the gnat, which lights the lamp, which lets the volumes go: the moth flies to the lamp, then looks for a landing
    // spot and perches; the dragonfly flies to its first patrol point, speeding up at its flight acceleration.
    [Fact]
    public void EatingTheGnatLightsTheLampWhichLetsTheStasisVolumesGo()
    {
        EnterHouse();
        Insect moth = Nearest("INSECT_MOTH", new Vector2(1600f, 240f));
        Insect dragonfly = Nearest("INSECT_DRAGONFLY", new Vector2(3200f, 250f));
        Vector2 moth_at = moth.Position2;
        Vector2 dragonfly_at = dragonfly.Position2;
        Play(SpinWeb);
        Assert.True(GameRun.RunUntil(() => GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects().Any(i => i.insect_type_id == "INSECT_GNAT"), 240));
        Assert.True(moth.IsInStasis() && dragonfly.IsInStasis());
        Assert.Null(moth.GetCurrentBehavior());
        Assert.Equal(moth_at, moth.Position2);
        Assert.Equal(dragonfly_at, dragonfly.Position2);

        Play(CrawlToGnat);
        Assert.False(moth.IsInStasis() || dragonfly.IsInStasis());
        Assert.True(Is<InsectBehavior_FlyToPointPostStasis>(moth));
        Vector2 lamp = GameObject.Find("Lamp").transform.position;
        Assert.True(GameRun.RunUntil(() => (moth.Position2 - lamp).magnitude < 30f, 600));
        Assert.True(Is<InsectBehavior_FollowPath>(dragonfly));
        Assert.True((dragonfly.Position2 - dragonfly_at).magnitude > 120f);
        Assert.True(GameRun.RunUntil(() => Is<InsectBehavior_Perch>(moth), 900));
        Assert.Same(moth, moth.CurrentLandingPoint.Occupant);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The inchworm hangs from the cellar's ceiling on a soft-body thread from its tail; the ant by the exit point
    // burrows into it, fades out and is gone.
    [Fact]
    public void TheInchwormHangsOnItsThreadAndTheAntByTheExitBurrows()
    {
        EnterHouse(false);
        Inchworm worm = UnityEngine.Object.FindObjectOfType<Inchworm>();
        Insect ant = Nearest("INSECT_ANT", new Vector2(2150f, 0f));
        EngineHost.RunFrames(2);
        Assert.Equal(new Vector3(worm.TailPosition.x, LevelInsects.PenHeight, 0f), worm.ThreadCeilingAnchorPoint.Position);
        Assert.True(worm.ThreadCeilingAnchorPoint.FixedPosition);
        Assert.False(worm.TailAnchorPoint.FixedPosition);

        Assert.True(GameRun.RunUntil(() => !ant.gameObject.activeSelf, 1800));
        Assert.True(ant.Position2.x > 2200f);
        Assert.Equal(0f, ant.Skeleton.skeleton.A);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Top-down: past the yard's right corner the lawn is seen from above; the spider lays a thread across it (a tap
    // on it anchors, a held touch walks, a tap finishes), and the ant crawling about is held to its stuck speed while
    // it is on the thread.
    [Fact]
    public void ATopDownAntCrossingAThreadIsSlowedDown()
    {
        EnterHouse();
        Play(ToYard);
        TapToward(new Vector2(1000f, 40f));
        Play("wait 60", "touch 1270 83", "wait 90", "release", "wait 30");
        Assert.True(Spider().IsTopDown());
        TapToward(Spider().Position2);
        Play("wait 20", "touch 1270 670", "wait 120", "release");
        TapToward(Spider().Position2);
        EngineHost.RunFrames(20);
        EdgeCollider2D thread = SilkThreadContainer.Singleton.GetAllSilkThreads().Single().GetComponent<EdgeCollider2D>();
        Insect ant = Find("INSECT_ANT", 4000f);
        InsectBehavior_TopDownCrawl crawl = ant.GetComponent<InsectBehavior_TopDownCrawl>();

        // Frames on the thread, away from the walls that push the ant back, after the first one there (the first
        // contact sends its enter message, no stay).
        var steps = new List<float>();
        int on_thread = 0;
        Rect inside = new Rect(4040f, 40f, 420f, 320f);
        Assert.True(GameRun.RunUntil(() =>
        {
            Vector2 from = ant.Position2;
            EngineHost.Step();
            on_thread = OnLine(thread.points, ant.Position2) && inside.Contains(ant.Position2) ? on_thread + 1 : 0;
            if (on_thread >= 3)
            {
                steps.Add((ant.Position2 - from).magnitude * 60f);
            }
            return steps.Count >= 30;
        }, 3600));
        // A frame with no physics step (they run at 50 a second) has no stay message: the ant speeds up by a step or
        // two of its acceleration, then is held back again.
        Assert.All(steps, speed => Assert.True(speed <= crawl.stuck_movespeed + 2f * crawl.crawl_acceleration * Time.deltaTime + 0.01f));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Strong web: in the porch, a loop of threads closed around the first web replaces it with a strong one, which
    // the HUD announces; the snakefly, immune to weak webs, flies on in the first web and is caught by the strong one.
    [Fact]
    public void ALoopAroundAWebMakesAStrongWebThatCatchesAnInsectImmuneToWeakWebs()
    {
        var shown = new List<string>();
        Action<tk2dTextMesh> show = mesh => shown.Add(mesh.text);
        tk2dTextMesh.TextChanged += show;
        try
        {
            EnterHouse();
            Play(ToYard);
            Play(ToPorch);
            Play(PorchWeb);
            Insect snakefly = Find("INSECT_SNAKEFLY", 5000f);
            SpiderWeb first = SpiderWebContainer.Singleton.GetAllSpiderWebs().Single();
            Assert.True(first.Poly.Contains(snakefly.Position2));
            Assert.False(first.StrongWeb);
            Assert.True(Is<InsectBehavior_Hover>(snakefly));

            Play(PorchLoop);
            SpiderWeb strong = SpiderWebContainer.Singleton.GetAllSpiderWebs().Single();
            Assert.True(strong.StrongWeb);
            Assert.NotSame(first, strong);
            Assert.True(Is<InsectBehavior_Trapped>(snakefly));
            Assert.Same(strong, snakefly.CurrentSpiderWeb);
            Assert.Contains("Strong web!", shown);
        }
        finally
        {
            tk2dTextMesh.TextChanged -= show;
        }
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Whether the point lies within the ant's radius of the polyline.
    static bool OnLine(Vector2[] points, Vector2 point)
    {
        for (int i = 1; i < points.Length; i++)
        {
            Vector2 a = points[i - 1];
            Vector2 ab = points[i] - a;
            float t = Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude);
            if ((a + ab * t - point).magnitude < 10f)
            {
                return true;
            }
        }
        return false;
    }
}
