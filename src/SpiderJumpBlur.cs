using UnityEngine;

/// <summary>
/// The motion blur behind the jumping spider: its renderers fade in on TurnOnBlur and fade out on
/// TurnOffBlur (at once with TurnOffBlurImmediate).
/// </summary>
public class SpiderJumpBlur : MonoBehaviour
{
	public float FadeTime = 0.15f;

	private Renderer[] m_Renderers;
	private float m_Alpha = 1f;
	private float m_TargetAlpha = 0f;

	void Awake()
	{
		m_Renderers = GetComponentsInChildren<Renderer>( true );
		SetAlpha( 0f );
	}

	void Update()
	{
		float step = Time.deltaTime / FadeTime;
		if( m_TargetAlpha > m_Alpha )
			SetAlpha( Mathf.Min( m_Alpha + step, m_TargetAlpha ) );
		else if( m_TargetAlpha < m_Alpha )
			SetAlpha( Mathf.Max( m_Alpha - step, m_TargetAlpha ) );
	}

	public void TurnOnBlur()
	{
		m_TargetAlpha = 1f;
	}

	public void TurnOffBlur()
	{
		m_TargetAlpha = 0f;
	}

	public void TurnOffBlurImmediate()
	{
		m_TargetAlpha = 0f;
		SetAlpha( 0f );
	}

	void SetAlpha( float alpha )
	{
		m_Alpha = alpha;
		foreach( Renderer r in m_Renderers )
		{
			Color color = r.material.color;
			color.a = alpha;
			r.material.color = color;
			r.enabled = alpha > 0f;
		}
	}
}
