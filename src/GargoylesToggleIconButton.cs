using UnityEngine;

/// <summary>
/// A switch of the gargoyle puzzle that the spider flips by walking into it: on plays its
/// S2TransformOverTime forward, off plays it back. It can't be flipped while the backward
/// animation runs, until ResetAnimComplete.
/// </summary>
public class GargoylesToggleIconButton : MonoBehaviour
{
	public S2TransformOverTime transformOverTime;

	private bool m_bOn;
	private bool m_bResetting;

	void OnTriggerEnter( Collider other )
	{
		if( m_bResetting || other.transform.parent == null || other.transform.parent.tag != "Spider" )
			return;

		m_bOn = !m_bOn;
		if( m_bOn )
		{
			transformOverTime.OnS2Message();
		}
		else
		{
			m_bResetting = true;
			transformOverTime.Reset( true );
		}
	}

	public void ResetAnimComplete()
	{
		m_bResetting = false;
	}
}
