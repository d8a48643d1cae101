using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The PC UI and the settings screens: the mouse pointer and jump indicators, the resolution picker, the sign-in dialog.
public class PCUITests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // Starts the game on a new save and plays the carriage house until its HUD is up.
    public static Spider StartInLevel(string dataPath)
    {
        GameRun.Start(dataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        return UnityEngine.Object.FindObjectOfType<Spider>();
    }

    static PCUIManager PCUI
    {
        get { return GameObject.FindWithTag("PCUIMaster").GetComponent<PCUIManager>(); }
    }

    // The pointer shows where the mouse is in the UI camera's space; held Space draws the jump's arc from the spider
    // with no indicator, and once the spider jumps the jump indicator points from it to the mouse.
    [Fact]
    public void ThePointerFollowsTheMouseHeldSpaceDrawsTheJumpArcAndTheJumpIndicatorPointsAtTheMouse()
    {
        Spider spider = StartInLevel(m_DataPath);
        PCUIManager pcui = PCUI;
        Program.Run("touch 900 400");
        EngineHost.RunFrames(30);
        Program.Run("release");
        EngineHost.RunFrames(30);
        Assert.True(pcui.mouse_pointer.activeSelf);
        Assert.Equal(260f, pcui.transform.position.x, 2);
        Assert.Equal(40f, pcui.transform.position.y, 2);

        Program.Run("keydown Space");
        EngineHost.RunFrames(2);
        LineRenderer arc = pcui.jump_arc.GetComponent<LineRenderer>();
        Assert.True(arc.enabled);
        Assert.Equal(pcui.jump_arc.NumPoints, arc.positionCount);
        Assert.Equal(spider.transform.position, arc.GetPosition(0));
        Assert.True(arc.GetPosition(1).x > arc.GetPosition(0).x && arc.GetPosition(1).y > arc.GetPosition(0).y);
        Assert.False(pcui.mouse_pointer.activeSelf || pcui.jump_indicator.activeSelf);

        Program.Run("keyup Space");
        EngineHost.RunFrames(3);
        Assert.Equal(typeof(SpiderBehavior_Falling), spider.GetCurrentBehavior().GetType());
        Assert.False(arc.enabled);
        Assert.True(pcui.jump_indicator.activeSelf);
        tk2dCamera ui = GameObject.FindWithTag("tk2dCamera").GetComponent<tk2dCamera>();
        Vector2 to_mouse = ui.ScreenToCameraSpace(Input.mousePosition) - ui.WorldToCameraSpace(spider.transform.position);
        float angle = Mathf.Atan2(to_mouse.y, to_mouse.x) * Mathf.Rad2Deg;
        Assert.InRange(Mathf.DeltaAngle(angle, pcui.jump_indicator.transform.rotation.eulerAngles.z), -2f, 2f);
    }

    // Rules the PC UI rests on.

    // In play the pointer hides after two seconds at rest; hovering the HUD's menu button shows it over the jump
    // indicator until the hover ends; the menu, which stops play, shows it whatever the spider last asked for.
    [Fact]
    public void ThePointerHidesAtRestAndShowsOverAButtonAndInTheMenu()
    {
        StartInLevel(m_DataPath);
        PCUIManager pcui = PCUI;
        Program.Run("touch 900 400");
        EngineHost.RunFrames(30);
        Program.Run("release");
        EngineHost.RunFrames(10);
        Assert.True(pcui.mouse_pointer.activeSelf);
        EngineHost.RunFrames(120);
        Assert.False(pcui.mouse_pointer.activeSelf);

        // On the keyboard, the walking spider asks for the jump indicator; it shows once the mouse moves.
        Program.Run("key D");
        EngineHost.RunFrames(2);
        Assert.False(pcui.jump_indicator.activeSelf);
        Input.SetMousePosition(new Vector3(700f, 300f, 0f));
        EngineHost.RunFrames(1);
        Assert.True(pcui.jump_indicator.activeSelf);
        tk2dUIHoverItem menu_button = HUDManager.Singleton.InGameHUD.m_pMainMenuButton.GetComponent<tk2dUIHoverItem>();
        menu_button.IsOver = true;
        EngineHost.RunFrames(1);
        Assert.True(pcui.mouse_pointer.activeSelf);
        Assert.False(pcui.jump_indicator.activeSelf);
        menu_button.IsOver = false;
        EngineHost.RunFrames(1);
        Assert.True(pcui.jump_indicator.activeSelf);

        GameEngine.Singleton.SetGamePaused(true, pcui);
        EngineHost.RunFrames(1);
        Assert.True(pcui.mouse_pointer.activeSelf);
        Assert.False(pcui.jump_indicator.activeSelf);
    }

    // The settings' resolution picker lists the display's modes largest first, a button each; a button sets the
    // screen to its size. The picker shows at once at full alpha, lists the modes anew each time it opens, and its
    // header has a drop shadow.
    [Fact]
    public void TheResolutionPickerListsTheModesAndAButtonSetsTheScreenToItsSize()
    {
        StartInLevel(m_DataPath);
        Program.Click("MainMenuButton");
        Program.Click("SettingsButton");
        Assert.True(Program.Click("ResolutionsButton"));
        EngineHost.RunFrames(1);
        ResolutionButton[] buttons = Buttons();
        Assert.Equal(new[] { "1920 x 1080", "1600 x 900", "1366 x 768", "1280 x 720", "1024 x 768", "800 x 600" },
            buttons.Select(b => b.GetComponent<tk2dTextMesh>().text));
        Assert.True(buttons.All(b => b.transform.localPosition.x == 0f));

        Assert.True(Program.Click("06_ResolutionButton"));
        Assert.Equal(800, Screen.width);
        Assert.Equal(600, Screen.height);
    }

    static ResolutionButton[] Buttons()
    {
        return UnityEngine.Object.FindObjectsOfType<ResolutionButton>().OrderBy(b => b.name).ToArray();
    }

    [Fact]
    public void ThePickerShowsAtOnceListsAnewEachTimeAndItsHeaderHasADropShadow()
    {
        StartInLevel(m_DataPath);
        Program.Click("MainMenuButton");
        Program.Click("SettingsButton");
        Program.Click("ResolutionsButton");
        EngineHost.RunFrames(1);
        GameObject picker = MainMenuManager.Singleton.ResolutionPickerRoot;
        Assert.Equal(1f, picker.GetComponentInChildren<tk2dTextMesh>().color.a);
        Assert.False(picker.GetComponent<UIAlphaOverTime>().enabled);
        Assert.False(picker.transform.Find("ShowAtOnce").gameObject.activeSelf);
        tk2dTextMesh header = picker.GetComponent<ResolutionPicker>().HeaderText;
        MakeDropShadow shadow = header.GetComponent<MakeDropShadow>();
        Assert.Equal(header.text, shadow.shadowTextMesh.text);
        Assert.Equal(header.transform.position + shadow.shadowOffset, shadow.shadowTextMesh.transform.position);
        Assert.Equal(header.SortingOrder - 1, shadow.shadowTextMesh.SortingOrder);
        ResolutionButton first = Buttons()[0];

        Assert.True(Program.Click("ResolutionBackButton"));
        EngineHost.RunFrames(1);
        Assert.False(picker.activeSelf);
        Program.Click("ResolutionsButton");
        EngineHost.RunFrames(1);
        Assert.True(first == null);
        Assert.Equal(6, Buttons().Length);
    }

    // The main menu opened in a level shows the platform's sign-in panel: signed out here, signing in is tried and
    // the panel still shows signed out half a second later; it goes with the menu.
    [Fact]
    public void TheMenuInALevelShowsTheSignInPanelSignedOut()
    {
        StartInLevel(m_DataPath);
        Assert.True(Program.Click("MainMenuButton"));
        EngineHost.RunFrames(1);
        GooglePlayInfoDialogUI dialog = MainMenuManager.Singleton.GooglePlayInfoDialog.GetComponent<GooglePlayInfoDialogUI>();
        Assert.True(dialog.NotLoggedInRoot.activeSelf);
        Assert.False(dialog.LoggedInRoot.activeSelf || dialog.AchievementsRoot.activeSelf);

        Assert.True(Program.Click("SignInButton"));
        Assert.Equal(GooglePlayInfoDialogUI.DialogState.WAIT_THEN_UPDATE, dialog.dialogState);
        EngineHost.RunFrames(40);
        Assert.Equal(GooglePlayInfoDialogUI.DialogState.NOT_LOGGED_IN, dialog.dialogState);
        Assert.True(dialog.NotLoggedInRoot.activeSelf);

        Assert.True(Program.Click("ResumeButton"));
        Assert.False(dialog.gameObject.activeSelf);
    }
}
