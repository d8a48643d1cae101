// The master scenes that LoadScreenLoader loads additively, in order: memory, settings, UI, input, engine. Their
// objects outlive the level loads: the managers that do not keep themselves carry a MakePersistent with a tag of
// their own.
using UnityEngine;
using static Build;

public static class MasterScenes
{
    // MemoryStrategyManager wakes before PerformanceManager, which reads it.
    public static void MemoryMaster()
    {
        GameObject go = Persistent("MemoryMaster");
        go.AddComponent<MemoryStrategyManager>();
        go.AddComponent<PerformanceManager>();
    }

    public static void Settings()
    {
        // global:: names the top-level Settings component type rather than this method of the same
        // name; GameEngine below uses it the same way.
        Persistent("Settings").AddComponent<global::Settings>();
    }

    public static void InputMaster()
    {
        GameObject go = Persistent("InputMaster");
        go.AddComponent<SpiderInputManager>();
        // In coop each player plays on a gamepad of their own.
        MultiPlayerManager players = go.AddComponent<MultiPlayerManager>();
        // Each player is bound to a separate joystick id, 1 for Player1 and 2 for Player2, so two
        // pads never drive the same player.
        players.Player1.joystick_id = 1;
        players.Player2.joystick_id = 2;
        go.AddComponent<Gesture>();
    }

