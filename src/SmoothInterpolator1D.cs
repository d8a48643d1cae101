using UnityEngine;

/// <summary>
/// Eases a value from one number to another over a time, after an optional delay.
/// </summary>
public class SmoothInterpolator1D
{
	float m_From;
	float m_To;
	float m_Time;
	float m_Delay;
	float m_Elapsed;
	INTERP m_Type;
	float m_Value;

	public void Setup( float from, float to, float time, INTERP type, float delay = 0f )
	{
		m_From = from;
		m_To = to;
		m_Time = time;
		m_Type = type;
		m_Delay = delay;
		m_Elapsed = 0f;
		m_Value = from;
	}

	/// <summary>
	/// Advances by deltaTime; true once the value has reached the target.
	/// </summary>
	public bool Interpolate( float deltaTime )
	{
		m_Elapsed += deltaTime;
		float t = (m_Time > 0f) ? Mathf.Clamp01( (m_Elapsed - m_Delay) / m_Time ) : 1f;
		switch( m_Type )
		{
			case INTERP.SmoothStep:
				t = t * t * (3f - 2f * t);
				break;
			case INTERP.Cosine:
				t = (1f - Mathf.Cos( t * Mathf.PI )) * 0.5f;
				break;
			case INTERP.Deceleration:
				t = 1f - (1f - t) * (1f - t);
				break;
		}
		m_Value = m_From + (m_To - m_From) * t;
		return IsAtTarget();
	}

	public float GetValue()
	{
		return m_Value;
	}

	public bool IsAtTarget()
	{
		return m_Elapsed >= m_Delay + m_Time;
	}
}
