/*
 * Deactivates its own object on enable unless the well's quest flag is unlocked.
 */
using UnityEngine;

public class HideWellSprite : MonoBehaviour 
{
	void OnEnable()
	{
		if (!QuestFlags.Unlocked(QuestFlag.UNLOCKED_THE_WELL))
		{
			this.gameObject.SetActive (false);
		}
	}
}
