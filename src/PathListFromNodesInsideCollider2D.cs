/*
 * Collects each SpiderCollisionGraphEdge whose position lies inside this object's Collider2D into
 * the edges array, and draws a red cube at each stored edge while the object is selected in the
 * editor. UpdateList rebuilds the array from scratch on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathListFromNodesInsideCollider2D : MonoBehaviour
{
    public SpiderCollisionGraphEdge[] edges;

    void Awake()
    {
        // The object switches itself off as soon as it wakes, so it takes no part in play.
        gameObject.SetActive(false);
    }

    public void UpdateList()
    {
        // The set drops duplicate edges before the array is sized. This local name hides the
        // field, which is reached through this.
        HashSet<SpiderCollisionGraphEdge> edges = new HashSet<SpiderCollisionGraphEdge>();

        foreach (var edge in FindObjectsOfType<SpiderCollisionGraphEdge>())
        {
            if (edge && GetComponent<Collider2D>().OverlapPoint(edge.transform.position))
            {
                edges.Add(edge);
            }
        }

        this.edges = new SpiderCollisionGraphEdge[edges.Count];
        edges.CopyTo(this.edges);
    }

    void OnDrawGizmosSelected()
    {
        if (edges != null)
        {
            foreach (var edge in edges)
            {
                if (edge != null)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(edge.transform.position, Vector3.one*3);
                }
            }
        }
    }
}
