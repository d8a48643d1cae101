/*
 * Tests of the two-player playroom, each run on a fresh data folder that Dispose deletes.
 * EnterPlayroom reuses the ConditionsTests helpers to make a trained save and reach the world map,
 * sends "pad" commands through Program.Run, and waits until the coop level is in standard play.
 * The tests then feed stick and button input, run frames, and check spider positions, HUD text,
 * the split-screen camera and the high-five metric. A bare "pad N" line after movement lets go of
 * that pad's stick before anything is measured.
 */
using System;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

public class CoopTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A returning player's map button loads the playroom, the two players' gamepads plugged in first (or none).
    static void EnterPlayroom(string dataFolder, bool pads = true)
    {
        // The save must be trained first, or the next start would not go from the returning screen
        // to the map where the coop button lives.
        ConditionsTests.MakeTrainedSave(dataFolder);
        ConditionsTests.StartOnWorldMap(dataFolder);
        if (pads)
        {
            Program.Run("pad 1");
            Program.Run("pad 2");
        }
        Assert.True(Program.Click("ShowCoopButton"));
        // The coop button only switches the camera to the launcher; the level button that follows
        // loads the playroom.
        Assert.IsType<CameraBehavior_CoopLauncher>(Camera.main.GetComponent<CameraManager>().current_behavior);
        Assert.True(Program.Click("Button_" + LevelCoop.Name));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == LevelCoop.Name && HUDManager.Singleton.IsInStandardPlayMode()));
    }

    static Spider Player(int number)
    {
        // Any number other than 1 gives the second player.
        return number == 1 ? MultiPlayerManager.Singleton.Player1.spider : MultiPlayerManager.Singleton.Player2.spider;
    }

    static CoopCameraManager Cameras
    {
        get { return Camera.main.GetComponent<CoopCameraManager>(); }
    }

    static string Text(GameObject go)
    {
        return go.GetComponent<tk2dTextMesh>().text;
    }

    // Both players jump at once toward each other, their sticks up and inward.
    static void JumpTogether()
    {
        // Stick at 0.7 on both axes aims up and inward, mirrored on x for the second pad; A is
        // held 10 frames, then the sticks stay pressed without A for 2 more.
        Program.Run("pad 1 0.7 0.7 A");
        Program.Run("pad 2 -0.7 0.7 A");
        EngineHost.RunFrames(10);
        Program.Run("pad 1 0.7 0.7");
        Program.Run("pad 2 -0.7 0.7");
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void EachPlayersGamepadWalksTheirOwnSpider()
    {
        EnterPlayroom(m_DataPath);
        Spider one = Player(1);
        Spider two = Player(2);
        Program.Run("pad 1 1 0");
        EngineHost.RunFrames(60);
        Program.Run("pad 1");
        // After 60 frames at full right stick, the first spider must be more than 30 units past
        // its start, while the second, never touched, is still exactly at its own start.
        Assert.True(one.Position2.x > LevelCoop.Player1Start.x + 30f);
        Assert.Equal(LevelCoop.Player2Start.x, two.Position2.x);

        Program.Run("pad 2 -1 0");
        EngineHost.RunFrames(60);
        Program.Run("pad 2");
        Assert.True(two.Position2.x < LevelCoop.Player2Start.x - 30f);
        Assert.Equal(InputType.GAMEPAD, one.SpiderInput.m_InputType);
        Assert.Equal(InputType.GAMEPAD, two.SpiderInput.m_InputType);
    }

    [Fact]
    public void TheCoopHudShowsTheSecondPlayersSilkScoreAndMenuAndBothStartWithTheCoopSilk()
    {
        EnterPlayroom(m_DataPath);
        InGameHUDManager hud = HUDManager.Singleton.InGameHUD;
        Assert.Equal(LevelCoop.SilkAtStart, Player(1).RemainingSilkThreads);
        Assert.Equal(LevelCoop.SilkAtStart, Player(2).RemainingSilkThreads);
        // Both silk counts read the coop starting silk; removing 4 from the second player should
        // leave "26" there and "30" on the first player's counter.
        Assert.Equal("30", Text(hud.m_pSilkCountTextObject));
        Assert.Equal("30", Text(hud.m_pP2SilkCountTextObject));
        Assert.Equal("0", Text(hud.m_pP2ScoreTextObject));
        Assert.True(hud.m_pP2SilkCountParent.activeSelf && hud.m_pP2ScoreParent.activeSelf && hud.m_pP2MainMenuButton.activeSelf);
        Assert.False(hud.m_pMainMenuButton.activeSelf);

        Player(2).RemoveSilkThreadResource(4, true);
        // 120 frames give the HUD time to show the new count.
        EngineHost.RunFrames(120);
        Assert.Equal("26", Text(hud.m_pP2SilkCountTextObject));
        Assert.Equal("30", Text(hud.m_pSilkCountTextObject));
    }

    [Fact]
    public void TheCameraFollowsBothSpidersSplitsTheScreenWhenTheyWalkApartAndJoinsItWhenTheyMeet()
    {
        EnterPlayroom(m_DataPath);
        CameraManager one = Camera.main.GetComponent<CameraManager>();
        CameraManager two = Cameras.player_two_camera;
        Assert.True(Cameras.enabled);
        Assert.IsType<CameraBehavior_FollowMultipleSpiders>(one.current_behavior);
        // Before anyone moves, the shared camera sits within 1 unit of the midpoint of the two
        // starts, and the second camera is off.
        Assert.Equal((LevelCoop.Player1Start.x + LevelCoop.Player2Start.x) * 0.5f, one.transform.position.x, 1f);
        Assert.False(two.gameObject.activeSelf);

        Program.Run("pad 1 -1 0");
        Program.Run("pad 2 1 0");
        // Walking apart, the screen must split within 300 steps of the run; the first camera then
        // takes the left half and the second the right half.
        Assert.True(GameRun.RunUntil(() => Cameras.bIsSplitScreenEnabled, 300));
        Program.Run("pad 1");
        Program.Run("pad 2");
        Assert.True(two.gameObject.activeSelf);
        Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), Camera.main.rect);
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), two.GetComponent<Camera>().rect);
        EngineHost.RunFrames(60);
        Assert.IsType<CameraBehavior_FollowSpider>(one.current_behavior);
        Assert.True(one.transform.position.x < LevelCoop.Player1Start.x && two.transform.position.x > LevelCoop.Player2Start.x);

        Program.Run("pad 1 1 0");
        Program.Run("pad 2 -1 0");
        // Walking back together must rejoin the screen within 600 steps, turning the second camera
        // off and restoring the full-screen rect.
        Assert.True(GameRun.RunUntil(() => !Cameras.bIsSplitScreenEnabled, 600));
        Assert.False(two.gameObject.activeSelf);
        Assert.IsType<CameraBehavior_FollowMultipleSpiders>(one.current_behavior);
        Assert.Equal(new Rect(0f, 0f, 1f, 1f), Camera.main.rect);
    }

    [Fact]
    public void SpidersMeetingInTheAirHighFiveBounceBackAndTheHighFiveIsCounted()
    {
        EnterPlayroom(m_DataPath);
        Spider one = Player(1);
        Spider two = Player(2);
        JumpTogether();
        Assert.True(one.IsInAir && two.IsInAir);
        Assert.True(one.FallingVelocity.x > 0f && two.FallingVelocity.x < 0f);

        // The spiders are flying toward each other, so the high five shows as both x velocities
        // flipping sign, counted once.
        Assert.True(GameRun.RunUntil(() => one.FallingVelocity.x < 0f, 60));
        Assert.True(two.FallingVelocity.x > 0f);
        Assert.Equal(1, Metrics.Singleton.GetSessionStatData_Int(Metrics.STAT_COOP_HIGH_FIVES));
        Assert.True(GameRun.RunUntil(() => one.IsOnGround && two.IsOnGround, 300));
        Assert.True(one.Position2.x < two.Position2.x);
    }

    // Rules and branches the jobs rest on.

    [Fact]
    public void AStandingSpiderIsBumpedOffTheFloorByOneWalkingIntoItAndThereIsOneHighFiveASecondAtMost()
    {
        EnterPlayroom(m_DataPath);
        Spider one = Player(1);
        Spider two = Player(2);
        Program.Run("pad 2 -1 0");
        // Only the second spider walks, into the standing first one, which leaves the floor moving
        // upward while the walker stays grounded and no high five is counted.
        Assert.True(GameRun.RunUntil(() => !one.IsOnGround, 600));
        Program.Run("pad 2");
        Assert.True(one.FallingVelocity.y > 0f);
        Assert.True(two.IsOnGround);
        Assert.Equal(0, Metrics.Singleton.GetSessionStatData_Int(Metrics.STAT_COOP_HIGH_FIVES));

        // The 70 frames come before the direct high-five calls; velocities of (100,100) and
        // (-100,100) become (-75,-75) and (75,-75).
        EngineHost.RunFrames(70);
        one.InitFall(false, new Vector2(100f, 100f));
        two.InitFall(false, new Vector2(-100f, 100f));
        one.NotifyHighFive(two);
        Assert.Equal(new Vector2(-75f, -75f), one.FallingVelocity);
        Assert.Equal(new Vector2(75f, -75f), two.FallingVelocity);
        Assert.Equal(1, Metrics.Singleton.GetSessionStatData_Int(Metrics.STAT_COOP_HIGH_FIVES));
        // A second high five in the same frame leaves velocities and the count unchanged.
        one.NotifyHighFive(two);
        Assert.Equal(new Vector2(75f, -75f), two.FallingVelocity);
        Assert.Equal(1, Metrics.Singleton.GetSessionStatData_Int(Metrics.STAT_COOP_HIGH_FIVES));
    }

    [Fact]
    public void WithTwoSpidersEachKeepsItsDeviceAndWithoutGamepadsTheSecondPlayerTakesTheKeyboard()
    {
        EnterPlayroom(m_DataPath);
        Program.Run("pad 2 -1 0");
        EngineHost.RunFrames(30);
        Program.Run("pad 2");
        // Moving pad 2 makes it the active device, yet pad 1 still walks the first spider, so each
        // spider keeps its own pad.
        Assert.Equal("Gamepad 2", InputManager.ActiveDevice.Name);
        Program.Run("pad 1 1 0");
        EngineHost.RunFrames(30);
        Assert.True(Player(1).Position2.x > LevelCoop.Player1Start.x + 10f);
        Program.Run("pad 1");
        EngineHost.Quit();

        // Without pads the keyboard goes to the second player: D walks spider two more than 30
        // units while spider one stays exactly at its start.
        EnterPlayroom(m_DataPath, false);
        Program.Run("keydown D");
        EngineHost.RunFrames(60);
        Program.Run("keyup D");
        Assert.True(Player(2).Position2.x > LevelCoop.Player2Start.x + 30f);
        Assert.Equal(LevelCoop.Player1Start.x, Player(1).Position2.x);
    }

    [Fact]
    public void ARoomMayAlwaysSplitTheScreenOrNeverSplitIt()
    {
        EnterPlayroom(m_DataPath);
        CameraProperties room = GameObject.Find(LevelCoop.Name).GetComponent<CameraProperties>();
        // The room's strategy is changed at run time; 2 frames are enough for the camera to apply
        // it.
        room.m_SplitScreenStrategy = SplitScreenStrategy.ALWAYS_SPLIT_SCREEN;
        EngineHost.RunFrames(2);
        Assert.True(Cameras.bIsSplitScreenEnabled);

        room.m_SplitScreenStrategy = SplitScreenStrategy.ALWAYS_MULTI_FOLLOW;
        EngineHost.RunFrames(2);
        Assert.False(Cameras.bIsSplitScreenEnabled);
        Program.Run("pad 1 -1 0");
        Program.Run("pad 2 1 0");
        EngineHost.RunFrames(300);
        // Under the always-follow strategy the spiders end more than 1400 units apart and the
        // screen still stays whole.
        Assert.True(Player(2).Position2.x - Player(1).Position2.x > 1400f);
        Assert.False(Cameras.bIsSplitScreenEnabled);
        Assert.IsType<CameraBehavior_FollowMultipleSpiders>(Camera.main.GetComponent<CameraManager>().current_behavior);
    }
}