    // The object tagged UIMaster: the HUD, the main menu with its dialogs, the loading screens, and the UI camera.
    public static void UIMaster()
    {
        // Unlike the masters built by Persistent, this root gets no MakePersistent here. Its tag
        // is how other code reaches it: WorldMapScreen finds it by FindWithTag("UIMaster"), and
        // most menu buttons below send their messages to it.
        GameObject root = Obj("UIMaster", null, "UIMaster");
        HUDManager hud = root.AddComponent<HUDManager>();
        MainMenuManager menu = root.AddComponent<MainMenuManager>();
        LoadScreenManager loading = root.AddComponent<LoadScreenManager>();
        root.AddComponent<AudioSource>();

        // This is the only Camera placed under root, so MenuPC.Build, which runs at the end of
        // this method, finds it with GetComponentInChildren and sizes it to the screen.
        GameObject camera = Obj("UICamera", root, "tk2dCamera");
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<tk2dCamera>();

        // The letterbox bars are children of the Letterbox object, so they are created and stored
        // after it.
        hud.m_Letterbox = Off("Letterbox", root).AddComponent<Letterbox>();
        hud.m_Letterbox.top_bar = Obj("TopBar", hud.m_Letterbox.gameObject).AddComponent<tk2dSprite>();
        hud.m_Letterbox.bottom_bar = Obj("BottomBar", hud.m_Letterbox.gameObject).AddComponent<tk2dSprite>();
        // Three fade cards are built the same way. Only FadeFromBlack is tuned: it starts fully
        // opaque (alpha 1.0) and has a dismiss time of 0.5.
        hud.m_PFadeCardParent = FadeCard("FadeCard", root);
        hud.m_pFadeCardUnderHUDParent = FadeCard("FadeCardUnderHUD", root);
        hud.m_FadeFromBlack = FadeCard("FadeFromBlack", root);
        hud.m_FadeFromBlack.GetComponent<UIAlphaOverTime>().dismiss_after_time = 0.5f;
        hud.m_FadeFromBlack.GetComponent<UIAlphaOverTime>().start_alpha = 1.0f;

        // LoadScreenManager holds one screen per kind of load. Each screen carries its own
        // UILoadLevelTransition and a "Loading..." text.
        loading.LoadingScreen_WorldMap = LoadingScreen("LoadingScreen_WorldMap", root);
        loading.LoadingScreen_LevelGameplay = LoadingScreen("LoadingScreen_LevelGameplay", root);
        loading.LoadingScreen_MegaSimple = LoadingScreen("LoadingScreen_MegaSimple", root);

        // root carries MainMenuManager, HUDManager and LoadScreenManager, so a method name such as
        // "ShowSettingsDialog" is looked up on root's components.
        menu.MainMenuRoot = Dialog("MainMenu", root, "Menu");
        Button("SettingsButton", menu.MainMenuRoot, "Settings", root, "ShowSettingsDialog");
        Button("SessionsButton", menu.MainMenuRoot, "Save slots", root, "ShowSessionDialog");
        Button("ResumeButton", menu.MainMenuRoot, "Resume", root, "DismissMainMenu");

        menu.SettingsRoot = Dialog("Settings", root, "Settings");
        Button("SettingsBackButton", menu.SettingsRoot, "Back", root, "DismissSettingsDialog");

        menu.SessionsRoot = Dialog("Sessions", root, "Save slots");
        // This loop makes three slots with indices 0 to 2, which SessionSlot names Slot1 to Slot3.
        for (int i = 0; i < 3; i++)
        {
            SessionSlot(i, menu.SessionsRoot, root);
        }
        Button("SessionsBackButton", menu.SessionsRoot, "Back", root, "DismissSessionDialog");

        menu.SessionInfoRoot = Dialog("SessionInfo", root, "This slot");
        Text("SessionInfoName", menu.SessionInfoRoot).gameObject.AddComponent<UISetTextWithPlayerName>();
        Button("RenameButton", menu.SessionInfoRoot, "Name", root, "ShowNameEntryDialog");
        Button("SessionInfoBackButton", menu.SessionInfoRoot, "Back", root, "DismissSessionInfoDialog");

        menu.NameEntryRoot = Dialog("NameEntry", root, "Your name");
        Text("NameEntryField", menu.NameEntryRoot).gameObject.AddComponent<tk2dUITextInput>();
        Button("NameEntryDoneButton", menu.NameEntryRoot, "Done", root, "DismissNameEntryDialog");

        menu.SlotOptionsRoot = Dialog("SlotOptions", root, "Saved game");
        Button("LoadSlotButton", menu.SlotOptionsRoot, "Load", root, "LoadSaveSession");
        Button("SlotOptionsBackButton", menu.SlotOptionsRoot, "Back", root, "DismissCurrentSlotOptionsDialog");

        menu.CreditsPrefab = WorldMapScreen.Credits(root);
        // The null title means Dialog adds no title text. UIConfirmationDialog chooses between the
        // quit and new-game messages.
        menu.ConfirmationDialogRoot = Dialog("Confirmation", root, null);
        UIConfirmationDialog confirmation = menu.ConfirmationDialogRoot.AddComponent<UIConfirmationDialog>();
        confirmation.quitMessage = Text("QuitMessage", menu.ConfirmationDialogRoot, "Press back again to quit.").gameObject;
        confirmation.startNewGameMessage = Text("NewGameMessage", menu.ConfirmationDialogRoot, "Start a new game in this slot?").gameObject;
        // OK is sent to the confirmation dialog's own object, where UIConfirmationDialog sits.
        // Cancel goes to root.
        Button("ConfirmOkButton", menu.ConfirmationDialogRoot, "OK", menu.ConfirmationDialogRoot, "OkButtonPressed");
        Button("ConfirmCancelButton", menu.ConfirmationDialogRoot, "Cancel", root, "DismissConfirmationDialog");
        // This call must come last. It reads menu.SettingsRoot and menu.MainMenuRoot, and it lays
        // out the main menu buttons that exist at that point, so any button added after it would
        // be left out of the column.
        MenuPC.Build(root, menu);
    }

