using UnityEngine;

/// <summary>
/// The in-game HUD's end-of-level window: a camera sweep over the room, then the results, whose
/// continue button leaves through currentPortal.
/// </summary>
public class UILevelCompleteWindow : MonoBehaviour
{
	public Portal currentPortal;
	public GameObject m_CameraPreviewRoot;	// shown over the sweep; its button calls EndCameraPreview
	public GameObject m_ResultsRoot;		// its continue button calls ContinueButtonClicked
	public tk2dTextMesh m_FinalScoreText;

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
	}

	public void ContinueButtonClicked()
	{
		HUDManager.Singleton.TransitionAndLoadLevel(currentPortal.destination_level);
	}
}
