using UnityEngine;

/// <summary>
/// A game mode's own HUD panel; registers itself with the HUD manager while it is enabled.
/// </summary>
public class GameModeUI : MonoBehaviour
{
	void OnEnable()
	{
		HUDManager.Singleton.SetCurrentGameModeUI(this);
	}

	void OnDisable()
	{
		HUDManager.Singleton.ClearCurrentGameModeUI(this);
	}
}
