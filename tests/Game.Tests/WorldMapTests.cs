using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WorldMapTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A level button asks for its level once: one loading screen, one load.
    [Fact]
    public void AMapButtonLoadsItsLevelOnce()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        int loads = 0;
        Action<LogType, string> log = (type, text) => loads += text.EndsWith("SetHUDState: HUD_LoadingScreen") ? 1 : 0;
        EngineHost.LogWritten += log;
        try
        {
            ConditionsTests.EnterCourtyard();
        }
        finally
        {
            EngineHost.LogWritten -= log;
        }
        Assert.Equal(1, loads);
    }

    // A dialog over the map switches the map's buttons off (advanced settings) and its close brings them back (the
    // settings screen); on the settings screen the back key asks to quit.
    [Fact]
    public void ADialogOverTheMapHoldsItsButtonsAndTheBackKeyOnTheMapAsksToQuit()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        WorldMapManager map = ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.True(Program.Click("MapSettingsButton"));
        Assert.Equal(WorldMapState.ADVANCED_SETTINGS, map.MapState);
        Assert.False(Program.Click("Button_Courtyard"));
        Assert.True(Program.Click("SettingsBackButton"));
        Assert.Equal(WorldMapState.SETTINGS, map.MapState);

        Program.Run("key Escape");
        EngineHost.RunFrames(2);
        Assert.NotNull(GameObject.Find("QuitMessage"));
        Assert.False(Program.Click("Button_Courtyard"));
    }

    // The machine confirmation shows the prompt of the machine asked about, and holds the map's buttons until it
    // closes; cancelled, it changes nothing.
    [Fact]
    public void TheMachineConfirmationShowsThePromptOfItsMachine()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        WorldMapManager map = ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.True(Program.Click("WeatherDeviceButton"));
        Assert.NotNull(GameObject.Find("WeatherDevicePrompt"));
        Assert.Null(GameObject.Find("TimeMachinePrompt"));
        Assert.False(Program.Click("TimeMachineButton"));
        Assert.True(Program.Click("MachineCancelButton"));
        Assert.False(SaveManager.Singleton.CurrentSession.IsAnyParadoxMachineActive());
        Assert.Equal(WorldMapState.SETTINGS, map.MapState);

        Assert.True(Program.Click("TimeMachineButton"));
        Assert.NotNull(GameObject.Find("TimeMachinePrompt"));
        Assert.Null(GameObject.Find("WeatherDevicePrompt"));
    }

    // The credits hide the map's regions while they roll; at their end, or skipped, the regions come back and the
    // main menu hears they are over.
    [Fact]
    public void TheCreditsHideTheMapUntilTheyEndOrAreSkipped()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        WorldMapManager map = ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.True(Program.Click("CreditsButton"));
        EngineHost.RunFrames(2);
        Assert.True(MainMenuManager.Singleton.AreCreditsActive());
        Assert.False(map.chunks[0].gameObject.activeSelf);
        Assert.True(GameRun.RunUntil(() => !MainMenuManager.Singleton.AreCreditsActive(), 700));
        Assert.True(map.chunks[0].gameObject.activeSelf);
        Assert.Null(GameObject.Find("Credits(Clone)"));

        Assert.True(Program.Click("CreditsButton"));
        EngineHost.RunFrames(2);
        Assert.True(Program.Click("SkipCreditsButton"));
        Assert.False(MainMenuManager.Singleton.AreCreditsActive());
        EngineHost.RunFrames(2);
        Assert.True(map.chunks[0].gameObject.activeSelf);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The shadow behind the settings' toggle buttons stretches over them and moves to their row.
    [Fact]
    public void TheSettingsShadowStretchesOverItsToggleButtons()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        ConditionsTests.StartOnWorldMap(m_DataPath);
        Assert.True(Program.Click("ShowSettingsButton"));
        Vector3 music = GameObject.Find("MusicOption").transform.position;
        Vector3 sound = GameObject.Find("SoundOption").transform.position;
        GameObject shadow = GameObject.Find("OptionsShadow");
        Assert.Equal(new Vector3(music.x, sound.y, 0f), shadow.transform.position);
        Assert.Equal(new Vector3(1f + sound.x - music.x, 1f + music.y - sound.y, 1f), shadow.GetComponent<tk2dSprite>().scale);
    }
}
