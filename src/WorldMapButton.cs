using UnityEngine;

/// <summary>
/// A level button on the world map: a click leaves the map and loads the button's level.
/// </summary>
public class WorldMapButton : tk2dUIBaseItemControl
{
    public string level_filename = string.Empty;

    public override void OnEnable()
    {
        base.OnEnable();
        if (uiItem)
        {
            uiItem.OnClick += OnButtonClicked;
        }
    }

    private void OnDisable()
    {
        if (uiItem)
        {
            uiItem.OnClick -= OnButtonClicked;
        }
    }

    private void OnButtonClicked()
    {
        GameEngine.NotifyLevelAborted();
        HUDManager.Singleton.TransitionAndLoadLevel(level_filename);
    }
}
