/*
 * Models one graph edge whose endpoints are stored as node indices and resolved through its graph,
 * or through a separate graph for either end. UpdateTransform derives length, direction and normal
 * from the two node positions and keeps the edge object at their midpoint, facing along the
 * normal. In the editor LateUpdate runs every frame: moves or rotations of the edge object become
 * node moves or a new normal, and an optional EdgeCollider2D is kept on the segment. In play mode
 * node lookups are cached and the component switches off after one pass. Disconnect unlinks the
 * edge from both nodes and the graph.
 */
using UnityEngine;

[AddComponentMenu("TSGraphs/TSGraphEdge")]
[ExecuteInEditMode]
public class TSGraphEdge : MonoBehaviour
{
    public const bool ALLOW_EDGE_DEFORMATION_AT_RUNTIME = false;

    /// <summary>
    /// Graph used to resolve an end index when that end has no graph of its own; Awake or FindGraph
    /// fill it in when it is left empty.
    /// </summary>
    public TSGraph Graph;
    /// <summary>
    /// When set, StartNodeIndex is looked up in this graph instead of Graph;
    /// ReplaceStartAndEndWithIndices sets it for a start node that belongs to another graph.
    /// </summary>
    public TSGraph StartNodeGraph;
    /// <summary>
    /// Direct serialized reference, read only by ReplaceStartAndEndWithIndices, which turns it into
    /// StartNodeIndex and clears it.
    /// </summary>
    [SerializeField]
    protected TSGraphNode Start;
    /// <summary>
    /// Play-mode caches for the resolved endpoints; a null lookup is not cached, so it is retried
    /// on every call.
    /// </summary>
    private TSGraphNode cachedRuntimeStartNode;
    private TSGraphNode cachedRuntimeEndNode;

    public TSGraph EndNodeGraph;
    [SerializeField]
    protected TSGraphNode End;

    public int EdgeID = -1;
    /// <summary>
    /// -1 means unassigned. With no end graph set, the node getters query Graph only for an index
    /// of 0 or more and return null otherwise.
    /// </summary>
    public int StartNodeIndex = -1;
    public int EndNodeIndex = -1;

    /// <summary>
    /// Unit vector from the start node to the end node; it stays the zero vector until
    /// UpdateTransform runs, because the Direction getter does not compute it.
    /// </summary>
    private Vector3 m_Direction;
    private Vector3 m_Normal;
    /// <summary>
    /// A negative value marks the length as not computed, and Magnitude then calls UpdateTransform.
    /// </summary>
    private float m_Magnitude = -1f;
    public bool Directional = false;
    public bool DrawDirectionalArrows = true;
    public bool DrawNormal = false;
    public bool ConstrainNormal = true;
    public Color EdgeColor = new Color(0.1f, 0.6f, 0.6f, 1f);
    public int sortingPriority = 100;

    // visual/conditional stuff
    private Vector3 gizmosPosition;
    /// <summary>
    /// Together with gizmosPosition, this is the pose that UpdateTransform last gave the edge;
    /// UpdateData treats any difference from it as a user move or rotation.
    /// </summary>
    private Quaternion gizmosRotation;
    private bool m_LastConstrainNormal = false;
    private bool normalSet = false;
    private bool colliderPointsSet = false;
    EdgeCollider2D box2d_collider;
    /// <summary>
    /// Set by Disconnect; the next LateUpdate then destroys the game object, and later Disconnect
    /// calls return at once.
    /// </summary>
    private bool bDisconnected = false;

    public TSGraphNode GetStartNode()
    {
        if (cachedRuntimeStartNode != null)
            return cachedRuntimeStartNode;

        TSGraphNode startNode = null;

        // Lookup order is the start graph when one is set, else Graph for a non-negative index.
        // Results are cached only in play mode, so index edits in the editor take effect
        // immediately.
        if (StartNodeGraph != null)
        {
            startNode = StartNodeGraph.GetNodeForIndex(StartNodeIndex, this);
        }
        else if (StartNodeIndex >= 0)
        {
            startNode = Graph.GetNodeForIndex(StartNodeIndex, this);
        }

        if (Application.isPlaying)
        {
            cachedRuntimeStartNode = startNode;
            return cachedRuntimeStartNode;
        }
        else
            return startNode;
    }

