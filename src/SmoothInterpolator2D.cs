using UnityEngine;

/// <summary>
/// Eases a point from one position to another, one SmoothInterpolator1D per axis.
/// </summary>
public class SmoothInterpolator2D
{
	SmoothInterpolator1D m_X = new SmoothInterpolator1D();
	SmoothInterpolator1D m_Y = new SmoothInterpolator1D();
	Vector2 m_Target;

	public Vector2 Target
	{
		get { return m_Target; }
	}

	public void Setup( Vector2 from, Vector2 to, float time, INTERP type, float delay = 0f )
	{
		m_X.Setup( from.x, to.x, time, type, delay );
		m_Y.Setup( from.y, to.y, time, type, delay );
		m_Target = to;
	}

	/// <summary>
	/// Advances by deltaTime; true once the point has reached the target.
	/// </summary>
	public bool Interpolate( float deltaTime )
	{
		bool bDoneX = m_X.Interpolate( deltaTime );
		bool bDoneY = m_Y.Interpolate( deltaTime );
		return bDoneX && bDoneY;
	}

	public Vector2 GetValue()
	{
		return new Vector2( m_X.GetValue(), m_Y.GetValue() );
	}

	public bool IsAtTarget()
	{
		return m_X.IsAtTarget() && m_Y.IsAtTarget();
	}
}
