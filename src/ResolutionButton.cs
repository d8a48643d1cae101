using UnityEngine;

/// <summary>
/// Holds the size a resolution button applies.
/// </summary>
public class ResolutionButton : MonoBehaviour { 

    public int resolution_height;
    public int resolution_width;
}
