/*
 * Supplies the graph-specific callbacks that ShortestPathGraphSearch calls: a zero heuristic,
 * expansion to edges traversable from a node, edge length as cost, and the node reached along an
 * edge. GetShortestPath runs a search over these callbacks, and GetNodeListFromPath turns the
 * resulting edge list into the ordered nodes it visits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region Pathfinding
public class TSPathfinding : IShortestPath <TSGraphNode, TSGraphEdge>
{

    // static function
    public static List<TSGraphEdge> GetShortestPath(TSGraphNode fromNode, TSGraphNode toNode)
    {
        ShortestPathGraphSearch <TSGraphNode, TSGraphEdge> searchDaddy = new ShortestPathGraphSearch <TSGraphNode, TSGraphEdge> (new TSPathfinding());
        return searchDaddy.GetShortestPath(fromNode, toNode);
    }

    public static List<TSGraphNode> GetNodeListFromPath(List<TSGraphEdge> path_of_edges)
    {
        List<TSGraphNode> path_of_nodes = new List<TSGraphNode>();

        if (path_of_edges == null || path_of_edges.Count <= 0)
            return path_of_nodes;

        // A single edge is listed in stored start-to-end order, whatever way the search walked it.
        if (path_of_edges.Count == 1)
        {
            path_of_nodes.Add(path_of_edges[0].GetStartNode());
            path_of_nodes.Add(path_of_edges[0].GetEndNode());
            return path_of_nodes;
        }

        TSGraphEdge e1 = path_of_edges[0];
        TSGraphEdge e2 = path_of_edges[1];

        // The first edge's orientation is chosen by which end it shares with the second edge.
        // Example: for edges (A,B) then (C,B), A is not on the second edge, so the list starts A,
        // B and the loop adds C.
        TSGraphNode n1s = e1.GetStartNode();
        TSGraphNode n1e = e1.GetEndNode();
        TSGraphNode n2s = e2.GetStartNode();
        TSGraphNode n2e = e2.GetEndNode();

        // start of list
        if (n1s != n2s && n1s != n2e)
        {
            path_of_nodes.Add(n1s);
            path_of_nodes.Add(n1e);
        }
        else
        {
            path_of_nodes.Add(n1e);
            path_of_nodes.Add(n1s);
        }
        
        // rest of list
        for (int i = 1; i < path_of_edges.Count; i++)
        {
            // Each later edge contributes its start node unless that node is the last one listed,
            // in which case it contributes its end node.
            TSGraphNode lastNode = path_of_nodes[path_of_nodes.Count-1];
            TSGraphEdge curEdge = path_of_edges[i];
            if (curEdge.GetStartNode() != lastNode)
            {
                path_of_nodes.Add(curEdge.GetStartNode());
            }
            else
            {
                path_of_nodes.Add(curEdge.GetEndNode());
            }
        }

        return path_of_nodes;
    }

    // certain (euclidean) heuristics might work better, lets allow for an easy way to swap them around later
    public float Heuristic(TSGraphNode fromNode, TSGraphNode toNode)
    {
        // heuristic must satisfy: g(goal) == 0, and never overestimate remaining cost to goal
        return 0.0f; // djikstras
    }

    public List<TSGraphEdge> Expand(TSGraphNode fromNode)
    {
        // Candidates come in PrioritySortedConnections order, and only edges that Traverse allows
        // from fromNode are kept.
        List<TSGraphEdge> list = new List<TSGraphEdge>();
        // ActionList = available edges to traverse;
        foreach(TSGraphEdge curEdge in fromNode.PrioritySortedConnections) {
            TSGraphNode nextNode;
            if (curEdge.Traverse(fromNode, out nextNode))
            {
                list.Add(curEdge);
            }
        }
        return list;
    }

    public float ActualCost(TSGraphNode fromNode, TSGraphEdge edge)
    {
        TSGraphNode destNode;
        // Cost is the edge length; an edge that cannot be walked from fromNode costs positive
        // infinity, after an error is logged.
        if (edge.Traverse(fromNode, out destNode))
            return edge.Magnitude;
        else
        {
            Debug.LogError(string.Format("Cannot traverse from {0} along edge {1}", fromNode, edge));
            return float.PositiveInfinity;
        }
    }

    public TSGraphNode ApplyAction(TSGraphNode fromNode, TSGraphEdge edge)
    {
        TSGraphNode destNode;
        // Returns the node that Traverse reaches, or null after logging when the edge cannot be
        // walked from fromNode.
        if (edge.Traverse(fromNode, out destNode))
        {
            return destNode;
        }
        else
        {
            Debug.LogError(string.Format("Could not traverse along edge {0} from node {1}, this should be caught way earlier!", edge, fromNode));
            return null;
        }
    }
}
#endregion
