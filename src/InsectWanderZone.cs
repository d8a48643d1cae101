using UnityEngine;

/// <summary>
/// An area insects may wander in: the unit square of this transform, so position, rotation and
/// scale (x, y) place and size it. The markup container finds zones by their tag.
/// </summary>
public class InsectWanderZone : MonoBehaviour
{
    public ZoneTag zone_tag = ZoneTag.UNDEFINED;

    public bool Contains(Vector2 point)
    {
        Vector3 local = transform.InverseTransformPoint(point);
        return Mathf.Abs(local.x) <= 0.5f && Mathf.Abs(local.y) <= 0.5f;
    }

    public Vector2 GetCenter()
    {
        return transform.position;
    }

    // The caller picks Gizmos.color.
    public void DrawGizmoCube()
    {
        Matrix4x4 original = Gizmos.matrix;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = original;
    }
}
