// Plain stand-in for the platform sign-in services (Steam, Google Play, Sony), which this machine can't
// reach: every platform answers as a service that is not signed in. The player's id is this device's
// leaderboard id and the name is the current save slot's; there are no friends, so the friends board holds
// the player's own scores; no platform achievements UI and no platform banner, so the game shows its own.
using UnityEngine;

/// <summary>
/// The social platform of the current device, created by GameEngine on start.
/// </summary>
public abstract class SocialPlatformManager
{
    /// <summary>
    /// Sent to the leaderboard server as platformID.
    /// </summary>
    public abstract string GetPlatformID();

    public void InitOnStartup()
    {
        Debug.Log("SocialPlatformManager: " + GetPlatformID() + " is not available here; playing signed out.");
    }

    public bool IsInitialized()
    {
        return false;
    }

    public void AuthenticatePlayer()
    {
        Debug.Log("SocialPlatformManager: " + GetPlatformID() + " sign-in is not available here.");
    }

    public void LogOutCurrentPlayer()
    {
    }

    public string GetCurrentPlayerID()
    {
        return Leaderboard.GetUniqueDeviceID();
    }

    public string GetCurrentPlayerName()
    {
        return SaveManager.Singleton.CurrentSession.PlayerName;
    }

    public string[] GetFriendIDs()
    {
        return new string[0];
    }

    public bool AreFriendsLeaderboardsSupported()
    {
        return true;
    }

    public void ShowPlatformAchievementsUI()
    {
        Debug.Log("SocialPlatformManager: " + GetPlatformID() + " achievements are not available here.");
    }

    /// <summary>
    /// True when the game should show its own achievement banner, the platform showing none.
    /// </summary>
    public bool ShowLocalAchievementBanner()
    {
        return true;
    }
}
