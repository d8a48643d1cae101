/*
 * Holds a typed point stored in dynamicSpiderPath's local space when a path is set, so it moves
 * with that path, and as a plain position otherwise.
 */
using UnityEngine;

public class ThreadPoint
{
    public ThreadPointType type;

    /// <summary>
    /// Assign dynamicSpiderPath before loc: the setter converts with whichever path is set at that
    /// moment.
    /// </summary>
    private Vector3 localPoint;
    public Vector2 loc {
        get {
            if(dynamicSpiderPath == null) {
                return localPoint;
            }
            Vector3 worldPoint = dynamicSpiderPath.transform.TransformPoint(localPoint);
            return TSMath.Vector3_To_Vector2(worldPoint);
        }
        set {
            if(dynamicSpiderPath == null) {
                localPoint = value;
            } else {
                Vector3 worldloc = TSMath.Vector2_To_Vector3(value);
                localPoint = dynamicSpiderPath.transform.InverseTransformPoint(worldloc);
            }
        }
    }
    public DynamicSpiderPath dynamicSpiderPath;
} // ThreadPoint
