/*
 * Drives the spider through a running game and checks its controls, damage, cinematics and skins.
 * Each test boots a fresh game on its own data folder, presses Play and waits for the level HUD,
 * using the helpers below to do so. Input goes in as text commands to Program.Run, such as touch,
 * move, release and key presses, or through Input and InControl calls, with EngineHost.RunFrames
 * advancing time in between. The skin test is the only one that quits and starts again on the same
 * folder, so the choice it saves is loaded back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its own
/// data folder.
/// </summary>
public class SpiderTests : IDisposable
{
    /// <summary>
    /// The folder the started game saves into; it lasts for the whole test, which lets the skin
    /// test read its save back after EngineHost.Quit.
    /// </summary>
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        // The Exists guard keeps Dispose from throwing when there is no folder to delete; the
        // recursive delete removes everything the run saved.
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A new save's Play: the carriage house, played until its HUD is up.
    Spider StartInLevel()
    {
        // The order matters: PlayButton can be clicked only once booting has finished, and the
        // wait for IsInStandardPlayMode makes sure the level's spider exists before it is looked
        // up.
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        // Unity returns null when no Spider is found, so the callers would then fail on their
        // first use of the result.
        return UnityEngine.Object.FindObjectOfType<Spider>();
    }

    // Holds a touch right of the spider until it has walked through a teleport into the room.
    static void WalkInto(Spider spider, string room)
    {
        // The touch stays down across level changes; RunUntil's result is asserted, so the test
        // fails if the plane name never matches within the bound.
        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => spider.CurrentGamePlane.name == room, 1200));
        Program.Run("release");
        EngineHost.RunFrames(60);
    }

    /// <summary>
    /// Loft has to come before Den because each WalkInto waits for that exact plane name in turn.
    /// </summary>
    Spider StartInDen()
    {
        Spider spider = StartInLevel();
        WalkInto(spider, "Loft");
        WalkInto(spider, "Den");
        return spider;
    }

    static Vector2 OnScreen(Spider spider)
    {
        // WorldToScreenPoint gives a Vector3 with depth in z, and the implicit Vector2 conversion
        // drops it, leaving only the pixel x and y the touch commands take.
        return Camera.main.WorldToScreenPoint(spider.transform.position);
    }

    static void Tap(Vector2 at)
    {
        // Three frames down and two after the release give a brief press and let the release be
        // handled before the caller asserts.
        Program.Run("touch " + at.x + " " + at.y);
        EngineHost.RunFrames(3);
        Program.Run("release");
        EngineHost.RunFrames(2);
    }

    // A quick stroke of the finger from one screen point by the given step each frame.
    static void Swipe(Vector2 from, Vector2 step)
    {
        Program.Run("touch " + from.x + " " + from.y);
        // With step (20, 70) the finger goes to (x+20, y+70), (x+40, y+140), then (x+60, y+210),
        // one frame apart; screen y grows upward, so this is a stroke up and to the right.
        for (int i = 1; i <= 3; i++)
        {
            EngineHost.RunFrames(1);
            Program.Run("move " + (from.x + step.x * i) + " " + (from.y + step.y * i));
        }
        EngineHost.RunFrames(1);
        Program.Run("release");
        EngineHost.RunFrames(1);
    }

    static Type Behavior(Spider spider)
    {
        // The runtime type lets tests compare the behaviour against typeof of each behaviour
        // class.
        return spider.GetCurrentBehavior().GetType();
    }

    [Fact]
    public void ATapOnTheSpiderAnchorsItAndASecondTapLetsGo()
    {
        Spider spider = StartInLevel();
        // Touch has to be the active device before any input is given, since the tap below goes
        // through the touch path.
        Assert.True(SpiderInputManager.Singleton.IsActiveDeviceTouchScreen());

        Tap(OnScreen(spider));
        Assert.True(spider.IsAnchored);
        // Anchoring shows at once as the crouch animation on the side skeleton.
        Assert.Equal("crouch", spider.SKELETON_Side.animationName);
        EngineHost.RunFrames(20);
        // A second tap on the same point toggles the anchor off.
        Tap(OnScreen(spider));
        Assert.False(spider.IsAnchored);
    }

    // A tapped anchor ends with the jump from it; an anchor held later lets go when the key is released.
    [Fact]
    public void AfterAJumpFromATappedAnchorAHeldAnchorLetsGoOnRelease()
    {
        Spider spider = StartInLevel();
        Tap(OnScreen(spider));
        Assert.True(spider.IsAnchored);
        // A swipe starting on the anchored spider launches it; the wait for SpiderBehavior_Walking
        // is what shows it has landed.
        Swipe(OnScreen(spider), new Vector2(20f, 70f));
        Assert.True(GameRun.RunUntil(() => Behavior(spider) == typeof(SpiderBehavior_Walking), 300));
        EngineHost.RunFrames(30);

        // Holding LeftControl anchors it, and releasing the key lets go, unlike the tap anchor,
        // which stays until a second tap.
        Program.Run("keydown LeftControl");
        EngineHost.RunFrames(2);
        Assert.True(spider.IsAnchored);
        Program.Run("keyup LeftControl");
        EngineHost.RunFrames(2);
        Assert.False(spider.IsAnchored);
    }

    [Fact]
    public void AHeldTouchWalksTheSpiderTowardTheFingerAndItSlidesOffTheDensSlipperySlope()
    {
        Spider spider = StartInLevel();
        Program.Run("touch 940 83");
        EngineHost.RunFrames(30);
        Assert.Equal("walk", spider.SKELETON_Side.animationName);
        Program.Run("release");
        EngineHost.RunFrames(30);
        Assert.Equal("idle", spider.SKELETON_Side.animationName);
        Assert.True(spider.transform.position.x > 420f);

        WalkInto(spider, "Loft");
        WalkInto(spider, "Den");
        // Once in the Den, a touch at x 340 walks it back until it slips onto the slope, which
        // puts it in the falling behaviour.
        Program.Run("touch 340 83");
        Assert.True(GameRun.RunUntil(() => spider.IsSlipping, 600));
        Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));
        Program.Run("release");
        Assert.True(GameRun.RunUntil(() => spider.IsOnGround, 120));
        // After the slide, the landing point has to be more than 300 right of the Den's origin.
        Assert.True(spider.transform.position.x > LevelSpider.DenOrigin.x + 300f);
    }

    [Fact]
    public void ASwipeJumpsASecondSwipeAlongTheFlightSpeedsItUpAndTheSpiderLands()
    {
        Spider spider = StartInLevel();
        // A swipe that starts on the spider is the first jump, and it takes effect within the
        // frames Swipe runs.
        Swipe(OnScreen(spider), new Vector2(20f, 70f));
        Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));
        Assert.Equal(JumpPhase.POST_FIRST_JUMP, spider.CurrentJumpPhase);
        EngineHost.RunFrames(10);

        // The speed is taken before the second swipe so the boost can be compared against it.
        float speed = spider.FallingVelocity.magnitude;
        // This second swipe starts away from the spider, at (600, 300); made in flight it counts
        // as the second jump.
        Swipe(new Vector2(600f, 300f), new Vector2(10f, 40f));
        Assert.Equal(JumpPhase.POST_SECOND_JUMP, spider.CurrentJumpPhase);
        Assert.True(spider.FallingVelocity.magnitude > speed);

        // Landing resets the phase to NOT_JUMPING and plays the land animation.
        Assert.True(GameRun.RunUntil(() => spider.IsOnGround, 300));
        Assert.Equal(JumpPhase.NOT_JUMPING, spider.CurrentJumpPhase);
        Assert.Equal("land", spider.SKELETON_Side.animationName);
    }

    [Fact]
    public void TheAntsBiteCostsSilkAndKnocksTheSpiderUpThenItStarvesDiesAndTheLevelStartsAgain()
    {
        Spider spider = StartInDen();
        // Every log text is collected so the Dying HUD state can be found later; the handler comes
        // off in finally so a failed assert does not leave it attached for later tests.
        var log = new List<string>();
        Action<LogType, string> listen = (type, text) => log.Add(text);
        EngineHost.LogWritten += listen;
        try
        {
            Program.Run("touch 940 83");
            // The first drop below the full 20 threads is the bite, and the assert after the
            // release shows that it took all of them.
            Assert.True(GameRun.RunUntil(() => spider.RemainingSilkThreads < 20, 900));
            Program.Run("release");
            Assert.Equal(0, spider.RemainingSilkThreads);
            Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));
            // A positive y velocity means the bite knocked the spider upward.
            Assert.True(spider.FallingVelocity.y > 0f);

            Assert.True(GameRun.RunUntil(() => spider.IsDead(), 4200));
            Assert.Contains(log, text => text.EndsWith("SetHUDState: HUD_InGame_Dying"));
            // Unity's overloaded equality makes the destroyed spider compare equal to null, so
            // this waits until the old spider is gone and the restarted level's HUD is up.
            Assert.True(GameRun.RunUntil(() => spider == null && HUDManager.Singleton.IsInStandardPlayMode(), 1200));
        }
        finally
        {
            EngineHost.LogWritten -= listen;
        }
        // The restarted level has a new spider in the Garage with all 20 threads, and normal time
        // scale.
        Spider again = UnityEngine.Object.FindObjectOfType<Spider>();
        Assert.Equal("Garage", again.CurrentGamePlane.name);
        Assert.Equal(20, again.RemainingSilkThreads);
        Assert.Equal(1f, Time.timeScale);
    }

    // With no behaviour time the clip's end decides when the cinematic exits; it carries the spider all the same.
    [Theory]
    [InlineData(1f)]
    [InlineData(0f)]
    public void TheDensTriggerPlaysTheSpidersCinematicWhichCarriesItToItsMarkThenItWalksAgain(float behavior_time)
    {
        Spider spider = StartInDen();
        // BehaviorTime is set before the trigger is reached; the 0 case leaves the clip's end to
        // end the cinematic.
        spider.GetComponent<SpiderBehavior_PlayCinematicAnim>().BehaviorTime = behavior_time;
        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => Behavior(spider) == typeof(SpiderBehavior_PlayCinematicAnim), 300));
        Program.Run("release");
        Assert.Equal("emerge", spider.SKELETON_Side.animationName);

        Assert.True(GameRun.RunUntil(() => spider.IsOnGround, 120));
        // Both cases end on the same mark, within 1 of 1150 right of the Den origin.
        Assert.Equal(LevelSpider.DenOrigin.x + 1150f, spider.transform.position.x, 1f);
    }

    [Fact]
    public void TheSkinButtonsDressTheSpiderInTheNextOrPreviousUnlockedSkinAndTheChoiceIsKept()
    {
        Spider spider = StartInLevel();
        // A new save starts in HABN; the next button gives SASS, and two presses of the previous
        // button from there land back on SASS.
        Assert.Equal("HABN", spider.SKELETON_Side.initialSkinName);
        Assert.True(Program.Click("SkinNextButton"));
        Assert.Equal("SASS", spider.SKELETON_Side.initialSkinName);
        Assert.True(Program.Click("SkinPreviousButton"));
        Assert.True(Program.Click("SkinPreviousButton"));
        Assert.Equal("SASS", spider.SKELETON_Side.initialSkinName);
        // Quitting and starting on the same folder shows that the choice was saved, and that both
        // the side and top skeletons load it.
        EngineHost.Quit();

        spider = StartInLevel();
        Assert.Equal(SpiderSkinID.SASS, SaveManager.Singleton.CurrentSession.SkinID_Player1);
        Assert.Equal("SASS", spider.SKELETON_Side.initialSkinName);
        Assert.Equal("SASS", spider.SKELETON_Top.initialSkinName);
    }

    [Fact]
    public void OnAKeyboardTheKeysWalkTheSpiderAndSpaceJumpsItTowardTheMouse()
    {
        Spider spider = StartInLevel();
        // Holding D walks the spider and switches the input type to mouse and keyboard.
        Program.Run("keydown D");
        EngineHost.RunFrames(40);
        Assert.Equal(InputType.MOUSE_KEYBOARD, spider.SpiderInput.m_InputType);
        Assert.True(spider.transform.position.x > 420f);
        Program.Run("keyup D");

        // A long press leaves the mouse high on the right; the touch is the input while it lasts.
        Program.Run("touch 900 400");
        EngineHost.RunFrames(30);
        Assert.Equal(InputType.TOUCH, spider.SpiderInput.m_InputType);
        Program.Run("release");
        EngineHost.RunFrames(30);
        // Space jumps toward the mouse, which the long press left high on the right, so both
        // velocity components are positive.
        Program.Run("key Space");
        EngineHost.RunFrames(3);
        Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));
        Assert.True(spider.FallingVelocity.x > 0f && spider.FallingVelocity.y > 0f);
    }

    // Rules and branches the jobs rest on.

    [Fact]
    public void TheKeyboardIsTheMenusUntilTheLevelsHudPutsThePlayersInItsPlace()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        // In the menus Return counts as OK; once the level HUD is up it counts as START instead.
        Assert.Equal(KeyInputContext.IN_METAGAME, SpiderInputManager.Singleton.GetKeyInputContext());
        Program.Run("keydown Return");
        EngineHost.RunFrames(1);
        Assert.True(SpiderInputManager.Singleton.IsAnyDeviceButtonPressed(ButtonID.OK));
        Program.Run("keyup Return");

        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Assert.Equal(KeyInputContext.IN_GAME, SpiderInputManager.Singleton.GetKeyInputContext());
        Program.Run("keydown Return");
        EngineHost.RunFrames(1);
        Assert.False(SpiderInputManager.Singleton.IsAnyDeviceButtonPressed(ButtonID.OK));
        Assert.True(SpiderInputManager.Singleton.IsAnyDeviceButtonPressed(ButtonID.START));
    }

    [Fact]
    public void TheJumpConeIsTheTouchScreensOnlyWhileTheTouchDeviceIsInUseAndAnchoredSpidersKeepIt()
    {
        Spider spider = StartInLevel();
        // (1, -1.5) normalized is about (0.55, -0.83), a direction pointing down and to the right.
        Vector2 low = new Vector2(1f, -1.5f).normalized;
        Assert.Equal(HUDInputDeviceType.TOUCH_SCREEN, SpiderInputManager.Singleton.GetCurrentHUDInputDeviceType());
        // With the touch screen as the HUD device, that low direction is refused.
        Assert.False(SpiderBehavior_Walking.IsJumpDirectionValid(low, spider));

        Program.Run("keydown LeftControl");
        EngineHost.RunFrames(2);
        Assert.Equal(HUDInputDeviceType.MOUSE_KEYBOARD, SpiderInputManager.Singleton.GetCurrentHUDInputDeviceType());
        Assert.True(spider.IsAnchored);
        // Anchored, the direction is still refused on the keyboard; it becomes valid only once the
        // anchor lets go.
        Assert.False(SpiderBehavior_Walking.IsJumpDirectionValid(low, spider));
        Program.Run("keyup LeftControl");
        EngineHost.RunFrames(2);
        Assert.False(spider.IsAnchored);
        Assert.True(SpiderBehavior_Walking.IsJumpDirectionValid(low, spider));
    }

    // A pad whose buttons and stick are read from joystick buttons.
    class PadProfile : UnityInputDeviceProfile
    {
        /// <summary>
        /// Joystick button 0 is Action1, buttons 1 and 2 are the negative and positive ends of
        /// stick X, and buttons 3 and 4 those of stick Y.
        /// </summary>
        public PadProfile()
        {
            Name = "Test Pad";
            ButtonMappings = new[] { new InputControlMapping { Handle = "A", Target = InputControlType.Action1, Source = KeyCodeButton(KeyCode.JoystickButton0) } };
            AnalogMappings = new[]
            {
                new InputControlMapping { Handle = "X", Target = InputControlType.LeftStickX, Source = KeyCodeAxis(KeyCode.JoystickButton1, KeyCode.JoystickButton2) },
                new InputControlMapping { Handle = "Y", Target = InputControlType.LeftStickY, Source = KeyCodeAxis(KeyCode.JoystickButton3, KeyCode.JoystickButton4) },
            };
        }
    }

    [Fact]
    public void AGamepadsStickWalksTheSpiderAndItsButtonJumpsItAlongTheStick()
    {
        Spider spider = StartInLevel();
        // Once attached, the pad's joystick buttons are read through this profile.
        InputManager.AttachDevice(new UnityInputDevice(new PadProfile(), 1));
        // Button 2 pushes the stick right, so the spider walks right and the input type switches
        // to GAMEPAD.
        Program.Run("keydown JoystickButton2");
        EngineHost.RunFrames(40);
        Assert.Equal(InputType.GAMEPAD, spider.SpiderInput.m_InputType);
        Assert.True(spider.transform.position.x > 420f);
        Program.Run("keyup JoystickButton2");
        EngineHost.RunFrames(20);

        // Stick up and button 0 are held together for 20 frames while the spider stays on the
        // ground; the jump comes on the button's release, straight up along the stick.
        Program.Run("keydown JoystickButton4");
        Program.Run("keydown JoystickButton0");
        EngineHost.RunFrames(20);
        Assert.True(spider.IsOnGround);
        Program.Run("keyup JoystickButton0");
        EngineHost.RunFrames(2);
        Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));
        Assert.Equal(0f, spider.FallingVelocity.x, 1f);
        Assert.True(spider.FallingVelocity.y > 0f);
    }

    [Fact]
    public void TwoFingersOrBlockedGameInputMakeNoTap()
    {
        Spider spider = StartInLevel();
        Vector2 at = OnScreen(spider);
        // Finger 0 is on the spider while finger 1 is down elsewhere, and with two fingers down
        // the release makes no tap.
        Input.TouchDown(at, 0);
        Input.TouchDown(new Vector2(100f, 600f), 1);
        EngineHost.RunFrames(2);
        Input.TouchRelease(0);
        EngineHost.RunFrames(1);
        Input.TouchRelease(1);
        EngineHost.RunFrames(3);
        Assert.False(spider.IsAnchored);

        // Blocking is keyed by the spider, and while it lasts a tap is ignored; one frame after
        // the block stops, the same tap anchors.
        SpiderInputManager.Singleton.BlockGameInput(spider);
        Tap(at);
        Assert.False(spider.IsAnchored);
        SpiderInputManager.Singleton.StopBlockingGameInput(spider);
        EngineHost.RunFrames(1);
        Tap(at);
        Assert.True(spider.IsAnchored);
    }

    [Fact]
    public void AnInsectHurtsOnlyWhileItsBehaviourMayAndNotAgainWithinASecond()
    {
        Spider spider = StartInDen();
        Insect biter = GameObject.Find("BitingAnt").GetComponent<Insect>();

        // With CanDamageSpider off, the contact costs nothing.
        biter.GetComponent<InsectBehavior_Crawl>().CanDamageSpider = false;
        biter.NotifySpiderCollision(spider);
        Assert.Equal(20, spider.RemainingSilkThreads);

        biter.GetComponent<InsectBehavior_Crawl>().CanDamageSpider = true;
        // A damaging contact takes all 20 threads.
        biter.NotifySpiderCollision(spider);
        Assert.Equal(0, spider.RemainingSilkThreads);
        // Thirty frames after the bite the contact is still ignored and the 10 added threads stay;
        // after 40 more frames, 70 in all, it takes them again.
        spider.AddSilkThreadResource(10);
        EngineHost.RunFrames(30);
        biter.NotifySpiderCollision(spider);
        Assert.Equal(10, spider.RemainingSilkThreads);
        EngineHost.RunFrames(40);
        biter.NotifySpiderCollision(spider);
        Assert.Equal(0, spider.RemainingSilkThreads);
    }

    [Fact]
    public void EnvironmentDamageCostsSilkAndSendsASurvivorToTheTeleporterButKillsASpiderLeftWithoutSilk()
    {
        Spider spider = StartInLevel();
        TeleportSpiderTrigger to_loft = GameObject.Find("ToLoft").GetComponent<TeleportSpiderTrigger>();

        // A crush of 5 that the spider survives returns false, takes 20 down to 15, and sends it
        // through the Loft teleporter into falling.
        Assert.False(spider.TakeDamageFromEnvironment(Spider.DamageType.CRUSHED, 5, to_loft, true));
        Assert.Equal(15, spider.RemainingSilkThreads);
        Assert.Equal("Loft", spider.CurrentGamePlane.name);
        Assert.Equal(typeof(SpiderBehavior_Falling), Behavior(spider));

        // Fire with no teleporter returns false here and does not kill.
        Assert.False(spider.TakeDamageFromEnvironment(Spider.DamageType.FIRE, 20, null, false));
        Assert.False(spider.IsDead());
        spider.AddSilkThreadResource(1);
        // After one thread is added, this crush returns true, records CRUSHED as DeathType, and
        // leaves the spider in the Loft.
        Assert.True(spider.TakeDamageFromEnvironment(Spider.DamageType.CRUSHED, 20, to_loft, true));
        Assert.True(spider.IsDead());
        Assert.Equal(Spider.DamageType.CRUSHED, spider.DeathType);
        Assert.Equal("Loft", spider.CurrentGamePlane.name);

        // The game mode's game over follows the death and starts the level again.
        Assert.True(GameRun.RunUntil(() => spider == null && HUDManager.Singleton.IsInStandardPlayMode(), 1200));
    }

    [Fact]
    public void AHornetNestBouncesTheSpiderOffAtTheSameSpeedWhateverTheNestsDepth()
    {
        Spider spider = StartInLevel();
        // The normal (0.6, 0, 0.8) has length 1 with 0.8 of it in depth; the bounce still comes
        // out at 150 and points along +x, so the depth part costs no speed.
        spider.NotifyTouchedHornetsNest(new Vector3(0.6f, 0f, 0.8f));
        Assert.True(spider.IsSlipping);
        Assert.Equal(150f, spider.FallingVelocity.magnitude, 1f);
        Assert.Equal(1f, spider.FallingVelocity.normalized.x, 2);
    }

    [Fact]
    public void SkinsStepOverLockedOnesWrapAroundBothWaysAndStayPutWhenAllOthersAreLocked()
    {
        StartInLevel();
        SpiderSkinDatabase skins = SpiderSkinDatabase.Singleton;
        // Stepping back from HABN gives SASS; two steps forward give MYST, and one more wraps to
        // HABN.
        skins.SetSkinID_Prev(1, true);
        Assert.Equal(SpiderSkinID.SASS, SaveManager.Singleton.CurrentSession.SkinID_Player1);
        skins.SetSkinID_Next(1, false);
        skins.SetSkinID_Next(1, false);
        Assert.Equal(SpiderSkinID.MYST, SaveManager.Singleton.CurrentSession.SkinID_Player1);
        skins.SetSkinID_Next(1, false);
        Assert.Equal(SpiderSkinID.HABN, SaveManager.Singleton.CurrentSession.SkinID_Player1);

        // With SASS locked, a step forward and a step back end on HABN again.
        skins.GetSkinByID(SpiderSkinID.SASS).unlocked = false;
        skins.SetSkinID_Next(1, true);
        skins.SetSkinID_Prev(1, true);
        Assert.Equal(SpiderSkinID.HABN, SaveManager.Singleton.CurrentSession.SkinID_Player1);
    }
}
