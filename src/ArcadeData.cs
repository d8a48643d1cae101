using UnityEngine;

/// <summary>
/// Save data of the arcade, loaded and saved by SaveManager with the rest of the profile. The
/// scripts record no arcade progress yet, so it holds nothing to load or save.
/// </summary>
public class ArcadeData : MonoBehaviour
{
    public void Load()
    {
    }

    public void Save()
    {
    }

    public string DebugPrint()
    {
        return "\nARCADE DATA\n";
    }
}
