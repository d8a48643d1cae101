// The in-game HUD prefab "InGameUIMaster" that HUDManager instantiates in game levels: the groups its HUD states
// summon and dismiss (each fades out on "Dismiss"), the labels, popup and banner templates, multiplier badges, the
// level-complete window, the plane compass and the portal indicator.
using UnityEngine;
using static Build;

/// <summary>
/// Builds the in-game HUD prefab through EngineHost.Asset: Make creates an InGameHUDManager on a
/// new root and fills its fields with objects that mostly start inactive. Group gives a
/// switched-off object a UIAlphaOverTime, Template makes a switched-off text, and Multipliers,
/// ScorePopup and LevelCompleteWindow assemble the larger pieces from these helpers and from
/// HighScoresList. Player two gets a separate copy of each counter, button, frenzy text and
/// warning, so each player's pieces are switched on their own. HudShowTimes.Set runs last because
/// it reads fields assigned earlier in Make.
/// </summary>
public static class HudPrefab
{
    public static Object Build()
    {
        // Make is handed over as a delegate, so EngineHost.Asset decides when the prefab is built,
        // rather than Build running Make itself.
        return EngineHost.Asset(Make);
    }

    static GameObject Make()
    {
        GameObject root = Obj("InGameUIMaster");
        InGameHUDManager hud = root.AddComponent<InGameHUDManager>();

        hud.m_pSilkCountParent = Group("SilkCount", root);
        hud.m_pSilkCountTextObject = Text("SilkCountText", hud.m_pSilkCountParent).gameObject;
        hud.m_pSilkCountDeltaTextObject = Template("SilkCountDelta", hud.m_pSilkCountParent);
        hud.m_pScoreParent = Group("Score", root);
        // The score text starts as "0", so it reads correctly before the first score update, while
        // the silk and multiplier texts start empty.
        hud.m_pScoreTextObject = Text("ScoreText", hud.m_pScoreParent, "0").gameObject;
        hud.m_pScoreMultTextObject = Text("ScoreMultText", hud.m_pScoreParent).gameObject;
        hud.m_pMainMenuButton = MainMenuButton("MainMenuButton", root);
        hud.m_pDisclaimerParent = Group("Disclaimer", root);

        hud.m_pP2SilkCountParent = Group("P2SilkCount", root);
        hud.m_pP2SilkCountTextObject = Text("P2SilkCountText", hud.m_pP2SilkCountParent).gameObject;
        hud.m_pP2SilkCountDeltaTextObject = Template("P2SilkCountDelta", hud.m_pP2SilkCountParent);
        hud.m_pP2ScoreParent = Group("P2Score", root);
        hud.m_pP2ScoreTextObject = Text("P2ScoreText", hud.m_pP2ScoreParent, "0").gameObject;
        hud.m_pP2ScoreMultTextObject = Text("P2ScoreMultText", hud.m_pP2ScoreParent).gameObject;
        hud.m_pP2MainMenuButton = MainMenuButton("P2MainMenuButton", root);

        // The frenzy texts are built by Template rather than Group, so they are text objects; the
        // extra UIAlphaOverTime lets them fade like the groups do.
        hud.m_pP1FrenzyIconObject = Group("P1FrenzyIcon", root);
        hud.m_pP1FrenzyTextObject = Template("P1FrenzyText", root);
        hud.m_pP1FrenzyTextObject.AddComponent<UIAlphaOverTime>();
        hud.m_pP2FrenzyIconObject = Group("P2FrenzyIcon", root);
        hud.m_pP2FrenzyTextObject = Template("P2FrenzyText", root);
        hud.m_pP2FrenzyTextObject.AddComponent<UIAlphaOverTime>();
        // Each multiplier set is parented under its player's score group, so it stays hidden while
        // that group is inactive, whatever its own state.
        hud.m_P1MultiplierUI = Multipliers("P1Multipliers", hud.m_pScoreParent);
        hud.m_P2MultiplierUI = Multipliers("P2Multipliers", hud.m_pP2ScoreParent);
        hud.m_MustFeedSilkWarning = Template("MustFeedWarning", root, "Eat to make silk!");
        hud.m_P2MustFeedSilkWarning = Template("P2MustFeedWarning", root, "Eat to make silk!");

        hud.m_pInGameScoreTextObject = Template("InGameScore", root);
        // Of the score templates, only the in-game score and the v2 popup get
        // UIPositionWithObject; the message templates do not.
        hud.m_pInGameScoreTextObject.AddComponent<UIPositionWithObject>();
        hud.m_pInGameScoreTextObject_v2 = ScorePopup("InGameScoreV2", root);
        hud.m_pMessageObject = Template("Message", root);
        hud.m_pMessageObject_Small = Template("MessageSmall", root);
        hud.m_pP1_InGameScoreMessageObject = Template("P1ScoreMessage", root);
        hud.m_pP2_InGameScoreMessageObject = Template("P2ScoreMessage", root);

        hud.m_pLevelClearObject = Template("LevelClear", root, "Level clear!");
        hud.m_pPortalOpenObject = Template("PortalOpen", root, "A portal opened!");
        hud.m_pSecretFoundObject = Template("SecretFound", root, "Secret found!");
        hud.m_pClueFoundObject = Template("ClueFound", root, "Clue found!");
        hud.m_pPuzzleSolvedObject = Template("PuzzleSolved", root, "Puzzle solved!");
        hud.m_pGamePlaneNameDisplayObject = Template("GamePlaneName", root);

        hud.m_UnlockedAchievementObject = Off("Achievement", root);
        hud.m_UnlockedAchievementIcon = Obj("AchievementIcon", hud.m_UnlockedAchievementObject).AddComponent<tk2dSprite>();
        // The icon's Collection is an empty tk2dSpriteCollectionData added to the icon's own
        // object.
        hud.m_UnlockedAchievementIcon.Collection = hud.m_UnlockedAchievementIcon.gameObject.AddComponent<tk2dSpriteCollectionData>();
        hud.m_UnlockedAchievementTitleText = Text("AchievementTitle", hud.m_UnlockedAchievementObject);
        hud.m_UnlockedAchievementText = Text("AchievementText", hud.m_UnlockedAchievementObject);

        hud.m_PortalIndicator = Obj("PortalIndicator", root);
        // The indicator itself starts active; only its arrow starts switched off.
        hud.m_PortalIndicator.AddComponent<UILevelObjectPathIndicator>().arrow = Off("PortalArrow", hud.m_PortalIndicator);
        hud.m_DamageScreenFlash = Off("DamageFlash", root);
        hud.m_pUILevelCompleteWindow = LevelCompleteWindow(root);
        hud.m_GamePlaneCompass = Obj("Compass", root).AddComponent<UIGamePlaneCompass>();
        // The array gets one slot per CompassDirection value, and each icon is named from the
        // enum's name for index i. This holds only while the values run from 0 to count minus 1;
        // an index with no name is printed as its number.
        hud.m_GamePlaneCompass.direction_icons = new GameObject[System.Enum.GetValues(typeof(CompassDirection)).Length];
        for (int i = 0; i < hud.m_GamePlaneCompass.direction_icons.Length; i++)
        {
            hud.m_GamePlaneCompass.direction_icons[i] = Group("Compass" + (CompassDirection)i, hud.m_GamePlaneCompass.gameObject);
        }

        // These sound groups are created with default fields; no clips are assigned to them here.
        hud.SFX_TackleMultiplier_2x = new AudioGroup();
        hud.SFX_TackleMultiplier_3x = new AudioGroup();
        hud.SFX_TackleMultiplier_4x = new AudioGroup();
        hud.SFX_TackleMultiplier_5x = new AudioGroup();
        hud.SFX_TackleMultiplierEnds = new AudioGroup();
        hud.SFX_TackleMultiplierAboutToEnd = new AudioGroup();
        hud.SFX_WebMultiplier_2x = new AudioGroup();
        hud.SFX_WebMultiplier_3x = new AudioGroup();
        hud.SFX_WebMultiplier_4x = new AudioGroup();
        hud.SFX_WebMultiplier_5x = new AudioGroup();
        hud.SFX_WebMultiplierEnds = new AudioGroup();
        // Set adds a UIAlphaOverTime to each object it lists, so it must run after all of those
        // fields are assigned; an unassigned field would make it throw.
        HudShowTimes.Set(hud);
        return root;
    }

