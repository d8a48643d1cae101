using UnityEngine;

/// <summary>
/// FXPathNode is the default first node of an effect path
/// </summary>
public class FXPathNode : TSGraphNodeData
{
	/// <summary>
	/// Effect path nodes always draw gizmos.
	/// </summary>
	public override bool ShouldDrawNodeGizmos() { return true; }
}
