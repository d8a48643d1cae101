/*
 * Runs the menu dialogs as a stack: each Show method pushes a dialog root and each Dismiss method
 * pops it. The top entry's UIRoot elements are enabled, and the entry it covers is disabled. On
 * the world map, the settings screen and the Google Play info dialog are turned off when the stack
 * first fills and back on when it empties. Update turns an Escape press and release into a back
 * action: it pops dialogs, raises a back-again-to-quit confirmation, or quits if that confirmation
 * is already on top. The class also starts and ends the credits, records the last session slot
 * clicked and writes the entered name into the current save session.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuManager : MonoBehaviour {

    public GameObject MainMenuRoot;
    public GameObject SettingsRoot;
    public GameObject AdvSettingsRoot;
    public GameObject ResolutionPickerRoot;

    public GameObject SessionsRoot;
    public GameObject SlotOptionsRoot;
    public GameObject SessionInfoRoot;

    public GameObject NameEntryRoot;

    public GameObject GooglePlayInfoDialog;

    public GameObject ConfirmationDialogRoot;

    public GameObject CreditsPrefab;
    /// <summary>
    /// Set on the frame Escape goes down and read on the frame it comes up, so the back action
    /// follows the menu state at key-down, not changes made while the key was held.
    /// </summary>
    bool bWasMenuStackActiveOnStart = false;
    bool bInWorldMapSettingsOnStart = false;
    /// <summary>
    /// Portal passed to ShowCredits; when the credits finish and it is not null,
    /// NotifyCreditsFinished opens the end-game screen with it.
    /// </summary>
    Portal PostCreditsPortal = null;

    static MainMenuManager s_pSingleton = null;
    public static MainMenuManager Singleton { get { return s_pSingleton; } }

    /// <summary>
    /// Open dialog roots, with the last one topmost; Update reads Count to tell whether any menu is
    /// open.
    /// </summary>
    List<GameObject> DialogStack = new List<GameObject>();

    /// <summary>
    /// Unlike LoadScreenManager, a later instance is not destroyed and is not kept across loads; it
    /// simply leaves Singleton pointing at the first.
    /// </summary>
    void Awake()
    {
        if (s_pSingleton != null)
        {
            return;
        }
        s_pSingleton = this;
    }

    void Update()
    {
        WorldMapManager world_man = null;
        // Key-down and key-up are read separately, and world_man is looked up on either frame
        // because both the caching step and the acting step need the world map state.
        bool bBackOnLevel = Input.GetKeyDown(KeyCode.Escape);
        bool bBackUpLevel = Input.GetKeyUp(KeyCode.Escape);
        bool bMenuActive = (DialogStack.Count > 0);
        if (bBackUpLevel || bBackOnLevel)
        {
            if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
            {
                GameObject world_obj = GameObject.FindGameObjectWithTag("WorldMapManager");
                if (world_obj)
                {
                    world_man = world_obj.GetComponent<WorldMapManager>();
                }
            }
        }

        // if just hit ESC key down, cache some state.
        if (bBackOnLevel == true)
        {
            if (bMenuActive == true)
            {
                bWasMenuStackActiveOnStart = true;
            }
            else
            {
                bWasMenuStackActiveOnStart = false;
            }
            // The settings flag is only refreshed on the world map; elsewhere it keeps its value
            // until the key-up reset clears it.
            if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
            {
                if (world_man && world_man.MapState == WorldMapState.SETTINGS)
                {
                    bInWorldMapSettingsOnStart = true;
                }
                else
                {
                    bInWorldMapSettingsOnStart = false;
                }
            }
        }

        if (bBackUpLevel)
        {
            // when we are asking if the player wants to quit, we check to see if they want to go back again,
            // in this case ... QUIT.
            if (bWasMenuStackActiveOnStart == true && bMenuActive == true)
            {
                // Example: the stack holds the main menu with the back-again confirmation on top,
                // and a press that started with a menu open then quits the application on release.
                GameObject dialog_root = DialogStack[DialogStack.Count - 1];
                UIConfirmationDialog conf_d = dialog_root.GetComponent<UIConfirmationDialog>();
                if (conf_d != null && conf_d.contents == ConfirmationDialogContents.GOOGLE_PLAY_BACK_AGAIN_TO_QUIT)
                {
                    Application.Quit();
                    return;
                }
            }

            if (GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
            {
                // In a level, a release whose press began with no menu open does nothing. With two
                // or more dialogs it pops just the top one; with exactly one it stacks the quit
                // confirmation on top instead of closing it.
                if (bWasMenuStackActiveOnStart == true)
                {
                    // if it was on, there are other menus we need to dismiss.
                    if (DialogStack.Count > 1)
                    {
                        PopDialog();
                    }
                    else
                    {
                        // this is the top dialog on level, confirm back one more time, QUIT!
                        ActivateConfirmationDialog(ConfirmationDialogContents.GOOGLE_PLAY_BACK_AGAIN_TO_QUIT);
                    }
                }
            }
            else if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
            {
                // if last time SC was pressed, the menu was open... close it.
                if (bMenuActive == true)
                {
                    PopDialog();
                }
                else
                {
                    // With nothing open, a quit prompt is raised only if the settings screen was
                    // showing at key-down and is still showing at key-up.
                    if (bWasMenuStackActiveOnStart == false && bInWorldMapSettingsOnStart == true)
                    {
                        // if we were on SC pressed down and we are still on settings screen, ask if we want to quit now
                        if (world_man && world_man.MapState == WorldMapState.SETTINGS)
                        {
                            ActivateConfirmationDialog(ConfirmationDialogContents.GOOGLE_PLAY_BACK_AGAIN_TO_QUIT);
                        }
                    }
                }
            }
            // ensure they are reset to false for later
            bWasMenuStackActiveOnStart = false;
            bInWorldMapSettingsOnStart = false;
        }
    }

    /// <summary>
    /// Activates the new root first so that TryEnable's activeSelf check passes at the end, and
    /// disables the covered dialog before adding the new one. The root is added without checking
    /// whether it is already on the stack.
    /// </summary>
    void PushDialog(GameObject dialog_root)
    {
        dialog_root.SetActive(true);

        if (DialogStack.Count > 0)
        {
            GameObject last_dialog = DialogStack[DialogStack.Count - 1];
            TryDisable(last_dialog);
        }
        else
        {
            // Passing true also switches the world map to ADVANCED_SETTINGS, which
            // TryEnableWorldMapSettings sets back to SETTINGS once the stack empties again.
            TryDisableWorldMapSettings(true); // temporarily disable the setting screen when a popup is pushed.
        }

        DialogStack.Add(dialog_root);

        TryEnable(dialog_root); 
    }

    /// <summary>
    /// With bImmediate the top root is deactivated at once; otherwise Dismiss is broadcast to it
    /// and its receivers handle closing. In both cases the entry is removed now and the newly
    /// exposed dialog, or the world map settings if none remain, is re-enabled. On an empty stack
    /// nothing happens.
    /// </summary>
    void PopDialog(bool bImmediate = false)
    {
        if (DialogStack.Count > 0)
        {
            GameObject last_dialog = DialogStack[DialogStack.Count - 1];
            if (bImmediate == true)
            {
                last_dialog.SetActive(false);
            }
            else
            {
                last_dialog.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
            }
            DialogStack.RemoveAt(DialogStack.Count - 1);
            if (DialogStack.Count > 0)
            {
                last_dialog = DialogStack[DialogStack.Count - 1];

                TryEnable(last_dialog);
            }
            else
            {
                TryEnableWorldMapSettings();  // renable the settings on the world map if it was disabled earlier.
            }
        }
    }
    /// <summary>
    /// Acts only on the world map with a tagged WorldMapManager present: it disables that manager's
    /// settings UI and hides the Google Play info dialog.
    /// </summary>
    public void TryDisableWorldMapSettings(bool bPushingSettings = false)
    {
        if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
        {
            GameObject world_obj = GameObject.FindGameObjectWithTag("WorldMapManager");
            if (world_obj)
            {
                WorldMapManager w_man = world_obj.GetComponent<WorldMapManager>();
                if (w_man.SettingsScreenUIRoot)
                {
                    TryDisable(w_man.SettingsScreenUIRoot.gameObject);

                }
                if (bPushingSettings == true)
                {
                    w_man.SetWorldMapState(WorldMapState.ADVANCED_SETTINGS);
                }
                // Google Play Info - polish discussion - Note prior to this message you need to set the game to honor the back key otherwise nothing will happen.
                if (GooglePlayInfoDialog != null && GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
                {
                    GooglePlayInfoDialog.SetActive(false);
                }
            }

        }
    }
    /// <summary>
    /// Re-enables the settings UI, forces the map state to SETTINGS and shows the info dialog,
    /// whatever state the map was in before.
    /// </summary>
    public void TryEnableWorldMapSettings()
    {
        if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
        {
            GameObject world_obj = GameObject.FindGameObjectWithTag("WorldMapManager");
            if (world_obj)
            {
                WorldMapManager w_man = world_obj.GetComponent<WorldMapManager>();
                if (w_man.SettingsScreenUIRoot)
                {
                    TryEnable(w_man.SettingsScreenUIRoot.gameObject);
                }
                w_man.SetWorldMapState(WorldMapState.SETTINGS);
                if (GooglePlayInfoDialog != null && GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
                {
                    GooglePlayInfoDialog.SetActive(true);
                }
            }

        }
    }
    public void ShowMainMenu()
    {
        // On the world map, pushing onto an empty stack hides the info dialog; in a level the info
        // dialog is shown along with the menu instead.
        PushDialog(MainMenuRoot);

        // Google Play Info - polish discussion - Note prior to this message you need to set the game to honor the back key otherwise nothing will happen.
        if (GooglePlayInfoDialog != null && GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            GooglePlayInfoDialog.SetActive(true);
        }
    }
    public void DismissMainMenu()
    {
        PopDialog();

        // Google Play Info - polish discussion - Note prior to this message you need to set the game to honor the back key otherwise nothing will happen.
        if (GooglePlayInfoDialog != null && GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            GooglePlayInfoDialog.SetActive(false);
        }

        // Resume: play goes on where the HUD's menu button paused it (InGameHUDManager.OpenMainMenu).
        if (GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            // These run after the pop even if other dialogs are still on the stack.
            GameEngine.Singleton.SetGamePaused(false, GameEngine.Singleton.CurrentLevelData.CurrentGameMode);
            HUDManager.Singleton.ReturnToPreviousState();
            HUDManager.Singleton.NotifyMainMenuFinished();
        }
    }
    public void ShowSettingsDialog()
    {
        PushDialog(SettingsRoot);
    }
    public void DismissSettingsDialog()
    {
        PopDialog();
    }
   
    public void ShowAdvancedSettingsDialog()
    {
        PushDialog(AdvSettingsRoot);
    }
    public void DismissAdvancedSettingsDialog()
    {
        PopDialog();
    }

    public void ShowResolutionPicker()
    {
        PushDialog(ResolutionPickerRoot);
    }
    public void DismissResolutionPicker()
    {
        PopDialog();
    }

    public void ShowSessionDialog()
    {
        PushDialog(SessionsRoot);
    }
    public void DismissSessionDialog()
    {
        PopDialog();
    }
    public void ShowSessionInfoDialog()
    {
        PushDialog(SessionInfoRoot);
    }
    public void DismissSessionInfoDialog()
    {
        PopDialog();
    }
    public void ShowCurrentSlotOptionsDialog()
    {
        PushDialog(SlotOptionsRoot);
    }
    public void DismissCurrentSlotOptionsDialog()
    {
        PopDialog();
    }
    public void ShowCredits()
    {
        // Credits with no portal, so NotifyCreditsFinished opens no end-game screen afterwards.
        ShowCredits(null);
    }
    public bool bCreditsActive = false;
    GameObject InstantiatedCredits = null;
    public void ShowCredits(Portal post_credits_portal)
    {
        // Google Play Info - polish discussion - Note prior to this message you need to set the game to honor the back key otherwise nothing will happen.
        HideAll_Immediate(false);

        InstantiatedCredits = Instantiate(CreditsPrefab) as GameObject;
        InstantiatedCredits.SetActive(true);
        bCreditsActive = true;
        PostCreditsPortal = post_credits_portal;
    }
    public void DismissCredits()
    {
        // Asks the credits object's CreditsManager to end; bCreditsActive and InstantiatedCredits
        // are cleared only in NotifyCreditsFinished. Does nothing when no credits object exists.
        if (InstantiatedCredits == null)
        {
            return;
        }
        CreditsManager mgr = InstantiatedCredits.GetComponent<CreditsManager>();
        mgr.EndCredits();
    }
    public void NotifyCreditsFinished()
    {
        bCreditsActive = false;
        InstantiatedCredits = null;
        // Returns the world map to its settings state and restores its chunks before any end-game
        // screen is opened.
        if (GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
        {
            GameObject world_map_go = GameObject.FindGameObjectWithTag("WorldMapManager");
            if (world_map_go)
            {
                WorldMapManager w_mgr = world_map_go.GetComponent<WorldMapManager>();
                w_mgr.SetState_Settings();
                w_mgr.RestoreWorldMapChunksPostCredits();
            }
        }
        if (PostCreditsPortal != null)
        {
            HUDManager.Singleton.OpenEndGameScreen(PostCreditsPortal,true);
        }

    }
    public bool AreCreditsActive()
    {
        return bCreditsActive;
    }
    public void ShowNameEntryDialog()
    {
        PushDialog(NameEntryRoot);
    }
    public void DismissNameEntryDialog()
    {
        // The dialog is popped before the name is read. The input is searched with inactive
        // children included, so it is found even if the dismiss has already hidden it.
        PopDialog();

        // The typed name becomes the current slot's; an empty entry keeps the old one.
        tk2dUITextInput name_input = NameEntryRoot.GetComponentInChildren<tk2dUITextInput>(true);
        if (name_input.Text.Length > 0)
        {
            SaveManager.Singleton.CurrentSession.PlayerName = name_input.Text;
        }

        // Refreshes each active slot UI and the session info text so the new name appears without
        // reopening those dialogs.
        SessionSlotUI[] slot_uis = SessionsRoot.GetComponentsInChildren<SessionSlotUI>();
        foreach (SessionSlotUI ui_slot in slot_uis)
        {
            ui_slot.UpdateDataFromSave();
        }

        UISetTextWithPlayerName nametxt = SessionInfoRoot.GetComponentInChildren<UISetTextWithPlayerName>();
        if (nametxt)
        {
            nametxt.UpdateName();
        }
    }

    /// <summary>
    /// Pops until the stack is empty; the default of true deactivates each root at once instead of
    /// broadcasting Dismiss. The last pop re-enables the world map settings, and the info dialog is
    /// then hidden in any scene.
    /// </summary>
    public void HideAll_Immediate(bool bImmediate = true)
    {
        while (DialogStack.Count > 0)
        {
            PopDialog(bImmediate);
        }

        // Google Play Info - polish discussion - Note prior to this message you need to set the game to honor the back key otherwise nothing will happen.
        if (GooglePlayInfoDialog != null)
        {
            GooglePlayInfoDialog.SetActive(false);
        }
    }
    public void ActivateConfirmationDialog(ConfirmationDialogContents dialog_contents)
    {
        UIConfirmationDialog dia = ConfirmationDialogRoot.GetComponent<UIConfirmationDialog>();
        // Contents are set before the push, so the single shared confirmation root shows the
        // chosen message; Update reads this field back to detect the quit prompt.
        dia.contents = dialog_contents;

        PushDialog(ConfirmationDialogRoot);
    }
    public void DismissConfirmationDialog()
    {
        PopDialog();
    }

    /// <summary>
    /// Returns false and does nothing for null or inactive roots; otherwise the object must carry a
    /// UIRoot component.
    /// </summary>
    bool TryDisable(GameObject root_GO)
    {
        if (root_GO != null && root_GO.activeSelf == true)
        {
            UIRoot root = root_GO.GetComponent<UIRoot>();
            root.DisableUIElements();
            return true;
        }
        return false;
    }
    bool TryEnable(GameObject root_GO)
    {
        if (root_GO != null && root_GO.activeSelf == true)
        {
            UIRoot root = root_GO.GetComponent<UIRoot>();
            root.EnableUIElements();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stays -1 until a slot button is pressed; StartNewGame and LoadSaveSession pass it straight
    /// to SaveManager.
    /// </summary>
    int last_slot_clicked = -1;
    public int CurrentUISaveSlot { get { return last_slot_clicked; } }
    public void OnSessionSlotButtonPressed(tk2dUIItem item)
    {
        SessionSlotUI ss_ui = item.gameObject.GetComponent<SessionSlotUI>();
        if (ss_ui)
        {
            SessionSaveData current_slot_data = SaveManager.Singleton.CurrentSession;

            last_slot_clicked = ss_ui.slot_index;
            // Clicking the slot already in use shows its info. Another slot shows its options if
            // that session finished training, and otherwise asks to start a new game there.
            if (ss_ui.slot_index == current_slot_data.SessionIndex)
            {
                ShowSessionInfoDialog();
            }
            else
            {
                SessionSaveData data = SaveManager.Singleton.GetSessionForIndex(ss_ui.slot_index);
                if (data.HasFinishedTraining() == true)
                {
                    ShowCurrentSlotOptionsDialog();
                }
                else
                {
                    ActivateConfirmationDialog(ConfirmationDialogContents.START_NEW_GAME);
                }
            }
        }
    }

    public void StartNewGame()
    {
        // All dialogs are hidden immediately before SaveManager starts the new game.
        HideAll_Immediate(true);

        SaveManager.Singleton.StartNewGame(last_slot_clicked);
    }
    public void LoadSaveSession()
    {
        HideAll_Immediate(true);
        SaveManager.Singleton.LoadSessionSave(last_slot_clicked);
    }
}
