/*
 * Checks that game state survives a quit and restart, that a save slot without skins gets one when
 * its spider asks, and that older saves are migrated. Each test boots the game from its own data
 * folder, waits for the boot to finish, then reads or changes the save and game singletons. The
 * restart test quits and starts again on the same folder. The migration theory writes old-format
 * PlayerPrefs keys before the first start so that the boot finds them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder, and Dispose
    /// removes it afterwards.
    /// </summary>
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        // Directory.Delete throws when the folder is missing, so the check covers a test that ends
        // before anything is written there.
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    [Fact]
    public void QuittingSavesTheSessionStatsSkinsAchievementsAndConditionsAndTheNextStartReadsThemBack()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        SessionSaveData session = SaveManager.Singleton.CurrentSession;
        session.PlayerName = "Weaver";
        session.TimeMachineActive = true;
        session.WeatherDeviceActive = true;
        GameConditions conditions = GameEngine.Singleton.GetComponent<GameConditions>();
        conditions.CurrentWeather = Condition_Weather.RAINY;
        conditions.CurrentTime = Condition_Time.NIGHT;
        Metrics.Singleton.TrackStat(Metrics.STAT_NUM_WEBS, 3);
        SpiderSkinDatabase.Singleton.UnlockSkinID(SpiderSkinID.MYST);
        SpiderSkinDatabase.Singleton.SetSkinIDForPlayer(SpiderSkinID.MYST, 1);
        BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_hexagon");
        // Everything above is set only in memory; the asserts after the restart pass only if
        // quitting wrote it out.
        EngineHost.Quit();

        // Reusing m_DataPath is what lets the second boot read the first run's save.
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        session = SaveManager.Singleton.CurrentSession;
        Assert.Equal("Weaver", session.PlayerName);
        Assert.Equal(3, Metrics.Singleton.GetSessionStatData_Int(Metrics.STAT_NUM_WEBS));
        Assert.True(SpiderSkinDatabase.Singleton.isSkinIDUnlocked(SpiderSkinID.MYST));
        Assert.Equal(SpiderSkinID.MYST, session.SkinID_Player1);
        Assert.Contains("achievement_hexagon", BrasaVik.AchievementsManager.Singleton.DebugPrint());
        // Weather and time are compared through the single condition ID that GetIDFromConditions
        // builds from them.
        Assert.Equal(GameConditions.GetIDFromConditions(Condition_Weather.RAINY, Condition_Time.NIGHT),
            GameEngine.Singleton.GetComponent<GameConditions>().ConditionIDIndex);
    }

    [Fact]
    public void ASlotThatNeverHadSkinsGetsTheUnlockedOnesWhenItsSpiderAsks()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        SaveManager.Singleton.GlobalData.current_session_index = 1;

        SpiderSkinInfo skin = SpiderSkinDatabase.Singleton.GetSpiderSkinForPlayer(1);

        // The data folder is fresh, so the slot gets HABN, not the MYST that the restart test
        // unlocks in its own folder.
        Assert.Equal(SpiderSkinID.HABN, skin.skin_id);
        Assert.NotEqual(SpiderSkinID.UNDEFINED, SaveManager.Singleton.CurrentSession.SkinID_Player2);
    }

    // Version 1 moved the slots' local scores into the shared table, version 2 only deletes them; both had one skin
    // for all slots.
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void AnOlderSaveHasItsLocalScoresAndSkinsMigrated(int version, bool scoresKept)
    {
        const string old = "S1_LOCAL_SCORE_DATA_LEVEL_CarriageHouse_IDX_0_";
        PreviewLabs.PlayerPrefs.SetInt("SAVE_VERSION", version);
        PreviewLabs.PlayerPrefs.SetInt(old + "_SCORE", 700);
        PreviewLabs.PlayerPrefs.SetString(old + "_NAME", "Old");
        PreviewLabs.PlayerPrefs.SetInt(old + "_GC_ID", 3);
        PreviewLabs.PlayerPrefs.SetInt(old + "_SESHID", 1);
        PreviewLabs.PlayerPrefs.SetInt("SkinID_Player1", (int)SpiderSkinID.PHID);
        // Flush pushes the seeded keys out before GameRun.Start, which is when the boot reads
        // them.
        PreviewLabs.PlayerPrefs.Flush();

        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();

        GlobalSaveData global = SaveManager.Singleton.GlobalData;
        Assert.Equal(scoresKept, global.LevelLocalHighScores.ContainsKey("CarriageHouse"));
        if (scoresKept)
        {
            LocalPlayerScore score = global.LevelLocalHighScores["CarriageHouse"][0];
            Assert.Equal(700, score.score);
            Assert.Equal("Old", score.name);
            Assert.Equal(Condition_Weather.RAINY, score.weather);
            Assert.Equal(Condition_Time.NIGHT, score.time);
            Assert.Equal(1, score.sessionID);
        }
        // Under both versions the old key is gone afterwards: the default -1 comes back only when
        // the key is missing.
        Assert.Equal(-1, PreviewLabs.PlayerPrefs.GetInt(old + "_SCORE", -1));
        // Session 2 never had a skin key of its own, so PHID there can only come from the old
        // shared skin.
        Assert.Equal(SpiderSkinID.PHID, SaveManager.Singleton.GetSessionForIndex(2).SkinID_Player1);
    }
}
