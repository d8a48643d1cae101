using UnityEngine;

/// <summary>
/// The in-game HUD's end-of-level window: a camera sweep over the room, then the results with the
/// high-score list, which takes this level's score; the continue button leaves through currentPortal.
/// </summary>
public class UILevelCompleteWindow : MonoBehaviour
{
	public Portal currentPortal;
	public GameObject m_CameraPreviewRoot;	// shown over the sweep; its button calls EndCameraPreview
	public GameObject m_ResultsRoot;		// its continue button calls ContinueButtonClicked
	public tk2dTextMesh m_FinalScoreText;
	public UIHighScoresListTopScores m_HighScoresList;
	public int num_bugs_eaten;	// taken by the portal before the level's end resets the level stats

	public void DisplayEndGameCameraPreview()
	{
		m_ResultsRoot.SetActive(false);
		m_CameraPreviewRoot.SetActive(true);
		GameObject.FindWithTag("MainCamera").GetComponent<CameraBehavior_ShowEntireRoom>().enabled = true;
	}

	public void EndCameraPreview()
	{
		m_CameraPreviewRoot.SetActive(false);
		m_FinalScoreText.text = GameEngine.Singleton.CurrentLevelData.CurrentGameMode.FinalLevelScore.ToString();
		m_ResultsRoot.SetActive(true);
		m_HighScoresList.SubmitScoreAndDisplayHighScores(GetLevelScore());
	}

	UIHighScoreData GetLevelScore()
	{
		LevelData level = GameEngine.Singleton.CurrentLevelData;
		GameConditions conditions = GameEngine.Singleton.GetComponent<GameConditions>();
		UIHighScoreData score = new UIHighScoreData();
		score.player_name = SaveManager.Singleton.CurrentSession.PlayerName;
		score.score = level.CurrentGameMode.FinalLevelScore;
		score.society_rank = level.CurrentGameMode.LevelRank;
		score.condition_weather = conditions.CurrentWeather;
		score.condition_time = conditions.CurrentTime;
		score.level_id = GameEngine.Singleton.GetComponent<LevelList>().GetDataByFileName(Application.loadedLevelName).id;
		score.time = level.LevelTime;
		score.num_bugs_eaten = num_bugs_eaten;
		score.session_id = SaveManager.Singleton.CurrentSession.SessionIndex;
		return score;
	}

	public void ContinueButtonClicked()
	{
		HUDManager.Singleton.TransitionAndLoadLevel(currentPortal.destination_level);
	}
}
