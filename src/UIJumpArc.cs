using UnityEngine;

/// <summary>
/// While shown, draws with its LineRenderer the path the registered spider's jump would take:
/// its jump input velocity under gravity.
/// </summary>
public class UIJumpArc : MonoBehaviour
{
	public int NumPoints = 20;
	public float TimeStep = 0.05f;

	private Spider m_Spider;
	private LineRenderer m_LineRenderer;
	private bool m_bShow = false;
	private bool m_bArcShown = false;

	void Awake()
	{
		m_LineRenderer = GetComponent<LineRenderer>();
		m_LineRenderer.enabled = false;
	}

	public bool HasRegisteredSpider()
	{
		return m_Spider != null;
	}

	public void RegisterSpider( Spider spider )
	{
		m_Spider = spider;
	}

	public void Show()
	{
		m_bShow = true;
	}

	public void Hide()
	{
		m_bShow = false;
		m_bArcShown = false;
		m_LineRenderer.enabled = false;
	}

	// Forgets the spider too, so the next level's spider can register.
	public void Clear()
	{
		Hide();
		m_Spider = null;
	}

	public bool IsArcShownYet()
	{
		return m_bArcShown;
	}

	void LateUpdate()
	{
		if( !m_bShow || m_Spider == null )
			return;

		SpiderInput input = m_Spider.SpiderInput;
		Vector3 start = m_Spider.transform.position;
		Vector2 velocity = input.m_JumpInputDirection * input.m_JumpInputSpeed;
		Vector2 gravity = GameEngine.Singleton.Gravity;

		m_LineRenderer.SetVertexCount( NumPoints );
		for( int i = 0; i < NumPoints; ++i )
		{
			float t = i * TimeStep;
			Vector2 offset = velocity * t + gravity * ( 0.5f * t * t );
			m_LineRenderer.SetPosition( i, start + new Vector3( offset.x, offset.y, 0f ) );
		}

		m_LineRenderer.enabled = true;
		m_bArcShown = true;
	}
}