    public TSGraphNode GetEndNode()
    {
        if (cachedRuntimeEndNode != null)
            return cachedRuntimeEndNode;

        TSGraphNode endNode = null;

        if (EndNodeGraph != null)
        {
            endNode = EndNodeGraph.GetNodeForIndex(EndNodeIndex, this);
        }
        else if (EndNodeIndex >= 0)
        {
            endNode = Graph.GetNodeForIndex(EndNodeIndex, this);
        }

        if (Application.isPlaying)
        {
            cachedRuntimeEndNode = endNode;
            return cachedRuntimeEndNode;
        }
        else
            return endNode;
    }

    public float Magnitude
    {
        get
        {
            if (m_Magnitude < 0f)
            {
                // If either node is missing, UpdateTransform returns early and the getter keeps
                // returning -1.
                UpdateTransform();
            }
            return m_Magnitude;
        }
    }

    public Vector3 Direction
    {
        get
        {
            return m_Direction;
        }
    }

    public Vector3 Normal
    {
        get
        {
            if (!normalSet)
                UpdateTransform();
            return m_Normal;
        }
    }

    void Awake()
    {
        Transform t = transform;

        // The search starts at this object itself, so a TSGraph on the same object or on any
        // ancestor is found; FindGraph starts at the parent instead.
        if (Graph == null)
        {
            while (t != null)
            {
                TSGraph graph = t.gameObject.GetComponent<TSGraph>();
                if (graph != null)
                {
                    Graph = graph;
                    break;
                }
                t = t.parent;
            }
        }

        // Records the current pose as the baseline, so the first UpdateData does not read it as a
        // move.
        gizmosRotation = this.transform.rotation;
        gizmosPosition = this.transform.position;

        SpiderCollisionGraphEdge spiderCGE = this.GetComponent<SpiderCollisionGraphEdge>();
        box2d_collider = this.GetComponent<EdgeCollider2D>();
        // An edge with SpiderCollisionGraphEdge gets an EdgeCollider2D if it has none, and
        // UpdateData fills in the collider's points right away.
        if (spiderCGE != null && box2d_collider == null) // lazy
        {
            box2d_collider = gameObject.AddComponent<EdgeCollider2D>();
            UpdateData();
        }

        transform.localScale = Vector3.one;

        if (spiderCGE)
        {
            gameObject.layer = LayerMask.NameToLayer("LevelGeometry");
        }
    }

    public virtual bool CanTraverseFromStartToEnd()
    {
        return true;
    }

    public virtual bool CanTraverseFromEndToStart()
    {
        return !Directional;
    }

    /// <summary>
    /// The end-to-start case is checked first, so on a self-loop edge a non-directional edge
    /// returns the start node. exclude_convex_corners is accepted but not read here.
    /// </summary>
    public bool Traverse(TSGraphNode node, out TSGraphNode next, bool exclude_convex_corners = false)
    {
        if (node == GetEndNode() && CanTraverseFromEndToStart())
        {
            next = this.GetStartNode();
            return true;
        }

        if (node == GetStartNode() && CanTraverseFromStartToEnd())
        {
            next = this.GetEndNode();
            return true;
        }

        next = null;
        return false;
    }

    /// <summary>
    /// Inverse of Traverse: gives the node from which a move along this edge would arrive at node.
    /// For a directional edge A to B, passing B gives A, while passing A fails because end-to-start
    /// moves are refused.
    /// </summary>
    public bool TraverseBackwards(TSGraphNode node, out TSGraphNode prev)
    {
        if (node == GetEndNode() && CanTraverseFromStartToEnd())
        {
            prev = this.GetStartNode();
            return true;
        }

        if (node == GetStartNode() && CanTraverseFromEndToStart())
        {
            prev = this.GetEndNode();
            return true;
        }

        prev = null;
        return false;
    }

    void LateUpdate()
    {
        if (bDisconnected)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // Play mode needs only this pass, so the edge switches itself off; the UpdateData below
        // still runs this frame.
        if (Application.isPlaying)
        {
            this.enabled = false;
        }

        UpdateData();
    }

