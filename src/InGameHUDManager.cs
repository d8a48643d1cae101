using UnityEngine;

/// <summary>
/// The in-game HUD prefab ("InGameUIMaster"): holds the HUD's widgets and sounds for HUDManager, which drives them.
/// </summary>
public class InGameHUDManager : MonoBehaviour
{
	// group roots that the HUD states summon and dismiss
	public GameObject m_pSilkCountParent;
	public GameObject m_pScoreParent;
	public GameObject m_pMainMenuButton;
	public GameObject m_pDisclaimerParent;
	public GameObject m_pP2SilkCountParent;
	public GameObject m_pP2ScoreParent;
	public GameObject m_pP2MainMenuButton;

	// labels (each carries a tk2dTextMesh)
	public GameObject m_pScoreTextObject;
	public GameObject m_pP2ScoreTextObject;
	public GameObject m_pScoreMultTextObject;
	public GameObject m_pP2ScoreMultTextObject;
	public GameObject m_pSilkCountTextObject;
	public GameObject m_pP2SilkCountTextObject;
	public GameObject m_pP1_InGameScoreMessageObject;
	public GameObject m_pP2_InGameScoreMessageObject;

	// frenzy
	public GameObject m_pP1FrenzyIconObject;
	public GameObject m_pP1FrenzyTextObject;
	public GameObject m_pP2FrenzyIconObject;
	public GameObject m_pP2FrenzyTextObject;

	public MultiplierUI m_P1MultiplierUI;
	public MultiplierUI m_P2MultiplierUI;

	public GameObject m_MustFeedSilkWarning;
	public GameObject m_P2MustFeedSilkWarning;

	// templates cloned for popups and banners
	public GameObject m_pInGameScoreTextObject;
	public GameObject m_pInGameScoreTextObject_v2;
	public GameObject m_pSilkCountDeltaTextObject;
	public GameObject m_pP2SilkCountDeltaTextObject;
	public GameObject m_pMessageObject;
	public GameObject m_pMessageObject_Small;

	// status banners
	public GameObject m_pLevelClearObject;
	public GameObject m_pPortalOpenObject;
	public GameObject m_pSecretFoundObject;
	public GameObject m_pClueFoundObject;
	public GameObject m_pPuzzleSolvedObject;
	public GameObject m_pGamePlaneNameDisplayObject;

	public GameObject m_UnlockedAchievementObject;
	public tk2dSprite m_UnlockedAchievementIcon;
	public tk2dTextMesh m_UnlockedAchievementTitleText;
	public tk2dTextMesh m_UnlockedAchievementText;

	public GameObject m_PortalIndicator;
	public GameObject m_DamageScreenFlash;
	public UILevelCompleteWindow m_pUILevelCompleteWindow;
	public UIGamePlaneCompass m_GamePlaneCompass;

	public AudioGroup SFX_TackleMultiplier_2x;
	public AudioGroup SFX_TackleMultiplier_3x;
	public AudioGroup SFX_TackleMultiplier_4x;
	public AudioGroup SFX_TackleMultiplier_5x;
	public AudioGroup SFX_TackleMultiplierEnds;
	public AudioGroup SFX_TackleMultiplierAboutToEnd;
	public AudioGroup SFX_WebMultiplier_2x;
	public AudioGroup SFX_WebMultiplier_3x;
	public AudioGroup SFX_WebMultiplier_4x;
	public AudioGroup SFX_WebMultiplier_5x;
	public AudioGroup SFX_WebMultiplierEnds;

	/// <summary>
	/// The HUD's menu button: the main menu over the paused level. The level's game mode holds the pause, which
	/// GameMode.RestartCurrentLevel and the menu's Resume (MainMenuManager.DismissMainMenu) release.
	/// </summary>
	public void OpenMainMenu()
	{
		// Clicks while the menu comes up would add the game mode to the pausers again.
		if (GameEngine.Singleton.IsGamePaused())
			return;
		HUDManager.Singleton.SetHUDState(HUDState.HUD_MainMenu);
		GameEngine.Singleton.SetGamePaused(true, GameEngine.Singleton.CurrentLevelData.CurrentGameMode);
	}

	/// <summary>
	/// Drops the links into the level (portal) before the HUD is destroyed.
	/// </summary>
	public void ReleaseReferences()
	{
		m_PortalIndicator.GetComponent<UILevelObjectPathIndicator>().objectToFind = null;
		m_pUILevelCompleteWindow.currentPortal = null;
	}
}
