using UnityEngine;

/// <summary>
/// The world map: its state (the settings screen, or a dialog over it), the map chunks the level
/// select camera looks at, which are hidden while the credits roll, and the time machine and the
/// weather device with their confirmation. Its WorldMapButtons load the levels.
/// </summary>
public class WorldMapManager : MonoBehaviour
{
    // A menu button on the map and the camera that frames its screen (achievements, leaderboards, settings, skins,
    // puzzles, coop, insects, weather): a click switches the main camera to it.
    [System.Serializable]
    public class ScreenButton
    {
        public tk2dUIItem button;
        public CameraBehavior screen_camera;
    }

    public WorldMapState MapState = WorldMapState.SETTINGS;
    public UIRoot SettingsScreenUIRoot;

    // Which device the machine confirmation dialog asks about: the weather device, or the time machine.
    public bool isMachineConfirmWeather;
    public GameObject MachineConfirmRoot;

    public CameraBehavior_WorldMapLevelSelect level_select_camera;
    public WorldMapChunk[] chunks;
    public ScreenButton[] screen_buttons = new ScreenButton[0];

    private bool m_bChunksHiddenForCredits = false;

    void Start()
    {
        HUDManager.Singleton.SetHUDState(HUDState.HUD_WorldMap);

        if (chunks.Length > 0)
        {
            level_select_camera.NotifyMapChunkSelected(chunks[0]);
        }

        foreach (ScreenButton screen_button in screen_buttons)
        {
            CameraBehavior screen_camera = screen_button.screen_camera;
            screen_button.button.OnClick += () => screen_camera.enabled = true;
        }
    }

    void Update()
    {
        if (!m_bChunksHiddenForCredits && MainMenuManager.Singleton != null && MainMenuManager.Singleton.AreCreditsActive())
        {
            m_bChunksHiddenForCredits = true;
            SetChunksActive(false);
        }
    }

    public void SetWorldMapState(WorldMapState state)
    {
        MapState = state;
    }

    public void SetState_Settings()
    {
        SetWorldMapState(WorldMapState.SETTINGS);
    }

    public void RestoreWorldMapChunksPostCredits()
    {
        m_bChunksHiddenForCredits = false;
        SetChunksActive(true);
    }

    private void SetChunksActive(bool bActive)
    {
        foreach (WorldMapChunk chunk in chunks)
        {
            chunk.gameObject.SetActive(bActive);
        }
    }

    // The machine buttons: the confirmation asks about the time machine or the weather device.
    public void ShowTimeMachineConfirm()
    {
        ShowMachineConfirm(false);
    }

    public void ShowWeatherDeviceConfirm()
    {
        ShowMachineConfirm(true);
    }

    public void HideMachineConfirm()
    {
        MachineConfirmRoot.SetActive(false);
        SettingsScreenUIRoot.EnableUIElements();
        SetState_Settings();
    }

    /// <summary>
    /// Confirmed: the machine switches the time of day or the weather and holds it for this save
    /// slot (a paradox); used again, it lets the real conditions back.
    /// </summary>
    public void UseMachine()
    {
        SessionSaveData session = SaveManager.Singleton.CurrentSession;
        GameConditions conditions = GameEngine.Singleton.GetComponent<GameConditions>();
        bool bActive;
        if (isMachineConfirmWeather)
        {
            bActive = session.WeatherDeviceActive = !session.WeatherDeviceActive;
            if (bActive)
            {
                conditions.CurrentWeather = (conditions.CurrentWeather == Condition_Weather.CLEAR) ? Condition_Weather.RAINY : Condition_Weather.CLEAR;
            }
        }
        else
        {
            bActive = session.TimeMachineActive = !session.TimeMachineActive;
            if (bActive)
            {
                conditions.CurrentTime = (conditions.CurrentTime == Condition_Time.DAY) ? Condition_Time.NIGHT : Condition_Time.DAY;
            }
        }
        if (!bActive)
        {
            TSLocationService.Singleton.RefreshConditionData();
        }
        HideMachineConfirm();
    }

    private void ShowMachineConfirm(bool bWeather)
    {
        isMachineConfirmWeather = bWeather;
        SettingsScreenUIRoot.DisableUIElements();
        SetWorldMapState(WorldMapState.ADVANCED_SETTINGS);
        MachineConfirmRoot.SetActive(true);
    }
}
