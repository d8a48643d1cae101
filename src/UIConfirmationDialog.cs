using UnityEngine;

/// <summary>
/// The shared confirmation dialog: shows the message for its contents when it opens, and carries out
/// what was asked when its OK button is pressed.
/// </summary>
public class UIConfirmationDialog : MonoBehaviour
{
    public ConfirmationDialogContents contents;

    public GameObject quitMessage;
    public GameObject startNewGameMessage;

    void OnEnable()
    {
        quitMessage.SetActive(contents == ConfirmationDialogContents.GOOGLE_PLAY_BACK_AGAIN_TO_QUIT);
        startNewGameMessage.SetActive(contents == ConfirmationDialogContents.START_NEW_GAME);
    }

    public void OkButtonPressed()
    {
        switch (contents)
        {
            case ConfirmationDialogContents.GOOGLE_PLAY_BACK_AGAIN_TO_QUIT:
                Application.Quit();
                break;

            case ConfirmationDialogContents.START_NEW_GAME:
                MainMenuManager.Singleton.StartNewGame();
                break;
        }
    }
}
