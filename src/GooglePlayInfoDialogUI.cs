/*
 * Switches a sign-in dialog between a logged-in panel and a not-logged-in panel according to
 * whether the current social platform reports itself initialized. Update polls that status every
 * frame through a small state machine: UNDEFINED resolves to one panel at once, each settled state
 * flips only when the status changes, and WAIT_THEN_UPDATE holds off for a countdown first. The
 * button handlers call the platform and set the state so that Update picks the panel again.
 */
using UnityEngine;


public class GooglePlayInfoDialogUI : MonoBehaviour {


    public enum DialogState {
        UNDEFINED,
        LOGGED_IN,
        NOT_LOGGED_IN,
        WAIT_THEN_UPDATE,
    }


    public DialogState dialogState;


    public tk2dTextMesh loggedInNameTextMesh;
    public GameObject LoggedInRoot;
    public GameObject NotLoggedInRoot;
    public GameObject AchievementsRoot;

    /// <summary>
    /// Seconds left before WAIT_THEN_UPDATE checks the platform status.
    /// </summary>
    private float wait_timer;


    void OnDisable() {
        AchievementsRoot.SetActive(false);
        // Back to UNDEFINED so the first Update after re-enabling picks the panel from the current
        // status.
        dialogState = DialogState.UNDEFINED;
    }


    void Update() {

        // If the engine hasn't started, it could be null
        if ( GameEngine.Singleton.CurrentSocialPlatform == null )
        {
            return;   
        }


        switch(dialogState) {
        case DialogState.UNDEFINED:
            if(GameEngine.Singleton.CurrentSocialPlatform.IsInitialized() == true ) {
                SetLoggedIn();
            } else {
                SetNotLoggedIn();
            }
            break;   
        case DialogState.LOGGED_IN:
            if(GameEngine.Singleton.CurrentSocialPlatform.IsInitialized() == false) {
                SetNotLoggedIn();
            }
            break;
        case DialogState.NOT_LOGGED_IN:
            if(GameEngine.Singleton.CurrentSocialPlatform.IsInitialized() == true) {
                SetLoggedIn();
            }
            break;
        case DialogState.WAIT_THEN_UPDATE:
            // Example: starting at 0.5 and subtracting 0.016 each frame, the value drops below
            // zero on the 32nd frame.
            wait_timer -= tk2dUITime.deltaTime;
            if(wait_timer < 0) {
                if(GameEngine.Singleton.CurrentSocialPlatform.IsInitialized() == true) {
                    SetLoggedIn();
                } else {
                    SetNotLoggedIn();
                }
            }
            break;
        }

    }


    void SetLoggedIn() {
        NotLoggedInRoot.SetActive(false);
        LoggedInRoot.SetActive(true);
        AchievementsRoot.SetActive(true);
        // The name is set only on entering LOGGED_IN and is not refreshed while the state stays
        // there.
        loggedInNameTextMesh.text = GameEngine.Singleton.CurrentSocialPlatform.GetCurrentPlayerName();
        dialogState = DialogState.LOGGED_IN;
    }

    void SetNotLoggedIn() {
        LoggedInRoot.SetActive(false);
        NotLoggedInRoot.SetActive(true);
        AchievementsRoot.SetActive(false);
        loggedInNameTextMesh.text = string.Empty;
        dialogState = DialogState.NOT_LOGGED_IN;    
    }






    public void SignInButtonPressed() {
        GameEngine.Singleton.CurrentSocialPlatform.AuthenticatePlayer();

        // Update checks nothing until wait_timer drops below zero.
        dialogState = DialogState.WAIT_THEN_UPDATE;
        wait_timer = 0.5f;
    }

    public void SignOutButtonPressed() {
        GameEngine.Singleton.CurrentSocialPlatform.LogOutCurrentPlayer();
        dialogState = DialogState.UNDEFINED;

        wait_timer = 0.5f;
    }

    public void AchievementsButtonPressed() {
        GameEngine.Singleton.CurrentSocialPlatform.ShowPlatformAchievementsUI();
    }

}
