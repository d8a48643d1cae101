/*
 * On enable, sets each listed alpha fader to full alpha and disables it, skipping null entries,
 * then deactivates its own object.
 */
using UnityEngine;

public class BypassAlphaOverTimeTimersOnEnable : MonoBehaviour 
{
	public UIAlphaOverTime[] alphaOverTimes;

	private void OnEnable()
	{
		foreach(UIAlphaOverTime aot in alphaOverTimes) 
		{
			if (aot == null)
				continue;

			aot.SetAlphaToMax ();
			aot.enabled = false;
		}

		// Deactivate this game object.
		gameObject.SetActive(false);
	}
}
