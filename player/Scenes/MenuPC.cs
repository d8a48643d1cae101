// The PC pieces of the UI master: the mouse pointer and jump indicators of PCUIManager on the object tagged
// PCUIMaster (with the two players' jump arcs), the settings dialog's resolution picker, the sign-in dialog that
// the main menu shows in a level, and the gamepad's highlight over the main menu's buttons.
using UnityEngine;
using static Build;

public static class MenuPC
{
    public static void Build(GameObject root, MainMenuManager menu)
    {
        // The tk2d UI camera is pixel perfect: a unit of its camera space is a screen pixel.
        root.GetComponentInChildren<Camera>().orthographicSize = Screen.height * 0.5f;

        GameObject pcui = Obj("PCUIMaster", root, "PCUIMaster");
        PCUIManager manager = pcui.AddComponent<PCUIManager>();
        manager.mouse_pointer = Indicator("MousePointer", pcui, "pointer");
        manager.jump_indicator = Indicator("JumpIndicator", pcui, "jump");
        manager.cancel_indicator = Indicator("CancelIndicator", pcui, "cancel");
        manager.walk_arrow = Indicator("WalkArrow", pcui, "walk");
        manager.jump_arc = JumpArc("JumpArc", pcui);
        manager.jump_arc_P2 = JumpArc("JumpArcP2", pcui);

        Button("ResolutionsButton", menu.SettingsRoot, "Resolution", root, "ShowResolutionPicker");
        menu.ResolutionPickerRoot = ResolutionPicker(root);
        menu.GooglePlayInfoDialog = SignInDialog(root);
        GamepadHighlight(menu.MainMenuRoot);
    }

    // Over a button in play, the PC UI shows the plain pointer.
    public static void Hover(GameObject button)
    {
        tk2dUIHoverItem hover = button.AddComponent<tk2dUIHoverItem>();
        hover.sendMessageTarget = GameObject.FindWithTag("PCUIMaster");
        hover.SendMessageOnToggleHoverMethodName = "ToggleHoverOnMenuButton";
    }

    // The gamepad's highlight over a dialog's buttons, which stand in a column: the stick moves it from button to
    // button, A (OK) clicks the one under it.
    static void GamepadHighlight(GameObject dialog)
    {
        tk2dUIItem[] buttons = dialog.GetComponentsInChildren<tk2dUIItem>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.localPosition = new Vector3(0f, -60f * i, 0f);
        }
        GameObject highlight = Obj("GamepadHighlight", dialog);
        GamepadMenuHighlighter highlighter = highlight.AddComponent<GamepadMenuHighlighter>();
        highlighter.items_root = dialog;
        highlighter.clickSpoofer = highlight.AddComponent<UIItemClickSpoofer>();
    }

    // A mouse indicator that starts off; its text shows on screen while it is on.
    static GameObject Indicator(string name, GameObject parent, string text)
    {
        GameObject go = Text(name, parent, text).gameObject;
        go.SetActive(false);
        return go;
    }

    static UIJumpArc JumpArc(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<LineRenderer>();
        return go.AddComponent<UIJumpArc>();
    }

    // One button a display mode, laid out from a template (a click applies its size); the header has a drop shadow;
    // the picker is listed anew and shown at full alpha each time it opens.
    static GameObject ResolutionPicker(GameObject root)
    {
        GameObject dialog = Off("ResolutionPicker", root);
        dialog.AddComponent<UIRoot>();
        UIAlphaOverTime fade = dialog.AddComponent<UIAlphaOverTime>();
        ResolutionPicker picker = dialog.AddComponent<ResolutionPicker>();
        picker.HeaderText = Text("ResolutionHeader", dialog, "Resolution");
        MakeDropShadow shadow = picker.HeaderText.gameObject.AddComponent<MakeDropShadow>();
        shadow.shadowTextMesh = Text("ResolutionHeaderShadow", dialog);
        shadow.shadowGameObject = shadow.shadowTextMesh.gameObject;

        picker.ResButtonTemplate = Off("ResolutionButtonTemplate", dialog);
        picker.ResButtonTemplate.AddComponent<BoxCollider>().size = new Vector3(240f, 48f, 1f);
        tk2dUIItem item = picker.ResButtonTemplate.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = picker.ResButtonTemplate;
        item.SendMessageOnClickMethodName = "OnResolutionButtonPressed";
        picker.ResButtonTemplate.AddComponent<ResolutionButton>();
        picker.ResButtonTemplate.AddComponent<tk2dTextMesh>();

        picker.CancelButtonRoot = Obj("ResolutionCancel", dialog);
        Button("ResolutionBackButton", picker.CancelButtonRoot, "Back", root, "DismissResolutionPicker");

        CallMethodOnEnable list_anew = Obj("ListAnew", dialog).AddComponent<CallMethodOnEnable>();
        list_anew.callMethodTarget = dialog;
        list_anew.callMethodString = "DoLayout";
        Obj("ShowAtOnce", dialog).AddComponent<BypassAlphaOverTimeTimersOnEnable>().alphaOverTimes = new[] { fade };
        return dialog;
    }

    // The platform sign-in panel: signed out here, so its sign-in button shows.
    static GameObject SignInDialog(GameObject root)
    {
        GameObject dialog = Off("SignInDialog", root);
        GooglePlayInfoDialogUI ui = dialog.AddComponent<GooglePlayInfoDialogUI>();
        ui.LoggedInRoot = Off("SignedIn", dialog);
        ui.loggedInNameTextMesh = Text("SignedInName", ui.LoggedInRoot);
        Button("SignOutButton", ui.LoggedInRoot, "Sign out", dialog, "SignOutButtonPressed");
        ui.NotLoggedInRoot = Off("SignedOut", dialog);
        Text("SignedOutText", ui.NotLoggedInRoot, "Not signed in");
        Button("SignInButton", ui.NotLoggedInRoot, "Sign in", dialog, "SignInButtonPressed");
        ui.AchievementsRoot = Off("Achievements", dialog);
        Button("AchievementsButton", ui.AchievementsRoot, "Achievements", dialog, "AchievementsButtonPressed");
        return dialog;
    }
}
