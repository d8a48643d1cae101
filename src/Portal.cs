using UnityEngine;

/// <summary>
/// The level's exit: a spider that walks in completes the level and opens the end screen (after
/// the credits on the last level); the end screen's continue button then loads destination_level.
/// </summary>
public class Portal : MonoBehaviour
{
	public string destination_level = "XX_WORLDMAP";
	public bool show_credits_first;

	void Start()
	{
		HUDManager.Singleton.SetCurrentLevelPortal(gameObject);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag != "Spider" || HUDManager.Singleton.IsInLevelCompleteMode())
			return;

		HUDManager.Singleton.InGameHUD.m_pUILevelCompleteWindow.num_bugs_eaten = Metrics.Singleton.GetNumInsectsEatenInLevel();
		GameEngine.NotifyLevelComplete();

		if (show_credits_first)
			MainMenuManager.Singleton.ShowCredits(this);
		else
			HUDManager.Singleton.OpenEndGameScreen(this);
	}
}
