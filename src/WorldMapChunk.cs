using UnityEngine;

/// <summary>
/// A region of the world map: where the map camera looks and how far back it stands (in meters)
/// while the region is selected.
/// </summary>
public class WorldMapChunk : MonoBehaviour
{
    public Transform camera_target;
    public float zoom_distance = 11f;

    public float GetZoomDistance()
    {
        return zoom_distance;
    }

    public Transform GetCameraTargetTransform()
    {
        return camera_target;
    }
}
