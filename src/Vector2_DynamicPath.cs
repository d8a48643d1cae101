using UnityEngine;

/// <summary>
/// A game-plane point that, like ThreadPoint, is held local to an optional dynamic path so it
/// moves with the path.
/// </summary>
public struct Vector2_DynamicPath
{
    private Vector3 localPoint;
    private DynamicSpiderPath dynamicSpiderPath;

    public Vector2_DynamicPath(Vector2 worldPos, DynamicSpiderPath path)
    {
        dynamicSpiderPath = path;
        localPoint = TSMath.Vector2_To_Vector3(worldPos);
        if(dynamicSpiderPath != null) {
            localPoint = dynamicSpiderPath.transform.InverseTransformPoint(localPoint);
        }
    }

    public Vector2 location {
        get {
            if(dynamicSpiderPath == null) {
                return localPoint;
            }
            return TSMath.Vector3_To_Vector2(dynamicSpiderPath.transform.TransformPoint(localPoint));
        }
    }
}