    // An object the HUD switches: off until summoned, fading out on "Dismiss".
    static GameObject Group(string name, GameObject parent)
    {
        GameObject group = Off(name, parent);
        // The object is already inactive when the fader is added.
        group.AddComponent<UIAlphaOverTime>();
        return group;
    }

    // A text object that starts off: a template HUDManager clones, or a label it switches on.
    static GameObject Template(string name, GameObject parent, string text = "")
    {
        GameObject go = Text(name, parent, text).gameObject;
        go.SetActive(false);
        return go;
    }

    // The menu button, in the screen's top left corner, opens the main menu over the paused level.
    static GameObject MainMenuButton(string name, GameObject parent)
    {
        GameObject group = Group(name, parent);
        // The position is local to the parent, which here is the HUD root for both menu buttons.
        group.transform.localPosition = new Vector3(-580f, 320f, 0f);
        // The box collider is the 100 by 60 area in which the tk2dUIItem can register presses.
        group.AddComponent<BoxCollider>().size = new Vector3(100f, 60f, 1f);
        group.AddComponent<tk2dTextMesh>().text = "Menu";
        group.AddComponent<tk2dUIItem>();
        MenuButton button = group.AddComponent<MenuButton>();
        // The parent passed in is the HUD root, so the "OpenMainMenu" message goes to the object
        // that holds InGameHUDManager.
        button.message_target = parent;
        button.message_id = "OpenMainMenu";
        MenuPC.Hover(group);
        return group;
    }

