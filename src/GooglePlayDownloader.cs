// Plain stand-in for Google Play's expansion-file (OBB) downloader plugin, a service this machine can't
// reach: off Android there is no expansion file to find or fetch, so the paths are null and FetchOBB
// does nothing.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        Debug.Log("GooglePlayDownloader: no expansion file download on this machine.");
    }
}
