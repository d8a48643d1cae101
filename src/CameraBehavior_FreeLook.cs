/*
 * Lets the player pan the camera away from their spider. Update gathers one frame of look offset
 * from gamepad sticks, mouse distance from screen center, or a one-finger drag, plus the motion of
 * a moving path the spider rides. LateUpdate adds that offset to target_position, clamps it to the
 * spider's game plane and eases the camera toward it at about twice the follow distance. Free look
 * ends through ToggleCameraFreeLook, triggered by a zoom release, a pinch, steering while moving,
 * or ExitBehaviorSoon's delay. NotifySpider must set the spider before OnEnable.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Free Look")]
public class CameraBehavior_FreeLook : CameraBehavior
{
    private Vector2 mover_offset = Vector2.zero;
    public Vector2 look_offset = Vector2.zero;
    public Vector3 target_position = Vector3.zero;
    public float gamepad_stick_move_scalar = 15;
    
    public float mouse_move_scalar_min = 1.0f;
    public float mouse_move_scalar_max = 10.0f;
    
    public float touch_move_scalar = 1.0f;
    
    /// <summary>
    /// Running sum of squared look offsets since the last enable.
    /// </summary>
    [HideInInspector]
    public float TotalDeltaSq;

    const float kPinchToZoomThreshold = -30;
    /// <summary>
    /// Makes touch input wait until every finger lifts after enabling, so the opening touch is not
    /// read as a drag.
    /// </summary>
    bool bJustEnabled = false;
    /// <summary>
    /// The frame free look was turned on: the zoom key's release that turned it on does not turn it off.
    /// </summary>
    int enabled_frame;
    private float accumulated_pinch_magnitude = 0.0f;

    Spider spider;

    /// <summary>
    /// bCancelling delays exit by cancel_time seconds, or until the spider lands or reaches a web.
    /// </summary>
    bool bCancelling = false;
    float cancel_timer;
    float cancel_time = 0.5f;

    public override void OnEnable()
    {
        base.OnEnable();

        // Panning starts from the spider's position, which requires NotifySpider to have run.
        target_position = spider.transform.position;
        look_offset = Vector2.zero;
        mover_offset = Vector2.zero;

        Gesture.onPinchE += OnPinch;
        TotalDeltaSq = 0;
        bCancelling = false;
        bJustEnabled = true;
        enabled_frame = Time.frameCount;
    }

    private void OnDisable()
    {
        Gesture.onPinchE -= OnPinch;
    }

    private void OnPinch( PinchInfo pinfo )
    {
        if ((accumulated_pinch_magnitude < -0.0001f && pinfo.magnitude > 0) || (accumulated_pinch_magnitude > 0.0001f && pinfo.magnitude < 0))
        {
            // reset when the direction switches
            accumulated_pinch_magnitude = 0;
        }
        else
        {
            accumulated_pinch_magnitude += pinfo.magnitude;
            // Toggles when the sum drops below the negative threshold, the opposite sign to the
            // follow camera's check. With a scale factor of 2, the sum must pass -60.
            if (accumulated_pinch_magnitude < kPinchToZoomThreshold * Spider.CameraScaleFactor)
            {
                camera_manager.ToggleCameraFreeLook();
            }
        }
    }
    
    public override void NotifySpider( Spider S )
    {
        spider = S;
    }
    
    public override void Update()
    {
        base.Update();

        if( bCancelling )
        {
            cancel_timer -= Time.deltaTime;
            // While cancelling, all look input is skipped; the countdown uses Time.deltaTime even
            // in tk2d time.
            if( cancel_timer < 0 || spider.IsOnGround || spider.IsOnSpiderWeb)
            {
                bCancelling = false;
                camera_manager.ToggleCameraFreeLook();
            }
            return;
        }


        bool bOnMover = false;
        mover_offset = Vector2.zero;
        // A spider on a moving path adds the path's per-frame step to mover_offset, so the view
        // travels with it.
        if( spider.CurrentGraphEdge != null && spider.CurrentGraphEdge.Graph != null )
        {
            DynamicSpiderPath mover = spider.CurrentGraphEdge.Graph.GetComponent<DynamicSpiderPath>();
            if( mover != null )
            {
                if( mover.IsMoving )
                {
                    bOnMover = true;
                    mover_offset = spider.ActualVelocity * Time.deltaTime;
                }
                else
                {
                    bOnMover = false;
                    mover_offset = Vector2.zero;
                }
            }
        }
        
        // Speed above 10 (squared speed over 100) while steering exits free look, except when
        // riding a moving path.
        if( spider.ActualVelocity.sqrMagnitude > 100 && !TSMath.IsNearlyZero( spider.SpiderInput.GetStickDirection() ) && !bOnMover )
        {
            camera_manager.ToggleCameraFreeLook();
            return;
        }

        if (spider.SpiderInput.GetControlForButtonID(ButtonID.TOGGLE_ZOOM).WasReleased && Time.frameCount != enabled_frame)
        {
            camera_manager.ToggleCameraFreeLook();
            return;
        }

        // Holding jump or thread adds no look offset this frame.
        if (spider.SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed
            || spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)
        {
            return;
        }

        switch( spider.SpiderInput.m_InputType )
        {
        case InputType.GAMEPAD:
            // Both sticks add together, so full deflection of both doubles the pan step.
            look_offset = ( spider.SpiderInput.GetStickDirection() + spider.SpiderInput.GetRightStickDirection() ) * gamepad_stick_move_scalar;
            break;
        
        case InputType.MOUSE_KEYBOARD:
        
            // The dead-zone radius is half the screen height minus 200, but at least 50. Example:
            // height 1080 gives center 540, minOffset 340 and maxOffset max(390,200)=390.
            float screenCenterY = Screen.height * 0.5f;
            float minOffset = Mathf.Max(50, screenCenterY - 200);
            float maxOffset = Mathf.Max(minOffset + 50, screenCenterY - minOffset);

            //ideally we should put this somewhere where it isn't calculated every frame
            Vector3 screenCenter = new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);
            Vector3 difference = Input.mousePosition - screenCenter;
            
            float magnitude = difference.magnitude;
            // Inside the dead zone look_offset stays at the zero that LateUpdate left.
            if( magnitude > minOffset )
            {
                float y_diff = magnitude - minOffset;
                // Distance past the dead zone is mapped through TSMath.LinearNormalize between the
                // two mouse scalars to give the pan speed.
                float alpha = TSMath.LinearNormalize(y_diff, 0.0f, maxOffset, mouse_move_scalar_min, mouse_move_scalar_max);
                difference.Normalize();
                look_offset = new Vector2( difference.x, difference.y ) * alpha;
            }

            break;
        
        case InputType.TOUCH:
        
            if( bJustEnabled )
            {
                if( Input.touchCount == 0 )
                {
                    bJustEnabled = false;
                }
                else
                {
                    look_offset = Vector2.zero;
                    accumulated_pinch_magnitude = 0;
                    return;
                }
            }
            
            if( Input.touchCount == 1)
            {
                if (!IsTouchValidForFreeLook())
                {
                    break;
                }
                // Dragging pans opposite to the finger, divided by the camera scale factor raised
                // to at least 1.
                float scale_factor = Mathf.Max( Spider.CameraScaleFactor, 1 /* HACK so things aren't too slow when we're zoomed in */ );
                look_offset = spider.SpiderInput.m_CurrentTouchDeltaScreen * -touch_move_scalar / scale_factor;
            }

            if (Input.touches.Length != 2 && !Mathf.Approximately(accumulated_pinch_magnitude, 0.0f))
            {
                accumulated_pinch_magnitude = 0;
            }
            
            break;
        }

        TotalDeltaSq += look_offset.sqrMagnitude;
    }

    private bool IsTouchValidForFreeLook()
    {
        SpiderInput spiderInput = spider.SpiderInput;
        // A swipe under 0.1 seconds old whose line passes within SwipeForThreadNearDist of the
        // spider is left for threading and not used to pan.
        if( spiderInput.m_bSwipeActive && GameEngine.CurrentSimTime - spiderInput.m_TouchStartTime < 0.1f )
        {
            Vector2 touchMinPos = spider.CurrentGamePlane.ScreenPointToGameLocation( spiderInput.m_FirstTouchLocationScreen );
            Vector2 touchPos = spider.CurrentGamePlane.ScreenPointToGameLocation( spiderInput.m_CurrentTouchLocationScreen );
            Vector2 direction = touchPos - touchMinPos;
            if (direction.sqrMagnitude > 0.0001f)
            {
                direction.Normalize();
                Vector2 spiderPos = spider.Position2;
                Vector2 farPos = touchMinPos + direction * 1000;
                LineSegment inputLine = new LineSegment(touchMinPos, farPos);
                Vector2 spiderClosest = inputLine.GetClosestPoint(spiderPos);
                bool bSwipeNear = ((spiderClosest - spiderPos).sqrMagnitude < Mathf.Pow(GameEngine.Singleton.SwipeForThreadNearDist, 2));
                if (bSwipeNear)
                {
                    return false;
                }
            }
        }

        return true;
    }
    private void LateUpdate()
    {
        CameraProperties cp = camera_manager.GetCurrentCameraProperties();

        // Zooms out to twice the follow distance, capped by the max distance and by the distances
        // that show the clamp rectangle's full width or height.
        float distance = camera_manager.AdjustDistanceForDevice(cp.FollowDistance * 2);
        distance = Mathf.Min(distance, cp.MaxCameraDistance);

        //calculate max camera distance based on clamp values as well...
        float clampRectHeight = cp.ScreenAdjustedClampMax.y - cp.ScreenAdjustedClampMin.y;
        float clampRectWidth = cp.ScreenAdjustedClampMax.x - cp.ScreenAdjustedClampMin.x;
        float minHeightMaxDistance = camera_manager.GetCameraDistanceForTargetHeight(clampRectHeight);
        float minWidthMaxDistance = camera_manager.GetCameraDistanceForTargetWidth(clampRectWidth);
        distance = Mathf.Min(Mathf.Min(distance, minWidthMaxDistance), minHeightMaxDistance);
        
        float dist_interp = camera_manager.GetCurrentZoomInterpAlpha(cp, UpdateInTk2DTime);
        camera_manager.CurrentDistance = Mathf.Lerp( camera_manager.CurrentDistance, distance, dist_interp );

        // Each frame's offset is added once and then cleared, so panning accumulates only in
        // target_position.
        target_position += new Vector3(look_offset.x + mover_offset.x, look_offset.y + mover_offset.y);
        look_offset = Vector2.zero;
        
        // Clamping the accumulated target, not just the eased result, keeps it from drifting past
        // the plane bounds while the camera lags.
        target_position = camera_manager.ClampTargetForGamePlane(target_position, spider.CurrentGamePlane, cp.ScreenAdjustedClampMin, cp.ScreenAdjustedClampMax, false);
        
        float follow_interp = camera_manager.GetCurrentFollowInterpAlpha(cp, UpdateInTk2DTime);
        camera_manager.BasePosition = Vector3.Lerp( camera_manager.BasePosition, target_position, follow_interp );
        transform.rotation = Quaternion.identity;
    }
    
    public override bool DoesCameraBlockSpiderMovement()
    {
        return false;
    }
    
    public void ExitBehaviorSoon()
    {
        // Repeated calls do not restart the countdown.
        if( !bCancelling )
        {
            bCancelling = true;
            cancel_timer = cancel_time;
        }
    }
}
