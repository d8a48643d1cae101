using UnityEngine;

/// <summary>
/// Marks an area of a top-down GamePlane where the spider falls; listed in GamePlane.FallZones.
/// </summary>
public class TopDownFallZone : MonoBehaviour
{
}
