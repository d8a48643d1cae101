/*
 * Each test boots the game on its own data folder, runs until the load screen's loader is done,
 * and checks which of the loader's screens came up. To see what the boot makes of a saved session,
 * a test quits and starts again on the same folder. UntilBooted is the wait the other test classes
 * also use before they click the load screen's buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
    /// deletes it afterwards.
    /// </summary>
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // Runs the boot scene until its loader has loaded the master scenes and picked its screen.
    public static LoadScreenLoader UntilBooted()
    {
        // The loader is looked up once, before any frame runs, and the condition then reads its
        // bIsDone after each frame.
        LoadScreenLoader loader = UnityEngine.Object.FindObjectOfType<LoadScreenLoader>();
        Assert.True(GameRun.RunUntil(() => loader.bIsDone));
        EngineHost.RunFrames(2);
        return loader;
    }

    [Fact]
    public void TheMasterScenesLoadInOrderThenANewSaveShowsTheFirstTimeScreenAndAStartedOneTheReturningScreen()
    {
        var loaded = new List<string>();
        // Only log lines ending in "Loading complete" count, and the scene name is the trimmed
        // part after the first '/'; a line "Load / 01_LOAD_Settings / Loading complete" adds
        // "01_LOAD_Settings".
        Action<LogType, string> log = (type, text) =>
        {
            if (text.EndsWith("Loading complete"))
            {
                loaded.Add(text.Split('/')[1].Trim());
            }
        };
        EngineHost.LogWritten += log;
        LoadScreenLoader loader;
        try
        {
            GameRun.Start(m_DataPath);
            loader = UntilBooted();
        }
        finally
        {
            EngineHost.LogWritten -= log;
        }
        Assert.Equal(new[] { "01_LOAD_MemoryMaster", "01_LOAD_Settings", "01_LOAD_UIMaster", "01_LOAD_InputMaster", "01_LOAD_GameEngine" }, loaded);
        Assert.True(loader.ActivateWhenUIMasterOnline.activeSelf);
        Assert.True(loader.ActivateWhenDone_FirstTime.activeSelf);
        Assert.False(loader.ActivateWhenDone_Subsequent.activeSelf);

        SessionSaveData session = SaveManager.Singleton.CurrentSession;
        // Played time plus a score for CarriageHouse is the session that the second boot below
        // must answer with the returning screen.
        session.TotalGameTime = 60f;
        session.HighScorePerLevel["CarriageHouse"][0] = 500;
        EngineHost.Quit();
        GameRun.Start(m_DataPath);
        loader = UntilBooted();

        Assert.True(loader.ActivateWhenDone_Subsequent.activeSelf);
        Assert.False(loader.ActivateWhenDone_FirstTime.activeSelf);
        Assert.False(loader.ActivateWhenDone_TrainingNotYetCompleted.activeSelf);
        Assert.True(Program.Click("PlayButton"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
    }

    [Fact]
    public void AStartedGameWithoutAScoreShowsTheTrainingScreenAndResetsTheTrainingData()
    {
        GameRun.Start(m_DataPath);
        UntilBooted();
        // Played time without any level score gives the training screen, and that boot is expected
        // to turn TimeSwitchingUnlocked back off.
        SaveManager.Singleton.CurrentSession.TotalGameTime = 60f;
        SaveManager.Singleton.GlobalData.TimeSwitchingUnlocked = true;
        EngineHost.Quit();
        GameRun.Start(m_DataPath);
        LoadScreenLoader loader = UntilBooted();

        Assert.True(loader.ActivateWhenDone_TrainingNotYetCompleted.activeSelf);
        Assert.False(loader.ActivateWhenDone_Subsequent.activeSelf);
        Assert.False(SaveManager.Singleton.GlobalData.TimeSwitchingUnlocked);
    }
}
