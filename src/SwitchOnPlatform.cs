using UnityEngine;

/// <summary>
/// Which of the game's platforms this player runs on; desktop players and editors count as PC.
/// </summary>
public static class SwitchOnPlatform
{
    public static SpiderPlatform GetCurrentPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return SpiderPlatform.iOS;

            case RuntimePlatform.Android:
                return SpiderPlatform.Android;

            case RuntimePlatform.PS4:
                return SpiderPlatform.PS4;

            default:
                return SpiderPlatform.PCMacLinux;
        }
    }
}
