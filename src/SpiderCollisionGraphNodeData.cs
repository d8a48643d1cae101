/*
 * Draws this node's gizmo only while collision paths are shown.
 */
using UnityEngine;

public class SpiderCollisionGraphNodeData : TSGraphNodeData
{
	public override bool ShouldDrawNodeGizmos() { return SpiderToolsProperties.m_bShowCollisionPaths; }
}
