using System;
using System.IO;
using UnityEngine;

// Starts the game the way the player does, on a fresh save folder, and runs frames.
public static class GameRun
{
    // A new, empty save folder; the world is cleared as on a fresh start of the player.
    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        EngineHost.Reset();
        return folder;
    }

    // Starts the player on the given save folder (a new one if null), as `dotnet run --project player` does.
    public static void Start(string dataFolder = null)
    {
        if (dataFolder == null)
        {
            NewDataFolder();
        }
        else
        {
            Application.persistentDataPath = dataFolder;
            EngineHost.Reset();
        }
        // A new player process starts with the engine's flags and the input asset unset.
        GameEngine.s_bAppShuttingDown = false;
        GameEngine.s_bLevelLoading = false;
        InControl.InputManager.Reset();
        // The same random rolls on every run, so a test sees the same game each time.
        UnityEngine.Random.InitState(1);
        Program.Boot();
    }

    // Runs frames until the condition holds; false if it never did within the frames given.
    public static bool RunUntil(Func<bool> condition, int maxFrames = 3600)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            EngineHost.Step();
        }
        return condition();
    }
}
