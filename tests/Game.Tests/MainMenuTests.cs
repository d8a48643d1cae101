/*
 * Plays into the carriage house and drives the main menu opened from the in-game HUD by clicking
 * named buttons and stepping frames. The tests cover its dialogs, pausing and resuming, renaming
 * the current slot, switching to an empty or trained slot, and quitting with the back key. Each
 * test boots on the fixture's own data folder, which Dispose deletes, so a save from one test
 * never reaches another.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // From the boot screen, plays into the carriage house and opens the main menu from the in-game HUD, once it has
    // faded in.
    static MainMenuManager OpenMenuInLevel()
    {
        Assert.True(Program.Click("PlayButton"));
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        // The 30 frames cover the HUD's fade-in, and the 2 after the click let the menu come up
        // before its roots are read.
        EngineHost.RunFrames(30);
        Assert.True(Program.Click("MainMenuButton"));
        EngineHost.RunFrames(2);
        return MainMenuManager.Singleton;
    }

    [Fact]
    public void TheMenuOpensAndClosesItsDialogsAndStartsANewGameInAnEmptySlot()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        MainMenuManager menu = OpenMenuInLevel();
        Assert.True(menu.MainMenuRoot.activeSelf);

        Assert.True(Program.Click("SettingsButton"));
        // Click returns false here because the sessions button cannot be clicked while the
        // settings dialog is open.
        Assert.False(Program.Click("SessionsButton"));
        Assert.True(Program.Click("SettingsBackButton"));
        // Closing the settings is not instant, so the test waits up to 60 frames for its root to
        // go off.
        Assert.True(GameRun.RunUntil(() => !menu.SettingsRoot.activeSelf, 60));
        Assert.True(Program.Click("SessionsButton"));
        Assert.True(Program.Click("Slot1"));
        Assert.True(menu.SessionInfoRoot.activeSelf);
        Assert.True(Program.Click("RenameButton"));
        Assert.True(menu.NameEntryRoot.activeSelf);
        Assert.True(Program.Click("NameEntryDoneButton"));
        Assert.True(Program.Click("SessionInfoBackButton"));
        Assert.True(GameRun.RunUntil(() => !menu.NameEntryRoot.activeSelf && !menu.SessionInfoRoot.activeSelf, 60));

        // Slot2 is empty, so picking it asks to start a new game, and OK makes it current at index
        // 1, since the indexes count from 0.
        Assert.True(Program.Click("Slot2"));
        Assert.True(menu.ConfirmationDialogRoot.GetComponent<UIConfirmationDialog>().startNewGameMessage.activeSelf);
        Assert.True(Program.Click("ConfirmOkButton"));

        Assert.Equal(1, SaveManager.Singleton.GlobalData.current_session_index);
        Assert.False(menu.MainMenuRoot.activeSelf);
        // Leaving the level saved the old slot's play time.
        PreviewLabs.PlayerPrefs.ForgetLoaded();
        // S0 is the slot that was current before the switch, the one at index 0.
        Assert.True(PreviewLabs.PlayerPrefs.GetFloat("S0_TotalGameTime") > 0f);
        Assert.True(LoadScreenManager.Singleton.LoadingScreen_MegaSimple.activeSelf);
        // The test first waits for loading to start and then for it to end on the carriage house,
        // so the level already loaded cannot pass the check early.
        Assert.True(GameRun.RunUntil(() => GameEngine.s_bLevelLoading));
        Assert.True(GameRun.RunUntil(() => !GameEngine.s_bLevelLoading && Application.loadedLevelName == "CarriageHouse"));
        Assert.False(GameEngine.Singleton.IsGamePaused());
    }

    // The menu opened in a level pauses it and takes the keys: D walks no spider. Resume brings the HUD back, and play
    // goes on: the held D walks the spider. A second click while the menu comes up needs no second Resume.
    [Fact]
    public void TheMenuPausesTheLevelAndResumeGoesOn()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        OpenMenuInLevel();
        EngineHost.RunFrames(10);
        // This second click comes while the menu is still coming up, and one Resume below is still
        // enough to close it.
        Assert.True(Program.Click("MainMenuButton"));
        Spider spider = UnityEngine.Object.FindObjectOfType<Spider>();
        Vector3 at = spider.transform.position;
        Assert.True(GameEngine.Singleton.IsGamePaused());
        Assert.False(HUDManager.Singleton.IsInAnyPlayMode());
        Program.Run("keydown D");
        EngineHost.RunFrames(30);
        // D is held for 30 frames and the spider has not moved, so the paused game ignored the
        // key.
        Assert.Equal(at, spider.transform.position);

        Assert.True(Program.Click("ResumeButton"));
        EngineHost.RunFrames(1);
        Assert.False(GameEngine.Singleton.IsGamePaused());
        Assert.True(HUDManager.Singleton.IsInStandardPlayMode());
        // D is still held from before the menu was closed, so the spider moves more than 10 units
        // right within 60 frames.
        Assert.True(GameRun.RunUntil(() => spider.transform.position.x > at.x + 10f, 60));
    }

    // The name typed into the name entry becomes the current slot's, which its info shows and the save keeps; an
    // empty entry keeps the old name.
    [Fact]
    public void TheNameEntryNamesTheCurrentSlotAndAnEmptyEntryKeepsTheName()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        SaveManager.Singleton.CurrentSession.PlayerName = "Bob";
        OpenMenuInLevel();
        Assert.True(Program.Click("SessionsButton"));
        Assert.True(Program.Click("Slot1"));
        Assert.True(Program.Click("RenameButton"));
        // Nothing was typed, so the name stays Bob.
        Assert.True(Program.Click("NameEntryDoneButton"));
        Assert.Equal("Bob", SaveManager.Singleton.CurrentSession.PlayerName);
        // These frames let the name entry close before it is opened again.
        EngineHost.RunFrames(60);

        Assert.True(Program.Click("RenameButton"));
        Program.Run("type Ann");
        Assert.True(Program.Click("NameEntryDoneButton"));
        Assert.Equal("Ann", GameObject.Find("SessionInfoName").GetComponent<tk2dTextMesh>().text);
        // The game quits before the stored prefs are read, so this checks the name that was saved.
        EngineHost.Quit();
        PreviewLabs.PlayerPrefs.ForgetLoaded();
        Assert.Equal("Ann", PreviewLabs.PlayerPrefs.GetString("S0_PlayerName"));
    }

    [Fact]
    public void ASlotThatFinishedTrainingLoadsItsGameOnTheWorldMap()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        // Slot3 is index 2, and a score in the carriage house is what makes picking it open the
        // slot options rather than the new-game question.
        SaveManager.Singleton.GetSessionForIndex(2).HighScorePerLevel["CarriageHouse"][0] = 500;
        MainMenuManager menu = OpenMenuInLevel();
        Assert.True(Program.Click("SessionsButton"));
        Assert.True(Program.Click("Slot3"));
        Assert.True(menu.SlotOptionsRoot.activeSelf);
        Assert.True(Program.Click("LoadSlotButton"));

        Assert.Equal(2, SaveManager.Singleton.GlobalData.current_session_index);
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
    }

    [Fact]
    public void TheBackKeyAsksToQuitAndASecondBackQuits()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        MainMenuManager menu = OpenMenuInLevel();
        // The first Escape only brings up the quit question, and the game quits only on the
        // second.
        Program.Run("key Escape");
        EngineHost.RunFrames(3);
        Assert.True(menu.ConfirmationDialogRoot.GetComponent<UIConfirmationDialog>().quitMessage.activeSelf);
        Assert.False(EngineHost.HasQuit);

        Program.Run("key Escape");
        EngineHost.RunFrames(3);
        Assert.True(EngineHost.HasQuit);
    }
}
