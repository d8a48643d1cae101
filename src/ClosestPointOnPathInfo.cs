using UnityEngine;

/// <summary>
/// Closest point found walking a graph path: where it is, how far it lies from the target and how
/// far along the path it was reached.
/// </summary>
public struct ClosestPointOnPathInfo
{
    public Vector2 location;
    public float distance;
    public float pathDistance;
}
