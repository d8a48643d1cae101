using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The PC UI and the settings screens: the mouse pointer and jump indicators, the resolution picker, the sign-in dialog,
// the save slots, the gamepad highlight.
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

    // Starts the game on a new save (on a rainy day if asked) and plays the carriage house until its HUD is up.
    public static Spider StartInLevel(string dataPath, bool rain = false)
    {
        GameRun.Start(dataPath);
        if (rain)
        {
            ConditionsTests.WeatherRolled(true, DateTime.Now);
        }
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
        Program.Run("mouse 60 680");
        EngineHost.RunFrames(1);
        Assert.True(pcui.mouse_pointer.activeSelf);
        Assert.False(pcui.jump_indicator.activeSelf);
        Program.Run("mouse 700 300");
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

    // A slot played through training shows its player, total score, time played and share complete; the current one
    // is marked as such; a slot never played shows empty.
    [Fact]
    public void APlayedSlotShowsItsPlayerScoreTimeAndShareAndTheCurrentOneIsMarked()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        SessionSaveData session = SaveManager.Singleton.CurrentSession;
        session.PlayerName = "Ann";
        session.BestRankPerLevel["CarriageHouse"] = SocietyRank.RANK_4_KNIGHT;
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP" && !GameEngine.s_bLevelLoading));
        Program.Click("Button_CarriageHouse");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Program.Click("MainMenuButton");
        Assert.True(Program.Click("SessionsButton"));

        Assert.Equal("Ann", Text("Slot1Name"));
        Assert.Equal("500", Text("Slot1Score"));
        Assert.Equal("0:01:00", Text("Slot1Time"));
        Assert.Equal((100f / GameEngine.Singleton.GetComponent<LevelList>().levelListData.Count).ToString("F1") + "%", Text("Slot1Complete"));
        Assert.NotNull(GameObject.Find("Slot1Current"));
        Assert.Null(GameObject.Find("Slot1Empty"));
        Assert.NotNull(GameObject.Find("Slot2Empty"));
        Assert.Null(GameObject.Find("Slot2Saved"));
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<tk2dTextMesh>().text;
    }

    // The gamepad's highlight over the main menu starts on its first button; a push of the stick down moves it to the
    // next, and A clicks that one: the save slots open.
    [Fact]
    public void TheStickMovesTheMenusHighlightAndTheGamepadsButtonClicksTheHighlightedButton()
    {
        StartInLevel(m_DataPath);
        Program.Click("MainMenuButton");
        Transform highlight = MainMenuManager.Singleton.MainMenuRoot.transform.Find("GamepadHighlight");
        Assert.Equal(GameObject.Find("SettingsButton").transform.position, highlight.position);

        Push(0f, -1f);
        Assert.Equal(GameObject.Find("SessionsButton").transform.position, highlight.position);
        Program.Run("pad 1 0 0 A");
        EngineHost.RunFrames(2);
        Assert.True(MainMenuManager.Singleton.SessionsRoot.activeSelf);
    }

    // Over five items, a push of the stick moves the highlight to the nearest item within 30 degrees of it, even past a
    // nearer one only within 45; failing that to the nearest within 45; never while the UI's input is blocked.
    [Fact]
    public void TheGamepadHighlightMovesToTheNearestItemInTheSticksDirection()
    {
        StartInLevel(m_DataPath);
        GameObject menu = new GameObject("Menu");
        menu.SetActive(false);
        GameObject start = Item(menu, 0f, 0f), ahead = Item(menu, 200f, 0f), aside = Item(menu, 60f, 50f), above = Item(menu, 200f, 120f), corner = Item(menu, 40f, 50f);
        GameObject highlight = new GameObject("Highlight");
        highlight.transform.SetParent(menu.transform);
        GamepadMenuHighlighter highlighter = highlight.AddComponent<GamepadMenuHighlighter>();
        highlighter.items_root = menu;
        UIItemClickSpoofer spoofer = highlighter.clickSpoofer = highlight.AddComponent<UIItemClickSpoofer>();
        menu.SetActive(true);

        Push(1f, 0f);
        Assert.Same(ahead, spoofer.uiItem.gameObject);
        Push(0f, 1f);
        Assert.Same(above, spoofer.uiItem.gameObject);
        Push(0f, 1f);
        Assert.Same(above, spoofer.uiItem.gameObject);

        SpiderInputManager.Singleton.BlockUIInput(highlighter);
        Push(-1f, 0f);
        Assert.Same(above, spoofer.uiItem.gameObject);
        SpiderInputManager.Singleton.StopBlockingUIInput(highlighter);
        menu.SetActive(false);
        menu.SetActive(true);
        EngineHost.RunFrames(1);
        Assert.Same(start, spoofer.uiItem.gameObject);
        Push(0f, 1f);
        Assert.Same(corner, spoofer.uiItem.gameObject);
    }

    static GameObject Item(GameObject menu, float x, float y)
    {
        GameObject go = new GameObject("Item");
        go.transform.SetParent(menu.transform);
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<tk2dUIItem>();
        return go;
    }

    // A push of the gamepad's stick held for a few frames, then let go.
    static void Push(float x, float y)
    {
        Program.Run("pad 1 " + x + " " + y);
        EngineHost.RunFrames(3);
        Program.Run("pad 1");
        EngineHost.RunFrames(10);
    }

    // Credits rolled from play, as a last level's portal rolls them before its end screen, take the keyboard for the
    // menus.
    [Fact]
    public void CreditsRolledFromPlayTakeTheKeyboardForTheMenus()
    {
        StartInLevel(m_DataPath);
        Assert.Equal(KeyInputContext.IN_GAME, SpiderInputManager.Singleton.GetKeyInputContext());
        MainMenuManager.Singleton.ShowCredits(UnityEngine.Object.FindObjectOfType<Portal>());
        Assert.Equal(KeyInputContext.IN_METAGAME, SpiderInputManager.Singleton.GetKeyInputContext());
    }

    // A text shows in capitals only where the game asks for them: the spider's status message both ways.
    [Fact]
    public void ATextShowsInCapitalsOnlyWhereTheGameAsksForThem()
    {
        Spider spider = StartInLevel(m_DataPath);
        var shown = new List<string>();
        Action<tk2dTextMesh> seen = mesh => shown.Add(mesh.FormattedText);
        tk2dTextMesh.TextChanged += seen;
        try
        {
            string text = LocalizationHelper.Lookup("HUD_LOW_SILK");
            HUDManager.Singleton.PlaySpiderStatusMessage(spider, "HUD_LOW_SILK", true);
            Assert.Equal(text.ToUpperInvariant(), shown.Last());
            HUDManager.Singleton.PlaySpiderStatusMessage(spider, "HUD_LOW_SILK", false);
            Assert.Equal(text, shown.Last());
            Assert.NotEqual(text, text.ToUpperInvariant());
        }
        finally
        {
            tk2dTextMesh.TextChanged -= seen;
        }
    }
}