    // The object tagged GameEngine, with the level list and the persistent prefabs it spawns in its Awake. The skin
    // database comes before the save manager, whose load reads it.
    public static void GameEngine()
    {
        GameObject go = Obj("GameEngine", null, "GameEngine");
        global::GameEngine engine = go.AddComponent<global::GameEngine>();
        LevelList levels = go.AddComponent<LevelList>();
        // LevelRules adds its entries before the fixed ones. The list order is not id order: ids
        // 14 and 15 come before 5 and 16, and 6 to 13 are not used here.
        LevelRules.AddToLevelList(levels);
        levels.levelListData.Add(new LevelListData { filename = "CarriageHouse", id = 0 });
        levels.levelListData.Add(new LevelListData { filename = "XX_WORLDMAP", id = 1 });
        levels.levelListData.Add(new LevelListData { filename = LevelCourtyard.Name, id = 2 });
        levels.levelListData.Add(new LevelListData { filename = LevelHold.Name, id = 3 });
        levels.levelListData.Add(new LevelListData { filename = "Cellar", id = 4 });
        levels.levelListData.Add(new LevelListData { filename = LevelTopDown.Name, id = 14 });
        levels.levelListData.Add(new LevelListData { filename = LevelCoop.Name, id = 15 });
        levels.levelListData.Add(new LevelListData { filename = LevelInsects.Name, id = 5 });
        levels.levelListData.Add(new LevelListData { filename = LevelMemTest.Name, id = 16 });
        go.AddComponent<GameConditions>();
        go.AddComponent<GamePlaneManager>();
        // The courtyard's pools are passed through LevelEffects.Pools, and its result becomes the
        // single pool list.
        go.AddComponent<ObjectPoolManager>().m_Pools = LevelEffects.Pools(LevelCourtyard.Pools());

        engine.persistent_prefabs = EngineHost.Asset(() => new[]
        {
            SkinDatabase(),
            Prefab<TSLocationService>("TSLocationService"),
            InsectLibraryPrefab(),
            Prefab<LocalNotificationManager>("LocalNotificationManager"),
            SaveManagerPrefab(),
            LevelEffects.MusicMaster(),
            LevelEffects.AmbientAudio(),
        });
    }

    // The skeleton art of the spider skins (blank placeholders), loaded through Resources by the skin database.
    public const string SkeletonSide = "Skeletons/Spider_Side";
    /// <summary>
    /// Scenes.Register maps these two paths to MasterScenes.Skeleton, so loading either path yields
    /// a fresh asset.
    /// </summary>
    public const string SkeletonTop = "Skeletons/Spider_Top";

    public static Object Skeleton(string name)
    {
        // The asset is empty apart from its name, for example "Spider_Side" for SkeletonSide.
        SkeletonDataAsset asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        asset.name = name;
        return asset;
    }

    static GameObject Persistent(string tag)
    {
        // The name and the tag are the same string, so "Settings" is both the object's name and
        // its tag.
        GameObject go = Obj(tag, null, tag);
        go.AddComponent<MakePersistent>();
        return go;
    }

    static GameObject FadeCard(string name, GameObject parent)
    {
        // A fade card has a UIAlphaOverTime and a tk2dSprite and nothing else. Its timing is set
        // by the caller, as FadeFromBlack shows.
        GameObject card = Off(name, parent);
        card.AddComponent<UIAlphaOverTime>();
        card.AddComponent<tk2dSprite>();
        return card;
    }

    static GameObject LoadingScreen(string name, GameObject parent)
    {
        GameObject screen = Off(name, parent);
        screen.AddComponent<UILoadLevelTransition>();
        Text(name + "Text", screen, "Loading...");
        return screen;
    }

    // A dialog root of the menu: its UIRoot lets the dialog stack switch its buttons, its UIAlphaOverTime fades it in
    // and, on "Dismiss", out and off.
    static GameObject Dialog(string name, GameObject parent, string title)
    {
        GameObject dialog = Off(name, parent);
        dialog.AddComponent<UIRoot>();
        dialog.AddComponent<UIAlphaOverTime>();
        // Only the confirmation dialog passes null, and so it is the one dialog with no title
        // text.
        if (title != null)
        {
            Text(name + "Title", dialog, title);
        }
        return dialog;
    }

