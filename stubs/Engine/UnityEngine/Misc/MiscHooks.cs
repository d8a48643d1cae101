// Stand-in for the Unity engine's player loop (outside code): the render-misc area's hook. EngineHost.Reset
// forgets the prefs in memory (UnityEngine's and PreviewLabs'), as a restart of the player would: the next access
// reads them again from the current persistentDataPath.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetPlayerPrefs()
        {
            PlayerPrefs.Forget();
            PreviewLabs.PlayerPrefs.ForgetLoaded();
        }
    }
}
