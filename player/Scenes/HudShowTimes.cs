// How long the in-game HUD's passing pieces stay up: the popups and banners that HUDManager switches on or clones fade
// out by themselves after a while (a score message showing holds back the next one).
using UnityEngine;

public static class HudShowTimes
{
    public static void Set(InGameHUDManager hud)
    {
        Shown(1f, hud.m_pSilkCountDeltaTextObject, hud.m_pP2SilkCountDeltaTextObject, hud.m_DamageScreenFlash);
        Shown(1.5f, hud.m_pInGameScoreTextObject, hud.m_pInGameScoreTextObject_v2, hud.m_pMessageObject, hud.m_pMessageObject_Small,
            hud.m_pP1_InGameScoreMessageObject, hud.m_pP2_InGameScoreMessageObject);
        Shown(3f, hud.m_pLevelClearObject, hud.m_pPortalOpenObject, hud.m_pSecretFoundObject, hud.m_pClueFoundObject,
            hud.m_pPuzzleSolvedObject, hud.m_pGamePlaneNameDisplayObject);
        Shown(4f, hud.m_UnlockedAchievementObject);
    }

    static void Shown(float seconds, params GameObject[] objects)
    {
        foreach (GameObject go in objects)
        {
            go.AddComponent<UIAlphaOverTime>().dismiss_after_time = seconds;
        }
    }
}
