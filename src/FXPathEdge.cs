using UnityEngine;

/// <summary>
/// FXPathEdge is the first edge in an effect path
/// </summary>
public class FXPathEdge : TSGraphEdgeData
{
	/// <summary>
	/// Per-edge speed scale for effects on this path. The default 1 leaves speed unchanged.
	/// </summary>
	public float m_SpeedModifier = 1.0f;

	public float SpeedModifier { 
		get{ return m_SpeedModifier;}
		set{ m_SpeedModifier = value; }
	}

	public override bool ShouldDrawEdgeGizmos() { return true; }
}
