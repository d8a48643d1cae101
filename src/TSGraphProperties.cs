/*
 * Shared gizmo size factor, fixed at 1, that node and edge gizmos multiply by.
 */
using UnityEngine;

public static class TSGraphProperties
{
    public static float GizmosScale
    {
        get { return 1f; }
    }
}