    static MultiplierUI Multipliers(string name, GameObject parent)
    {
        MultiplierUI ui = Obj(name, parent).AddComponent<MultiplierUI>();
        ui.WebMultiplierSprite = Badge(name + "Web", ui.gameObject, true);
        ui.TackleMultiplierSprite = Badge(name + "Tackle", ui.gameObject, true);
        ui.WebMultiplier_x2 = Badge(name + "Web_x2", ui.gameObject, false);
        ui.WebMultiplier_x3 = Badge(name + "Web_x3", ui.gameObject, false);
        ui.WebMultiplier_x4 = Badge(name + "Web_x4", ui.gameObject, false);
        ui.WebMultiplier_x5 = Badge(name + "Web_x5", ui.gameObject, false);
        ui.TackleMultiplier_x2 = Badge(name + "Tackle_x2", ui.gameObject, false);
        ui.TackleMultiplier_x3 = Badge(name + "Tackle_x3", ui.gameObject, false);
        ui.TackleMultiplier_x4 = Badge(name + "Tackle_x4", ui.gameObject, false);
        ui.TackleMultiplier_x5 = Badge(name + "Tackle_x5", ui.gameObject, false);
        // Only the tk2dTextMesh is kept; the multiplier UI reaches the timer's object through it.
        ui.TackleMultiplierTimerTextMesh = Template(name + "TackleTimer", ui.gameObject).GetComponent<tk2dTextMesh>();
        return ui;
    }

    // A multiplier badge; the x2..x5 templates only lend their sprite ids.
    static tk2dSprite Badge(string name, GameObject parent, bool shown)
    {
        GameObject go = Off(name, parent);
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        // Both kinds of badge start inactive; the flag only decides which ones get a fader.
        if (shown)
        {
            go.AddComponent<UIAlphaOverTime>();
        }
        return sprite;
    }

    static GameObject ScorePopup(string name, GameObject parent)
    {
        GameObject popup = Off(name, parent);
        popup.AddComponent<UIPositionWithObject>();
        // ScoreText keeps each of the three text meshes together with its GameObject, so each part
        // can be switched on its own. HudShowTimes later gives the popup itself a 1.5 second
        // display time.
        ScoreText score = popup.AddComponent<ScoreText>();
        score.BaseScoreTextMesh = Template(name + "Base", popup).GetComponent<tk2dTextMesh>();
        score.BaseScoreText_GO = score.BaseScoreTextMesh.gameObject;
        score.MultiplierTextMesh = Template(name + "Multiplier", popup).GetComponent<tk2dTextMesh>();
        score.MultiplierText_GO = score.MultiplierTextMesh.gameObject;
        score.TotalScoreTextMesh = Template(name + "Total", popup).GetComponent<tk2dTextMesh>();
        score.TotalScoreText_GO = score.TotalScoreTextMesh.gameObject;
        return popup;
    }

    static UILevelCompleteWindow LevelCompleteWindow(GameObject parent)
    {
        UILevelCompleteWindow window = Off("LevelCompleteWindow", parent).AddComponent<UILevelCompleteWindow>();
        // Inside the inactive window, the review root starts active and the results root starts
        // inactive, so switching the window on shows the review part first.
        window.m_CameraPreviewRoot = Obj("LevelReview", window.gameObject);
        // The button sends "EndCameraPreview" to the window object, not to the review root it sits
        // under.
        Button("ReviewDoneButton", window.m_CameraPreviewRoot, "Results", window.gameObject, "EndCameraPreview");
        window.m_ResultsRoot = Off("LevelResults", window.gameObject);
        window.m_FinalScoreText = Text("FinalScoreText", window.m_ResultsRoot);
        Button("ContinueButton", window.m_ResultsRoot, "Continue", window.gameObject, "ContinueButtonClicked");
        // The high-score list is built under the results root, so it is hidden whenever the
        // results are.
        window.m_HighScoresList = HighScoresList.Make(window.m_ResultsRoot);
        return window;
    }
}