	public void UpdateData()
    {
        if (m_LastConstrainNormal != ConstrainNormal)
        {
            m_LastConstrainNormal = ConstrainNormal;
            UpdateTransform();
        }

        bool bDidUpdate = false;
        // Moving the edge object drags both nodes by the same offset, and MoveBy then recentres
        // the edge. Example: a baseline at (0,0,0) with the object moved to (1,0,0) shifts both
        // nodes by (1,0,0).
        if (transform.position != gizmosPosition)
        {
            bDidUpdate = true;
            MoveBy(transform.position - gizmosPosition);
        }

        // A manual rotation is passed through UpdateTransform, where CalculateNormal reads
        // transform.forward; the rotation is then rebuilt from that normal, with up along the
        // edge.
        if (transform.rotation != gizmosRotation)
        {
            bDidUpdate = true;
            UpdateTransform();
        }

        if (box2d_collider != null)
        {
            // In the editor the points are refreshed every frame. At runtime they are set at most
            // once.
            if (!Application.isPlaying || !colliderPointsSet)
            {
                colliderPointsSet = true;

                // EdgeCollider2D points are local to the transform, so the world positions of the
                // nodes are converted into this object's space before they are stored as 2D
                // points.
                Vector3 start = transform.InverseTransformPoint(GetStartNode().transform.position);
                Vector3 end = transform.InverseTransformPoint(GetEndNode().transform.position);
                box2d_collider.points = new Vector2[] { start, end };
            }
        }
    }

    public void SetPosition(Vector3 position)
    {
        MoveBy(position - transform.position);
    }

    public void MoveBy(Vector3 amount)
    {
        GetStartNode().MoveBy(amount);
        GetEndNode().MoveBy(amount);

        UpdateTransform();
    }

    public virtual Vector3 CalculateNormal()
    {
        // Once a normal exists in play mode, transform.forward is returned as is; UpdateTransform
        // turns it toward the normal whenever the edge has length.
        if (Application.isPlaying && normalSet)
        {
            return transform.forward;
        }

        // everything fixed to same plane?
        if (GetStartNode().FixToPlane && GetEndNode().FixToPlane)
        {
            // This branch applies only when both ends are fixed to the very same plane object;
            // otherwise the general 3D branch below runs.
            TSPlane startPlane = GetStartNode().AssociatedPlane;
            if (startPlane != null && startPlane == GetEndNode().AssociatedPlane)
            {
                if (ConstrainNormal)
                {
                    // use the rotation of the plane for determining the normal based on direction
                    Vector2 dirAlongPlane = TSMath.Vector3_To_Vector2(this.m_Direction);
                    Vector2 normalAlongPlane = TSMath.RotateVector(dirAlongPlane, 90f);
                    return TSMath.Vector2_To_Vector3(normalAlongPlane).normalized;
                }
                else
                {
                    // use the flattened forward direction of the rotation of the edge instead of the rotation of the parent plane
                    Vector2 normalAlongPlane = TSMath.Vector3_To_Vector2(this.transform.forward);
                    return TSMath.Vector2_To_Vector3(normalAlongPlane).normalized;
                }
            }
        }

        if (ConstrainNormal)
        {
            // O = the direction the edge is facing
            // N = the normal of the edge relative to the node normal
            // cross(O, N) = the direction that will generalize to the "up" direction given the incident normal of the node gameobject. I.E it gives us the axis we need to rotate around, i.e. axis of rotation
            // angleaxis(-90, cross(...)) = the angleaxis for rotating the incidident normal by -90 degrees which gives us the normal of the edge
            Vector3 O = this.transform.forward;
            // Example: direction (0,1,0) and forward (0,0,1) give the axis (1,0,0), and turning
            // the direction 90 degrees about that axis yields (0,0,1).
            Vector3 ctemp = Vector3.Cross(this.m_Direction, O).normalized;
            Quaternion Q = Quaternion.AngleAxis(90f, ctemp);
            return Q * this.m_Direction;
        }
        else return this.transform.forward;
    }

