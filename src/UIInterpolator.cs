using UnityEngine;

/// <summary>
/// Base of the UI tweens: each time it is enabled it waits delay seconds, then hands Interpolate
/// a progress running from 0 to 1 over interpolation_time, and switches itself off at the end.
/// </summary>
public abstract class UIInterpolator : MonoBehaviour
{
	public float delay = 0f;
	public float interpolation_time = 1f;

	private float m_Timer;

	protected virtual void OnEnable()
	{
		m_Timer = -delay;
		Interpolate( 0f );
	}

	protected virtual void Update()
	{
		m_Timer += Time.deltaTime;
		if( m_Timer < 0f )
			return;

		float progress = interpolation_time > 0f ? Mathf.Clamp01( m_Timer / interpolation_time ) : 1f;
		Interpolate( progress );

		if( progress >= 1f )
			enabled = false;
	}

	protected abstract void Interpolate( float progress );
}
