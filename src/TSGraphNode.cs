/*
 * Represents a graph node that stores its edges as two parallel lists, edge ids and their owning
 * graphs, and resolves each edge through GetEdgeForIndex when it needs it. In the editor, Update
 * runs each frame: UpdatePosition passes a plane-fixed node's position through its 2D plane form
 * and, after a change, makes the connected edges recompute their transforms. In play mode it
 * records the 2D position and disables itself after the first Update. Destroying a node
 * disconnects its edges and notifies the graph; traversal and neighbour searches walk the same
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A node in a graph, with an arbitrary number of incoming and outgoing edges
[ExecuteInEditMode]
[AddComponentMenu("TSGraphs/TSGraphNode")]
public class TSGraphNode : MonoBehaviour
{
    public int NodeID = -1; /* automatically assigned */
    public bool FixToPlane;
    public TSPlane AssociatedPlane;
    public TSGraph Graph;
    /// <summary>
    /// ConnectionGraphs and ConnectionIDs are parallel: entry i in both names one edge, and each
    /// add or remove in this class changes both lists at the same index.
    /// </summary>
    public List<TSGraph> ConnectionGraphs = new List<TSGraph>();
    public List<int> ConnectionIDs = new List<int>();
    /// <summary>
    /// Serialized direct edge references, consumed and emptied by ReplaceConnectionsWithIndices.
    /// </summary>
    [SerializeField]
    private List<TSGraphEdge> Connections = new List<TSGraphEdge>();



    /// <summary>
    /// Last applied position and FixToPlane value; the editor branch of UpdatePosition refreshes
    /// edges only when either one differs.
    /// </summary>
    private Vector3 m_PreviousPosition;
    private Vector2 m_PositionAlongPlane;
    private bool m_LastFixToPlane = false;
    private bool m_PreviouslyConnected = false;
    private bool m_ShouldCheckConnections = false;
    /// <summary>
    /// Starts true and is reset to true in Awake, so the first editor UpdatePosition refreshes
    /// edges even if nothing moved.
    /// </summary>
    private bool m_ForceUpdate = true;

    public Vector2 PositionAlongPlane
    {
        get { return m_PositionAlongPlane; }
        set { m_PositionAlongPlane = value; }
    }

    void Awake()
    {
        if (Graph)
            Graph.UpdateGraphVersion();

        if (Application.isPlaying)
        {
            UpdatePosition();
        }

        m_ForceUpdate = true;
        m_ShouldCheckConnections = false;
        m_PreviouslyConnected = true;

        if (Application.isPlaying && Graph != null && !this.transform.IsChildOf(Graph.transform))
        {
            Debug.LogError("Node must be child of graph");
        }
    }
    void Update()
    {
        // Play mode needs only one pass, so the node disables itself; the rest of this Update
        // still runs.
        if (Application.isPlaying)
            this.enabled = false;

        UpdatePosition(); // hack update every frame :(

        // The first node to update while the graph has no root becomes the root.
        if (Graph && Graph.root == null)
        {
            Graph.root = this;
        }

        // A check requested through CheckConnectionsOnNextUpdate is consumed here once.
        if (m_ShouldCheckConnections)
        {
            m_ShouldCheckConnections = false;
            CheckConnections();
        }
    }
    public void UpdatePosition(Vector3 move = default(Vector3))
    {
        // The offset is added before either branch. Play mode stores the flattened 2D position and
        // moves the transform without snapping or touching edges.
        Vector3 newPosition = transform.position + move;

        if (Application.isPlaying)
        {
            m_PositionAlongPlane = TSMath.Vector3_To_Vector2(newPosition);
            transform.position = newPosition;  
            m_PreviousPosition = transform.position;
        }
        else
        {
            // A plane-fixed node's position round-trips through its 2D plane form, so only what
            // that form keeps survives.
            if (FixToPlane && AssociatedPlane != null)
            {
                m_PositionAlongPlane = TSMath.Vector3_To_Vector2(newPosition);
                newPosition = TSMath.Vector2_To_Vector3(m_PositionAlongPlane);
            }

            if ((transform.position - newPosition).sqrMagnitude > 0.0001f)
                transform.position = newPosition; /* quantize */

            // Edges are refreshed only after a real move, on the forced first pass, or when
            // FixToPlane is toggled; ids that no longer resolve are skipped.
            if (m_ForceUpdate || m_PreviousPosition != transform.position || m_LastFixToPlane != FixToPlane)
            {
                m_LastFixToPlane = FixToPlane;
                m_ForceUpdate = false;
                m_PreviousPosition = transform.position;

                for (int wh = 0; wh < this.ConnectionIDs.Count; wh++)
                {
                    TSGraphEdge e = ConnectionGraphs[wh].GetEdgeForIndex(ConnectionIDs[wh], this);
                    if (e != null)
                        e.UpdateTransform();
                }
            }
        }
    }

    public void MoveBy(Vector3 direction)
    {
        UpdatePosition(direction);
    }

    public Vector2 GetPosition2D()
    {
        // The error is only logged; the stored 2D position is still returned.
        if (!this.FixToPlane || this.AssociatedPlane == null)
        {
            Debug.LogError("No associated plane, 2D position not proper!");
        }

        return m_PositionAlongPlane;
    }

    protected void OnDrawGizmos()
    {
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
            return;

        float size = TSGraphProperties.GizmosScale;

        // Gizmo size is scaled by MetersToWorldSpace when an object tagged GameEngine with that
        // component exists; otherwise the base scale is used.
        GameObject go = GameObject.FindGameObjectWithTag("GameEngine");
        if (go)
        {
            GameEngine gameEngine = go.GetComponent<GameEngine>();
            if (gameEngine)
            {
                size *= gameEngine.MetersToWorldSpace;
            }
        }

        TSGraphNodeData nodeData = GetComponent<TSGraphNodeData>();
        if (nodeData && !nodeData.ShouldDrawNodeGizmos())
        {
            return;
        }

        Gizmos.DrawIcon(transform.position, "PathGizmo.png", true);

        Gizmos.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        Gizmos.DrawWireSphere(transform.position, 0.02f * size);
    }

    void OnDestroy()
    {
        if (GameEngine.s_bLevelLoading || (Application.isPlaying && GameEngine.s_bAppShuttingDown))
            return;

        // Works from the end of the lists. An id that no longer resolves is dropped from both
        // lists directly; otherwise the edge is removed here and disconnected, which also unlinks
        // it from its other node.
        while (ConnectionIDs.Count > 0)
        {
            int lastIndex = ConnectionIDs.Count - 1;
            TSGraphEdge edge = this.ConnectionGraphs[lastIndex].GetEdgeForIndex(this.ConnectionIDs[lastIndex], this);
            if (edge == null)
            {
                // hmm, edge is already gone
                ConnectionIDs.RemoveAt(lastIndex);
                ConnectionGraphs.RemoveAt(lastIndex);
                continue;
            }

            RemoveConnection(edge);
            edge.Disconnect();
        }

        if (Graph != null)
        {
            Graph.NotifyNodeDestroy(this);
        }
    }

    // attempt to find the next node in a graph traversal
    public bool GetNextNode(out TSGraphEdge nextEdge, out TSGraphNode nextNode, bool cycleLeft = false)
    {
        // iterate over all connections to find 
        for (int i = 0; i < ConnectionIDs.Count; i++)
        {
            int ID = this.ConnectionIDs[i];
            TSGraph graph = ConnectionGraphs[i];

            TSGraphEdge curEdge = graph.GetEdgeForIndex(ID, this);

            if (curEdge == null)
                continue;

            // With cycleLeft, only edges ending at this node qualify, so Traverse has to move end
            // to start and a directional edge is rejected. Otherwise edges starting here are
            // walked forward. The first match in list order wins, not the priority order.
            if (cycleLeft)
            {
                if (curEdge.GetEndNode() != this)
                {
                    continue;
                }
            }
            else
            {
                if (curEdge.GetStartNode() != this)
                {
                    continue;
                }
            }

            TSGraphNode destNode;
            if (curEdge.Traverse(this, out destNode))
            {
                nextEdge = curEdge;
                nextNode = destNode;
                return true;
            }
        }

        nextNode = null;
        nextEdge = null;
        return false;
    }

    void CheckConnections()
    {
    }

    public void CheckConnectionsOnNextUpdate()
    {
        m_ShouldCheckConnections = true;
    }

    public bool IsInsideOfCollider(Collider collider)
    {
        Vector3 boundsCent = collider.bounds.center;
        Vector3 nodeCent = transform.position;
        Vector3 goal = boundsCent - nodeCent;

        // Casts from the node toward the centre of the collider's bounds, stopping at that
        // distance. A hit means a surface lies in between, so the node is outside; no hit is read
        // as inside, relying on a ray that starts inside the collider not hitting it.
        Ray ray = new Ray(nodeCent, goal.normalized);

        RaycastHit hit;
        if (collider.Raycast(ray, out hit, goal.magnitude))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds unseen neighbours to nodes and recurses only from the newly added ones; depth 1
    /// collects direct neighbours. The calling node is not excluded: on a chain A-B-C,
    /// A.GetNodesByDepth(2) with an empty list yields B, then A and C.
    /// </summary>
    public void GetNodesByDepth(int depth, ref List<TSGraphNode> nodes)
    {
        List<TSGraphNode> edgeConnectedNodes = new List<TSGraphNode>();
        for (int i = 0; i < ConnectionIDs.Count; i++)
        {
            TSGraphEdge edge = this.ConnectionGraphs[i].GetEdgeForIndex(this.ConnectionIDs[i], this);
            if (edge == null)
                continue;
            if (edge.GetStartNode() != this && !nodes.Contains(edge.GetStartNode()))
            {
                nodes.Add(edge.GetStartNode());
                edgeConnectedNodes.Add(edge.GetStartNode());
            }
            if (edge.GetEndNode() != this && !nodes.Contains(edge.GetEndNode()))
            {
                nodes.Add(edge.GetEndNode());
                edgeConnectedNodes.Add(edge.GetEndNode());
            }
        }

        if (depth > 1)
        {
            for (int i = 0; i < edgeConnectedNodes.Count; i++)
            {
                edgeConnectedNodes[i].GetNodesByDepth((depth - 1), ref nodes);
            }
        }
    }

    public TSGraphEdge[] PrioritySortedConnections
    {
        get
        {
            List<TSGraphEdge> connectedEdges = new List<TSGraphEdge>();
            for (int i = 0; i < ConnectionIDs.Count; i++)
            {
                int ID = this.ConnectionIDs[i];
                TSGraph graph = ConnectionGraphs[i];
                connectedEdges.Add(graph.GetEdgeForIndex(ID, this));
            }

            // Unresolved or inactive edges are dropped, and the rest are ordered by ascending
            // sortingPriority; OrderBy is stable, so equal priorities keep their connection order.
            connectedEdges.RemoveAll(x => (x == null || !x.gameObject.activeInHierarchy));

            return connectedEdges.OrderBy(x => x.sortingPriority).ToArray();
        }
    }

    public void AddConnection(TSGraphEdge edge)
    {
        if (edge.Graph == null)
        {
            edge.FindGraph();
            edge.Graph.UpdateGraphVersion();
        }

        if (Graph != edge.Graph)
        {
            Debug.Log("" + this + "  Node has a Connection to another graph: " + edge.Graph, this.gameObject);
            edge.Graph.UpdateGraphVersion();
        }

        // No duplicate check is made: adding an edge twice stores two entries, and
        // RemoveConnection later removes both.
        this.ConnectionIDs.Add(edge.EdgeID);
        this.ConnectionGraphs.Add(edge.Graph);
    }

    public void RemoveConnection(TSGraphEdge edge)
    {
        int index = -1;

        // Rescans after each removal until no entry matches both the edge id and its graph, so all
        // duplicates go; an edge that is not present changes nothing.
        while (index < 0)
        {
            for (int i = 0; i < ConnectionIDs.Count; i++)
            {
                if (ConnectionIDs[i] == edge.EdgeID && ConnectionGraphs[i] == edge.Graph)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                this.ConnectionIDs.RemoveAt(index);
                this.ConnectionGraphs.RemoveAt(index);
                index = -1;
            }
            else
            {
                return;
            }
        }
    }

    public void ClearConnections()
    {
        ConnectionIDs.Clear();
        ConnectionGraphs.Clear();
    }

    public void ReplaceConnectionsWithIndices()
    {
        // Null references are skipped, and the list is emptied afterwards so the conversion is not
        // repeated.
        foreach (TSGraphEdge curEdge in Connections)
        {
            if (curEdge == null)
                continue;

            AddConnection(curEdge);
        }

        Connections.Clear();
    }
}
