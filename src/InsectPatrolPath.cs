using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Patrol route for InsectBehavior_FollowPath: the nodes of m_PatrolPath, followed edge by edge
/// from its root, visited in follow_path_type order. The end of a ONE_WAY route tells the insect
/// its path is complete.
/// </summary>
public class InsectPatrolPath : MonoBehaviour
{
    public TSGraph m_PatrolPath;
    public FollowPathType follow_path_type = FollowPathType.LOOP;

    // Smart patrol: skip nodes that lie under a spider web.
    [HideInInspector]
    public bool CullNodesUnderWebs = false;

    int m_CurrentIndex = -1;
    bool m_bTraversingBackwards = false;
    Vector2 m_CurrentNodeLoc = Vector2.zero;

    public Vector2 GetCurrentPathNodeLoc()
    {
        if (m_CurrentIndex < 0)
        {
            SetNextPathNodeTarget();
        }

        return m_CurrentNodeLoc;
    }

    /// <summary>
    /// With every node under a web, the last one tried stays the target.
    /// </summary>
    public void SetNextPathNodeTarget()
    {
        List<Vector2> node_locs = GetPathNodeLocations();
        for (int tries = 0; tries < node_locs.Count; ++tries)
        {
            if (!AdvanceIndex(node_locs.Count))
            {
                GetComponent<Insect>().NotifyPathComplete();
                return;
            }

            m_CurrentNodeLoc = node_locs[m_CurrentIndex];
            if (!CullNodesUnderWebs || !IsUnderWeb(m_CurrentNodeLoc))
            {
                return;
            }
        }
    }

    // Returns false at the end of a ONE_WAY route.
    bool AdvanceIndex(int count)
    {
        switch (follow_path_type)
        {
            case FollowPathType.LOOP:
                m_CurrentIndex = (m_CurrentIndex + 1) % count;
                break;
            case FollowPathType.PING_PONG:
                if (m_CurrentIndex + 1 >= count)
                {
                    m_bTraversingBackwards = true;
                }
                else if (m_CurrentIndex <= 0)
                {
                    m_bTraversingBackwards = false;
                }
                m_CurrentIndex = Mathf.Clamp(m_CurrentIndex + (m_bTraversingBackwards ? -1 : 1), 0, count - 1);
                break;
            case FollowPathType.RANDOM:
                int candidate = Random.Range(0, count);
                while (count > 1 && candidate == m_CurrentIndex)
                {
                    candidate = Random.Range(0, count);
                }
                m_CurrentIndex = candidate;
                break;
            case FollowPathType.ONE_WAY:
                if (m_CurrentIndex + 1 >= count)
                {
                    return false;
                }
                m_CurrentIndex++;
                break;
        }

        return true;
    }

    // Follows outgoing edges from the root until the route ends or comes back on itself.
    List<Vector2> GetPathNodeLocations()
    {
        List<Vector2> locs = new List<Vector2>();
        HashSet<TSGraphNode> visited = new HashSet<TSGraphNode>();
        TSGraphNode node = m_PatrolPath.root;
        while (node != null && visited.Add(node))
        {
            locs.Add(node.PositionAlongPlane);

            TSGraphEdge next_edge;
            TSGraphNode next_node;
            node.GetNextNode(out next_edge, out next_node);
            node = next_node;
        }

        return locs;
    }

    bool IsUnderWeb(Vector2 loc)
    {
        return SpiderWebContainer.Singleton != null && SpiderWebContainer.Singleton.CheckForSpiderWeb(loc, GetComponent<Insect>().CurrentGamePlane) != null;
    }
}
