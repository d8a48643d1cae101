/*
 * Draws this edge's gizmo only while the spider tools toggle for its graph kind is on.
 */
using UnityEngine;

public class InsectPathEdgeData : TSGraphEdgeData
{
	public bool isNavigationGraph = false;
	public override bool ShouldDrawEdgeGizmos() {
		if(isNavigationGraph) return SpiderToolsProperties.m_bShowNavigationGraphs;
		else return SpiderToolsProperties.m_bShowPatrolPaths; 
	}
}
