using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The level's rules and the HUD, in the larder (player/Scenes/LevelRules.cs): a returning player's map button loads it;
// a touch held right of the spider walks it along the row of ants, which it devours, and on into the exit portal.
public class RulesTests : IDisposable
{
    static readonly Vector2 Right = new Vector2(1200f, 300f);

    readonly string m_DataPath = GameRun.NewDataFolder();
    readonly List<string> m_Screen = new List<string>();

    public RulesTests()
    {
        tk2dTextMesh.TextChanged += OnScreen;
    }

    public void Dispose()
    {
        tk2dTextMesh.TextChanged -= OnScreen;
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    void OnScreen(tk2dTextMesh mesh)
    {
        m_Screen.Add(mesh.name + ": " + mesh.text);
    }

    // A returning player (a level played with a score) opens the world map and loads the larder of that kind; runs
    // until its HUD is up.
    void PlayLarder(string level)
    {
        if (!File.Exists(PreviewLabs.PlayerPrefs.FilePath))
        {
            ConditionsTests.MakeTrainedSave(m_DataPath);
        }
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
        EngineHost.RunFrames(2);
        m_Screen.Clear();
        Assert.True(Program.Click("Button_" + level));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == level && HUDManager.Singleton.IsInStandardPlayMode()));
    }

    // Walks the spider right until the condition holds, then lets go.
    static void WalkRightUntil(Func<bool> condition, int maxFrames = 1200)
    {
        Input.TouchDown(Right);
        Assert.True(GameRun.RunUntil(condition, maxFrames));
        Input.TouchRelease();
        EngineHost.RunFrames(2);
    }

    static GameMode Mode()
    {
        return GameEngine.Singleton.CurrentLevelData.CurrentGameMode;
    }

    static Spider Spider()
    {
        return GameEngine.Singleton.CurrentLevelData.AllSpiders[0];
    }

    static InGameHUDManager Hud()
    {
        return HUDManager.Singleton.InGameHUD;
    }

    static string Text(GameObject go)
    {
        return go.GetComponent<tk2dTextMesh>().text;
    }

    bool Shown(string line)
    {
        return m_Screen.Contains(line);
    }

    // Standard scoring: each ant devoured off a web scores 100 times the tackle multiplier, which each one raises; the
    // score reaches every rank of the larder, the stats and the session's rank stat follow, the day's conditions are
    // flagged as played (those of the hour), and ten seconds after the last ant the multiplier is back to 1.
    [Fact]
    public void InsectsScoreWithTheRisingTackleMultiplierWhichTimesOut()
    {
        PlayLarder(LevelRules.Name);
        GameMode mode = Mode();
        WalkRightUntil(() => mode.CurrentScore == 1000);

        Assert.Equal(5, mode.GetCurrentTackleMultiplier(Spider()));
        Assert.Equal("1000", Text(Hud().m_pScoreTextObject));
        Assert.True(Shown("InGameScoreV2Total: 400") && Shown("InGameScoreV2Multiplier: 4x"));
        Assert.Equal(SocietyRank.RANK_4_KNIGHT, mode.LevelRank);
        Assert.Equal(4, Metrics.Singleton.GetSessionStatData_Int("INSECT_ANT_EATEN"));
        Assert.Equal(4, Metrics.Singleton.GetSessionStatData_IntMax("highest_rank_reached_" + LevelRules.Name));
        Assert.Single(new[] { QuestFlag.PLAYED_CLEAR_DAY, QuestFlag.PLAYED_CLEAR_NIGHT, QuestFlag.PLAYED_RAINY_DAY, QuestFlag.PLAYED_RAINY_NIGHT }
            .Where(QuestFlags.Unlocked));

        Assert.True(GameRun.RunUntil(() => mode.GetCurrentTackleMultiplier(Spider()) == 1, 660));
        Assert.False(Hud().m_P1MultiplierUI.TackleMultiplierTimerTextMesh.gameObject.activeSelf);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The frenzy scoring: the first ant devoured starts a frenzy of 10 seconds, each later one scores double and adds 3
    // seconds; the HUD counts it down and, when it runs out, tells so and drops the x2.
    [Fact]
    public void TheFrenzyDoublesTheInsectsEatenWhileItLastsThenEnds()
    {
        PlayLarder(LevelRules.Frenzy);
        GameMode mode = Mode();
        WalkRightUntil(() => mode.CurrentScore == 700);

        Assert.True(mode.IsFrenzyActive(Spider()));
        Assert.Equal("x2", Text(Hud().m_pScoreMultTextObject));
        Assert.True(Shown("P1ScoreMessage: Frenzy!"));
        Assert.StartsWith("FRENZY! 1", Text(Hud().m_pP1FrenzyTextObject));

        Assert.True(GameRun.RunUntil(() => !mode.IsFrenzyActive(Spider()), 1200));
        Assert.True(GameRun.RunUntil(() => Shown("P1ScoreMessage: Frenzy over"), 5));
        Assert.Equal("", Text(Hud().m_pScoreMultTextObject));
    }

    // Achievements: the knight rank unlocks its achievement, whose banner waits behind the level-clear banner queued
    // after it; the level's end saves it, and after a restart of the game reaching knight again shows no banner.
    [Fact]
    public void AnAchievementUnlocksOnceShowsItsBannerAndIsSaved()
    {
        PlayLarder(LevelRules.Name);
        WalkRightUntil(() => Mode().LevelRank == SocietyRank.RANK_4_KNIGHT);
        Assert.True(GameRun.RunUntil(() => Shown("AchievementText: Knighted"), 900));
        Assert.True(m_Screen.IndexOf("LevelClear: Level clear!") < m_Screen.IndexOf("AchievementTitle: Achievement unlocked"));
        WalkRightUntil(() => HUDManager.Singleton.IsInLevelCompleteMode());
        Assert.Contains("achievement_rank_knight", File.ReadAllText(Path.Combine(m_DataPath, "previewlabs-prefs.txt")));
        EngineHost.Quit();

        PlayLarder(LevelRules.Name);
        WalkRightUntil(() => Mode().LevelRank == SocietyRank.RANK_4_KNIGHT);
        EngineHost.RunFrames(900);
        Assert.False(Shown("AchievementTitle: Achievement unlocked"));
    }

    // The adventure rules: the hungry larder's spider starts without silk, so it is close to death and must feed; the
    // time it has left is told down to the last second, then it starves: the level starts again (uncleared).
    [Fact]
    public void ASpiderWithoutSilkIsToldItsTimeLeftThenStarvesAndTheLevelRestarts()
    {
        PlayLarder(LevelRules.Hungry);
        GameMode_Adventure mode = (GameMode_Adventure)Mode();
        Spider spider = Spider();
        Assert.Equal(0, spider.RemainingSilkThreads);
        Assert.True(mode.IsCloseToDeath());
        Assert.True(Hud().m_MustFeedSilkWarning.activeSelf);

        Assert.True(GameRun.RunUntil(() => spider.IsDead(), 3700));
        Assert.Equal(new[] { "60 seconds left!", "30 seconds left!", "15 seconds left!", "5", "4", "3", "2", "1" },
            m_Screen.Where(line => line.StartsWith("Message(Clone): ") && line != "Message(Clone): Out of silk!").Select(line => line.Substring(16)));
        Assert.True(GameRun.RunUntil(() => spider == null && HUDManager.Singleton.IsInStandardPlayMode(), 600));
        Assert.Equal(LevelRules.Hungry, Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Metrics.GetSessionStatFlag("level_clear"));
    }

    // Level clear and complete: the last ant devoured clears the level (its banner, its stat); the exit portal completes
    // it: the window shows the final score, the local board's record counts the ants eaten, the session keeps the
    // level's high score for the day's conditions and its best rank, and the level's end saves them: a new start
    // (without the quit's save) reads them back.
    [Fact]
    public void TheLastInsectClearsTheLevelAndThePortalCompletesItWithItsScoreAndRankSaved()
    {
        PlayLarder(LevelRules.Name);
        WalkRightUntil(() => Mode().CurrentScore == 1000);
        Assert.True(GameRun.RunUntil(() => Shown("LevelClear: Level clear!"), 600));
        Assert.True(Metrics.GetLevelStatFlag("level_clear"));
        WalkRightUntil(() => HUDManager.Singleton.IsInLevelCompleteMode());
        Assert.True(Program.Click("ReviewDoneButton"));
        Assert.True(Shown("FinalScoreText: 1000"));
        Assert.Equal(4, SaveManager.Singleton.GlobalData.LevelLocalHighScores[LevelRules.Name][0].num_bugs_eaten);
        int condition = GameEngine.Singleton.GetComponent<GameConditions>().ConditionIDIndex;

        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        SessionSaveData session = SaveManager.Singleton.CurrentSession;
        Assert.Equal(1000, session.HighScorePerLevel[LevelRules.Name][condition]);
        Assert.Equal(SocietyRank.RANK_4_KNIGHT, session.BestRankPerLevel[LevelRules.Name]);
        Assert.Equal(LevelRules.Name, session.LastLevelVisited);
    }

    // The HUD's states: hidden for the level's first 3 seconds, then the standard HUD with its silk and score labels; a
    // devoured ant brings the score popup, the +2 silk popup and the tackle badge with its countdown; the portal's level
    // complete puts the window in the labels' place; leaving goes through the loading screen, which drops the in-game
    // HUD, to the world map's state.
    [Fact]
    public void TheHudShowsAfterTheLevelStartFollowsPlayAndGivesWayToTheLevelCompleteWindowAndTheMap()
    {
        var states = new List<KeyValuePair<string, float>>();
        Action<LogType, string> log = (type, text) =>
        {
            int at = text.IndexOf("SetHUDState: ");
            if (at >= 0)
            {
                states.Add(new KeyValuePair<string, float>(text.Substring(at + 13), Time.time));
            }
        };
        EngineHost.LogWritten += log;
        try
        {
            PlayLarder(LevelRules.Name);
            Assert.Equal(new[] { "HUD_LoadingScreen", "HUD_InGame_Hidden_LevelStart", "HUD_InGame_Standard" }, states.Skip(states.Count - 3).Select(s => s.Key));
            Assert.Equal(3f, states[states.Count - 1].Value - states[states.Count - 2].Value, 1);
            Assert.Equal("20", Text(Hud().m_pSilkCountTextObject));
            Assert.Equal("0", Text(Hud().m_pScoreTextObject));

            WalkRightUntil(() => Mode().CurrentScore == 100);
            Assert.True(Shown("InGameScoreV2Total: 100"));
            Assert.True(GameRun.RunUntil(() => Shown("SilkCountDelta(Clone): +2"), 60));
            Assert.Equal("22", Text(Hud().m_pSilkCountTextObject));
            Assert.True(Hud().m_P1MultiplierUI.TackleMultiplierSprite.gameObject.activeSelf);
            Assert.Equal("10", Hud().m_P1MultiplierUI.TackleMultiplierTimerTextMesh.text);

            WalkRightUntil(() => HUDManager.Singleton.IsInLevelCompleteMode());
            Assert.Equal("HUD_InGame_LevelComplete", states.Last().Key);
            EngineHost.RunFrames(60);
            Assert.False(Hud().m_pScoreParent.activeSelf);
            Assert.True(Hud().m_pUILevelCompleteWindow.gameObject.activeSelf);

            Assert.True(Program.Click("ReviewDoneButton"));
            Assert.True(Program.Click("ContinueButton"));
            Assert.Null(HUDManager.Singleton.GetInGameHUDIfAvailable());
            Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "HUD_LoadingScreen", "HUD_InGame_Hidden_LevelStart", "HUD_WorldMap" }, states.Skip(states.Count - 3).Select(s => s.Key));
        }
        finally
        {
            EngineHost.LogWritten -= log;
        }
    }

    // Eating ends the hunger: the spider has silk again, is no longer close to death, the warning goes, and the
    // countdown stops (no more time-left messages, no death).
    [Fact]
    public void EatingEndsTheHungerCountdown()
    {
        PlayLarder(LevelRules.Hungry);
        GameMode_Adventure mode = (GameMode_Adventure)Mode();
        WalkRightUntil(() => Spider().RemainingSilkThreads > 0);

        Assert.False(mode.IsCloseToDeath());
        Assert.False(Hud().m_MustFeedSilkWarning.activeSelf);
        m_Screen.Clear();
        EngineHost.RunFrames(3700);
        Assert.False(Spider().IsDead());
        Assert.DoesNotContain(m_Screen, line => line.EndsWith("seconds left!"));
    }

    // The tackle multiplier's timer only runs in standard play: walked on into the portal before it runs out, the
    // multiplier stays through the level-complete window.
    [Fact]
    public void TheTackleMultiplierWaitsOutsideStandardPlay()
    {
        PlayLarder(LevelRules.Name);
        WalkRightUntil(() => HUDManager.Singleton.IsInLevelCompleteMode());
        int multiplier = Mode().GetCurrentTackleMultiplier(Spider());
        Assert.True(multiplier > 1);

        EngineHost.RunFrames(900);
        Assert.Equal(multiplier, Mode().GetCurrentTackleMultiplier(Spider()));
    }

    // The level fades in from black before the HUD comes up. The HUD follows the room: in the carriage house the
    // compass shows the garage's face (east); walked through the teleport into the loft, it turns west and the loft's
    // name banner shows its name, once.
    [Fact]
    public void TheLevelFadesInAndTheCompassAndTheNameBannerFollowTheRoom()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.m_FadeFromBlack.activeSelf));
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Assert.False(HUDManager.Singleton.m_FadeFromBlack.activeSelf);
        GameObject[] icons = Hud().m_GamePlaneCompass.direction_icons;
        Assert.Equal(new[] { "CompassEAST" }, icons.Where(icon => icon.activeSelf).Select(icon => icon.name));

        GamePlane loft = GameEngine.Singleton.GetComponent<GamePlaneManager>().GamePlanes.First(plane => plane.name == "Loft");
        Input.TouchDown(new Vector2(940f, 83f));
        Assert.True(GameRun.RunUntil(() => Hud().m_pGamePlaneNameDisplayObject.activeSelf && loft.bHasShownNameOnUI, 600));
        Assert.Equal("Loft", Hud().m_pGamePlaneNameDisplayObject.GetComponent<tk2dTextMesh>().text);
        Input.TouchRelease();
        EngineHost.RunFrames(60);
        Assert.Equal(new[] { "CompassWEST" }, icons.Where(icon => icon.activeSelf).Select(icon => icon.name));
    }

    // Damage on the HUD: walked into the carriage house's den, the spider is bitten by its ant; the screen flashes, for
    // a moment, and the silk it loses pops up as -20.
    [Fact]
    public void ABiteFlashesTheScreenAndPopsUpTheSilkLost()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Input.TouchDown(new Vector2(940f, 83f));
        Assert.True(GameRun.RunUntil(() => Spider().RemainingSilkThreads < 20, 2400));
        Input.TouchRelease();

        Assert.True(Hud().m_DamageScreenFlash.activeSelf);
        Assert.True(GameRun.RunUntil(() => Shown("SilkCountDelta(Clone): -20"), 60));
        Assert.True(GameRun.RunUntil(() => !Hud().m_DamageScreenFlash.activeSelf, 120));
    }

    // Web scoring, in the carriage house's loft (the silk tests' steps): three threads close a web, which scores 10 for
    // its three sides; the gnat trapped in it, eaten on the web, scores 50 times the web multiplier, which it raises to
    // x2 (the web badge shows); spinning a thread from the web down to the floor, the spider lands walking: the
    // multiplier is back to x1 (the HUD says so), and the second web that thread closes scores 10 at x1.
    [Fact]
    public void WebsScoreByTheirSidesAndInsectsEatenOnThemRaiseTheWebMultiplierUntilTheSpiderWalks()
    {
        GameRun.Start(m_DataPath);
        SilkTests.Play(SilkTests.ToTheLoft, SilkTests.AnchorOnFloor, SilkTests.FirstThread, SilkTests.SecondThread, SilkTests.ThirdThread);
        GameMode mode = Mode();
        Assert.Equal(10, mode.CurrentScore);

        SilkTests.Play(SilkTests.DropOntoTheWeb, SilkTests.CrawlToTheGnat);
        Assert.Equal(60, mode.CurrentScore);
        Assert.Equal(2, mode.GetCurrentWebMultiplier(Spider()));
        Assert.True(Hud().m_P1MultiplierUI.WebMultiplierSprite.gameObject.activeSelf);

        SilkTests.Play(SilkTests.ThreadFromTheWeb);
        Assert.Equal(1, mode.GetCurrentWebMultiplier(Spider()));
        Assert.True(Shown("P1ScoreMessage: Multiplier reset"));
        Assert.False(Hud().m_P1MultiplierUI.WebMultiplierSprite.gameObject.activeSelf);
        Assert.Equal(70, mode.CurrentScore);
    }
}
