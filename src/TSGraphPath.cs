using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A route along a graph: the edges to walk and the exact point where it ends.
/// </summary>
public class TSGraphPath
{
    public List<TSGraphEdge> path;
    public Vector2 finalPoint;
}