    public void UpdateTransform()
    {
        if (GetEndNode() == null || GetStartNode() == null)
            return;

        // Example: a start at (0,0,0) and an end at (3,4,0) give magnitude 5, direction
        // (0.6,0.8,0) and a midpoint of (1.5,2,0).
        Vector3 dirVec = GetEndNode().transform.position - GetStartNode().transform.position;
        m_Magnitude = dirVec.magnitude;
        m_Direction = dirVec.normalized;
        m_Normal = CalculateNormal();
        normalSet = true;

        gizmosPosition = (GetEndNode().transform.position + GetStartNode().transform.position) / 2f;
        // The position is written only when it is more than 0.01 units off (squared distance above
        // 0.0001), so tiny differences leave the transform untouched.
        if ((transform.position - gizmosPosition).sqrMagnitude > 0.0001f)
            transform.position = gizmosPosition; /* quantize */

        // LookRotation makes forward the normal and up the edge direction; a zero-length edge or a
        // zero normal keeps the previous rotation.
        if (m_Magnitude > 0f && m_Normal.sqrMagnitude > 0f)
            gizmosRotation = Quaternion.LookRotation(m_Normal, m_Direction);
        if (transform.rotation != gizmosRotation)
            transform.rotation = gizmosRotation;
    }

    // return vector in plane space 
    public Vector2 GetClosestPointAlongPlane(Vector2 point, TSPlane plane)
    {
        Vector2 lineStart;
        Vector2 lineEnd;

        // A node on the requested plane contributes its stored 2D position; a node on another
        // plane has its world position flattened by TSMath instead.
        if (GetStartNode().AssociatedPlane != plane)
        {
            lineStart = TSMath.Vector3_To_Vector2(GetStartNode().transform.position);
        }
        else
        {
            lineStart = GetStartNode().GetPosition2D();
        }

        if (GetEndNode().AssociatedPlane != plane)
        {
            lineEnd = TSMath.Vector3_To_Vector2(GetEndNode().transform.position);
        }
        else
        {
            lineEnd = GetEndNode().GetPosition2D();
        }

        LineSegment line = new LineSegment(lineStart, lineEnd);
        return line.GetClosestPoint(point);
    }

    // doesn't use edge collider, but based on 2d position of nodes along its corresponding node plane
    public TSGraphNode FindClosestNodeToPointAlongPlane(Vector2 point)
    {
        // Compares squared distances, which keeps the ordering without a square root; on a tie the
        // end node is returned. GetPosition2D logs an error for a node that is not fixed to a
        // plane.
        float s2 = (point - GetStartNode().GetPosition2D()).sqrMagnitude;
        float e2 = (point - GetEndNode().GetPosition2D()).sqrMagnitude;

        if (s2 < e2)
        {
            return GetStartNode();
        }
        else
        {
            return GetEndNode();
        }
    }

    protected void OnDrawGizmos()
    {
        // Skips drawing when the current camera's culling mask does not include this object's
        // layer bit.
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
            return;
        
        float size = TSGraphProperties.GizmosScale;
        size *= 357f;

        // An optional TSGraphEdgeData on the same object can hide the gizmo or supply a colour,
        // which is then copied into EdgeColor.
        TSGraphEdgeData edgeData = GetComponent<TSGraphEdgeData>();
        if (edgeData && !edgeData.ShouldDrawEdgeGizmos())
        {
            return;
        }

        Color colorFromData;
        if (edgeData && edgeData.GetEdgeColor(out colorFromData))
        {
            if (EdgeColor != colorFromData)
            {
                EdgeColor = colorFromData;
            }
        }
        Color col = EdgeColor;

        if (StartNodeGraph != EndNodeGraph) // crosses black hole border
        {
            col = MoreColors.Puke;
        }

        col = new Color(col.r, col.g, col.b, 0.5f);

        TSGraphNode start = GetStartNode();
        TSGraphNode end = GetEndNode();

        if (start == null || end == null)
        {
            Debug.LogWarning("" + this + " - StartNodeIndex or EndNodeIndex < 0?", this.gameObject);
            return;
        }

        Gizmos.color = new Color(col.r, col.g, col.b, 1f);
        Gizmos.DrawLine(start.transform.position, end.transform.position);

        Gizmos.color = col;

        Quaternion rotation = this.transform.rotation;
        Vector3 scale = Vector3.one * size * 0.025f;

        // The cube is drawn through a temporary matrix at gizmosPosition with the edge's rotation;
        // restoring the original matrix leaves later gizmo calls unaffected.
        Matrix4x4 original = Gizmos.matrix;
        Matrix4x4 m = Matrix4x4.TRS(gizmosPosition, rotation, scale);
        Gizmos.matrix = m;

        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = original;
    }

