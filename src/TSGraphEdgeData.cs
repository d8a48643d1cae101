/*
 * Optional per-edge hook for TSGraphEdge gizmos; by default it offers no colour override and
 * allows drawing.
 */
using UnityEngine;

[AddComponentMenu("TSGraphs/TSGraphEdgeData")]
public class TSGraphEdgeData : MonoBehaviour {

    public virtual bool GetEdgeColor(out Color newColor)
    {
        newColor = Color.white;
        return false;
    }

    public virtual bool ShouldDrawEdgeGizmos()
    {
        return true;
    }
}
