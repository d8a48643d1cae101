using UnityEngine;

/// <summary>
/// The world map: its state (the settings screen, or a dialog over it), the map chunks the level
/// select camera looks at, which are hidden while the credits roll, and the buttons that load levels.
/// </summary>
public class WorldMapManager : MonoBehaviour
{
    [System.Serializable]
    public class LevelButton
    {
        public WorldMapButton button;
        public string level;
    }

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

    public CameraBehavior_WorldMapLevelSelect level_select_camera;
    public WorldMapChunk[] chunks;
    public LevelButton[] level_buttons;
    public ScreenButton[] screen_buttons = new ScreenButton[0];

    private bool m_bChunksHiddenForCredits = false;

    void Start()
    {
        if (chunks.Length > 0)
        {
            level_select_camera.NotifyMapChunkSelected(chunks[0]);
        }

        foreach (LevelButton level_button in level_buttons)
        {
            string level = level_button.level;
            level_button.button.GetComponent<tk2dUIItem>().OnClick += () => OnLevelButtonClicked(level);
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

    private void OnLevelButtonClicked(string level)
    {
        // Levels load only from the map itself, not while a dialog is over it.
        if (MapState != WorldMapState.SETTINGS)
        {
            return;
        }

        HUDManager.Singleton.TransitionAndLoadLevel(level);
    }
}
