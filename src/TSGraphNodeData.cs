/*
 * Optional per-node hook that TSGraphNode gizmos query; by default drawing is allowed.
 */
using UnityEngine;

[AddComponentMenu("TSGraphs/TSGraphNodeData")]
public class TSGraphNodeData : MonoBehaviour {

    public virtual bool ShouldDrawNodeGizmos()
    {
        return true;
    }

}
