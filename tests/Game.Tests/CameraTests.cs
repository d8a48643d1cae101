using System;
using System.IO;
using UnityEngine;
using Xunit;

// The camera: its behaviours and their switching in the cellar and on the world map's screens.
public class CameraTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A returning player's Play opens the world map.
    void ToWorldMap()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP" && Manager() != null));
        EngineHost.RunFrames(2);
    }

    // The map's button loads the cellar; the HUD comes up.
    Spider ToCellar()
    {
        ToWorldMap();
        Assert.True(Program.Click("Button_Cellar"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "Cellar" && HUDManager.Singleton.IsInStandardPlayMode()));
        return GameObject.FindWithTag("Spider").GetComponent<Spider>();
    }

    static CameraManager Manager()
    {
        return Camera.main == null ? null : Camera.main.GetComponent<CameraManager>();
    }

    static void Near(float expected, float actual, float tolerance = 1f)
    {
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }

    static Vector3 CameraAt()
    {
        return Camera.main.transform.position;
    }

    // A finger held right of the spider (the camera follows it, so the same pixel stays ahead).
    static void HoldRight()
    {
        Input.TouchDown(new Vector2(940f, 83f));
    }

    // Walks right until the condition holds.
    static void WalkRightUntil(Func<bool> condition, int maxFrames = 1200)
    {
        HoldRight();
        Assert.True(GameRun.RunUntil(condition, maxFrames));
        Input.TouchRelease();
        EngineHost.RunFrames(2);
    }

    // The camera follows the spider along the floor at the room's follow distance, held inside the room: its view
    // stands on the floor, above the spider. The dust effect keeps with the camera.
    [Fact]
    public void TheCameraFollowsTheSpiderInsideItsRoom()
    {
        Spider spider = ToCellar();
        Assert.IsType<CameraBehavior_FollowSpider>(Manager().current_behavior);
        float distance = 0.7f * GameEngine.Singleton.MetersToWorldSpace;
        float half_height = distance * Mathf.Tan(22.5f * Mathf.Deg2Rad);
        Near(-distance, CameraAt().z);
        Near(half_height, CameraAt().y);

        WalkRightUntil(() => spider.transform.position.x > 600f);
        EngineHost.RunFrames(60);
        Near(spider.transform.position.x, CameraAt().x);
        Near(half_height, CameraAt().y);
        Assert.True(spider.transform.position.y < half_height - 50f);
        Assert.Equal(CameraAt(), GameObject.Find("CameraDust").transform.position);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Two fingers spreading apart switch to free look; a drag pans the view, which stands back twice as far; two
    // fingers closing switch back to following.
    [Fact]
    public void APinchOutSwitchesToFreeLookADragPansItAndAPinchInSwitchesBack()
    {
        ToCellar();
        Pinch(80f, 160f);
        Assert.IsType<CameraBehavior_FreeLook>(Manager().current_behavior);
        float x = CameraAt().x;
        Input.TouchDown(new Vector2(640f, 400f));
        EngineHost.RunFrames(1);
        Input.TouchMove(new Vector2(540f, 400f));
        EngineHost.RunFrames(1);
        Input.TouchMove(new Vector2(440f, 400f));
        EngineHost.RunFrames(1);
        Input.TouchRelease();
        EngineHost.RunFrames(60);
        Assert.IsType<CameraBehavior_FreeLook>(Manager().current_behavior);
        Assert.True(CameraAt().x > x + 150f);
        Assert.True(CameraAt().z < -2f * 0.7f * GameEngine.Singleton.MetersToWorldSpace + 20f);

        Pinch(160f, 80f);
        Assert.IsType<CameraBehavior_FollowSpider>(Manager().current_behavior);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The zoom key (Z) switches to free look and back, every time.
    [Fact]
    public void TheZoomKeySwitchesToFreeLookAndBackEveryTime()
    {
        ToCellar();
        for (int i = 0; i < 2; i++)
        {
            Program.Run("key Z");
            EngineHost.RunFrames(2);
            Assert.IsType<CameraBehavior_FreeLook>(Manager().current_behavior);
            Program.Run("key Z");
            EngineHost.RunFrames(2);
            Assert.IsType<CameraBehavior_FollowSpider>(Manager().current_behavior);
        }
    }

    // Free look ends when the spider walks again: a finger held still walks it once its delay has passed, a walk by
    // the keyboard ends it at once.
    [Fact]
    public void FreeLookEndsWhenTheSpiderWalksAgain()
    {
        ToCellar();
        Pinch(80f, 160f);
        HoldRight();
        EngineHost.RunFrames(10);
        Assert.IsType<CameraBehavior_FreeLook>(Manager().current_behavior);
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_FollowSpider, 40));
        Input.TouchRelease();
        EngineHost.RunFrames(30);

        Pinch(80f, 160f);
        Assert.IsType<CameraBehavior_FreeLook>(Manager().current_behavior);
        Program.Run("keydown D");
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_FollowSpider, 30));
        Program.Run("keyup D");
    }

    // Two fingers a distance apart, then spread or closed to another distance, then lifted.
    static void Pinch(float from, float to)
    {
        Vector2 centre = new Vector2(640f, 400f);
        Input.TouchDown(centre - Vector2.right * from * 0.5f, 0);
        Input.TouchDown(centre + Vector2.right * from * 0.5f, 1);
        EngineHost.RunFrames(2);
        Input.TouchMove(centre - Vector2.right * to * 0.5f, 0);
        Input.TouchMove(centre + Vector2.right * to * 0.5f, 1);
        EngineHost.RunFrames(2);
        Input.TouchRelease(1);
        Input.TouchRelease(0);
        EngineHost.RunFrames(3);
    }

    // Walks right until the lamp's trigger starts the shot of the lamp.
    static void WalkToTheLamp()
    {
        WalkRightUntil(() => Manager().current_behavior is CameraBehavior_LookAt);
    }

    // The lamp's trigger turns the camera to the lamp, closer in and letterboxed (the HUD steps aside), while the
    // spider is held still; once there, the shot hands on to the next one.
    [Fact]
    public void TheLampsTriggerLooksAtTheLampLetterboxedWhileTheSpiderIsHeld()
    {
        Spider spider = ToCellar();
        HoldRight();
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_LookAt));
        Assert.True(HUDManager.Singleton.IsLetterboxActive());
        Assert.False(HUDManager.Singleton.IsInStandardPlayMode());
        Assert.True(Manager().DoesCameraBlockSpiderMovement());
        EngineHost.RunFrames(20);
        float x = spider.transform.position.x;
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_Cinematic, 60));
        Input.TouchRelease();
        Assert.Equal(x, spider.transform.position.x);
        float letterbox = HUDManager.Singleton.m_Letterbox.target_aspect_ratio / Camera.main.aspect;
        float distance = 0.5f * GameEngine.Singleton.MetersToWorldSpace * letterbox;
        Assert.True((new Vector3(1300f, 750f, -distance) - CameraAt()).magnitude < 0.5f);
    }

    // The held shot keeps the camera still for its second, then the idle shot lights the lamp, then the look back at
    // the spider lifts the letterbox and, the last of the chain, hands the camera back to following the spider.
    [Fact]
    public void TheLampsShotsHandOnOneByOneAndTheLastHandsBackToFollowing()
    {
        ToCellar();
        WalkToTheLamp();
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_Cinematic));
        Vector3 held = CameraAt();
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_Idle, 70));
        Assert.Equal(held, CameraAt());
        Assert.NotNull(GameObject.Find("LampLight"));
        Assert.True(HUDManager.Singleton.IsLetterboxActive());
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_LookAtSpider, 70));
        Assert.False(HUDManager.Singleton.IsLetterboxActive());
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_FollowSpider, 70));
        Assert.True(HUDManager.Singleton.IsInStandardPlayMode());
        Assert.False(Manager().DoesCameraBlockSpiderMovement());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // In the shift area the camera takes the area's properties and stands back twice as far; past it, the room's
    // again. The cellar's camera has no coop manager.
    [Fact]
    public void TheShiftAreaPullsTheCameraBackWhileTheSpiderIsInIt()
    {
        Spider spider = ToCellar();
        float distance = 0.7f * GameEngine.Singleton.MetersToWorldSpace;
        WalkRightUntil(() => spider.transform.position.x > 850f);
        EngineHost.RunFrames(120);
        Near(-2f * distance, CameraAt().z);
        WalkRightUntil(() => spider.transform.position.x > 1100f);
        EngineHost.RunFrames(180);
        Near(-distance, CameraAt().z);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Walks to the crawlspace: past the lamp's shots, through the teleport.
    static void WalkToTheCrawlspace(Spider spider)
    {
        WalkToTheLamp();
        Assert.True(GameRun.RunUntil(() => Manager().current_behavior is CameraBehavior_FollowSpider));
        WalkRightUntil(() => spider.CurrentGamePlane.name == "Crawlspace");
        EngineHost.RunFrames(90);
    }

    // In the crawlspace the camera takes the room's own properties, nearer; past the trigger its bounds end 400 short
    // of the right wall, and the camera stops there while the spider walks on.
    [Fact]
    public void TheCrawlspaceHasItsOwnCameraAndItsTriggerNarrowsItsBounds()
    {
        Spider spider = ToCellar();
        WalkToTheCrawlspace(spider);
        float origin = LevelScenes.RoomWidth + 800f;
        WalkRightUntil(() => spider.transform.position.x > origin + 1200f);
        EngineHost.RunFrames(120);
        float distance = 0.5f * GameEngine.Singleton.MetersToWorldSpace;
        Near(-distance, CameraAt().z);
        float half_width = distance * Mathf.Tan(22.5f * Mathf.Deg2Rad) * Camera.main.aspect;
        Near(origin + LevelScenes.RoomWidth - 400f - half_width, CameraAt().x);
        Assert.Equal(LevelScenes.RoomWidth - 400f, spider.CurrentGamePlane.camera_properties.m_ClampMax.x);
    }

    // Walks into the crawlspace's portal: the level is complete and the room's camera shows the whole room.
    static CameraBehavior_ShowEntireRoom CompleteTheCellar(Spider spider)
    {
        WalkToTheCrawlspace(spider);
        WalkRightUntil(() => HUDManager.Singleton.IsInLevelCompleteMode());
        EngineHost.RunFrames(1);
        return Assert.IsType<CameraBehavior_ShowEntireRoom>(Manager().current_behavior);
    }

    // At the level's end the camera stands back until the room's height fills the view, and pans along its width,
    // from the left end to the right and back, while the spider is held.
    [Fact]
    public void TheLevelsEndShowsTheWholeRoomPanningAlongIt()
    {
        Spider spider = ToCellar();
        CompleteTheCellar(spider);
        float height = CameraScenes.CrawlspaceHeight;
        float distance = height * 0.5f / Mathf.Tan(22.5f * Mathf.Deg2Rad);
        Near(-distance, CameraAt().z);
        Near(height * 0.5f, CameraAt().y);
        float bounds = LevelScenes.RoomWidth - 400f;
        float excess = (bounds - height * Camera.main.aspect) * 0.5f;
        float left = LevelScenes.RoomWidth + 800f + bounds * 0.5f - excess;
        Near(left, CameraAt().x, 10f);
        EngineHost.RunFrames(300);
        Near(left + 2f * excess, CameraAt().x, 5f);
        EngineHost.RunFrames(150);
        Assert.True(CameraAt().x < left + 2f * excess - 10f);
        Assert.True(Manager().DoesCameraBlockSpiderMovement());
    }

    // Cleared (as the memory profiler does between rooms), the room's pan starts over from its left end, wherever the
    // last pass was heading.
    [Fact]
    public void AClearedRoomViewStartsItsPanOverFromTheLeftEnd()
    {
        Spider spider = ToCellar();
        CameraBehavior_ShowEntireRoom show = CompleteTheCellar(spider);
        float left = CameraAt().x;
        EngineHost.RunFrames(150);
        Assert.True(CameraAt().x > left + 100f);
        show.Clear();
        EngineHost.RunFrames(2);
        Near(left, CameraAt().x, 5f);
    }

    // The map's camera looks at the selected chunk. Each menu button of the map shows its screen and switches to the
    // screen's fixed camera, which eases to it and stands back by the screen size (13 m on this big screen); the
    // screen's back button hides it and brings the map's camera back.
    [Fact]
    public void EachMenuButtonOfTheMapFramesItsScreenAndItsBackButtonReturnsToTheMap()
    {
        ToWorldMap();
        Assert.IsType<CameraBehavior_WorldMapLevelSelect>(Manager().current_behavior);
        Vector3 map = CameraAt();
        Assert.Equal(new Vector2(LevelScenes.RoomWidth * 0.5f, LevelScenes.RoomHeight * 0.5f), (Vector2)map);
        float meters = GameEngine.Singleton.MetersToWorldSpace;
        Near(-11f * meters, map.z);
        var screens = new[] {
            Tuple.Create("Achievements", typeof(CameraBehavior_Achievements)),
            Tuple.Create("Leaderboards", typeof(CameraBehavior_Leaderboards)),
            Tuple.Create("Skins", typeof(CameraBehavior_SkinSelector)),
            Tuple.Create("Puzzles", typeof(CameraBehavior_Puzzleboard)),
            Tuple.Create("Coop", typeof(CameraBehavior_CoopLauncher)) };
        foreach (var screen in screens)
        {
            Assert.True(Program.Click("Show" + screen.Item1 + "Button"));
            Assert.Equal(screen.Item2, Manager().current_behavior.GetType());
            GameObject root = GameObject.Find(screen.Item1 + "Screen");
            EngineHost.RunFrames(300);
            Near(root.transform.position.x, CameraAt().x);
            Near(root.transform.position.y, CameraAt().y);
            Near(-13f * meters, CameraAt().z);
            Assert.True(Program.Click("Close" + screen.Item1 + "Button"));
            Assert.False(root.activeSelf);
            Assert.IsType<CameraBehavior_WorldMapLevelSelect>(Manager().current_behavior);
        }
        EngineHost.RunFrames(300);
        Near(map.x, CameraAt().x);
        Near(map.z, CameraAt().z);
    }

    // The settings camera centres on the settings' contents, not on their screen.
    [Fact]
    public void TheSettingsCameraCentresOnTheSettingsContents()
    {
        ToWorldMap();
        Assert.True(Program.Click("ShowSettingsButton"));
        Assert.IsType<CameraBehavior_Settings>(Manager().current_behavior);
        EngineHost.RunFrames(300);
        Near(625f, CameraAt().x);
        Near(220f, CameraAt().y);
    }

    // The windowsill's camera frames its wide-screen target from its distance, kept inside the map.
    [Fact]
    public void TheWindowsillCameraFramesItsWideTargetInsideTheMap()
    {
        ToWorldMap();
        Assert.True(Program.Click("ShowWindowsillButton"));
        Assert.IsType<CameraBehavior_WeatherWindowsill>(Manager().current_behavior);
        EngineHost.RunFrames(300);
        float distance = 2f * GameEngine.Singleton.MetersToWorldSpace;
        float half_height = distance * Mathf.Tan(22.5f * Mathf.Deg2Rad);
        Near(LevelScenes.RoomWidth - half_height * Camera.main.aspect, CameraAt().x);
        Near(half_height, CameraAt().y);
        Near(-distance, CameraAt().z);
    }

    // The insect browser opens on the first insect of the wall; an insect's entry zooms in on it and shows its numbers
    // (eaten from the save's stats, its silk and score), "All insects" zooms back out onto it, and a drag pans the wall.
    [Fact]
    public void TheInsectBrowserZoomsInOnAnEntryAndOutOntoItAndADragPansTheWall()
    {
        ToWorldMap();
        Assert.True(Program.Click("ShowInsectsButton"));
        EngineHost.RunFrames(300);
        float meters = GameEngine.Singleton.MetersToWorldSpace;
        Near(3800f, CameraAt().x);
        Near(-0.7f * meters, CameraAt().z);
        Metrics.Singleton.TrackStat("INSECT_GNAT_EATEN", 3);
        Assert.True(Program.Click("Entry_INSECT_GNAT"));
        Assert.IsType<CameraBehavior_InsectBrowserZoomedIn>(Manager().current_behavior);
        Assert.Equal("Eaten: 3  Silk: 2  Score: 100", GameObject.Find("InsectInfo").GetComponent<tk2dTextMesh>().text);
        EngineHost.RunFrames(40);
        Assert.True((new Vector3(4000f, 4000f, -0.3f * meters) - CameraAt()).magnitude < 0.5f);
        Assert.True(Program.Click("ZoomOutButton"));
        Assert.IsType<CameraBehavior_InsectBrowser>(Manager().current_behavior);
        EngineHost.RunFrames(300);
        Near(4000f, CameraAt().x);
        Input.TouchDown(new Vector2(640f, 360f));
        EngineHost.RunFrames(1);
        Input.TouchMove(new Vector2(630f, 360f));
        EngineHost.RunFrames(1);
        Input.TouchMove(new Vector2(620f, 360f));
        EngineHost.RunFrames(1);
        Input.TouchRelease();
        EngineHost.RunFrames(300);
        Near(4000f + 20f * 5f, CameraAt().x);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // On a 4:3 screen of 1024x768, a medium one, a fixed camera stands at 11 m, moved back to show the width a 16:9
    // screen shows; the windowsill frames its 4:3 target from its 4:3 distance, likewise moved back.
    [Fact]
    public void OnAMediumFourByThreeScreenTheFixedCamerasStandCloserAndShowTheWidthOfAWideOne()
    {
        ToWorldMap();
        Screen.SetResolution(1024, 768, true);
        float meters = GameEngine.Singleton.MetersToWorldSpace;
        float widen = (16f / 9f) / (4f / 3f);
        Assert.True(Program.Click("ShowAchievementsButton"));
        EngineHost.RunFrames(300);
        Near(-11f * meters * widen, CameraAt().z, 2f);
        Assert.True(Program.Click("CloseAchievementsButton"));
        Assert.True(Program.Click("ShowWindowsillButton"));
        EngineHost.RunFrames(300);
        float distance = 1.5f * meters * widen;
        Near(GameObject.Find("Windowsill4x3").transform.position.x, CameraAt().x);
        Near(distance * Mathf.Tan(22.5f * Mathf.Deg2Rad), CameraAt().y);
        Near(-distance, CameraAt().z);
    }

    // A bite shakes the camera about where it follows, in place and in depth, until the shake dies down.
    [Fact]
    public void ABiteShakesTheCameraUntilTheShakeDiesDown()
    {
        Spider spider = ToCellar();
        CameraShakeProfile shake = Manager().CameraShakeProfileRoot.GetComponent<CameraShakeProfile>();
        Input.TouchDown(new Vector2(100f, 83f));
        Assert.True(GameRun.RunUntil(() => shake.enabled, 300));
        Input.TouchRelease();
        Assert.True(spider.RemainingSilkThreads < 20);
        EngineHost.RunFrames(10);
        Assert.NotEqual(Manager().BasePosition, CameraAt());
        Assert.True(GameRun.RunUntil(() => !shake.enabled, 90));
        EngineHost.RunFrames(1);
        Assert.True((Manager().BasePosition - CameraAt()).magnitude < 0.5f);
    }

    // Player two's camera gets copies of the shake profiles (CopyCameraStuffToCameraTwo): a copy keeps every tuning
    // value of its profile.
    [Fact]
    public void ACopiedShakeProfileKeepsEveryTuningValue()
    {
        ToCellar();
        CameraShakeProfile shake = Manager().CameraShakeProfileRoot.GetComponent<CameraShakeProfile>();
        CameraShakeProfile copy = new GameObject("CameraShakeProfileRoot COPY").AddComponent<CameraShakeProfile>();
        copy.CopyData(shake);
        Assert.Equal(shake.ShakeDistResetInterpolatorTime, copy.ShakeDistResetInterpolatorTime);
        Assert.Equal(shake.ShakeDistanceTimeScalar, copy.ShakeDistanceTimeScalar);
        Assert.False(copy.enabled);
    }
}
