// Stand-in for the Unity engine's Application (outside code): a Linux player; levels are loaded from the scene
// builders registered with EngineHost, at the end of the frame as Unity does.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        PS4 = 25
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        // The player and the tests set it; the save data go there.
        public static string persistentDataPath
        {
            get { return s_PersistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "player-data"); }
            set { s_PersistentDataPath = value; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool isLoadingLevel
        {
            get { return EngineHost.IsLoadingLevel; }
        }

        public static string loadedLevelName
        {
            get { return EngineHost.s_LoadedLevelName; }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return EngineHost.SceneIndex(levelName) >= 0;
        }

        public static void LoadLevel(string name)
        {
            EngineHost.QueueLoad(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return EngineHost.QueueLoad(name, true);
        }

        public static void Quit()
        {
            EngineHost.Quit();
        }
    }
}
