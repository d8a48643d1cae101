/*
 * Applies the configured key context to the input manager whenever this object is enabled.
 */
using UnityEngine;

public class UISetInputContext : MonoBehaviour
{
	public KeyInputContext context = KeyInputContext.IN_METAGAME;


	void OnEnable()
	{
		SpiderInputManager.Singleton.SetKeyInputContext(context);
	}
}
