using UnityEngine;

/// <summary>
/// Holds the size a resolution button applies.
/// </summary>
public class ResolutionButton : MonoBehaviour { 

    public int resolution_height;
    public int resolution_width;

    // Sent by the button's tk2dUIItem when it is clicked.
    void OnResolutionButtonPressed()
    {
        Screen.SetResolution(resolution_width, resolution_height, Screen.fullScreen);
    }
}
