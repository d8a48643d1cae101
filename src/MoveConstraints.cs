using UnityEngine;

/// <summary>
/// World-space area a crawling insect keeps to: it turns back where its walk would leave it.
/// </summary>
public class MoveConstraints : MonoBehaviour
{
    public Rect area;

    public bool IsPointInMoveConstraints(Vector2 point)
    {
        return area.Contains(point);
    }
}
