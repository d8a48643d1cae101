using UnityEngine;

/// <summary>
/// The hidden switch of the gargoyle puzzle: the spider walking into it plays its
/// S2TransformOverTime forward once. It works again only after that transform has been reset and
/// its backward animation is done (ResetAnimComplete).
/// </summary>
public class GargoylesSecretSwitch : MonoBehaviour
{
	public S2TransformOverTime transformOverTime;

	private bool m_bUsed;

	void OnTriggerEnter( Collider other )
	{
		if( m_bUsed || other.transform.parent == null || other.transform.parent.tag != "Spider" )
			return;

		m_bUsed = true;
		transformOverTime.OnS2Message();
	}

	public void ResetAnimComplete()
	{
		m_bUsed = false;
	}
}