    void OnDestroy()
    {
        // During level loading or play-mode shutdown the unlinking is skipped, so teardown does
        // not edit node connection lists or notify the graph.
        if (GameEngine.s_bLevelLoading || (Application.isPlaying && GameEngine.s_bAppShuttingDown))
            return;

        Disconnect();
    }

    public void Disconnect()
    {
        if (bDisconnected)
            return;

        bDisconnected = true;

        if (GetStartNode() != null && GetStartNode().ConnectionIDs != null)
        {
            GetStartNode().RemoveConnection(this);
            GetStartNode().CheckConnectionsOnNextUpdate();
        }
        if (GetEndNode() != null && GetEndNode().ConnectionIDs != null)
        {
            GetEndNode().RemoveConnection(this);
            GetEndNode().CheckConnectionsOnNextUpdate();
        }

        if (Graph != null)
        {
            Graph.NotifyEdgeDestroy(this);
        }
    }

    public TSGraphEdge CopyEdgeAndConnect(TSGraph graph, TSGraphNode start, TSGraphNode end, bool setParent = true)
    {
        // The clone keeps this edge's serialized settings. AssignNewEdgeIndices must run before
        // the nodes register the copy, because AddConnection records the copy's EdgeID.
        TSGraphEdge copy = (TSGraphEdge)Instantiate(this);
        graph.AssignNewEdgeIndices(copy);

        if (setParent)
        {
            copy.transform.parent = this.transform.parent;
        }

        copy.StartNodeIndex = start.NodeID;
        copy.EndNodeIndex = end.NodeID;

        start.AddConnection(copy);
        end.AddConnection(copy);

        return copy;
    }

    public Vector2 GetPointOnEdge(float pointDistance)
    {
        // Linear interpolation in plane space: 0 gives the start, 1 gives the end, and the value
        // is not clamped. Example: a start at (0,0), an end at (4,2) and 0.25 give (1,0.5).
        Vector2 point = GetStartNode().GetPosition2D() + (GetEndNode().GetPosition2D() - GetStartNode().GetPosition2D()) * pointDistance;
        return point;
    }

    public void FindGraph()
    {
        if (Graph != null)
            return;

        // Starts at the parent, unlike Awake's search; if no ancestor has a TSGraph, an error is
        // logged and Graph stays null.
        Transform t = transform.parent;
        while (t != null)
        {
            TSGraph graph = t.gameObject.GetComponent<TSGraph>();
            if (graph != null)
            {
                Graph = graph;
                return;
            }
            t = t.parent;
        }

        Debug.LogError("  Can't find graph for TSGraphEdge: " + this, this.gameObject);
    }

    /// <summary>
    /// Converts the serialized Start and End references into index form and clears them, so later
    /// calls leave the indices alone.
    /// </summary>
    public void ReplaceStartAndEndWithIndices()
    {
        if (Graph == null)
        {
            FindGraph();
            Graph.UpdateGraphVersion();
        }

        if (Start != null)
        {
            // For a node in another graph, that graph's version is bumped and it becomes
            // StartNodeGraph, so the index is resolved there.
            if (Start.Graph != Graph)
            {
                Start.Graph.UpdateGraphVersion();
                StartNodeGraph = Start.Graph;
            }

            StartNodeIndex = Start.NodeID;
            Start = null;
        }

        if (End != null)
        {
            if (End.Graph != Graph)
            {
                End.Graph.UpdateGraphVersion();
                EndNodeGraph = End.Graph;
            }

            EndNodeIndex = End.NodeID;
            End = null;
        }
    }
}
