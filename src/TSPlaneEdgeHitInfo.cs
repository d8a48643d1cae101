using UnityEngine;

/// <summary>
/// Result of a plane or graph collision query. A miss has no edge; GamePlane then stores the start
/// point and the cast direction in point and edgeNormal.
/// </summary>
public class TSPlaneEdgeHitInfo
{
    public TSGraph graph;
    public TSGraphEdge edge;
    public Vector2 point;
    public Vector2 edgeNormal;
    public float sqrDistance;
    public Vector2 centroid;

    public TSPlaneEdgeHitInfo()
    {
    }

    public TSPlaneEdgeHitInfo(TSGraph graph, TSGraphEdge edge, Vector2 point, Vector2 edgeNormal, float sqrDistance)
    {
        this.graph = graph;
        this.edge = edge;
        this.point = point;
        this.edgeNormal = edgeNormal;
        this.sqrDistance = sqrDistance;
    }

    public TSPlaneEdgeHitInfo(TSGraph graph, TSGraphEdge edge, Vector2 point, Vector2 edgeNormal, float sqrDistance, Vector2 centroid)
        : this(graph, edge, point, edgeNormal, sqrDistance)
    {
        this.centroid = centroid;
    }

    public bool WasHit
    {
        get { return edge != null; }
    }
}
