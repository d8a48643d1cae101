/*
 * Unity component that returns a fixed plane through the world origin facing -Z, whatever its
 * transform.
 */
using UnityEngine;

[AddComponentMenu("TSGraphs/TSPlane")]
public class TSPlane : MonoBehaviour
{
    public TSPlane()
    {
    }
    public Plane GetPlane()
    {
        return new Plane(-Vector3.forward, Vector3.zero);
    }
    /// <summary>
    /// Empty and virtual, so a subclass can override it to draw editor gizmos.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
    }
}
