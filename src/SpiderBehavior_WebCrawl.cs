/*
 * Drives the spider while it stands on a web: each frame it reads input, may leave for a jump or
 * the walking behavior, and otherwise moves, anchors or dashes the spider across the web's
 * polygon. UpdateBehavior runs cinematic movement alone when a cinematic is active. Otherwise it
 * runs UpdateInput, then UpdateMovement and the insect check. UpdateInput's first three checks can
 * hand control to another behavior and cut the frame short. The speed and direction fields are
 * shared by the direction, speed and ApplyMove steps. The nearest-edge fields are written by the
 * edge and jump checks and read later by TriggerJump and the anchor code, so a jump check must run
 * before TriggerJump. Init must run first because it fetches the camera manager and computes the
 * jump angle limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpiderBehavior_WebCrawl : SpiderBehavior {
  public AnimInfo CrawlIdleAnim;
  public AnimInfo CrawlCycleAnim;
  public AnimInfo WebAnchorAnim;
  public AnimInfo LookAroundAnim;

  /// <summary>
  /// Crawl acceleration in speed units per second, added as deltaTime times this rate. At 60 frames
  /// per second, 400 adds about 6.7 per frame.
  /// </summary>
  public float m_CrawlAccelRate = 400.0f;
  public float m_CrawlDecelRate = -1000000; // instantaneous 
  /// <summary>
  /// Dash acceleration per second, applied until the dash timer runs out.
  /// </summary>
  public float m_DashAccelRate = 1500.0f;
  /// <summary>
  /// Negative rate added to the speed each frame once a dash starts to slow. From a speed of 400 it
  /// takes about 0.42 seconds to reach zero.
  /// </summary>
  public float m_DashDecelRate = -950.0f;
  /// <summary>
  /// Speed the spider moves at this frame. Zero, or anything at or below 0.0001, is treated as
  /// standing still by ApplyMove and UpdateWebSoftBodyHits.
  /// </summary>
  private float m_DesiredMoveSpeed = 0;
  /// <summary>
  /// Unit direction taken straight from input, the dash, or a cinematic target. Zero means no move
  /// input.
  /// </summary>
  private Vector2 m_DesiredMoveDirection = Vector2.zero;
  /// <summary>
  /// Smoothed direction actually used for motion and facing. UpdateActualMoveDirection derives it
  /// from the desired direction, and the cinematic path copies it unchanged.
  /// </summary>
  private Vector2 m_ActualMoveDirection = Vector2.zero;

  /// <summary>
  /// Web edge picked by the last edge query. CanJumpFromCurrentLocation, CanJumpInDirection, Anchor
  /// and CheckForSwipeToJump write it, and TriggerJump and the anchor normal read it.
  /// </summary>
  private LineSegment m_NearestWebEdge;
  /// <summary>
  /// Point on m_NearestWebEdge closest to the spider, or aligned with the jump direction.
  /// TriggerJump launches from here when the spider is not anchored.
  /// </summary>
  private Vector2 m_NearestPointOnNearestWebEdge = Vector2.zero;

  /// <summary>
  /// Spider position just before anchoring, in the web's local space. DeAnchor returns the spider
  /// here even if the web has moved.
  /// </summary>
  private Vector2 m_PreviousOnWebLocation = Vector2.zero;

  /// <summary>
  /// Anchor pose kept in web-local space. UpdateAnchoredSpider turns it back into game space every
  /// frame, so the anchored spider follows the web.
  /// </summary>
  private Vector2 m_LocalAnchorWebLocation = Vector2.zero;
  private Vector2 m_LocalAnchorWebEdgeNormal = Vector2.zero;
  private Vector2 m_LocalAnchorWebEdgeDirection = Vector2.zero;

  /// <summary>
  /// Bugs eaten while standing still within 0.15 seconds of their trapping. Any frame with movement
  /// resets it to zero.
  /// </summary>
  private int m_NumBugsEatenWithoutMoving = 0;

  /// <summary>
  /// Seconds after Init during which a newly started swipe cannot become a jump. It counts down in
  /// UpdateInput.
  /// </summary>
  private float m_ForbidJumpOffTimer = 0;

  /// <summary>
  /// Seconds the crawl has been blocked by a plane edge. Past TimeToWalkOffWeb the spider switches
  /// to walking. Any nonzero value also blocks touch jumps and the mouse jump latch.
  /// </summary>
  private float m_WallGrindTime = 0;
  /// <summary>
  /// Seconds the jump or thread button has been held. It is still readable on the release frame,
  /// where the gamepad dash needs it below 0.2.
  /// </summary>
  private float m_JumpButtonTime = 0;
  /// <summary>
  /// Allows a quick press of the jump button to start a dash when a jump is not possible.
  /// </summary>
  private bool m_bCanDashWithJumpButton = false;
  /// <summary>
  /// Set by the cancel-thread button. It blocks anchoring and button jumps until both jump and
  /// thread are released.
  /// </summary>
  private bool m_bJumpCancelled = false;
  /// <summary>
  /// Seconds a touch has stayed still during touch free look. Reaching TouchHoldUnblockTime
  /// releases the camera so the spider can crawl.
  /// </summary>
  private float m_UnblockMovementTimer = 0;
  /// <summary>
  /// Cosine of the allowed jump angle. A jump direction passes when its dot product with the edge
  /// normal is at least this value; for example, a 60 degree setting gives 0.5.
  /// </summary>
  private float m_ValidJumpAngleDot;

  private float m_SwipeMoveTimer;

  /// <summary>
  /// True while a jump or thread button held when this behavior began is still held. InitDash
  /// refuses to dash meanwhile.
  /// </summary>
  private bool m_bJumpButtonActiveOnInit;
  /// <summary>
  /// True while the swipe that was active at Init continues. It stops that swipe from dashing or
  /// crawling onto ground.
  /// </summary>
  private bool m_bSwipeActiveOnInit;
  /// <summary>
  /// Set when arriving from falling or silk spinning, and cleared when the current swipe ends. It
  /// stops the landing swipe from being read as a new gesture.
  /// </summary>
  private bool m_bJustLandedOnWebFromJump;

  /// <summary>
  /// Camera manager for this spider. Free look and movement blocking are queried from it.
  /// </summary>
  private CameraManager m_CameraManager;
  /// <summary>
  /// While true, input is ignored and the Cinematic methods steer the spider.
  /// </summary>
  private bool bIsCinematicActive = false;

  /// <summary>
  /// Desired direction from the previous smoothed frame. It is used to spot a start from rest or a
  /// near reversal.
  /// </summary>
  private Vector2 prev_move_input_direction = Vector2.zero;
  /// <summary>
  /// Smoothed heading in degrees, with zero at straight up.
  /// </summary>
  private float m_CurrentStickAngle;
  /// <summary>
  /// When set, the next smoothing step snaps to the target angle instead of easing toward it.
  /// </summary>
  private bool m_bFirstStick = false;

  /// <summary>
  /// Screen distance in pixels. A touch or mouse point closer than this to the spider gives no
  /// crawl direction. It is compared squared, so 900.
  /// </summary>
  private float kTouchThresholdTooCloseToSpiderToCrawl = 30.0f;
  /// <summary>
  /// Mouse-only latch set when the jump button goes down while a jump from here looks possible. It
  /// holds the spider still and shows the jump arc until the button is released.
  /// </summary>
  private bool might_be_jumping = false;
  /// <summary>
  /// Set when a tap anchored the spider, so releasing the hold buttons does not immediately
  /// de-anchor it.
  /// </summary>
  private bool m_bAnchorWasToggled = false;
  /// <summary>
  /// Time.time of the last tap that toggled the anchor. Taps within ignore_double_tap_time after it
  /// are dropped.
  /// </summary>
  private float last_tap_to_anchor_time = 0;
  private float ignore_double_tap_time = 0.2f;
  /// <summary>
  /// Distance in meters, scaled by MetersToWorldSpace, that a thread-less jump starts beyond the
  /// web edge.
  /// </summary>
  public float web_jump_offset = 0.005f;

  /// <summary>
  /// True from the first frame of a touch swipe until the touch or swipe ends. It splits setup from
  /// the later checks in CheckForSwipeToJump.
  /// </summary>
  private bool m_bTrackingSwipe;
  /// <summary>
  /// Whether the spider was near an edge when the swipe began. Later frames clear it to disqualify
  /// the swipe until the finger lifts.
  /// </summary>
  private bool m_bSwipeBeganWithSpiderNearEdge;
  /// <summary>
  /// Captured when the swipe began: false if m_ForbidJumpOffTimer was still running.
  /// </summary>
  private bool m_bCurrentSwipeCanResultInJump;

  /// <summary>
  /// The dash state drives direction and speed while active. CancelDash clears it.
  /// </summary>
  private bool m_bIsDashing;
  /// <summary>
  /// Set when m_DashMoveTimer runs out, which switches the dash from accelerating to slowing.
  /// </summary>
  private bool m_bIsDashDecelerating;
  private Vector2 m_DashDirection = Vector2.zero;
  /// <summary>
  /// Peak dash speed, taken from SpiderSwipeCrawlMaxSpeed in InitDash.
  /// </summary>
  private float m_DashMoveSpeedTarget = 0;
  /// <summary>
  /// Seconds of dash acceleration left. InitDash extends it and the dash speed step counts it down.
  /// </summary>
  private float m_DashMoveTimer = 0;
  /// <summary>
  /// Floor applied while a dash accelerates, so a dash starts at 125 or more at once.
  /// </summary>
  private float kMinDashSpeed = 125.0f;
  /// <summary>
  /// Touch only: lets a crawl continue without the 0.1 second hold delay right after a dash. It
  /// clears once crawling stops accelerating.
  /// </summary>
  private bool m_bWasDashing = false;

  /// <summary>
  /// Cinematic speed cap. Values of 1 or less fall back to SpiderMaxCrawlSpeed.
  /// </summary>
  private float m_OverrideMaxSpeed = 0;

  /////////////////////////////////////////////////////////////////////////
  protected override void Awake() {
    base.Awake();
  }
  /////////////////////////////////////////////////////////////////////////
  public override void Init() {
    Camera main_cam = (Camera) Camera.main;
    m_CameraManager = main_cam.GetComponent<CameraManager>();
    // The camera on the main camera object is replaced by the one that is active for this spider.
    // Free look and movement blocking are read from that one.
    m_CameraManager = m_CameraManager.GetActiveCameraManagerForSpider(GetSpider());

    // Turns the configured angle in degrees into a cosine once, so the jump checks compare dot
    // products.
    m_ValidJumpAngleDot = Mathf.Cos(Mathf.Deg2Rad * GameEngine.Singleton.SwipeForThreadAngle);
    m_UnblockMovementTimer = 0.0f;

    m_WallGrindTime = 0;
    m_JumpButtonTime = 0;
    m_bJumpCancelled = false;

    might_be_jumping = false;
    GetSpider().MarkNotJumping();
    m_NumBugsEatenWithoutMoving = 0;
    GetSpider().SetFacing(false);
    GetSpider().StartAnim(CrawlCycleAnim);
    GetSpider().FallingVelocity = Vector2.zero;
    // Gives a 0.1 second window in which a fresh swipe cannot turn into a jump off the web.
    m_ForbidJumpOffTimer = 0.1f;
    m_WallGrindTime = 0;

    GetSpider().ClearGraphEdge();

    // Strength 1.0 is the largest value used. Crawling hits, by contrast, are scaled small per
    // frame.
    GetSpider().CurrentSpiderWeb.HitWeb(GetSpider().Position2, 1.0f);

    // make sure blur is off..
    if (GetSpider().jump_blur) {
      GetSpider().jump_blur.TurnOffBlur();
    }

    SpiderInput input = GetSpider().SpiderInput;
    // Snapshot of input already active on arrival. The swipe or press that brought the spider here
    // must end before it can dash, swipe to ground, or count for InitDash.
    m_bSwipeActiveOnInit = input.m_bSwipeActive;
    m_bJumpButtonActiveOnInit = input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                    input.GetControlForButtonID(ButtonID.THREAD).IsPressed;

    AbstractBehavior prev_behavior = GetSpider().GetPreviousBehavior();

    // Arriving from falling or spinning silk counts as a landing. It picks the landing sound and
    // blocks gestures until the current swipe ends.
    if (prev_behavior.GetBehaviorType() == typeof(SpiderBehavior_Falling) ||
        prev_behavior.GetBehaviorType() == typeof(SpiderBehavior_SpinningSilk))
    {
      m_bJustLandedOnWebFromJump = true;
    }
    else {
      m_bJustLandedOnWebFromJump = false;
    }
    if (m_bJustLandedOnWebFromJump) {
      GetSpider().SFX_LandingOnWeb.Play(GetSpider().m_AudioSource);
    }
    else {
      GetSpider().SFX_WalkingOntoWeb.Play(GetSpider().m_AudioSource);
    }

  }
  /////////////////////////////////////////////////////////////////////////
  public override void UpdateBehavior(float deltaTime) {
    if (UpdateCinematicMovement(deltaTime)) {
      return;
    }

    if (UpdateInput(deltaTime)) {
      return;
    }

    UpdateMovement(deltaTime);
    CheckForEdibleInsect(deltaTime);
  }
  /////////////////////////////////////////////////////////////////////////
  private bool UpdateCinematicMovement(float deltaTime) {
    if (!bIsCinematicActive) {
      return false;
    }

    // The cinematic direction is used as is, so the spider heads straight at the point set by
    // CinematicCrawlToPoint.
    m_ActualMoveDirection = m_DesiredMoveDirection;
    CalculateMoveSpeed(deltaTime);

    UpdateWebSoftBodyHits(deltaTime);

    ApplyMove(deltaTime);

    CheckForEdibleInsect(deltaTime);

    return true;
  }
  /////////////////////////////////////////////////////////////////////////
  private bool UpdateInput(float deltaTime) {
    if (GetSpider().SpiderInput.GetControlForButtonID(ButtonID.CANCEL_THREAD).IsPressed) {
      m_bJumpCancelled = true;
    }

    SpiderInput input = GetSpider().SpiderInput;

    // update time jump button has been pressed.

    bool jump_button_active = input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                    input.GetControlForButtonID(ButtonID.THREAD).IsPressed;
    // While held, the timer grows. On the release frame it is kept, so CheckForJumpButton can see
    // how long the press lasted.
    if (jump_button_active) {
      m_JumpButtonTime += deltaTime;
    }
    else if (!input.GetControlForButtonID(ButtonID.JUMP).WasReleased &&
              !input.GetControlForButtonID(ButtonID.THREAD).WasReleased) {
      // button is neither held nor just released.  we reset the timer.
      m_JumpButtonTime = 0;
    }


    // A swipe jump is checked before the button release, and both before the ground swipe, so one
    // gesture produces at most one of them.
    if (CheckForSwipeToJump(deltaTime)) {
      return true;
    }

    if (CheckForJumpButton()) {
      return true;
    }

    if (CheckForSwipeToGround()) {
      return true;
    }

    CheckForSwipeToDash();

    // The forbid window only counts down on frames that did not leave the behavior.
    if (m_ForbidJumpOffTimer > 0) {
      m_ForbidJumpOffTimer -= deltaTime;
    }

    CheckForToggleAnchor();

    CheckForAnchor();

    // The landing or initial swipe stops being ignored only after the swipe input ends.
    if (m_bSwipeActiveOnInit || m_bJustLandedOnWebFromJump) {
      if (!GetSpider().SpiderInput.m_bSwipeActive) {
        m_bJustLandedOnWebFromJump = false;
        m_bSwipeActiveOnInit = false;
      }
    }
    // Becomes false the first frame neither jump nor thread is held, and cannot turn true again
    // within this behavior.
    if (m_bJumpButtonActiveOnInit) {
      m_bJumpButtonActiveOnInit = input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                      input.GetControlForButtonID(ButtonID.THREAD).IsPressed;
    }

    // A cancel lasts until both buttons are up, so a held thread press cannot re-anchor or jump
    // after cancelling.
    if (m_bJumpCancelled) {
      if (!GetSpider().SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed &&
          !GetSpider().SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed) {
        m_bJumpCancelled = false;
      }
    }

    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private void UpdateMovement(float deltaTime) {
    ///////////////////////
    // if anchored we bypass all other possible movement
    if(UpdateAnchoredSpider(deltaTime)) {
      return;
    }

    // if free look we're not allow to move!
    if(m_CameraManager.DoesCameraBlockSpiderMovement()) {
      return;
    }

    ///////////////////////
    if(UpdateForFreeLookCamera(deltaTime)) {
      return;
    }

    ///////////////////////
    CalculateMoveDirection(deltaTime);
    CalculateMoveSpeed(deltaTime);

    UpdateWebSoftBodyHits(deltaTime);

    ApplyMove(deltaTime);
  }
  /////////////////////////////////////////////////////////////////////////
  private bool UpdateAnchoredSpider(float deltaTime) {
    if (GetSpider().IsAnchored) {
      Spider spider = GetSpider();
      SpiderWeb web = spider.AnchoredSpiderWeb;

      Vector2 pos = web.LocalToGamePosition(m_LocalAnchorWebLocation);
      spider.transform.position = new Vector3(pos.x, pos.y);
      Vector2 x_dir = web.LocalToGameDirection(m_LocalAnchorWebEdgeDirection);
      Vector2 y_dir = web.LocalToGameDirection(m_LocalAnchorWebEdgeNormal);
      // The x axis runs along the anchored edge and the y axis along the outward normal that
      // Anchor pushed the spider out along.
      spider.SetOrientation(x_dir, y_dir);
      return true;
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private void UpdateWebSoftBodyHits(float deltaTime) {
    if(GetSpider().CurrentSpiderWeb == null) {
      print("  GetSpider().CurrentSpiderWeb is null, how is that possible?");
      return;
    }
    if(m_DesiredMoveSpeed > 0.0001f) {
      float hit_time_scale = 1.5f * deltaTime;
      float max_speed = GameEngine.Singleton.SpiderMaxCrawlSpeed;
      float amt = hit_time_scale / max_speed; 
      GetSpider().CurrentSpiderWeb.HitWeb(GetSpider().Position2, Mathf.Min(m_DesiredMoveSpeed * amt, 1.0f));
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private bool UpdateForFreeLookCamera(float deltaTime) {
    SpiderInput input = GetSpider().SpiderInput;
    
    ///////////////////////////////////////
    // maintain looking at player while camera is in free look mode
    if (m_CameraManager.IsInFreeLook()) {
      switch (input.m_InputType) {
      case InputType.GAMEPAD:
        if (m_CameraManager.IsInFreeLook() && !GetSpider().IsPlayingAnim(LookAroundAnim)) {
          GetSpider().StartAnim(LookAroundAnim);
        }

        // The move stick steers the look, and the jump stick is used when the move stick is
        // centered.
        Vector2 look_dir = GetSpider().SpiderInput.m_MoveInputDirection;
        if (TSMath.IsNearlyZero(look_dir)) {
          look_dir = GetSpider().SpiderInput.m_JumpInputDirection;
        }
        if (!TSMath.IsNearlyZero(look_dir)) {
          GetSpider().SetOrientation(look_dir, look_dir);
        }
        return true;
      case InputType.MOUSE_KEYBOARD:
        // The mouse jump latch is still updated so the jump arc and the later button release act
        // the same in free look.
        UpdateMightBeJumping();

        if (m_CameraManager.IsInFreeLook() && !GetSpider().IsPlayingAnim(LookAroundAnim)) {
          GetSpider().StartAnim(LookAroundAnim);
        }
        Vector2 mouse_screen_loc = Input.mousePosition;
        Vector2 mouse_game_loc = GetSpider().CurrentGamePlane.ScreenPointToGameLocation(mouse_screen_loc);
        Vector2 player_look_dir = mouse_game_loc - GetSpider().Position2;
        player_look_dir.Normalize();
        GetSpider().SetOrientation(player_look_dir, player_look_dir);
        return true;
      case InputType.TOUCH:
        if (!GetSpider().IsPlayingAnim(LookAroundAnim)) {
          GetSpider().StartAnim(LookAroundAnim);
        }
        Vector2 baseCameraPosition = m_CameraManager.BasePosition;
        Vector2 dirVec = baseCameraPosition - GetSpider().Position2;
        dirVec.Normalize();
        GetSpider().SetOrientation(dirVec, dirVec);

        if (!input.m_bTouchActive) {
          m_UnblockMovementTimer = 0;
        }

        // Drift allowed before a touch stops counting as stationary, scaled with the camera. It is
        // compared squared; with a scale of 1, a total drift over 10 pixels restarts the hold
        // timer.
        float max_touch_delta_to_be_considered_stationary = 10.0f * Spider.CameraScaleFactor;
        if (input.m_TotalTouchDeltaScreen.sqrMagnitude > max_touch_delta_to_be_considered_stationary * max_touch_delta_to_be_considered_stationary) {
          m_UnblockMovementTimer = 0;
          return true;
        }
        // Only a still touch accumulates toward the release time, so dragging to look around never
        // unblocks movement.
        m_UnblockMovementTimer += deltaTime;
        if (m_UnblockMovementTimer < GameEngine.Singleton.TouchHoldUnblockTime) {
          return true;
        }

        // we've been blocked for a long time.  lets let go.
        CancelFreeLookCamera(true); // true means cancel jump thread
        break;
      }
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private void ApplyMove(float deltaTime) {

    ///////////////////////
    // move spider along desired move vector
    if (m_DesiredMoveSpeed > 0.0001f) {
      m_UnblockMovementTimer = 0.0f;

      GetSpider().StartAnim(CrawlCycleAnim);

      // The crawl animation speed follows the crawl speed. For example, half of
      // SpiderMaxCrawlSpeed plays at half rate.
      float rate = Mathf.Max(0, m_DesiredMoveSpeed / GameEngine.Singleton.SpiderMaxCrawlSpeed);
      GetSpider().SetCurrentAnimRateScalar(rate);

      m_NumBugsEatenWithoutMoving = 0;

      /////////////////////////////////////
      // collide against planes.  if collision must take between 0 and 1 planes.  spider
      // is not allowed to slide around a corner or through a corner.  
      Vector2 start = GetSpider().Position2;
      // The probe runs half the spider's width past the step's end point, so the spider stops
      // before its body reaches a wall.
      Vector2 end = start + m_ActualMoveDirection * m_DesiredMoveSpeed * deltaTime;
      float thread_length = GetSpider().WorldSize.x * 0.5f;
      TSPlaneEdgeHitInfo info;
      // The low bit of the result marks a hit. On a hit, the step is cancelled and the speed
      // zeroed, so each blocked frame restarts from the minimum crawl speed while the grind time
      // grows.
      if ((GetGamePlane().LineCheck(out info, start, end + m_ActualMoveDirection * thread_length) & 1) != 0) {
        end = start;
        m_DesiredMoveSpeed = 0;
        m_ActualMoveDirection = Vector2.zero;
        m_WallGrindTime += deltaTime;
        if(!bIsCinematicActive) {
          // After pushing into the wall long enough outside a cinematic, the spider is placed on
          // the hit point with the edge normal as its up and handed to the walking behavior.
          if (m_WallGrindTime > GameEngine.Singleton.TimeToWalkOffWeb) {
            if (info.edgeNormal.sqrMagnitude > 0.0001f) {
              GetSpider().transform.position = info.point;
              GetSpider().CurrentGraphEdge = info.edge;
              GetSpider().SetOrientationByNormal(info.edgeNormal);
              GetSpider().EnterWalkingBehavior(false /* don't anchor when entering this state */, true /* snap to edge */);
              return;
            }
          }
        }
      }
      else {
        m_WallGrindTime = 0;
      }

      if(!TSMath.IsNearlyZero(m_ActualMoveDirection)) {
        GetSpider().SetOrientation(m_ActualMoveDirection, m_ActualMoveDirection);
      }

      ///////////////////////
      // we want to check if we're still on a web, but checking using distance > 0 from a web prevents us
      // from going around corners, so we HIT the web always, but we pull back a little bit 
      if (GetSpider().CurrentSpiderWeb && GetSpider().CurrentSpiderWeb.Poly.Contains(end)) {
        GetSpider().SetActorLocation(end);
      }
      else {
        // if in current: no problem
        SpiderWeb currentWeb = SpiderWebContainer.Singleton.CheckForSpiderWeb(end, GetGamePlane(), 0.0f);
        if (currentWeb) {
          GetSpider().CurrentSpiderWeb = currentWeb;
          GetSpider().SetActorLocation(end);
        }
        else {
          Vector2 old_loc;

          // if in new one, that seems weird, but we try to snap to a good edge.
          SpiderWeb newWeb = SpiderWebContainer.Singleton.CheckForSpiderWeb(end, GetSpider().Position2, GetGamePlane(), out old_loc);
          if (newWeb != null) {
            float move_mag = (start - end).magnitude;
            Vector2 neareast_pos;
            LineSegment neareast_edge;
            if (newWeb.Poly.GetNearestPointOnPolyEdge(old_loc, move_mag, out neareast_pos, out neareast_edge)) {
              Vector2 neareast_edge_facing = (neareast_edge.B - neareast_edge.A);
              neareast_edge_facing.Normalize();

              float dot = Vector2.Dot(neareast_edge_facing, m_ActualMoveDirection);
              // Slides only when the move is within about 70 degrees of the edge. The absolute dot
              // must be above 0.342, which is the cosine of 70 degrees. The edge direction is
              // flipped to match the move, and the slide keeps the same speed.
              if (Mathf.Abs(dot) > 0.342f) {
                if (dot < 0) {
                  neareast_edge_facing = neareast_edge_facing * -1;
                }
                Vector2 end2 = start + neareast_edge_facing * m_DesiredMoveSpeed * deltaTime;

                // The slid end point goes through the same current-web-then-any-web test. If it
                // lands in neither, the spider stays put this frame.
                if(GetSpider().CurrentSpiderWeb && GetSpider().CurrentSpiderWeb.Poly.Contains(end2)) {
                  GetSpider().SetActorLocation(end2);
                }
                else {
                  SpiderWeb newWeb2 = SpiderWebContainer.Singleton.CheckForSpiderWeb(end2, GetGamePlane(), 0.0f);
                  if (newWeb2) {
                    GetSpider().CurrentSpiderWeb = newWeb2;
                    GetSpider().SetActorLocation(end2);
                  }
                  // could have entered this and left this in the same step -  entered to different web, and left it.
                }
              }
              else {
                // A move too steep to slide along the edge ends any dash, so the spider does not
                // keep pushing off the web.
                if (m_bIsDashing) {
                  CancelDash();
                }
              }
            }
          }
          else {
            // it's really likely that we could have entered a new spider web, lost this spider web, and are
            // present on no webs in this single time step.  that's not really a problem.
          }
        }
      }
    }
    else {
      ///////////////////////
      bool isFreeLook = m_CameraManager.IsInFreeLook();
      if (isFreeLook) {
        if (!GetSpider().IsPlayingAnim(LookAroundAnim)) {
          GetSpider().StartAnim(LookAroundAnim);
        }
      }
      else if (!GetSpider().IsPlayingAnim(CrawlIdleAnim)) {
        GetSpider().StartAnim(CrawlIdleAnim);
      }
      // Standing still clears the grind, so only steady pushing at a wall reaches
      // TimeToWalkOffWeb.
      m_WallGrindTime = 0;

      // While jump is held, a standing spider faces the jump aim. In touch free look it faces the
      // camera's base position instead.
      Vector2 look_dir = GetSpider().SpiderInput.m_JumpInputDirection;
      if (GetSpider().SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed &&
        !TSMath.IsNearlyZero(look_dir))
      {
        GetSpider().SetOrientation(look_dir, look_dir);
      }
      else if (isFreeLook) {
        switch (GetSpider().SpiderInput.m_InputType) {
        case InputType.TOUCH:
          Vector2 baseCameraPosition = m_CameraManager.BasePosition;
          Vector2 dirVec = baseCameraPosition - GetSpider().Position2;
          dirVec.Normalize();
          GetSpider().SetOrientation(dirVec, dirVec);
          break;
        case InputType.GAMEPAD:
          break;
        case InputType.MOUSE_KEYBOARD:
          break;
        }
      }
    }
  }
  /////////////////////////////////////////////////////////////////////////
  public override void Finish() {
    CancelDash();
    GetSpider().HideJumpArc();
    GetSpider().CurrentSpiderWeb = null;
    GetSpider().SetAnchored(false, false);
  }
  /////////////////////////////////////////////////////////////////////////
  private void CalculateMoveDirection(float deltaTime) {
    SpiderInput input = GetSpider().SpiderInput;
    switch (input.m_InputType) {
    case InputType.TOUCH:
        CalculateMoveDirection_Touch();
        break;
    case InputType.MOUSE_KEYBOARD:
        CalculateMoveDirection_MouseKeyboard();
        break;
    case InputType.GAMEPAD:
        CalculateMoveDirection_Gamepad();
        break;
    }

    UpdateActualMoveDirection(deltaTime); // for smoothing
  }
  //////////////////////////////////////////////////////////////////////////
  private void UpdateActualMoveDirection(float deltaTime) {

    bool is_stick = true;
    if (is_stick) {
      if (!TSMath.IsNearlyZero(m_DesiredMoveDirection)) {
        // -90 towards straight up...
        float zero_degree_at_top = TSMath.VectorToDegrees(m_DesiredMoveDirection) - 90;
        float dot = Vector2.Dot(prev_move_input_direction, m_DesiredMoveDirection);

        if (TSMath.IsNearlyZero(prev_move_input_direction) || dot < -0.9f) {
          // direction changed drastically
          m_bFirstStick = true;
          m_DesiredMoveSpeed = 0.0f;
        }
        prev_move_input_direction = m_DesiredMoveDirection;

        float __screen_reset_time = 0.18f;
        float rate = __screen_reset_time;
        if (m_bFirstStick) {
          // don't smooth the first movement, spider is idle.
          rate = 1.0f;
          m_bFirstStick = false;
        }

        m_CurrentStickAngle = TSMath.DEGREE_LERP(m_CurrentStickAngle, zero_degree_at_top, rate, deltaTime);
        m_ActualMoveDirection = TSMath.DegreesToVector(m_CurrentStickAngle);
      }
      else {
        m_CurrentStickAngle = 0;
        m_bFirstStick = true;
        m_ActualMoveDirection = Vector2.zero;
      }
    }
    else {
      m_ActualMoveDirection = m_DesiredMoveDirection;
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void CalculateMoveDirection_Touch() {
    SpiderInput input = GetSpider().SpiderInput;
    
    if (m_bIsDashing) {
      m_DesiredMoveDirection = m_DashDirection;
      return;
    }

    if (!input.m_bTouchActive) {
      return;
    }

    Vector2 spider_game_loc = GetOwner().Position2;
    Vector2 spider_screen_loc = GetGamePlane().GameLocationToScreen(spider_game_loc);

    m_DesiredMoveDirection = input.m_CurrentTouchLocationScreen - spider_screen_loc;


    float dist_sqr = m_DesiredMoveDirection.sqrMagnitude;
    // For example, a finger 20 pixels from the spider gives 400, which is not above 900, so the
    // direction becomes zero and the spider does not crawl under its own finger.
    if (dist_sqr > kTouchThresholdTooCloseToSpiderToCrawl * kTouchThresholdTooCloseToSpiderToCrawl) {
      m_DesiredMoveDirection.Normalize();
    }
    else {
      m_DesiredMoveDirection = Vector2.zero;
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void UpdateMightBeJumping() {

        SpiderInput input = GetSpider().SpiderInput;
        bool jump_pressed = input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                        input.GetControlForButtonID(ButtonID.THREAD).IsPressed;

        if (jump_pressed) {
          // we don't just want to allow it if there's a tiny change in angle...  so let's make it actually move first!
          if (!might_be_jumping && m_WallGrindTime < 0.0001f && m_DesiredMoveSpeed < 0.0001f && CanJumpFromCurrentLocation()) {
            Vector2 spiderGameSpace = GetOwner().Position2;
            Vector2 spiderScreenSpace = GetGamePlane().GameLocationToScreen(spiderGameSpace);

            Vector2 worldNormVec = Input.mousePosition;
            Vector2 diff = worldNormVec - spiderScreenSpace;
            diff.Normalize();

            if (CanJumpInDirection(diff, false)) {
              might_be_jumping = true;
            }
          }
        }
        else {
          might_be_jumping = false;
        }
  }
  /////////////////////////////////////////////////////////////////////////
  private void CalculateMoveDirection_MouseKeyboard() {
    SpiderInput input = GetSpider().SpiderInput;
    
    // update if we "might" be jumping...
    bool jump_pressed = input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                        input.GetControlForButtonID(ButtonID.THREAD).IsPressed;

    if (m_bIsDashing && !jump_pressed) {
      m_DesiredMoveDirection = m_DashDirection;
      return;
    }
    else if (m_bIsDashing) {
      CancelDash();
    }

    // update move input direction if we have actual move input
    if (!TSMath.IsNearlyZero(input.m_MoveInputDirection)) {
        m_DesiredMoveDirection = input.m_MoveInputDirection;
        return;
    }
    UpdateMightBeJumping();

    // update move direction if we're not jumping
    if (!might_be_jumping) {
      if (jump_pressed) {
        Vector2 spiderGameSpace = GetOwner().Position2;
        Vector2 spiderScreenSpace = GetGamePlane().GameLocationToScreen(spiderGameSpace);

        Vector2 worldNormVec = Input.mousePosition;
        
        m_DesiredMoveDirection = worldNormVec - spiderScreenSpace;
        float dist_sqr = m_DesiredMoveDirection.sqrMagnitude;
        if (dist_sqr > kTouchThresholdTooCloseToSpiderToCrawl * kTouchThresholdTooCloseToSpiderToCrawl) {
          m_DesiredMoveDirection.Normalize();
        }
        else {
          // The keyboard direction was found to be near zero above, so this stops the crawl when
          // the cursor is within 30 pixels of the spider.
          m_DesiredMoveDirection = input.m_MoveInputDirection; // zero
        }
      }
      else {
        m_DesiredMoveDirection = input.m_MoveInputDirection; // zero
      }

    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void CalculateMoveDirection_Gamepad() {
    SpiderInput input = GetSpider().SpiderInput;

    if (m_bIsDashing && !input.m_bTouchActive) {
      m_DesiredMoveDirection = m_DashDirection;
      return;
    }
    else if (m_bIsDashing) {
      CancelDash();
    }

    m_DesiredMoveDirection = input.m_MoveInputDirection;
  }
  /////////////////////////////////////////////////////////////////////////
  private void CalculateMoveSpeed(float deltaTime) {
    if (bIsCinematicActive) {
      if (TSMath.IsNearlyZero(m_DesiredMoveDirection)) {
        m_DesiredMoveSpeed = 0;
      }
      else {
        m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, true);
      }
      return;
    }

    SpiderInput input = GetSpider().SpiderInput;
    switch (input.m_InputType) {
    case InputType.TOUCH:
      if (m_bIsDashing) {
        m_DesiredMoveSpeed = CalculateMoveSpeedForDash(deltaTime, m_DesiredMoveSpeed);
        m_bWasDashing = true; // gets reset when you stop touching..
      }
      else {
        // For example, a touch begun at sim time 5.00 does not move the spider at 5.05. It starts
        // accelerating at 5.10, unless the spider is already moving faster than 1 or has just left
        // a dash.
        float move_time = GameEngine.CurrentSimTime - input.m_TouchStartTime;
        bool touch_and_hold_to_crawl_with_delay =
          (m_DesiredMoveSpeed > 1.0f && input.m_bTouchActive) //2nd try to hold on something faster...
          || ((move_time >= 0.1f /*delay after you click before you start moving*/|| m_bWasDashing)  //1st try you have the delay..
                                                                      // fast exit out of dash to crawl...

                                              && input.m_bTouchActive); //  if you're touching to move..

        m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, touch_and_hold_to_crawl_with_delay);
        // The post-dash shortcut lasts only until the first frame without acceleration.
        if (!touch_and_hold_to_crawl_with_delay) {
          m_bWasDashing = false;
        }
      }
      break;
    case InputType.MOUSE_KEYBOARD:
        if (m_bIsDashing) {
            m_DesiredMoveSpeed = CalculateMoveSpeedForDash(deltaTime, m_DesiredMoveSpeed);
        }
        else if (!TSMath.IsNearlyZero(input.m_MoveInputDirection)) {
            // move via wasd keys
          bool bUseAcceleration = TSMath.IsNearlyZero(input.m_MoveInputDirection) == false;
            m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, bUseAcceleration);
        }
        else {
            bool mouse_is_being_pressed =
              input.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
              input.GetControlForButtonID(ButtonID.THREAD).IsPressed;
            
            // move via mouse
            if (!might_be_jumping) {
                m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, mouse_is_being_pressed);
            }
            else {
                // While the jump is latched, the spider stands still so the jump starts from a
                // fixed point.
                m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, false);
            }
        }
        break;
    case InputType.GAMEPAD:
        if (m_bIsDashing) {
          m_DesiredMoveSpeed = CalculateMoveSpeedForDash(deltaTime, m_DesiredMoveSpeed);
        }
        else {
          bool bUseAcceleration = !TSMath.IsNearlyZero(input.m_MoveInputDirection);
          if (bUseAcceleration) {
            if (input.GetControlForButtonID(ButtonID.JUMP).IsPressed &&
                CanJumpInDirection(input.m_MoveInputDirection, false)) {
              // With jump held and the stick aiming off the web in a valid direction, the spider
              // stops so the stick aims the jump instead of crawling.
              bUseAcceleration = false; // if we're ready to jump, and we are hitting a direction that can jump us, don't accelerate..
            }
          }
          m_DesiredMoveSpeed = CalculateMoveSpeed(deltaTime, m_DesiredMoveSpeed, m_ActualMoveDirection, bUseAcceleration);
        }
        break;
    }
  }

  public override bool CancelMoveDirectionWhenJumpButtonPressed() {
    return false;
  }

  /////////////////////////////////////////////////////////////////////////
  private float CalculateMoveSpeed(float deltaTime, float current_speed, Vector2 move_dir, bool bAccelerate) {
    float ret = current_speed;

    if (bAccelerate && !TSMath.IsNearlyZero(move_dir)) {
      ret = current_speed + deltaTime * m_CrawlAccelRate;
      // A cinematic cap above 1 replaces the normal maximum. The minimum is held at or below it,
      // so the clamp range stays valid for slow caps.
      float max_speed = m_OverrideMaxSpeed > 1.0f ? m_OverrideMaxSpeed : GameEngine.Singleton.SpiderMaxCrawlSpeed ;
      float min_speed = Mathf.Min(GameEngine.Singleton.SpiderMinCrawlSpeed, max_speed);
      ret = Mathf.Clamp(ret, min_speed, max_speed);
    }
    else {
      ret = 0;
    }
    return ret;

  }
  /////////////////////////////////////////////////////////////////////////
  private void CheckForEdibleInsect(float deltaTime) {
    List<Insect> insects = GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects();

    Insect closest = null;
    float jump_offset = GetSpider().WorldSize.x * 0.5f;
    foreach (Insect insect in insects) {
      float insectEdibleRadiusSqrd = Mathf.Pow(insect.EdibleRadius + jump_offset, 2.0f);
      Vector2 diff = insect.Position2 - GetSpider().Position2;
      float dist_sqrd = diff.SqrMagnitude();
      if (dist_sqrd < insectEdibleRadiusSqrd) {
        closest = insect;
        break;
      }
    }
    if (closest != null) {
        // The trap age is read before EatInsect is called.
        float timeSinceTrapped = GameEngine.CurrentSimTime - closest.GetTrappedTimestamp();
        GetSpider().EatInsect(closest, InsectEatenType.EATEN_ON_WEB);

        if (m_DesiredMoveSpeed <= 0.0001f && timeSinceTrapped < 0.15f) {
            m_NumBugsEatenWithoutMoving += 1;
        }
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void CheckForToggleAnchor() {
    Spider spider = GetSpider();

    if(spider.SpiderInput.m_bTapOnOwnerJustHappened) {
      if((Time.time - last_tap_to_anchor_time) > ignore_double_tap_time) {
        last_tap_to_anchor_time = Time.time;
        ToggleAnchor();
      }
    }


    // using spiderInput and looking at the angle difference 
    // between last swipe and the anchored edge normal...
    if (spider.IsAnchored) {
      if (spider.SpiderInput.m_LastSwipe.bJustHappened) {
        Vector2 swipe_dir = spider.SpiderInput.m_LastSwipe.direction;
        Vector2 anchor_edge = GetCurrentAnchoredWebEdgeNormal();
        float swipe_dot = Vector2.Dot(swipe_dir, anchor_edge);
        if (swipe_dot < -0.5f) {
          DeAnchor();
        }
      }
    }
  }
  //////////////////////////////////////////////////////////
  private Vector2 GetCurrentAnchoredWebEdgeNormal() {
    Vector2 edge_direction = m_NearestWebEdge.B - m_NearestWebEdge.A;
    edge_direction.Normalize();
    Vector2 anchor_edge = edge_direction;
    // normal
    anchor_edge = TSMath.RotateVector(anchor_edge, 90);
    return anchor_edge;
  }
  /////////////////////////////////////////////////////////////////////////
  private void CheckForAnchor() {
    if (WantsAnchor()) {
      m_bAnchorWasToggled = false;
      Anchor();
    }
    else if (WantsDeAnchor()) {
      DeAnchor();
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private bool WantsAnchor() {
    Spider spider = GetSpider();

    if (!spider.IsJumpEnabled) {
      return false;
    }
    if (!spider.IsThreadEnabled) {
      return false;
    }
    if (spider.IsAnchored) {
      return false;
    }
    if (spider.RemainingSilkThreads <= 0) {
      return false;
    }
    if (m_bJumpCancelled) {
      return false;
    }
    return (spider.SpiderInput.GetControlForButtonID(ButtonID.ANCHOR).IsPressed ||
        spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed);
  }
  /////////////////////////////////////////////////////////////////////////
  private bool WantsDeAnchor() {
    Spider spider = GetSpider();
    if (!spider.IsAnchored) {
      return false;
    }
    if (m_bAnchorWasToggled) {
      return false;
    }
    if (m_bJumpCancelled) {
      return true;
    }
    return (!spider.SpiderInput.GetControlForButtonID(ButtonID.ANCHOR).IsPressed &&
        !spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed);
  }
  /////////////////////////////////////////////////////////////////////////
  private void ToggleAnchor() {
    Spider spider = GetSpider();

    if (!spider.IsJumpEnabled) {
      return;
    }
    if (!spider.IsThreadEnabled) {
      return;
    }

    if (!spider.IsAnchored && spider.RemainingSilkThreads > 0) {
      m_bAnchorWasToggled = true; // avoid double bounce toggling issue...
      Anchor();
    }
    else if (spider.IsAnchored) {
      DeAnchor();
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void Anchor() {
    Spider spider = GetSpider();

    Vector2 loc = spider.Position2;
    Vector2 pos;
    LineSegment edge;
    float dist = GameEngine.Singleton.CloseEnoughToEdgeForSilk;
    SpiderWeb web = spider.CurrentSpiderWeb;
    if (web.Poly.GetNearestPointOnPolyEdge(loc, dist, out pos, out edge)) {
      m_NearestWebEdge = edge;
      m_NearestPointOnNearestWebEdge = pos; // for jumping....

      Vector2 edge_direction = m_NearestWebEdge.B - m_NearestWebEdge.A;
      edge_direction.Normalize();

      Vector2 anchor_edge = edge_direction;
      // normal
      anchor_edge = TSMath.RotateVector(anchor_edge, 90);

      float hitWidth = GetSpider().WorldSize.x;
      Vector2 anchorPos = pos + anchor_edge * hitWidth * 0.5f;

       //  CHECKING IF THE THING WE WANT TO ANCHOR TO IS ON A WEB THAT HE ISN'T ABOUT TO LEAVE...  
       // THIS CAUSES THE SPIDER TO NOT BE ANCHORED FROM BEING DOUBLE BOUNCED..
      Vector2 pos_on_other_web;
      // Anchoring at a point that already lies in a neighboring web would put the spider on that
      // web, so the anchor is refused.
      SpiderWeb other_spider_web = SpiderWebContainer.Singleton.CheckForSpiderWeb(anchorPos, loc, GetGamePlane(), out pos_on_other_web);
      if (other_spider_web != null && other_spider_web != web) {
        return; // other web...
      }

      // need to check and make sure we don't cross planes to get there...
      TSPlaneEdgeHitInfo info;
      float thread_length = GetSpider().WorldSize.x * 0.5f;
      Vector2 check_end = pos + anchor_edge * thread_length;
      bool check1 = GetGamePlane().LineCheck(out info, pos, check_end) == 0;
      bool check2 = GetGamePlane().LineCheck(out info, loc, pos) == 0;
      // check1 just ensures that we're connecting to valid ground by checking a + thread length segment 
      // outwards...  
      // check2 checks from our original loc, to the pos, and makes sure we don't 
      // intersect any edges.  ( if you think about going around a corner, and standing at the corner trying to)
      // anchor.
      if (check2 && check1) {
        // Anchor Width shortening should not shorten BEYOND the connection point!  if Width is longer than the soft
        // body width, we need to increase the distance outward by the amount that we will be shortining
        // the width when anchoring.  the forcefield code needs to be able to soul bind to the other webs connection
        // point...   hopefully this makes sense...
        float thread_dist = Mathf.Abs(spider.WorldSize.x) * 0.5f;
        // For example, a spider 40 units wide anchors 20 units beyond the edge point. Abs keeps
        // the offset outward when the width is negative.
        Vector2 threadEnd = pos + anchor_edge * thread_dist;

        m_LocalAnchorWebLocation = web.GameToLocalPosition(threadEnd);
        m_LocalAnchorWebEdgeNormal = web.GameToLocalDirection(anchor_edge);
        m_LocalAnchorWebEdgeDirection = web.GameToLocalDirection(edge_direction);

        spider.transform.position = new Vector3(threadEnd.x, threadEnd.y);
        spider.SetOrientation(edge_direction, anchor_edge);

        if (GetSpider().SpiderInput.m_InputType == InputType.GAMEPAD) {
          GetSpider().SpiderInput.InitJumpInputForStick(true);
        }

        // Saved before SetAnchored, so DeAnchor can return to the spot the spider anchored from.
        m_PreviousOnWebLocation = web.GameToLocalPosition(loc);

        spider.SetAnchored(true, true);
        m_DesiredMoveSpeed = 0;

        spider.AnchoredSpiderWeb = web;

        GetSpider().StartAnim(WebAnchorAnim);
      }
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private void DeAnchor() {
    Spider spider = GetSpider();
    spider.SetAnchored(false, true);

    // sucks to be off this collision for 1 frame -- makes you fall a bit unintentionally.

    spider.transform.position = spider.AnchoredSpiderWeb.LocalToGamePosition(m_PreviousOnWebLocation);
    spider.AnchoredSpiderWeb = null;
    GetSpider().StartAnim(CrawlCycleAnim);
  }
  /////////////////////////////////////////////////////////////////////////
  // returns true if it initiates a jump.
  // this method completely tosses out the touch input stuff...  do we want that?   Well, 
  // the input class is handling that stuff. (have to consider how stuff works when CheckForTouchHold... isn't called)
  private bool CheckForSwipeToJump(float deltaTime) {
    if (bIsCinematicActive) {
      return false;
    }

    SpiderInput input = GetSpider().SpiderInput;

    // need touch state stuff for checking if we moved far enough from 

    if (input.m_bTouchActive && input.m_bSwipeActive) {
      if (!m_bTrackingSwipe) {
        m_bTrackingSwipe = true;

        if (m_ForbidJumpOffTimer > 0) {
          m_bCurrentSwipeCanResultInJump = false;
        }
        else {
          m_bCurrentSwipeCanResultInJump = true;
        }

        // if spider isn't near the edge, we won't be jumping then..
        Vector2 spiderPos = GetSpider().Position2;
        float dist;
        if (GetSpider().IsAnchored) {
          dist = float.PositiveInfinity; // infinity
        }
        else {
          dist = GameEngine.Singleton.CloseEnoughToEdgeForJump;
        }
        SpiderWeb web = GetSpider().CurrentSpiderWeb;
        // The nearest edge and point found here are the ones TriggerJump launches from if this
        // swipe jumps.
        if (web.Poly.GetNearestPointOnPolyEdge(spiderPos, dist, out m_NearestPointOnNearestWebEdge, out m_NearestWebEdge)) {
          m_bSwipeBeganWithSpiderNearEdge = true;
        }
        else {
          m_bSwipeBeganWithSpiderNearEdge = false;
        }
      }
      else {
        float timeToCheckIfWeCanJump = GameEngine.CurrentSimTime - input.m_TouchStartTime;

        if (m_bSwipeBeganWithSpiderNearEdge && m_bCurrentSwipeCanResultInJump) {

          // Nothing is judged on the touch's first instant.
          if (timeToCheckIfWeCanJump < 0.0001f) {
            return false;
          }

          if (!GetSpider().IsAnchored) {
            float dist = GameEngine.Singleton.StillCloseEnoughToEdgeForJump;
            if ((m_NearestPointOnNearestWebEdge - GetSpider().Position2).SqrMagnitude() > Mathf.Pow(dist, 2)) {
              m_bSwipeBeganWithSpiderNearEdge = false;
              return false;
            }
          }

          // m_CurrentTouchDeltaScreen is set to zero, and then is possibly set again, but then doesn't get reset to 0 
          // when your finger is stopped over a new window

          if (input.m_CurrentTouchDeltaScreen.SqrMagnitude() > 0.000001f && input.m_FirstTouchDeltaScreen.SqrMagnitude() > 0.000001f) {
            Vector2 cur_dir = input.m_CurrentTouchDeltaScreen.normalized;
            Vector2 start_dir = input.m_FirstTouchDeltaScreen.normalized;

            float dot = Vector2.Dot(cur_dir, start_dir); // -1 to 1
            float deg_angle = Mathf.Rad2Deg * Mathf.Acos(dot);

            // For example, a dot product of 0.26 gives about 75 degrees. A swipe that bends that
            // far is treated as a different gesture for the rest of the touch.
            if (deg_angle > 75.0f) {
              m_bSwipeBeganWithSpiderNearEdge = false;
              return false;
            }
          }


          // calculate if we did a swipe far enough in the proper direction...
          float magnitude_sq_delta_since_last_check = input.m_CurrentTouchDeltaScreen.SqrMagnitude();
          float total_mag_sq = input.m_TotalTouchDeltaScreen.SqrMagnitude();

          float __min_swipe_magnitude_to_jump = GameEngine.Singleton.MinSwipeMagnitudeToJump;
          float min_threshold_to_trigger_jump = __min_swipe_magnitude_to_jump * Spider.CameraScaleFactor;
          // Needs the total drag to exceed MinSwipeMagnitudeToJump scaled by the camera, and this
          // frame's squared movement to exceed 100 times the scale. At a scale of 1, the second
          // test means more than 10 pixels this frame, so a slow drag does not jump.
          if (total_mag_sq > Mathf.Pow(min_threshold_to_trigger_jump, 2) &&
              magnitude_sq_delta_since_last_check > 100 * Spider.CameraScaleFactor) {
            Vector2 start_screen = input.m_FirstTouchLocationScreen;
            Vector2 end_screen = input.m_CurrentTouchLocationScreen;

            Vector2 start = GetGamePlane().ScreenPointToGameLocation(start_screen);
            Vector2 end = GetGamePlane().ScreenPointToGameLocation(end_screen);

            Vector2 spider_pos = GetSpider().Position2;
            LineSegment swipe_to_check = new LineSegment(start, end);
            Vector2 closest_point_on_swipe_line = swipe_to_check.GetClosestPoint(spider_pos);

            // The swipe, mapped into game space, must pass within SwipeForThreadNearDist of the
            // spider.
            bool bWithinRangeToThreadFromSwipeLine = (closest_point_on_swipe_line - spider_pos).SqrMagnitude() < 
                                                     Mathf.Pow(GameEngine.Singleton.SwipeForThreadNearDist, 2);

            if (bWithinRangeToThreadFromSwipeLine) {
              Vector2 jump_dir = end - start;
              jump_dir.Normalize();

              bool can_jump_in_dir = CanJumpInDirection(jump_dir, true);
              if (can_jump_in_dir) {
               TriggerJump(jump_dir);
                return true;
              }
              else {
                m_bSwipeBeganWithSpiderNearEdge = false;
              }
            }
          }
        }
      }
    }
    else {
      m_bSwipeBeganWithSpiderNearEdge = false;
      m_bTrackingSwipe = false;
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private void CheckForSwipeToDash() {
    if (GetSpider().IsAnchored) {
      return;
    }

    SpiderInput input = GetSpider().SpiderInput;
    if (!m_bSwipeActiveOnInit && 
      !m_bJustLandedOnWebFromJump && 
      input.m_LastSwipe.bJustHappened &&
      input.m_LastSwipe.swipe_time < 0.3f)
    {
      float __min_swipe_magnitude_to_dash = GameEngine.Singleton.MinSwipeMagnitudeToDash;
      float min_threshold_to_trigger_dash = __min_swipe_magnitude_to_dash * Spider.CameraScaleFactor;
      if (input.m_LastSwipe.magnitude_sq > Mathf.Pow(min_threshold_to_trigger_dash, 2)) {
        Vector2 start = GetGamePlane().ScreenPointToGameLocation(input.m_LastSwipe.first_loc_screen); ;
        Vector2 end = GetGamePlane().ScreenPointToGameLocation(input.m_LastSwipe.last_loc_screen);

        Vector2 spider_pos = GetSpider().Position2;
        LineSegment swipe_to_check = new LineSegment(start, end);
        Vector2 closest_point_on_swipe_line = swipe_to_check.GetClosestPoint(spider_pos);

        bool bWithinRangeToThreadFromSwipeLine = (closest_point_on_swipe_line - spider_pos).sqrMagnitude < 
                                                 Mathf.Pow(GameEngine.Singleton.SwipeForThreadNearDist, 2);
        if (GetSpider().CanSwipeAnywhereToJump || bWithinRangeToThreadFromSwipeLine) {

          Vector2 dash_dir = end - start;
          dash_dir.Normalize();
          InitDash(dash_dir);
        }
      }
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private bool CheckForSwipeToGround() {
    if (GetSpider().IsAnchored) {
      return false;
    }

    if (bIsCinematicActive) {
      return false;
    }

    SpiderInput input = GetSpider().SpiderInput;
    if (!m_bSwipeActiveOnInit &&
      !m_bJustLandedOnWebFromJump && 
         input.m_LastSwipe.bJustHappened) {
      TSPlaneEdgeHitInfo info;
      Vector2 start = GetSpider().Position2;
      Vector2 end = start + input.m_LastSwipe.direction * GameEngine.Singleton.SpiderSwipeCrawlMaxSpeed * 0.0333f;
      float thread_length = GetSpider().WorldSize.x * 0.5f;
      if ((GetGamePlane().LineCheck(out info, start, end + input.m_LastSwipe.direction * thread_length) & 1) != 0) {
        if (info.edgeNormal.sqrMagnitude > 0.0001f) {
          GetSpider().transform.position = info.point;
          GetSpider().CurrentGraphEdge = info.edge;
          GetSpider().SetOrientationByNormal(info.edgeNormal);
          GetSpider().EnterWalkingBehavior(false /* don't anchor when entering this state */, true /* snap to edge */);
          return true;
        }
      }
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private bool CheckForJumpButton() {
    SpiderInput input = GetSpider().SpiderInput;

    if (m_bJumpCancelled) {
      return false;
    }

    if (input.GetControlForButtonID(ButtonID.JUMP).WasReleased ||
        input.GetControlForButtonID(ButtonID.THREAD).WasReleased) {
      if (!input.m_bMouseOverOwner) {
        if (input.m_LastSwipe.bJustHappened) {
          return false;
        }
        // mouseInputDirection is now just set based on mouse direction constantly - even if jump isn't down, so we don't set it here.
        Vector2 mouseInputDirection = input.m_JumpInputDirection;

        switch (input.m_InputType) {
        case InputType.MOUSE_KEYBOARD:
          if (m_DesiredMoveSpeed < 10.0f && 
              CanJumpFromCurrentLocation() &&
              CanJumpInDirection(mouseInputDirection, false)) {
            TriggerJump(mouseInputDirection);
            return true;
          }
          else if(m_bCanDashWithJumpButton) {
            float mouse_down_delta_time = Time.time - input.m_MouseDownStartTime;
            // A long mouse press, or being anchored, does not dash; the crawl toward the cursor
            // simply continues.
            if(mouse_down_delta_time > 0.2f || GetSpider().IsAnchored) {
              // let mouse movement keep moving
            }
            else {
              InitDash(mouseInputDirection);
            }
          }
          break;
        case InputType.GAMEPAD:
          if (CanJumpFromCurrentLocation() && CanJumpInDirection(mouseInputDirection, false)) {
            TriggerJump(mouseInputDirection);
            return true;
          }
          else if (m_bCanDashWithJumpButton && !GetSpider().IsAnchored && m_JumpButtonTime < 0.2f) {
            InitDash(mouseInputDirection);
          }
          break;
        case InputType.TOUCH:
            if (m_DesiredMoveSpeed < 10.0f && CanJumpFromCurrentLocation()) {
                if (CanJumpInDirection(mouseInputDirection, false)) {
                    TriggerJump(mouseInputDirection);
                    return true;
                }
            }
            break;
        }
      }
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  private void TriggerJump(Vector2 jump_dir) {
    if (!GetSpider().IsAnchored) {
      float amt = TSMath.MakeFrameRateIndependent_Unbounded(web_jump_offset);
      // The push is never smaller than web_jump_offset. For example, 0.005 meters at 100 world
      // units per meter is at least 0.5 units.
      amt = Mathf.Max(amt, web_jump_offset); // make frame rate indpendent, but not much slower than it would normally be..
      // do an extra push forward so you are off the web, and don't go in the other finger direction..

      float magnitude = amt * GameEngine.Singleton.MetersToWorldSpace;

      Vector2 start = m_NearestPointOnNearestWebEdge + jump_dir * magnitude;

      GetSpider().transform.position = start;
      GetSpider().InitJump(JumpType.NO_THREAD, Vector2.zero);
    }
    else {
      GetSpider().InitJump(JumpType.WITH_THREAD, Vector2.zero);
    }
  }
  /////////////////////////////////////////////////////////////////////////
  private bool CanJumpFromCurrentLocation() {
    float closeEnoughDist = GetSpider().WorldSize.x;
    float close_enough_dist = GetSpider().IsAnchored ? closeEnoughDist : GameEngine.Singleton.CloseEnoughToEdgeForJump;
    SpiderWeb web = GetSpider().CurrentSpiderWeb;
    if (web.Poly.GetNearestPointOnPolyEdge(GetSpider().Position2, close_enough_dist, out m_NearestPointOnNearestWebEdge, out m_NearestWebEdge)) {
      
      return true;
    }
    return false;
  }
  /////////////////////////////////////////////////////////////////////////
  //     Assumes You're already within range to jump...
  // the angle check might not be necessary with the second half of the method...

  // anchored silk jumping uses a smaller silk, but does not bother with the forcefield rules 
  // for crawling off a web - you don't need to crawl off a web.
  private bool CanJumpInDirection(Vector2 jump_dir, bool bUsingTouch) {
    Vector2 pos = GetSpider().Position2;
    SpiderWeb web = GetSpider().CurrentSpiderWeb;

    if(GetSpider().SpiderInput.m_bMouseOverOwner) {
      return false;
    }
    
    if (bIsCinematicActive) {
      return false;
    }

    if (GetSpider().IsAnchored) {
      Vector2 edge_direction = m_NearestWebEdge.B - m_NearestWebEdge.A;
      edge_direction.Normalize();

      Vector2 normal = edge_direction;
      normal = TSMath.RotateVector(normal, 90);

      // normal stuff
      float dot = Vector2.Dot(jump_dir, normal);
      if (dot < m_ValidJumpAngleDot) {
        return false;
      }
    }
    else {
      Vector2 pos_on_web;
      LineSegment touched_web_edge;
      if (web.Poly.GetNearestPointOnAlignedPolyEdge(pos, jump_dir, m_ValidJumpAngleDot, GameEngine.Singleton.CloseEnoughToEdgeForJump, out pos_on_web, out touched_web_edge)) {
        m_NearestWebEdge = touched_web_edge;
        m_NearestPointOnNearestWebEdge = pos_on_web;
      }
      else {
        return false;
      }
    }

    ///////////////////////////////////
    // check if we're too close to another web in our new pos...

    float amt = 0.005f; // estimated.
    // Same 0.005 meter push TriggerJump uses, so this tests roughly where the jump would start.
    float magnitude = amt * GameEngine.Singleton.MetersToWorldSpace;

    Vector2 start = m_NearestPointOnNearestWebEdge + jump_dir * magnitude;


    SpiderWeb spider_web = SpiderWebContainer.Singleton.CheckForSpiderWeb(start, GetGamePlane(), 0.0f);
    if(spider_web) {
      return false; // too close to another web...
    }

    ///////////////////////////////////
    // check that we can't jump through walls...
    float thread_length = GetSpider().WorldSize.x * 0.5f;

    Vector2 end = m_NearestPointOnNearestWebEdge + jump_dir * thread_length;
    if (bUsingTouch) {
      TSPlaneEdgeHitInfo info;

      // hypothetical collisions?   like close to cross but not in;
      if (m_WallGrindTime < 0.0001f &&
        GetGamePlane().LineCheck(out info, m_NearestPointOnNearestWebEdge, end) == 0) {
        return true;
      }

     return false; // stop gap to avoid jumping through walls
    }
    else {
      return true;
    }
  }


  /////////////////////////////////////////////////////////////////////////
  // when we let go, the dash_direction will be set to this location..
  // called after you've let go of the jump button
  private void InitDash(Vector2 dash_direction) {
    if (m_bJumpButtonActiveOnInit) {
      // this occurs when you're trying to jump from your spot.  You don't want to dash in that instance.
      return;
    }

    // Starting a dash also ends free look, so the camera stops blocking movement.
    CancelFreeLookCamera(true); // if we're dashing cancel free look.

    bool bCurrentlyDashing = m_bIsDashing;
    if (bCurrentlyDashing) {
      float dot = Vector2.Dot(dash_direction, m_DashDirection);
      // if direction changed we have to cancel
      if (dot < 0) {
        CancelDash(); // cancel dash, so you can't hit both directions at once..
        return;
      }
    }

    m_bIsDashing = true;
    m_DashDirection = dash_direction;
    m_bIsDashDecelerating = false;
    m_DashMoveSpeedTarget = GameEngine.Singleton.SpiderSwipeCrawlMaxSpeed;
    m_DashMoveTimer = Mathf.Clamp(m_DashMoveTimer + GameEngine.Singleton.SpiderSwipeCrawlTime, GameEngine.Singleton.SpiderSwipeCrawlTime, GameEngine.Singleton.SpiderSwipeCrawlTime * 2); ;
  }
  /////////////////////////////////////////////////////////////////////////
  private float CalculateMoveSpeedForDash(float deltaTime, float current_speed) {
    float ret = current_speed;
    m_DashMoveTimer -= deltaTime;
    if (m_DashMoveTimer < 0) {
      m_bIsDashDecelerating = true;
    }

    if (!m_bIsDashDecelerating) {
      float accel_rate = m_DashAccelRate;
      ret += deltaTime * accel_rate;
      if (ret < kMinDashSpeed) {
        ret = kMinDashSpeed;
      }
      if (ret >= m_DashMoveSpeedTarget) {
        ret = m_DashMoveSpeedTarget;
      }
    }
    else {
      ret += deltaTime * m_DashDecelRate;
      ret = Mathf.Max(0, ret);

      if (ret < 1.0f) {
        ret = 0;
        CancelDash();
      }
    }
    return ret;
  }
  /////////////////////////////////////////////////////////////////////////
  private void CancelDash() {
    m_bIsDashing = false;
    m_DashMoveTimer = 0.0f;
  }
  /////////////////////////////////////////////////////////////////////////
  public override void UpdatePCUI() {
    Spider spider = GetSpider();

    if (spider.PCUI == null) return;

    if (GameEngine.Singleton.IsGamePaused()) {
      return;
    }

    if (m_CameraManager.DoesCameraBlockSpiderMovement()) {
      spider.PCUI.UIState = MouseUIState.SHOW_NOTHING;
      return;
    }


    switch (spider.SpiderInput.m_InputType) {
    case InputType.MOUSE_KEYBOARD:
        Vector2 worldNormVec = Input.mousePosition;
        Vector2 spiderGameSpace = GetOwner().Position2;
        Vector2 spiderScreenSpace = GetGamePlane().GameLocationToScreen(spiderGameSpace);
        Vector2 jump_dir = worldNormVec - spiderScreenSpace;
        jump_dir.Normalize();

        bool jump_pressed = spider.SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
                      spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed;

        // The arc shows when unanchored with the mouse jump latched, or when anchored with a
        // button held. If that direction cannot jump or a cancel is active, the cancel indicator
        // shows instead.
        if ((!spider.IsAnchored && might_be_jumping) || (spider.IsAnchored && jump_pressed)) {
            if (CanJumpInDirection(jump_dir, false) && !m_bJumpCancelled) {
                spider.ShowJumpArc();
                spider.PCUI.UIState = MouseUIState.SHOW_NOTHING;
            }
            else {
                spider.HideJumpArc();
                spider.PCUI.UIState = MouseUIState.SHOW_CANCEL_INDICATOR;
            }
        }
        else {
            spider.HideJumpArc();
            if (spider.SpiderInput.m_bMouseOverOwner) {
              spider.PCUI.UIState = MouseUIState.SHOW_MOUSE_POINTER;
            }
            else {
                spider.PCUI.UIState = MouseUIState.SHOW_JUMP_INDICATOR;
            }
        }
        break;
    case InputType.GAMEPAD:
        if (spider.SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed ||
            (spider.IsAnchored && spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)) {
            if (!m_bJumpCancelled &&
                CanJumpInDirection(spider.SpiderInput.m_JumpInputDirection, false)) {
                spider.ShowJumpArc();
            }
            else {
                spider.HideJumpArc();
            }
        }
        else {
            spider.HideJumpArc();
        }
        spider.PCUI.UIState = MouseUIState.SHOW_NOTHING;
        break;
    }
  }
  /////////////////////////////////////////////////////////////////////////
  // cutscene crawling.  uses the current speed with full acceleration/deceleration.  
  // reset speed to zero to have it not come from maximum crawl speed.  
  // remember to have cinematic crawlingt o point be the only thing driving the spider during cinematic movement!!
  public bool CinematicCrawlToPoint(Vector2 dest, float max_speed) {
    bIsCinematicActive = true;
    Vector2 directionVec = dest - GetSpider().Position2;
    float dist = directionVec.magnitude;
    m_DesiredMoveDirection = directionVec.normalized;
    m_OverrideMaxSpeed = max_speed;

    // let it be within 10 pixels..
    float __close_enough_to_edge_for_jump = 10.0f;
    if (dist < __close_enough_to_edge_for_jump) {
      bIsCinematicActive = false; // will cause crawl behavior to be swapped - subsequent crawl tos will swap to idle, and keep swapping on both sides..
      return true;
    }
    return false;
  }
  /// <summary>
  /// Keeps cinematic control but stands the spider still. With a zero direction, CalculateMoveSpeed
  /// sets the speed to 0 every frame.
  /// </summary>
  public void CinematicIdle() {
    bIsCinematicActive = true;
    m_DesiredMoveSpeed = 0;
    m_DesiredMoveDirection = Vector2.zero;
    m_OverrideMaxSpeed = 0;
  }

  /// <summary>
  /// Hands control back to input and removes the speed cap. The current speed is left for the next
  /// input frame to recompute.
  /// </summary>
  public void FinishCinematicControl() {
    bIsCinematicActive = false;
    m_OverrideMaxSpeed = 0;
  }
}