    // A save slot button, named and labelled from 1: its click reaches MainMenuManager.OnSessionSlotButtonPressed with
    // the item.
    static void SessionSlot(int index, GameObject parent, GameObject menu)
    {
        // The index counts from 0, but names and labels count from 1. For example, index 0 gives
        // "Slot1" and the texts "Slot 1: empty" and "Slot 1: current".
        string name = "Slot" + (index + 1);
        GameObject go = Obj(name, parent);
        tk2dUIItem item = go.AddComponent<tk2dUIItem>();
        // The click goes to menu, which is the UI root passed in by UIMaster.
        item.sendMessageTarget = menu;
        item.SendMessageOnClickMethodName = "OnSessionSlotButtonPressed";
        SessionSlotUI slot = go.AddComponent<SessionSlotUI>();
        // SessionSlotUI keeps the 0-based index. Only the visible name and labels are shifted by
        // one.
        slot.slot_index = index;
        slot.EmptySlot_Root = Text(name + "Empty", go, "Slot " + (index + 1) + ": empty").gameObject;
        slot.CurrentSlot_Root = Text(name + "Current", go, "Slot " + (index + 1) + ": current").gameObject;
        // The saved-slot root is a plain object holding four texts that are created with no text
        // of their own.
        slot.SaveGameSlot_Root = Obj(name + "Saved", go);
        slot.PlayerName = Text(name + "Name", slot.SaveGameSlot_Root);
        slot.TotalScore = Text(name + "Score", slot.SaveGameSlot_Root);
        slot.TimePlayed = Text(name + "Time", slot.SaveGameSlot_Root);
        slot.PercentComplete = Text(name + "Complete", slot.SaveGameSlot_Root);
    }

    static GameObject Prefab<T>(string tag) where T : Component
    {
        // The object has no parent, and the tag doubles as its name. Callers may add more
        // components after T.
        GameObject go = Obj(tag, null, tag);
        go.AddComponent<T>();
        return go;
    }

    // The insect kinds the levels and the code name, each worth the silk and score of the levels' insects.
    static GameObject InsectLibraryPrefab()
    {
        GameObject go = Prefab<InsectLibrary>("InsectLibrary");
        // There are thirteen kinds, and every one gets the same values: silk 2 and score 100.
        // These match the m_SilkValue and m_ScoreValue that LevelTopDown gives its insects.
        foreach (string id in new[] { "INSECT_ANT", "INSECT_CLUSTERFLY", "INSECT_DRAGONFLY", "INSECT_GNAT", "INSECT_HORNET_ANGRY", "INSECT_MARSHFLY", "INSECT_SNAKEFLY",
            "INSECT_CRICKET", "INSECT_FIREFLY", "INSECT_INCHWORM", "INSECT_LADYBUG", "INSECT_MOSQUITO", "INSECT_MOTH" })
        {
            // GetComponent returns the same InsectLibrary on every pass, so all entries land in
            // one list.
            go.GetComponent<InsectLibrary>().insect_types.Add(new InsectTypeData { name_string_id = id, silk_value = 2, score_value = 100 });
        }
        return go;
    }

    static GameObject SkinDatabase()
    {
        GameObject go = Prefab<SpiderSkinDatabase>("SpiderSkinDatabase");
        // There are four skins. Only HABN and SASS are unlocked by default.
        go.GetComponent<SpiderSkinDatabase>().spider_skins = new[]
        {
            Skin(SpiderSkinID.HABN, true),
            Skin(SpiderSkinID.SASS, true),
            Skin(SpiderSkinID.PHID, false),
            Skin(SpiderSkinID.MYST, false),
        };
        return go;
    }

    static SpiderSkinInfo Skin(SpiderSkinID id, bool unlocked)
    {
        // Both skin names come from the enum's name, so SpiderSkinID.HABN gives "HABN" for the
        // side and the top. Every skin shares the same two skeleton paths.
        return new SpiderSkinInfo
        {
            skin_id = id,
            unlocked_by_default = unlocked,
            side_skin_name = id.ToString(),
            top_skin_name = id.ToString(),
            side_skel_asset_path = SkeletonSide,
            top_skel_asset_path = SkeletonTop,
        };
    }

    // SaveManager's object: the components it loads and saves sit beside it and wake before it loads.
    static GameObject SaveManagerPrefab()
    {
        // Prefab adds Metrics first but uses the tag "SaveManager". SaveManager itself is added
        // last, after ArcadeData and AchievementsManager.
        GameObject go = Prefab<Metrics>("SaveManager");
        go.AddComponent<ArcadeData>();
        go.AddComponent<BrasaVik.AchievementsManager>();
        go.AddComponent<SaveManager>();
        return go;
    }
}
