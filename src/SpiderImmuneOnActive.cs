using UnityEngine;

/// <summary>
/// While any of these components is active, insects cannot damage the spider.
/// </summary>
public class SpiderImmuneOnActive : MonoBehaviour
{
	private static int s_NumActive = 0;

	public static bool IsSpiderCurrentlyImmune()
	{
		return s_NumActive > 0;
	}

	void OnEnable()
	{
		s_NumActive++;
	}

	void OnDisable()
	{
		s_NumActive--;
	}
}
