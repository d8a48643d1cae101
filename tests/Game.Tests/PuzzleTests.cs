using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PuzzleTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // The side the ship's wheel rests on, followed through the wheel's log line at each click.
    sealed class Wheel
    {
        public int Side;
        public bool LastClockwise;
        public int Clicks;

        public void OnLog(LogType type, string text)
        {
            if (text.StartsWith("Hi Riley"))
            {
                float z = GameObject.Find("ShipWheel").transform.localEulerAngles.z;
                LastClockwise = Mathf.DeltaAngle(Side * 45f, z) < 0f;
                Side = (Side + (LastClockwise ? 7 : 1)) % 8;
                Clicks++;
            }
        }
    }

    // Plays from the map into the hold, following the wheel from its first click on.
    static Spider EnterHold(Wheel wheel)
    {
        EngineHost.LogWritten += wheel.OnLog;
        Assert.True(Program.Click("Button_Hold"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == LevelHold.Name && HUDManager.Singleton.IsInStandardPlayMode()));
        return GameObject.FindWithTag("Spider").GetComponent<Spider>();
    }

    // Turns the wheel to each side in turn, clockwise first and then the other way each time: the spider walks to the
    // right of the hub for clockwise, to the left for the other way, and stands while the wheel turns.
    static void EnterCombination(Wheel wheel, Spider spider, params int[] sides)
    {
        bool clockwise = true;
        foreach (int side in sides)
        {
            float hub = LevelHold.Hub.x;
            if (clockwise ? spider.transform.position.x < hub + 8f : spider.transform.position.x > hub - 8f)
            {
                Vector3 on_screen = Camera.main.WorldToScreenPoint(spider.transform.position);
                Input.TouchDown(new Vector2(on_screen.x + (clockwise ? 200f : -200f), on_screen.y));
                Assert.True(GameRun.RunUntil(() => clockwise ? spider.transform.position.x > hub + 20f : spider.transform.position.x < hub - 20f, 120));
                Input.TouchRelease();
            }
            int clicks = wheel.Clicks;
            Assert.True(GameRun.RunUntil(() => wheel.Clicks > clicks && wheel.Side == side && wheel.LastClockwise == clockwise, 1200));
            clockwise = !clockwise;
        }
    }

    // The spider on the ship's wheel turns it a side at a time; turned to 6, back to 4, on to 1, back to 2 and on to
    // 5, it opens the trench door, and the puzzle counts as solved with its notice on the HUD.
    [Fact]
    public void TheShipsWheelCombinationOpensTheTrenchDoor()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        Wheel wheel = new Wheel();
        try
        {
            Spider spider = EnterHold(wheel);
            Assert.Null(GameObject.Find("TrenchDoor"));
            EnterCombination(wheel, spider, 6, 4, 1, 2, 5);
        }
        finally
        {
            EngineHost.LogWritten -= wheel.OnLog;
        }
        Assert.NotNull(GameObject.Find("TrenchDoor"));
        Assert.True(QuestFlags.Unlocked(QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED));
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.InGameHUD.m_pPuzzleSolvedObject.activeSelf, 300));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Its hidden combination, 2, 7, 4, 0, 5, 3, unlocks the magic spin achievement.
    [Fact]
    public void TheShipsWheelHiddenCombinationUnlocksTheAchievement()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        Wheel wheel = new Wheel();
        try
        {
            Spider spider = EnterHold(wheel);
            EnterCombination(wheel, spider, 2, 7, 4, 0, 5, 3);
        }
        finally
        {
            EngineHost.LogWritten -= wheel.OnLog;
        }
        Assert.Contains("achievement_hidden_4", BrasaVik.AchievementsManager.Singleton.DebugPrint());
        Assert.Null(GameObject.Find("TrenchDoor"));
    }

    static float GargoyleTurn()
    {
        return GameObject.Find("Gargoyle").transform.eulerAngles.z;
    }

    // Walks the spider right or left until it is past x, then lets go.
    static void WalkPast(float x, bool right)
    {
        Transform spider = GameObject.FindWithTag("Spider").transform;
        Vector3 on_screen = Camera.main.WorldToScreenPoint(spider.position);
        Input.TouchDown(new Vector2(on_screen.x + (right ? 300f : -300f), on_screen.y));
        Assert.True(GameRun.RunUntil(() => right ? spider.position.x > x : spider.position.x < x, 600));
        Input.TouchRelease();
    }

    // The spider walking into the gargoyle switch turns the gargoyle a quarter, and when it has turned a drop falls
    // from the ceiling until it lands and goes back to the pool; walking into it again turns the gargoyle back. The
    // secret switch turns it once more, once only.
    [Fact]
    public void TheGargoyleSwitchesTurnTheGargoyleAndItsTurnLetsADropFall()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        ConditionsTests.EnterCourtyard();
        WalkPast(700f, true);
        Assert.True(GameRun.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(GargoyleTurn(), 90f)) < 1f, 120));
        Assert.True(GameRun.RunUntil(() => GameObject.Find("Droplet(Clone)") != null, 10));
        GameObject drop = GameObject.Find("Droplet(Clone)");
        Assert.True(GameRun.RunUntil(() => !drop.activeSelf, 600));
        Assert.Same(ObjectPoolManager.Singleton.transform, drop.transform.parent);

        WalkPast(500f, false);
        Assert.True(GameRun.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(GargoyleTurn(), 0f)) < 1f, 120));

        WalkPast(1100f, true);
        Assert.True(GameRun.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(GargoyleTurn(), 180f)) < 1f, 120));
        WalkPast(900f, false);
        EngineHost.RunFrames(90);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(GargoyleTurn(), 180f)) < 1f);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The pool hands out its instances until all are out, then none; one given with a lifetime comes back by itself;
    // a prefab it has no pool for gets none.
    [Fact]
    public void ThePoolHandsOutItsInstancesUntilAllAreOutAndTakesTimedOnesBack()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        ObjectPoolManager pool = ObjectPoolManager.Singleton;
        GameObject timed = pool.GetPoolInstance(LevelCourtyard.Droplet, 1f);
        for (int i = 1; i < 4; i++)
        {
            Assert.NotNull(pool.GetPoolInstance(LevelCourtyard.Droplet));
        }
        Assert.Null(pool.GetPoolInstance(LevelCourtyard.Droplet));
        Assert.Null(pool.GetPoolInstance(new GameObject("NoPool")));
        EngineHost.RunFrames(61);
        Assert.False(timed.activeSelf);
        Assert.Same(timed, pool.GetPoolInstance(LevelCourtyard.Droplet));
    }

    // The well on the map shows only once it is unlocked.
    [Fact]
    public void TheWellShowsOnTheMapOnceUnlocked()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.Null(GameObject.Find("WellText"));
        QuestFlags.SetUnlocked(QuestFlag.UNLOCKED_THE_WELL, true);
        EngineHost.Quit();

        ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.NotNull(GameObject.Find("WellText"));
    }

    // Waits for the HUD banner (the HUD shows one every 5 seconds at most); switches it off again, as its end would.
    static bool Shows(GameObject banner)
    {
        bool shown = GameRun.RunUntil(() => banner.activeSelf, 400);
        banner.SetActive(false);
        return shown;
    }

    // In a level a clue shows its notice when found, not again when found again (only a puzzle's check runs for a flag
    // already set); the gargoyle's puzzle on every unlock, the tower's only the first time, the well's never; a
    // mystery none. Each first unlock is sent to analytics once.
    [Fact]
    public void QuestNoticesFollowTheirFlagsRules()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        ConditionsTests.EnterCourtyard();
        var events = new System.Collections.Generic.List<string>();
        Action<LogType, string> log = (type, text) =>
        {
            if (text.Contains("design event: ") && !text.Contains("GamePlane"))
            {
                events.Add(text.Substring(text.IndexOf("design event: ") + 14));
            }
        };
        EngineHost.LogWritten += log;
        try
        {
            InGameHUDManager hud = HUDManager.Singleton.InGameHUD;
            QuestFlags.SetUnlocked(QuestFlag.FOUND_CLUE_BROKEN_ARM, true);
            Assert.True(Shows(hud.m_pClueFoundObject));
            QuestFlags.SetUnlocked(QuestFlag.FOUND_CLUE_BROKEN_ARM, true);
            QuestFlags.SetUnlocked(QuestFlag.FOUND_MYSTERY_GARGOYLE, true);
            Assert.False(Shows(hud.m_pClueFoundObject) || hud.m_pPuzzleSolvedObject.activeSelf);
            QuestFlags.SetUnlocked(QuestFlag.PUZZLE_GARGOYLE_SOLVED, true);
            Assert.True(Shows(hud.m_pPuzzleSolvedObject));
            QuestFlags.SetUnlocked(QuestFlag.PUZZLE_GARGOYLE_SOLVED, true);
            Assert.True(Shows(hud.m_pPuzzleSolvedObject));
            QuestFlags.SetUnlocked(QuestFlag.PUZZLE_TOP_OF_TOWER_SOLVED, true);
            Assert.True(Shows(hud.m_pPuzzleSolvedObject));
            QuestFlags.SetUnlocked(QuestFlag.PUZZLE_TOP_OF_TOWER_SOLVED, true);
            QuestFlags.SetUnlocked(QuestFlag.PUZZLE_WELL_SOLVED, true);
            Assert.False(Shows(hud.m_pPuzzleSolvedObject));
        }
        finally
        {
            EngineHost.LogWritten -= log;
        }
        Assert.Equal(new[] { "ClueFound:FOUND_CLUE_BROKEN_ARM", "MysteryFound:FOUND_MYSTERY_GARGOYLE", "PuzzleSolved:PUZZLE_GARGOYLE_SOLVED",
            "PuzzleSolved:PUZZLE_TOP_OF_TOWER_SOLVED", "PuzzleSolved:PUZZLE_WELL_SOLVED" }, events);
    }

    // The well counts the solved puzzles as its clues, at most its six.
    [Fact]
    public void TheWellCountsSolvedPuzzlesAsItsCluesUpToSix()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        foreach (QuestFlag puzzle in new[] { QuestFlag.PUZZLE_GARGOYLE_SOLVED, QuestFlag.PUZZLE_TOP_OF_TOWER_SOLVED, QuestFlag.PUZZLE_ORGAN_SOLVED,
            QuestFlag.PUZZLE_WINDMILL_SOLVED, QuestFlag.PUZZLE_BIRD_SOLVED, QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED, QuestFlag.PUZZLE_WELL_SOLVED })
        {
            SaveManager.Singleton.CurrentSession.SetQuestFlag(puzzle, true);
        }
        Assert.Equal(7, QuestFlags.PuzzlesSolved());
        Assert.Equal(6, QuestFlags.CluesFoundForFoundMystery(QuestFlag.FOUND_MYSTERY_WELL));
    }

    // Text tags take the machines' costs and the numbers of the insect picked in the insect browser; with none picked
    // the insect's tags are left empty.
    [Fact]
    public void LookupFillsInTheCostsAndThePickedInsectsNumbers()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        GameEngine.Singleton.cost_of_time_change = 7;
        const string text = "{TIMECOST}/{WEATHERCOST} silk; eaten {I_EATCOUNT}, silk {I_SILK}, score {I_SCORE}";
        InsectLibrary.Singleton.current_insect_id = "INSECT_ANT";
        Assert.Equal("7/5 silk; eaten 0, silk 2, score 100", LocalizationHelper.Lookup(text));
        InsectLibrary.Singleton.current_insect_id = string.Empty;
        Assert.Equal("7/5 silk; eaten , silk , score ", LocalizationHelper.Lookup(text));
    }
}
