/*
 * Keeps a graph of TSGraphNode and TSGraphEdge child components, gives each an integer ID, maps
 * IDs back to objects, and answers spatial and path queries over the graph. Nodes refer to edges
 * by index plus owning graph (ConnectionIDs and ConnectionGraphs), so every walk resolves edges
 * through GetEdgeForIndex, and edge_hash must be filled before any traversal. Awake runs the
 * one-time ID and version step, then rebuilds both lookup tables from the hierarchy, then ties
 * nodes to a plane. The queries cover the nearest node or edge, segment hits, walking a set
 * distance along directed edges, and picking a direction toward a target edge. Static helpers
 * build grid graphs from a template node and edge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("TSGraphs/TSGraph")]
public class TSGraph : MonoBehaviour
{
    /// <summary>
    /// Its AssociatedPlane stands for the whole graph's plane, and ValidateAssociatedPlane looks up
    /// its transform first. CreateGrid sets it to the corner node [0][0], and
    /// FindClosestNodeAlongPlane returns it when the graph has no nodes.
    /// </summary>
    public TSGraphNode root;
    [SerializeField]
    bool bAssignedGraphIDs = false;
    [SerializeField]
    bool bUpdatedGraphVersion = false;
    [SerializeField]
    int node_count = 0;
    [SerializeField]
    int edge_count = 0;

    /// <summary>
    /// Unity does not serialize Hashtable, so both tables start empty on load and are refilled by
    /// BuildLookupHash in Awake and by the Assign*Indices methods.
    /// </summary>
    public Hashtable node_hash = new Hashtable();
    public Hashtable edge_hash = new Hashtable();

    /// <summary>
    /// Read only from root, so it is null without a root and assumes the other nodes share root's
    /// plane.
    /// </summary>
    public TSPlane AssociatedPlane
    {
        get
        {
            return root ? root.AssociatedPlane : null;
        }
    }

    void OnValidate()
    {
    }

    void Awake()
    {
        // Order matters: IDs are assigned and references converted first, the lookup tables are
        // built from those final IDs next, and the plane is resolved last.
        UpdateGraphVersion(false);
        BuildLookupHash();
        ValidateAssociatedPlane(false);
    }

    public void MarkVersionUpdated()
    {
        bAssignedGraphIDs = true;
        bUpdatedGraphVersion = true;
    }

    public void ValidateAssociatedPlane(bool bForce = false)
    {
        // Acts only when forced or when root has no plane. It asks GamePlaneManager for the plane
        // under root, then for the plane under the graph's own transform. If neither is found, or
        // GameEngine.Singleton is null, nothing changes.
        if (bForce || AssociatedPlane == null)
        {
            if (GameEngine.Singleton != null)
            {
                GamePlaneManager planeManager = GameEngine.Singleton.GetComponent<GamePlaneManager>();
                GamePlane foundPlane = null;

                if (root != null)
                {
                    foundPlane = planeManager.GetPlaneByWorldTransform(root.transform);
                    if (foundPlane)
                    {
                        SetAssociatedPlane(foundPlane);
                        return;
                    }
                }

                foundPlane = planeManager.GetPlaneByWorldTransform(transform);

                if (foundPlane)
                {
                    SetAssociatedPlane(foundPlane);
                }
            }
        }
    }

    public void SetAssociatedPlane(TSPlane associatedPlane, bool fixToPlane = true)
    {
        // Reaches only nodes that GetNodes accepts, that is, children whose Graph is this graph.
        // Nodes of nested graphs keep their own plane.
        foreach (TSGraphNode node in GetNodes())
        {
            node.FixToPlane = fixToPlane;
            node.AssociatedPlane = associatedPlane;
        }
    }

    /// <summary>
    /// Draws from every child node without the Graph filter. With one node, that node is returned
    /// even if it equals ignore. Otherwise it redraws until it gets a node other than ignore.
    /// Example: with 3 nodes and one ignored, each draw succeeds with chance 2/3.
    /// </summary>
    public TSGraphNode GetRandomNode(TSGraphNode ignore = null)
    {
        TSGraphNode[] nodes = gameObject.GetComponentsInChildren<TSGraphNode>();
        if (nodes.Length == 0)
        {
            return null;
        }
        else if (nodes.Length == 1)
        {
            return nodes[0];
        }

        TSGraphNode node = null;
        while (node == null)
        {
            int index = UnityEngine.Random.Range(0, nodes.Length);
            node = nodes[index];
            if (node == ignore)
            {
                node = null;
            }
        }
        return node;
    }

    public TSGraphPath FindPathToPointAlongPlane(TSGraphEdge startEdge, Vector2 pointOnEdge, Vector2 castPoint, TSPlane plane)
    {
        // The target is the edge closest to castPoint. Both ends of the route then snap to the
        // nearer endpoint node of their edge, so the path runs node to node. The graph must have
        // at least one edge, because hitInfo is read right away.
        TSPlaneEdgeHitInfo hitInfo = FindClosestEdgeAlongPlane(castPoint, plane);

        TSGraphPath pathInfo = new TSGraphPath();

        TSGraphNode startNode = startEdge.FindClosestNodeToPointAlongPlane(pointOnEdge);
        TSGraphNode endNode = hitInfo.edge.FindClosestNodeToPointAlongPlane(hitInfo.point);

        pathInfo.path = TSPathfinding.GetShortestPath(startNode, endNode);

        // The mover already stands on startEdge, so a route that begins with that edge drops it.
        if(pathInfo.path.Count > 0 && pathInfo.path[0] == startEdge)
        {
            pathInfo.path.RemoveAt(0);
        }

        pathInfo.finalPoint = hitInfo.point;

        return pathInfo;
    }

    public List<TSGraphNode> FindPath(TSGraphNode startNode, TSGraphNode endNode)
    {
        List<TSGraphEdge> path = TSPathfinding.GetShortestPath(startNode, endNode);
        // Turns the edge list into the ordered nodes it passes through.
        List<TSGraphNode> nodes = TSPathfinding.GetNodeListFromPath(path);
        // A route of one edge comes in the edge's own order, which may run to the start node.
        if (nodes.Count > 0 && nodes[0] != startNode)
            nodes.Reverse();
        return nodes;
    }

    /// <summary>
    /// Returns one point per node plus finalDestination, so the count is nodes.Count + 1. An empty
    /// list gives only the destination.
    /// </summary>
    public List<Vector2> GetPathLocations(List<TSGraphNode> nodes, Vector2 finalDestination )
    {
        List<Vector2> points = new List<Vector2>();
        for (int n = 0; n < nodes.Count; ++n)
        {
            points.Add( nodes[n].GetPosition2D());
        }
        points.Add(finalDestination);
        return points;
    }

    public TSGraphNode FindClosestNodeAlongPlane(Vector2 point, TSPlane plane)
    {
        // Compares squared distances of each node's projected transform position. A strict
        // less-than keeps the first node on a tie.
        TSGraphNode closestNode = root;
        float closestDistance = float.PositiveInfinity;
        foreach (TSGraphNode node in GetNodes())
        {
            Vector2 distance = TSMath.Vector3_To_Vector2(node.transform.position) - point;
            float sqrDistance = distance.sqrMagnitude;
            if (sqrDistance < closestDistance)
            {
                closestNode = node;
                closestDistance = sqrDistance;
            }
        }
        return closestNode;
    }

    public TSPlaneEdgeHitInfo FindClosestEdgeAlongPlane(Vector2 point, TSPlane plane)
    {
        // Returns null when the graph has no edges. The hit stores the squared distance, not the
        // distance.
        TSPlaneEdgeHitInfo closestHit = null;
        float closestSqrDistance = float.PositiveInfinity;

        foreach(TSGraphEdge edge in GetEdges())
        {
            Vector2 hitPoint = edge.GetClosestPointAlongPlane(point, plane);
            Vector2 diff = point - hitPoint;
            float sqrDistance = diff.sqrMagnitude;

            if (sqrDistance < closestSqrDistance)
            {
                closestHit = new TSPlaneEdgeHitInfo(this, edge, hitPoint, TSMath.Vector3_To_Vector2(edge.Normal), sqrDistance );
                closestSqrDistance = sqrDistance;
            }
        }

        return closestHit;
    }

    /// <summary>
    /// Casts the segment start to end and keeps the crossing nearest to start. The return is true
    /// exactly when some edge was hit.
    /// </summary>
    public bool FindIntersectionAlongPlane(Vector2 start, Vector2 end, TSPlane plane, out TSPlaneEdgeHitInfo hitInfo, bool checkNormal = true)
    {
        hitInfo = null;

        LineSegment lineSeg = new LineSegment(start, end);
        Vector2 cast = (end - start).normalized;
        float closestSqrDistance = float.PositiveInfinity;

        foreach (TSGraphEdge edge in GetEdges())
        {

            Vector2 normal = TSMath.Vector3_To_Vector2(edge.Normal);
            // With checkNormal set, only edges facing against the cast are tested. Example: cast
            // (1,0) with normal (-1,0) gives dot -1, so the edge is tested; normal (1,0) skips it.
            // A zero-length cast normalizes to zero, so its dot is 0 and nothing is tested.
            if (!checkNormal || Vector2.Dot(cast, normal) < 0)
            {

                // An endpoint on this plane uses its plane position. An endpoint on another plane
                // uses its raw projected transform position.
                Vector2 startPos = (edge.GetStartNode().AssociatedPlane != plane) ? TSMath.Vector3_To_Vector2(edge.GetStartNode().transform.position) : edge.GetStartNode().GetPosition2D();
                Vector2 endPos = (edge.GetEndNode().AssociatedPlane != plane) ? TSMath.Vector3_To_Vector2(edge.GetEndNode().transform.position) : edge.GetEndNode().GetPosition2D();
                LineSegment lineSegEdge = new LineSegment(startPos, endPos);

                Vector2 point;
                if (TSMath.LineSegmentIntersect(lineSegEdge, lineSeg, out point))
                {
                    float sqrDistance = (point - start).sqrMagnitude;

                    if (sqrDistance < closestSqrDistance)
                    {
                        closestSqrDistance = sqrDistance;
                        hitInfo = new TSPlaneEdgeHitInfo(this, edge, point, normal, sqrDistance);
                    }
                }
            }
        }

        return closestSqrDistance != float.PositiveInfinity;
    }

    /*
     * Test implementation for moving along graphs, currently requires edges to have uniform plane
     * normals with relative nodes.
     */
    public TSPlaneEdgeHitInfo MoveInDirectionAlongPlane(TSGraphEdge startEdge, Vector2 pointOnNode, bool startToEnd, float moveAmount, TSPlane plane)
    {
        // Walks along directed edges from pointOnNode and returns where moveAmount runs out.
        // Example: 2 units to the first node with moveAmount 5 leaves 3. On a next edge of length
        // 4, moveAmountToNode becomes 3 and the result is that edge's start plus 3 along it. If
        // moveAmount is only 1, the loop is skipped and the point lies 1 along the start edge.
        HashSet<TSGraphEdge> edgesVisited = new HashSet<TSGraphEdge>();
        // Every edge entered is recorded so a cycle cannot be walked twice.
        edgesVisited.Add(startEdge);

        TSGraphNode currentNode = startToEnd ? startEdge.GetEndNode() : startEdge.GetStartNode();
        TSGraphEdge currentEdge = startEdge;

        Vector2 toNode = currentNode.GetPosition2D() - pointOnNode;
        float distanceToNode = toNode.magnitude;

        float moveAmountToNode = moveAmount;
        Vector2 previousNodePos = pointOnNode;

        float moveAmountLeftToTravel = moveAmount - distanceToNode;

        while (moveAmountLeftToTravel > 0)
        {
            bool bFoundNextConnection = false;

            foreach(TSGraphEdge connection in currentNode.PrioritySortedConnections)
            {
                // Because && binds tighter than ||, this keeps only edges that leave currentNode
                // in the walk direction: currentNode is the edge's start for startToEnd and its
                // end otherwise.
                if(startToEnd && connection.GetStartNode() != currentNode || !startToEnd && connection.GetEndNode() != currentNode)
                {
                    continue;
                }

                if (!edgesVisited.Contains(connection))
                {
                    TSGraphNode nextNode;
                    if (connection.Traverse(currentNode, out nextNode, false))
                    {
                        bFoundNextConnection = true;
                        currentEdge = connection;
                        edgesVisited.Add(currentEdge);

                        toNode = nextNode.GetPosition2D() - currentNode.GetPosition2D();
                        distanceToNode = toNode.magnitude;
                        moveAmountToNode = moveAmountLeftToTravel;
                        moveAmountLeftToTravel -= distanceToNode;
                        previousNodePos = currentNode.GetPosition2D();

                        currentNode = nextNode;
                        break;
                    }
                }
            }

            // At a dead end the whole last edge is used, so the result lands exactly on the last
            // node reached.
            if(!bFoundNextConnection)
            {
                moveAmountLeftToTravel = 0f;
                moveAmountToNode = distanceToNode;
            }
        }

        moveAmountLeftToTravel = Mathf.Max(0f, moveAmountLeftToTravel);
        // The hit is reported against startEdge's graph, which can differ from this graph after
        // crossing into another graph, with a distance of 0.
        TSPlaneEdgeHitInfo hitInfo = new TSPlaneEdgeHitInfo(startEdge.Graph, currentEdge, previousNodePos + toNode.normalized * moveAmountToNode, TSMath.Vector3_To_Vector2(currentEdge.Normal), 0f);
        return hitInfo;
    }

    // Return all nodes under the current TSGraph that belong to it
    public IEnumerable<TSGraphNode> GetNodes()
    {
        // Lazy enumeration that searches the hierarchy again each time it is enumerated. A child
        // that points to another graph is logged and skipped.
        TSGraphNode[] nodes = gameObject.GetComponentsInChildren<TSGraphNode>();
        foreach (TSGraphNode node in nodes)
        {
            if (node.Graph == this)
            {
                yield return node;
            }
            else
            {
                Debug.LogError(string.Format("Should not have graphs inside of other graphs. Node: {0} is hierarchically under Graph: {1} but points to Graph {2}", node.name, name, node.Graph.name));
            }
        }
    }

    //  Return all nodes connected from startNode
    public IEnumerable<TSGraphNode> GetNodesFrom(TSGraphNode startNode)
    {
        // Depth-first search using a stack. It yields startNode first and then each newly reached
        // node exactly once. Edges resolve through each connection's own graph, so the search can
        // cross into other graphs.
        HashSet<TSGraphNode> explored = new HashSet<TSGraphNode>();
        Stack<TSGraphNode> stack = new Stack<TSGraphNode>();

        explored.Add(startNode);
        stack.Push(startNode);
        yield return startNode;

        while(stack.Count > 0)
        {
            TSGraphNode current = stack.Pop();
            for(int i = 0; i < current.ConnectionIDs.Count; ++i)
            {
                int connection_index = current.ConnectionIDs[i];
                TSGraph connection_graph = current.ConnectionGraphs[i];

                TSGraphEdge edge = connection_graph.GetEdgeForIndex(connection_index, current);
                TSGraphNode next;
                // Missing edges and edges that cannot be crossed from this side are skipped.
                if (edge == null || !edge.Traverse(current, out next, false)) continue;

                if (!explored.Contains(next))
                {
                    explored.Add(next);
                    stack.Push(next);
                    yield return next;
                }
            }
        }
    }

    public IEnumerable<TSGraphEdge> GetEdges()
    {
        // Collects edges through this graph's node connections, so edges owned by other graphs can
        // appear. HashSet.Add returns false on repeats, so an edge shared by two nodes is yielded
        // once.
        HashSet<TSGraphEdge> explored = new HashSet<TSGraphEdge>();
        foreach (TSGraphNode node in GetNodes())
        {
            for (int i = 0; i < node.ConnectionIDs.Count; ++i)
            {
                int connection_index = node.ConnectionIDs[i];
                TSGraph connection_graph = node.ConnectionGraphs[i];

                TSGraphEdge edge = connection_graph.GetEdgeForIndex(connection_index, node);

                if(edge == null)
                {
                    Debug.LogWarning("  Node has a connection index pointing at an edge that doesn't currently exist... WTF:  " + node + " connection index: " + connection_index + " in graph:  " + (connection_graph ? connection_graph.name : "unspecified"));
                }
                else if (explored.Add(edge))
                {
                    yield return edge;
                }
            }
        }
    }

	public TSGraphEdge[] GetAllEdges()
	{
		// Unlike GetEdges and GetNodes, these return every active child component regardless of
		// its Graph field or connections.
		return gameObject.GetComponentsInChildren<TSGraphEdge>();
	}

	public TSGraphNode[] GetAllNodes()
	{
		return gameObject.GetComponentsInChildren<TSGraphNode>();
	}

    public List<TSGraphNode> GetAllNodesInRadius(Vector2 loc, float radius )
    {
        List<TSGraphNode> close_nodes = new List<TSGraphNode>();

        // Squaring once lets each test skip a square root. The test is strict, so with radius 3 a
        // node at squared distance 9 is left out.
        float sqr_radius = radius * radius;

        foreach( TSGraphNode node in GetNodes() )
        {
            Vector2 node_pos = node.PositionAlongPlane;

            float dist = (node_pos - loc).sqrMagnitude;

            if( dist < sqr_radius )
                close_nodes.Add( node );
        }

        return close_nodes;
    }

    public List<TSGraphNode> GetAllNodesInWanderZones(Vector2 loc, List<InsectWanderZone> wander_zones, float max_dist = float.PositiveInfinity)
    {
        // The default infinity squares to infinity, so the distance filter passes everything.
        float max_sq_dist = max_dist * max_dist;

        List<TSGraphNode> close_nodes = new List<TSGraphNode>();

        foreach(TSGraphNode node in GetNodes())
        {
            // The implicit Vector3-to-Vector2 conversion keeps x and y, while the radius query
            // uses PositionAlongPlane instead.
            Vector2 node_pos = node.transform.position;
            float dist = (node_pos - loc).sqrMagnitude;

			if(dist > max_sq_dist)
				continue;

            foreach( InsectWanderZone zone in wander_zones )
            {
                // The break adds a node once even when several zones contain it.
                if( zone.Contains( node_pos ) )
                {
                    close_nodes.Add( node );
                    break;
                }
            }
        }

        return close_nodes;
    }

	public static TSGraph CreateGridAlongPlane(TSGraphNode baseNode, TSGraphEdge baseEdge, int width, int height, Vector2 widthSpacing, Vector2 heightSpacing, TSPlane plane, string objectTag)
	{
		Vector3 creationWidthSpacing = TSMath.Vector2_To_Vector3(widthSpacing);
		Vector3 creationHeightSpacing = TSMath.Vector2_To_Vector3(heightSpacing);

		// CreateGrid returns null when width or height is below 1, so both must be at least 1
		// here. Every node is then fixed to the plane.
		TSGraph graph = CreateGrid(baseNode, baseEdge, width, height, creationWidthSpacing, creationHeightSpacing, objectTag);
		graph.SetAssociatedPlane(plane);
		return graph;
	}

	public static TSGraph CreateGrid(TSGraphNode baseNode, TSGraphEdge baseEdge, int width, int height, Vector3 widthSpacing, Vector3 heightSpacing, string objectTag)
    {
        if(width < 1 || height < 1)
        {
            Debug.LogError("CreateGrid: Width and height must be greater than 0!");
            return null;
        }

        // Builds a root object at the origin with "Nodes" and "Edges" children, so grid positions
        // are world positions.
        TSGraphNode[][] nodeMat = new TSGraphNode[width][];
        GameObject go = new GameObject("TSGraph");
        go.tag = objectTag;
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        GameObject nodeGo = new GameObject("Nodes");
        nodeGo.transform.parent = go.transform;
        nodeGo.transform.position = Vector3.zero;
        nodeGo.transform.rotation = Quaternion.identity;
        nodeGo.transform.localScale = Vector3.one;

        GameObject edgeGo = new GameObject("Edges");
        edgeGo.transform.parent = go.transform;
        edgeGo.transform.position = Vector3.zero;
        edgeGo.transform.rotation = Quaternion.identity;
        edgeGo.transform.localScale = Vector3.one;
        
        TSGraph graph = go.AddComponent<TSGraph>();

        for (int w = 0; w < width; ++w)
        {
            nodeMat[w] = new TSGraphNode[height];
            for (int h = 0; h < height; ++h)
            {
                TSGraphNode node = (TSGraphNode)Instantiate(baseNode);
                node.transform.parent = nodeGo.transform;
                // Position is widthSpacing*w + heightSpacing*h. Nodes are numbered in creation
                // order, so the ID is w*height + h. Example: at height 2, node [1][1] gets ID 3.
                node.transform.position = widthSpacing * w + heightSpacing * h;
                node.name = string.Format("{0}_{1}_{2}", baseNode.name, w, h);
                node.Graph = graph;
                // This call renames the node to the graph's name plus _Node_ and its ID, replacing
                // the name set just above.
                node.Graph.AssignNewNodeIndices(node);
                nodeMat[w][h] = node;
                
            }
        }

        graph.root = nodeMat[0][0];

        // Each node links up, up-right, right and down-right, so each adjacent pair is linked
        // once. Edges total W(H-1) + (W-1)H + 2(W-1)(H-1). Example: 3x2 gives 3 + 4 + 4 = 11.
        for (int w = 0; w < width; ++w)
        {
            for (int h = 0; h < height; ++h)
            {
                if (h < height - 1)
                {
                    TSGraphEdge edge = baseEdge.CopyEdgeAndConnect(graph, nodeMat[w][h], nodeMat[w][h + 1], false);
                    edge.transform.parent = edgeGo.transform;
                }
                if (w < width - 1 && h < height - 1)
                {
                    TSGraphEdge edge = baseEdge.CopyEdgeAndConnect(graph, nodeMat[w][h], nodeMat[w + 1][h + 1], false);
                    edge.transform.parent = edgeGo.transform;
                }
                if (w < width - 1)
                {
                    TSGraphEdge edge = baseEdge.CopyEdgeAndConnect(graph, nodeMat[w][h], nodeMat[w + 1][h], false);
                    edge.transform.parent = edgeGo.transform;
                }
                if (w < width - 1 && h > 0)
                {
                    TSGraphEdge edge = baseEdge.CopyEdgeAndConnect(graph, nodeMat[w][h], nodeMat[w + 1][h - 1], false);
                    edge.transform.parent = edgeGo.transform;
                }
            }
        }

        // Marks the grid as already numbered and converted, so UpdateGraphVersion returns at once
        // later instead of renumbering it.
        graph.MarkVersionUpdated();

        return graph;
        
    }

    /// <summary>
    /// Walks like MoveInDirectionAlongPlane and records the path point closest to targetPoint,
    /// counting only points whose offset to the target lies on the edge normal's side. pathDistance
    /// is measured along the path from the projected start.
    /// </summary>
    public void GetClosestPointToPointInDirection(out ClosestPointOnPathInfo pointInfo, TSGraphEdge startEdge, Vector2 startPoint, Vector2 targetPoint, bool dirStartToEnd, float moveAmount, TSPlane plane, float closeEnoughPathDist = 100f)
    {
        HashSet<TSGraphEdge> edgesVisited = new HashSet<TSGraphEdge>();
        edgesVisited.Add(startEdge);

        TSGraphNode currentNode = dirStartToEnd ? startEdge.GetEndNode() : startEdge.GetStartNode();
        TSGraphEdge currentEdge = startEdge;

        Vector2 toNode = currentNode.GetPosition2D() - startPoint;

        float distanceToNode = toNode.magnitude;
        float moveAmountLeftToTravel = moveAmount - distanceToNode;

        Vector2 proj_start_point = startEdge.GetClosestPointAlongPlane( startPoint, plane );

        LineSegment currentEdgeSegment = new LineSegment(proj_start_point, currentNode.GetPosition2D());

        Vector2 closestPathPoint = currentEdgeSegment.GetClosestPoint(targetPoint);

        Vector2 diff = targetPoint - closestPathPoint;
        float distance = diff.magnitude;
        pointInfo.location = closestPathPoint;
        pointInfo.distance = distance;
        pointInfo.pathDistance = (closestPathPoint - proj_start_point).magnitude;

        diff.Normalize();

        float dot = Vector2.Dot(currentEdge.Normal, diff);

               	// A point at the projected start, or a target behind the normal, is marked
               	// infinitely far, so the first valid later edge replaces it.
               	if ( pointInfo.pathDistance < 0.0001f || dot <= 0)
        {
            pointInfo.distance = float.PositiveInfinity;
        }

        // Once some point is within closeEnoughPathDist, later edges are watched for the walk
        // moving away again.
        bool bHasCloseEnough = pointInfo.distance < closeEnoughPathDist;

        while (moveAmountLeftToTravel > 0)
        {
            bool bFoundNextConnection = false;

            //  for each node connection
            for(int node_id = 0; node_id < currentNode.ConnectionIDs.Count; ++node_id)
            {
                int connection_index = currentNode.ConnectionIDs[node_id];
                TSGraph connection_graph = currentNode.ConnectionGraphs[node_id];
                TSGraphEdge edge = connection_graph.GetEdgeForIndex(connection_index, currentNode);

                if (edge == null || dirStartToEnd && edge.GetStartNode() != currentNode || !dirStartToEnd && edge.GetEndNode() != currentNode)
                {
                    continue;
                }

                if (!edgesVisited.Contains(edge))
                {
                    TSGraphNode nextNode;
                    if (edge.Traverse(currentNode, out nextNode, false))
                    {
                        bFoundNextConnection = true;
                        currentEdge = edge;
                        edgesVisited.Add(currentEdge);

                        currentEdgeSegment.A = currentNode.GetPosition2D();
                        currentEdgeSegment.B = nextNode.GetPosition2D();

                        closestPathPoint = currentEdgeSegment.GetClosestPoint(targetPoint);

                        diff = targetPoint - closestPathPoint;
                        distance = diff.magnitude;
                        diff.Normalize();

                        dot = Vector2.Dot(currentEdge.Normal, diff);

                        if (distance < pointInfo.distance && dot > 0)
                        {
                            pointInfo.location = closestPathPoint;
                            pointInfo.distance = distance;
                            // Before this edge is subtracted, moveAmount minus the amount left
                            // equals the distance already walked to currentNode. Example:
                            // moveAmount 10 with the first node 2 away leaves 8. A point 1.5 along
                            // the next edge then gives 1.5 + 2 = 3.5.
                            pointInfo.pathDistance = (closestPathPoint - currentEdgeSegment.A).magnitude + (moveAmount - moveAmountLeftToTravel);
                        }

                        // Returns early when a valid point has already been close enough and this
                        // edge's closest point is beyond the limit again.
                        if (bHasCloseEnough && distance >= closeEnoughPathDist && dot > 0)
                        {
                            return;
                        }
                        else if(!bHasCloseEnough && distance < closeEnoughPathDist && dot > 0)
                        {
                            bHasCloseEnough = true;
                        }

                        toNode = nextNode.GetPosition2D() - currentNode.GetPosition2D();
                        distanceToNode = toNode.magnitude;
                        moveAmountLeftToTravel -= distanceToNode;
                        currentNode = nextNode;
                        break;
                    }
                }
            }

            if (!bFoundNextConnection)
            {
                moveAmountLeftToTravel = 0f;
            }
        }
    }

    public RelativeMove GetBestDirectionToTargetEdge( Vector2 startPoint, TSGraphEdge startEdge, Vector2 targetPoint, TSGraphEdge targetEdge, float moveAmount, TSPlane plane)
    {
        // Walking start to end is Right, as in MoveInDirectionAlongPlane; walking end to start is Left.
        float rightPathDistance = GetPathDistanceToEdge(true, startPoint, startEdge, targetPoint, targetEdge, moveAmount, plane);
        float leftPathDistance = GetPathDistanceToEdge(false, startPoint, startEdge, targetPoint, targetEdge, moveAmount, plane);

        // Distances above this mean the target edge was not reached, and both are infinity in that
        // case, so neither direction is returned. On a tie, Left wins. Example: right 12, left
        // infinity gives Right.
        float maxDist = 1000000f;

        if( leftPathDistance > maxDist && rightPathDistance > maxDist )
            return RelativeMove.None;

        if (leftPathDistance > rightPathDistance)
        {
            return RelativeMove.Right;
        }
        else
        {
            return RelativeMove.Left;
        }
    }

    /// <summary>
    /// Sums the distance from the projected start to the first node, then full edge lengths. On
    /// entering targetEdge it adds the straight distance from that edge's start node to targetPoint
    /// and stops. Example: 3, then an edge of 5, then 2 to the target gives 10, provided moveAmount
    /// exceeds 8.
    /// </summary>
    float GetPathDistanceToEdge(bool dirStartToEnd, Vector2 startPoint, TSGraphEdge startEdge, Vector2 targetPoint, TSGraphEdge targetEdge, float moveAmount, TSPlane plane)
    {
        HashSet<TSGraphEdge> edgesVisited = new HashSet<TSGraphEdge>();
        // startEdge is marked visited and never entered again, so when targetEdge is startEdge
        // both directions return infinity.
        edgesVisited.Add(startEdge);

        TSGraphNode currentNode = dirStartToEnd ? startEdge.GetEndNode() : startEdge.GetStartNode();
        TSGraphEdge currentEdge = startEdge;

        Vector2 proj_start_point = startEdge.GetClosestPointAlongPlane(startPoint, plane);

        Vector2 toNode = currentNode.GetPosition2D() - proj_start_point;

        float distanceToNode = toNode.magnitude;
        float moveAmountLeftToTravel = moveAmount - distanceToNode;

        float fullPathDistance = distanceToNode;

        bool foundTargetEdge = false;

        while (moveAmountLeftToTravel > 0)
        {
            bool bFoundNextConnection = false;
            for (int node_id = 0; node_id < currentNode.ConnectionIDs.Count; ++node_id)
            {
                int connection_index = currentNode.ConnectionIDs[node_id];
                TSGraph connection_graph = currentNode.ConnectionGraphs[node_id];
                TSGraphEdge edge = connection_graph.GetEdgeForIndex(connection_index, currentNode);

                if (edge == null || dirStartToEnd && edge.GetStartNode() != currentNode || !dirStartToEnd && edge.GetEndNode() != currentNode)
                {
                    continue;
                }

                if (!edgesVisited.Contains(edge))
                {
                    TSGraphNode nextNode;
                    if (edge.Traverse(currentNode, out nextNode, false))
                    {
                        bFoundNextConnection = true;
                        currentEdge = edge;
                        edgesVisited.Add(currentEdge);

                        Vector2 currentPos = currentNode.GetPosition2D();
                        Vector2 nextPos = nextNode.GetPosition2D();

                        if (currentEdge == targetEdge)
                        {
                            foundTargetEdge = true;
                            float d = (targetPoint - currentPos).magnitude;
                            fullPathDistance += d;
                        }
                        else
                        {
                            fullPathDistance += (currentPos - nextPos).magnitude;
                        }
                        
                        distanceToNode = (currentPos - nextPos).magnitude;
                        moveAmountLeftToTravel -= distanceToNode;
                        currentNode = nextNode;
                        break;
                    }
                }
            }

            if (!bFoundNextConnection || foundTargetEdge)
            {
                break;
            }
        }

        // Infinity comes back when the budget runs out, a dead end is hit, or targetEdge is never
        // entered.
        if (!foundTargetEdge)
        {
            return float.PositiveInfinity;
        }

        return fullPathDistance;
    }

    //  Builds lookup tables to speed up retrieving a node or edge from an index.
    public void BuildLookupHash()
    {
        // Includes inactive children and nodes of nested graphs. When two objects share an ID, the
        // later one overwrites the earlier.
        node_hash.Clear();
        edge_hash.Clear();

        TSGraphEdge[] graph_edges = gameObject.GetComponentsInChildren<TSGraphEdge>(true);
        TSGraphNode[] graph_nodes = gameObject.GetComponentsInChildren<TSGraphNode>(true);

        foreach (TSGraphNode node in graph_nodes)
        {
            node_hash[node.NodeID] = node;
        }

        foreach (TSGraphEdge edge in graph_edges)
        {
            edge_hash[edge.EdgeID] = edge;
        }
    }

    /// <summary>
    /// Returns the next ID to assign, not the number of live nodes.
    /// </summary>
    public int NodeCount
    {
        get { return node_count; }
    }

    public void AssignNewNodeIndices( TSGraphNode node )
    {
        // Takes the next sequential ID and renames, claims and registers the node. Example: graph
        // "G" with node_count 4 names it "G_Node_4" with ID 4 and moves the count to 5. Node and
        // edge counters are independent.
        node.name = this.name + "_Node_" + node_count;
        node.NodeID = node_count;
        node.Graph = this;
        ++node_count;

        node_hash[node.NodeID] = node;
    }
	
	public void AssignNewEdgeIndices( TSGraphEdge edge )
    {
        edge.name = this.name + "_Edge_" + edge_count;
        edge.EdgeID = edge_count;
        edge.Graph = this;
        ++edge_count;
		
        edge_hash[edge.EdgeID] = edge;
    }

    public void AssociateAllNodesAndEdgesWithGraphs()
    {
        // Runs only while this graph is unnumbered. It then numbers every active TSGraph in the
        // scene over its own children, and each graph's own flag still skips graphs already
        // numbered.
        if( bAssignedGraphIDs )
            return;

        TSGraph[] graphs = GameObject.FindObjectsOfType<TSGraph>();

        foreach (TSGraph graph in graphs)
        {
            TSGraphEdge[] graph_edges = graph.gameObject.GetComponentsInChildren<TSGraphEdge>(true);
            TSGraphNode[] graph_nodes = graph.gameObject.GetComponentsInChildren<TSGraphNode>(true);

            graph.AssignUniqueIDs(graph_nodes, graph_edges);
        }
    }

    public void UpdateGraphVersion(bool bForceBuild = false)
    {
        // One-time conversion: IDs are assigned scene-wide, then each edge and node swaps its
        // object references for indices.
        if (bUpdatedGraphVersion)
            return;

        // Counts above zero with the flag clear mean IDs exist without the assigned mark. The
        // method logs and returns without setting bUpdatedGraphVersion, so nothing converts and
        // the check repeats on the next Awake.
        if( edge_count > 0 && node_count > 0 && !bAssignedGraphIDs )
        {
            print( "  THIS SHOULDN'T HAPPEN.  ALERT SAM BUT TRY NOT TO ALARM HIM.");
            return;
        }

        bUpdatedGraphVersion = true;

        AssociateAllNodesAndEdgesWithGraphs();

        TSGraphEdge[] edges = gameObject.GetComponentsInChildren<TSGraphEdge>(true);
        TSGraphNode[] nodes = gameObject.GetComponentsInChildren<TSGraphNode>(true);

        if (!bAssignedGraphIDs )
        {
            AssignUniqueIDs(nodes, edges);
        }

        ReplaceReferencesWithIndices(nodes, edges);
    }

    public void ForceFixupGraph() //  debug only functionality
    {
        TSGraphEdge[] edges = gameObject.GetComponentsInChildren<TSGraphEdge>(true);
        TSGraphNode[] nodes = gameObject.GetComponentsInChildren<TSGraphNode>(true);

        // Ignores both flags and renumbers only this graph from 0 before converting its
        // references.
        AssignUniqueIDs(nodes, edges, true);

        ReplaceReferencesWithIndices(nodes, edges);

        print( this + "  Updated TSGraph -- node count : " + node_count + "  edge count:  " + edge_count);
    }

    //  graph, edges and indices are all kept in sync, and manipulated only through the Edge and Node API's which
    //  means that when an edge or node gets moved between graphs, the TSGraph is responsible for updating all indices
    //  everywhere.  it's got to be bidirectional
    //
    //  YES the graph is dependent on both indices and object references, but the CURRENT model is that the indices should
    //  never be modified without also updating the object references.

    //  It uses teh unity parent-child relationship to determine the graph hierarchy
    //  once the nodes / edges / graph are assigned, then the indices are looked up through the queryable interfaces during update
    protected void AssignUniqueIDs(TSGraphNode[] nodes, TSGraphEdge[] edges, bool bForce = false)
    {
        // Resets both counters and tables, then numbers nodes 0..n-1 and edges 0..m-1 in array
        // order. Example: 3 nodes and 2 edges get IDs 0, 1, 2 and 0, 1, leaving counts 3 and 2.
        if (bAssignedGraphIDs && !bForce)
            return;

        bAssignedGraphIDs = true;

        node_hash.Clear();
        edge_hash.Clear();

        node_count = 0;
        edge_count = 0;

        foreach (TSGraphNode node in nodes)
        {
            AssignNewNodeIndices(node);
        }

        foreach (TSGraphEdge edge in edges)
        {
            AssignNewEdgeIndices(edge);
        }
    }

    private void ReplaceReferencesWithIndices( TSGraphNode[] nodes, TSGraphEdge[] edges )
    {
        // Edges are converted before nodes.
        foreach (TSGraphEdge edge in edges)
        {
            edge.ReplaceStartAndEndWithIndices();
        }

        foreach (TSGraphNode node in nodes)
        {
            node.ReplaceConnectionsWithIndices();
        }
    }

    public TSGraphEdge GetEdgeForIndex(int index, TSGraphNode node)
    {
        // A missing index yields null in every case: in play mode through this check, and
        // otherwise because the Hashtable indexer returns null for an absent key. The as cast also
        // yields null for an entry that is not an edge.
        if (!edge_hash.Contains(index) && Application.isPlaying)
            return null;

        return edge_hash[index] as TSGraphEdge;
    }

    public TSGraphNode GetNodeForIndex(int index, TSGraphEdge edge)
    {
        if (!node_hash.Contains(index) && Application.isPlaying)
            return null;

        return node_hash[index] as TSGraphNode;
    }

    public void NotifyEdgeDestroy(TSGraphEdge edge)
    {
        // Only the lookup entry goes away. edge_count is not lowered, so the ID is never handed
        // out again.
        edge_hash.Remove(edge.EdgeID);
    }

    public void NotifyNodeDestroy(TSGraphNode node)
    {
        node_hash.Remove(node.NodeID);
    }
}
