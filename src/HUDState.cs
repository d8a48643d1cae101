/// <summary>
/// Which of the main HUD control objects HUDManager shows.
/// </summary>
public enum HUDState
{
    HUD_LoadingScreen,
    HUD_MainMenu,
    HUD_WorldMap,
    HUD_CoopSpiderSelect,
    HUD_LetterboxedCinematic,
    HUD_InGame_Hidden,
    HUD_InGame_Hidden_LevelStart,
    HUD_InGame_Standard,
    HUD_InGame_CoopMode,
    HUD_InGame_NoScoreZone,
    HUD_InGame_Training,
    HUD_InGame_Training_NoHUD,
    HUD_InGame_Dying,
    HUD_InGame_LevelComplete
}
