/*
 * Boots the game on a fresh data folder holding a trained save, goes from the world map into the
 * carriage house, and then restarts the level. Along the way it checks the gameplay loading
 * screen, the engine's current level data, the scene type and the HUD's silk count. The fixture
 * owns the data folder, and Dispose deletes it after the test.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelLoadingTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A returning player's map button loads the carriage house through the gameplay loading screen: the engine finds
    // the level's data, the HUD comes up with the silk the game mode gives, and restarting loads the level anew.
    [Fact]
    public void TheMapLoadsTheLevelThroughTheLoadingScreenAndRestartingLoadsItAgain()
    {
        // The save is written before the game starts so the boot reads it, and Play then leads to
        // the world map, which the next wait checks.
        ConditionsTests.MakeTrainedSave(m_DataPath);
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));

        Assert.True(Program.Click("Button_CarriageHouse"));
        GameObject screen = LoadScreenManager.Singleton.LoadingScreen_LevelGameplay;
        // The loading screen is already up right after the click, before any frame runs, and must
        // be off again once the HUD reaches play mode.
        Assert.True(screen.activeSelf);
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        LevelData level = GameEngine.Singleton.CurrentLevelData;
        Assert.Same(GameObject.FindWithTag("GameLevel").GetComponent<LevelData>(), level);
        Assert.Equal(SceneType.GAME_LEVEL, GameEngine.GetCurrentSceneType());
        Assert.False(screen.activeSelf);
        Assert.Equal("20", SilkText());

        // A restart brings the loading screen up at once, just as the map button does.
        level.CurrentGameMode.RestartCurrentLevel();
        Assert.True(screen.activeSelf);
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Assert.Equal("CarriageHouse", Application.loadedLevelName);
        // Unity's == reports a destroyed object as null, so this shows the old LevelData was
        // thrown away and a new one took its place.
        Assert.True(level == null);
        Assert.Same(GameObject.FindWithTag("GameLevel").GetComponent<LevelData>(), GameEngine.Singleton.CurrentLevelData);
        // The silk count is 20 again after the restart, the same as on the first load.
        Assert.Equal("20", SilkText());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    static string SilkText()
    {
        return HUDManager.Singleton.InGameHUD.m_pSilkCountTextObject.GetComponent<tk2dTextMesh>().text;
    }
}
