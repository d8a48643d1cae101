/*
 * Turns touch, mouse and keyboard, or gamepad input into per-frame movement and jump intent for
 * the Spider on the same GameObject. The outputs are a move direction, a jump direction and a jump
 * speed, plus one-frame tap and swipe flags. Each Update first picks the input type from the
 * device in use. It then runs either touch handling, or stick and key handling followed by mouse
 * handling, which replays the left mouse button as a touch. Real and replayed touches share one
 * pipeline (TouchBegins, TouchMoves, TouchEnds) that keeps the gesture's first, previous and
 * current positions, swipe state and start time. LateUpdate clears the one-frame flags, so they
 * stay set only from this component's Update to its LateUpdate.
 */
using UnityEngine;
using System;

public class SpiderInput : MonoBehaviour
{
	/// <summary>
	/// Snapshot of the last finished swipe, filled by TouchEnds. magnitude_sq is the squared screen
	/// length and swipe_time is measured in sim time.
	/// </summary>
	public class SwipeInfo
	{
		public Vector2 first_loc_screen = Vector2.zero;
		public Vector2 last_loc_screen = Vector2.zero;
		public bool bJustHappened = false;
		public Vector2 direction = Vector2.zero;
		public float magnitude_sq = 0.0f;
		public float swipe_time = 0.0f;
	};
	
	public Spider m_Spider;
	public InputType m_InputType;
	
	//state
	public bool m_bTouchActive;
	/// <summary>
	/// Set in TouchBegins by hit-testing the start position against the spider, and read by
	/// TouchEnds to decide whether a tap counts as a tap on the owner.
	/// </summary>
	public bool m_bFirstTouchOnOwner;

	/// <summary>
	/// One-frame flags set by TouchEnds and cleared in LateUpdate.
	/// </summary>
	public bool m_bTapOnOwnerJustHappened;
	public bool m_bSingleTapJustHappened;
	public float m_TouchStartTime;

	public Vector2 m_FirstTouchLocationScreen;
	public Vector2 m_PreviousTouchLocationScreen;
	public Vector2 m_CurrentTouchLocationScreen;

	public SwipeInfo m_LastSwipe = new SwipeInfo();
	
	public bool m_bSwipeActive;
	/// <summary>
	/// Total delta is current position minus first position. Current and previous deltas are
	/// per-move steps. FirstTouchDeltaScreen is the first non-zero step of the gesture.
	/// </summary>
	public Vector2 m_TotalTouchDeltaScreen;
	public Vector2 m_FirstTouchDeltaScreen;
	public Vector2 m_PreviousTouchDeltaScreen;
	public Vector2 m_CurrentTouchDeltaScreen;
	public Vector2 m_CurrentTouchDeltaWorld;
	/// <summary>
	/// The move direction is either zero or unit length. The jump direction and jump speed are
	/// overwritten by whichever input path ran this frame.
	/// </summary>
	public Vector2 m_MoveInputDirection;
	public Vector2 m_JumpInputDirection;
	public float m_JumpInputSpeed;
	
	public bool m_bMouseOverOwner;	
	public Vector3 m_MousePreviousPosition;
	public Vector3 m_MouseMoveDelta;

	public float m_MouseDownStartTime;
	/// <summary>
	/// The stick angle and the smoothed stick magnitude drive gamepad aiming; the magnitude is
	/// mapped to the jump speed while a jump or thread button is held.
	/// </summary>
	public float m_CurrentStickAngle;
	public float m_CurrentStickMagnitude;
	public float m_StickMagnitudeInterpAlpha = 0.125f;

	public float m_StickMagnitudeInterpAlpha_Decrease = 0.05f;
	public float m_StickDirectionInterpAlpha = 0.18f;
	/// <summary>
	/// Returned for the blocked and no-device cases, so callers can read WasPressed or IsPressed on
	/// it without a null check.
	/// </summary>
	private InControl.InputControl NullControl = new InControl.InputControl("NULL", InControl.InputControlType.Button19);
	/// <summary>
	/// The turning-rate range in degrees per second. The minimum is also the fixed rate used for
	/// d-pad adjustment.
	/// </summary>
	public float m_StickDegreesPerSecond_Min = 15.0f;
	public float m_StickDegreesPerSecond_Max = 360.0f;
	public float m_InitStickDirectionInterpAlpha = 0.1f;
	

	/// <summary>
	/// Squared screen distance from the swipe's start, kept so each move can tell whether the
	/// finger is heading back toward where it began.
	/// </summary>
	private float m_ScreenSwipeDistSq;
	private InControl.InputDevice m_InputDevice;
	private PCUIManager m_PCUI;
	private float m_CurrentStickDirectionInterpAlpha;
	/// <summary>
	/// Stick magnitude from the previous gamepad frame, used to measure how quickly the stick is
	/// being released.
	/// </summary>
	private float previous_stick_magnitude;
	/// <summary>
	/// Accumulates frame time while per-move touch steps stay within 1.1 pixels, and resets to zero
	/// on any larger step.
	/// </summary>
	private float touch_not_moving_time;

	void OnEnable()
	{
		m_Spider = gameObject.GetComponent<Spider>();
		m_MousePreviousPosition = Input.mousePosition;
	}
	
	// Use this for initialization
	void Start ()
	{
        // The device may be null here; Update then skips all input handling until a Notify method
        // supplies one.
        m_InputDevice = SpiderInputManager.Singleton.GetDeviceForSpiderInput(this);

        GameObject pcui_master = GameObject.FindGameObjectWithTag("PCUIMaster");
        if (pcui_master)
        {
            m_PCUI = pcui_master.GetComponent<PCUIManager>();
        }
    }

	void OnDisable()
	{
        if (GameEngine.s_bAppShuttingDown)
            return;

        SpiderInputManager.Singleton.RemoveSpiderInputFromDeviceMap(this);
    }

	public void NotifyDeviceAttached(InControl.InputDevice device)
	{		
		m_InputDevice = device;
	}

	public void NotifyDeviceDetached(InControl.InputDevice device)
	{
		// Uses InputDevice.Null rather than null, so Update keeps running but
		// GetControlForButtonID hands out NullControl.
		m_InputDevice = InControl.InputDevice.Null;
	}

	public void NotifyActiveDeviceChanged(InControl.InputDevice new_device)
	{
		m_InputDevice = new_device;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateActiveDevice();

        if (m_InputDevice == null)
            return;

        // Touch frames return early, so stick, key and mouse handling never run in the same frame
        // as touch handling.
        if (m_InputType == InputType.TOUCH)
        {
            UpdateTouchInput();
            return;
        }

        UpdateKeyInput();

        if (m_InputType == InputType.MOUSE_KEYBOARD)
        {
            UpdateMouseInput();
            // The mouse also runs through the touch pipeline, so taps and swipes work with a
            // mouse.
            SpoofTouchOnPC(Input.mousePosition);
        }
    }

	private void UpdateActiveDevice()
	{		
		// The input type follows the device in use: a finger on the screen or the touch device, a gamepad, else the
		// mouse and keyboard.
		if (Input.touchCount > 0 || SpiderInputManager.Singleton.IsActiveDeviceTouchScreen())
			m_InputType = InputType.TOUCH;
		else if (SpiderInputManager.Singleton.IsDeviceGamepad(m_InputDevice))
			m_InputType = InputType.GAMEPAD;
		else
			m_InputType = InputType.MOUSE_KEYBOARD;
	}

    void LateUpdate()
    {
        m_bTapOnOwnerJustHappened = false;
        m_bSingleTapJustHappened = false;
        m_LastSwipe.bJustHappened = false;
        // Storing the mouse position here makes the next frame's m_MouseMoveDelta cover exactly
        // one frame.
        m_MousePreviousPosition = Input.mousePosition;
    }

    /// <summary>
    /// Maps logical buttons to device controls. An ID outside the switch returns null rather than
    /// NullControl.
    /// </summary>
    public InControl.InputControl GetControlForButtonID(ButtonID button_id)
	{
		if (SpiderInputManager.Singleton.GameInputBlocked)
		{
			return NullControl;
		}		

		if (m_InputDevice == null)
		{
			return NullControl;
		}
		
		if (m_InputDevice == InControl.InputDevice.Null)
		{
			return NullControl;
		}

		switch (button_id)
		{
			case ButtonID.JUMP:
				return m_InputDevice.Action1;

			case ButtonID.THREAD:
				return m_InputDevice.Action2;

			case ButtonID.TOGGLE_ZOOM:
				return m_InputDevice.Action3;

			case ButtonID.ANCHOR:
				return m_InputDevice.RightTrigger;		

			case ButtonID.CANCEL_THREAD:
				return m_InputDevice.RightBumper;
		}

		return null;
	}

	/// <summary>
	/// Remaps the 0–1 dead zone setting onto 0.2–0.8, so even a zero setting leaves a dead zone of
	/// 0.2.
	/// </summary>
	float GetAdjustedDeadZoneValue()
	{
		return TSMath.LinearNormalize(Settings.Singleton.DeadZoneValue, 0.0f, 1.0f, 0.2f, 0.8f);
	}

	void UpdateKeyInput()
	{
		if (SpiderInputManager.Singleton.GameInputBlocked)
			return;
				
		// Below the dead zone the direction is zeroed; otherwise it is normalized. The raw
		// magnitude is kept separately for gamepad jump speed.
		Vector2 direction = (Vector2)m_InputDevice.Direction;
		float stick_magnitude = direction.magnitude;
		
		if (stick_magnitude < GetAdjustedDeadZoneValue())
		{			
			direction = Vector2.zero;
		}
		else
		{
			direction.Normalize();
		}

		m_MoveInputDirection = direction;
		
		if (SpiderInputManager.Singleton.IsActiveDeviceGamepad())
		{
			// True when the d-pad changed more recently than the left stick. In that case the aim
			// turns at the minimum rate and magnitude smoothing is skipped.
			bool bIncrementalAdjust = m_InputDevice.DPad.UpdateTick > m_InputDevice.LeftStick.UpdateTick;

			UpdateGamepadJumpInput(direction, stick_magnitude, bIncrementalAdjust);
			
			// Stored after the jump update, so mag_delta in UpdateGamepadJumpInput compares
			// against the previous frame.
			previous_stick_magnitude = stick_magnitude;
		}
	}

	/// <summary>
	/// In the air it copies the move input at fast speed. On the ground, while JUMP or THREAD is
	/// held, it steers the jump angle toward the stick and maps the smoothed stick magnitude from
	/// the dead zone–1 range onto the slow–fast air speed range.
	/// </summary>
	void UpdateGamepadJumpInput(Vector2 stick_direction, float stick_magnitude, bool bIncrementalAdjustment)
	{		
		//
		// If in air, jump input is move input. Just copy it
		//
		if (m_Spider.IsInAir)
		{
			m_JumpInputDirection = m_MoveInputDirection;
			m_JumpInputSpeed = GameEngine.Singleton.DiscreteAirSpeedFast;

			// With no stick input in the air, the jump direction falls back to the direction of
			// the falling velocity.
			if (TSMath.IsNearlyZero(m_JumpInputDirection))
			{
				m_JumpInputDirection = m_Spider.FallingVelocity;
				m_JumpInputDirection.Normalize();
			}

			return;
		}

		//
		// Pressing JUMP button alone / thread button alone, orients the jump angle in the direction of the spider's normal
		//
		if ((GetControlForButtonID(ButtonID.JUMP).WasPressed && !GetControlForButtonID(ButtonID.THREAD).IsPressed) ||
			(GetControlForButtonID(ButtonID.THREAD).WasPressed && !GetControlForButtonID(ButtonID.JUMP).IsPressed))
		{
			// Runs only when one button is newly pressed while the other is not held, so pressing
			// the second button keeps the aim already set.
			InitJumpInputForStick();
		}

		//
		// Alternatively - if PCUI says, the spider's arc disappeared at some point, we have to init the jump input just in case
		//
		if (m_PCUI != null)
        {
			UIJumpArc arc = m_PCUI.GetJumpArcForSpider(m_Spider);
			// When the arc is not shown, the jump input is re-initialised without the normal
			// fallback. If the stick is neutral, the previous jump direction is kept.
			if (!arc.IsArcShownYet())
			{
				InitJumpInputForStick(false);
			}
		}
		
		// Both vectors are unit length or zero. Below -0.4 the stick points more than about 114
		// degrees away from the aim, which counts as turning. Above 0.5 it is within 60 degrees. A
		// neutral stick gives 0, which is neither.
		float dp = Vector2.Dot(stick_direction, m_JumpInputDirection);
		bool is_turning = dp < -0.4f;
		bool is_not_turning = dp > 0.5f;
						
		//
		// Update the stick magnitude based on how much we want to turn, at what angle we're going
		// If we're doing a 180, we want to slow down significantly before beginning the new angle, so don't immediately interp the stick magnitude
		// as we start to turn. But if we're slowing down naturally, we want to interp fairly quickly
		//
		if (!bIncrementalAdjustment)
		{
			// Positive while the stick is being released. The magnitude follows the stick upward
			// only if the release is under 0.25 this frame, so a quick let-go holds the last
			// magnitude.
			float mag_delta = previous_stick_magnitude - stick_magnitude;

			if (is_turning)
			{
				m_CurrentStickMagnitude = TSMath.DT_LERP(m_CurrentStickMagnitude, GetAdjustedDeadZoneValue(), m_StickMagnitudeInterpAlpha_Decrease, Time.deltaTime);
			}
			else if (is_not_turning && stick_magnitude > GetAdjustedDeadZoneValue() && mag_delta < 0.25f)
			{
				m_CurrentStickMagnitude = TSMath.DT_LERP(m_CurrentStickMagnitude, stick_magnitude, m_StickMagnitudeInterpAlpha, Time.deltaTime);
			}
		}

		//
		// If jump or thread button is pressed (and spider is not in the air already), update the jump direction
		//
		if (GetControlForButtonID(ButtonID.JUMP).IsPressed || GetControlForButtonID(ButtonID.THREAD).IsPressed)
		{
			// Some behaviours cancel movement while aiming, so holding a jump button does not also
			// walk the spider.
			SpiderBehavior sb = (SpiderBehavior)m_Spider.GetCurrentBehavior();
			if (sb.CancelMoveDirectionWhenJumpButtonPressed())
			{
				m_MoveInputDirection = Vector2.zero;
			}
			
			if (stick_magnitude >= GetAdjustedDeadZoneValue())
			{
				//
				// Unless we're turning around, make the jump direction follow the stick at a certain angular-speed
				// If we're turning, freeze the new angle first until we've slowed down
				//
				if (!is_turning || bIncrementalAdjustment)
				{
					// Uses the same -90 offset as InitJumpInputForStick, so m_CurrentStickAngle
					// stays comparable with stick angles.
					float stick_angle = TSMath.VectorToDegrees(stick_direction) - 90.0f;

					if (bIncrementalAdjustment)
					{
						m_CurrentStickAngle = TSMath.DEGREE_INTERP(m_CurrentStickAngle, stick_angle, m_StickDegreesPerSecond_Min * Time.deltaTime);
					}
					else
					{
						// Constant rotation turns at a rate between 15 and 360 degrees per second
						// set by sensitivity. For example, 0.5 gives 187.5 deg/s, about 3.1
						// degrees per frame at 60 fps.
						if (Settings.Singleton.GamepadAimConstantRotation != 0)
						{
							float turn_speed = TSMath.LinearNormalize(Settings.Singleton.AimSensitivity, 0.0f, 1.0f, m_StickDegreesPerSecond_Min, m_StickDegreesPerSecond_Max);
							m_CurrentStickAngle = TSMath.DEGREE_INTERP(m_CurrentStickAngle, stick_angle, turn_speed*Time.deltaTime);
						}
						else
						{
							//
							// Direction interp alpha should ease in, so we don't go immediately and abruptly in the direction of the stick
							//
							m_CurrentStickDirectionInterpAlpha = Mathf.Min(m_StickDirectionInterpAlpha, m_CurrentStickDirectionInterpAlpha + Settings.Singleton.AimSensitivity_Adjusted * Time.deltaTime);
							m_CurrentStickAngle = TSMath.DEGREE_LERP(m_CurrentStickAngle, stick_angle, m_CurrentStickDirectionInterpAlpha, Time.deltaTime);
						}
					}

					Vector2 current_direction = TSMath.DegreesToVector(m_CurrentStickAngle);
					m_JumpInputDirection = current_direction;
				}
				else
				{
					// Resetting the alpha while turning makes the aim ease in again once the turn
					// is allowed.
					m_CurrentStickDirectionInterpAlpha = m_InitStickDirectionInterpAlpha;
				}
			}
			else
			{
				m_CurrentStickDirectionInterpAlpha = m_InitStickDirectionInterpAlpha;
			}

			//
			// The jump speed is determined by the magnitude of the stick and is interpolated at some sensitivity
			//
			m_JumpInputSpeed = TSMath.LinearNormalize(m_CurrentStickMagnitude, GetAdjustedDeadZoneValue(), 1.0f, GameEngine.Singleton.DiscreteAirSpeedSlow, GameEngine.Singleton.DiscreteAirSpeedFast);
		}
		//
		// If neither jump button is pressed store angle away and reset the sensitivity so that it starts off slow again
		//
		else
		{
			// With both buttons released, the angle and the easing alpha are reset, so the next
			// aim starts from the initial values.
			m_CurrentStickAngle = 0.0f;
			m_CurrentStickDirectionInterpAlpha = m_InitStickDirectionInterpAlpha;
		}		
	}


	/// <summary>
	/// Acts only while JUMP or THREAD is held. The stick magnitude is set to the dead zone, so the
	/// jump speed starts at the slow end.
	/// </summary>
	public void InitJumpInputForStick(bool bCanSetWithSpiderNormal = true)
	{
		if (GetControlForButtonID(ButtonID.JUMP).IsPressed || GetControlForButtonID(ButtonID.THREAD).IsPressed)
		{		
			//
			// Default jump angle is stick angle - if it's already valid
			//
			if (!TSMath.IsNearlyZero(m_MoveInputDirection))
			{
				m_JumpInputDirection = m_MoveInputDirection;
			}
			//
			// Otherwise set it to the normal or the forward vector
			//
			else if (bCanSetWithSpiderNormal)
			{
				// Top-down spiders aim along their forward vector; others aim along the surface
				// normal.
				if (m_Spider.IsTopDown())
					m_JumpInputDirection = m_Spider.ForwardVector;
				else
					m_JumpInputDirection = m_Spider.NormalVector;
			}
			
			// If neither branch above assigned a direction, the previous jump direction is
			// converted back into the stored angle.
			m_CurrentStickAngle = TSMath.VectorToDegrees(m_JumpInputDirection) - 90.0f;
			
			//
			// Set the stick magnitude to the deadzone value now so there's no jump
			//
			m_CurrentStickMagnitude = GetAdjustedDeadZoneValue();
		}
	}

	private void UpdateMouseInput()
	{
		m_MouseMoveDelta = Input.mousePosition - m_MousePreviousPosition;

		// While a gamepad is active the mouse neither aims jumps nor counts as hovering over the
		// spider.
		if (SpiderInputManager.Singleton.IsActiveDeviceGamepad())
		{
			m_bMouseOverOwner = false;
			return;
		}
				
		if (Input.GetMouseButtonDown(0))
		{
			m_MouseDownStartTime = Time.time;
		}
			

		Vector2 pos = Input.mousePosition;

		// The mouse aims the jump every frame without spoofing the button; pressing JUMP is still
		// a separate action.
		SetJumpInputForScreenPos(pos, false); //click and hold

		m_bMouseOverOwner = m_Spider.IsScreenLocationOnSpider(pos);
	}

	/// <summary>
	/// On the press frame GetMouseButton is also true, so TouchMoves runs right after TouchBegins
	/// at the same position and records a zero step.
	/// </summary>
	private void SpoofTouchOnPC(Vector2 pos)
	{
		if (Input.GetMouseButtonDown(0))
		{
			TouchBegins(pos);
		}

		if (Input.GetMouseButton(0))
		{
			TouchMoves(pos);
		}

		if (Input.GetMouseButtonUp(0))
		{
			TouchEnds(pos);
		}
	}

	private void UpdateTouchInput()
	{
		if (SpiderInputManager.Singleton.GameInputBlocked)
			return;

		if (Input.touchCount < 1)
			return;

		// Two or more fingers cancel the gesture. Because TouchCancel clears m_bTouchActive, the
		// later TouchEnds returns early and records no tap or swipe.
		if (Input.touchCount >= 2)
		{
			TouchCancel();
			return;
		}

		
		// One fingery touchy
		Touch touch = Input.touches[0];

		// Stationary frames are not forwarded, so touch_not_moving_time grows only during Moved
		// frames.
		if (touch.phase == TouchPhase.Began)
		{
			TouchBegins(touch.position);
			return;
		}

		if (touch.phase == TouchPhase.Moved)
		{
			TouchMoves(touch.position);
			return;
		}

		if (touch.phase == TouchPhase.Ended)
		{
			TouchEnds(touch.position);
			return;
		}
	}

	/// <summary>
	/// Projects a world point through the main camera into the touch pipeline. A begin followed by
	/// an end gives a zero-length swipe, so only a tap can result.
	/// </summary>
	public void SpoofTouchBegin(Vector3 world_pos)
	{
		Vector2 screen_pos = Camera.main.WorldToScreenPoint(world_pos);
		TouchBegins(screen_pos);
	}

	public void SpoofTouchEnd(Vector3 world_pos)
	{
		Vector2 screen_pos = Camera.main.WorldToScreenPoint(world_pos);
		TouchEnds(screen_pos);
	}

	private void TouchBegins(Vector2 screen_pos)
	{
		m_bTouchActive = true;
		m_bSwipeActive = true;
			
		m_FirstTouchLocationScreen = screen_pos;
		// Overwritten by the first TouchMoves, which copies the current position into previous
		// before updating current.
		m_PreviousTouchLocationScreen = Vector2.zero;
		m_CurrentTouchLocationScreen = screen_pos;
			
		m_FirstTouchDeltaScreen = Vector2.zero;
		m_PreviousTouchDeltaScreen = Vector2.zero;
		m_CurrentTouchDeltaScreen = Vector2.zero;
		m_TotalTouchDeltaScreen = Vector2.zero;
			
		m_TouchStartTime = GameEngine.CurrentSimTime;			
		m_ScreenSwipeDistSq = 0.0f;
		
		m_bFirstTouchOnOwner = m_Spider.IsScreenLocationOnSpider(m_FirstTouchLocationScreen);
	}

	private void TouchMoves(Vector2 screen_pos)
	{
		m_PreviousTouchLocationScreen = m_CurrentTouchLocationScreen;
		m_CurrentTouchLocationScreen = screen_pos;
			
		m_PreviousTouchDeltaScreen = m_CurrentTouchDeltaScreen;
		m_CurrentTouchDeltaScreen = m_CurrentTouchLocationScreen - m_PreviousTouchLocationScreen;
			
		if (m_bSwipeActive)
		{
			m_TotalTouchDeltaScreen = m_CurrentTouchLocationScreen - m_FirstTouchLocationScreen;	
				
			float last_swipe_dist = m_ScreenSwipeDistSq;
			m_ScreenSwipeDistSq = m_TotalTouchDeltaScreen.sqrMagnitude;
			
			float swipe_time = GameEngine.CurrentSimTime - m_TouchStartTime;
			// A per-move step of at most 1.1 pixels (squared 1.21) counts as the finger not
			// moving.
			bool bTouchIsNotBeingUsed = m_CurrentTouchDeltaScreen.sqrMagnitude <= Mathf.Pow(1.1f, 2.0f);

			if (bTouchIsNotBeingUsed)
			{
				touch_not_moving_time += Time.deltaTime;
			}
			else
			{
				touch_not_moving_time = 0.0f;
			}

			if (!TSMath.IsNearlyZero(m_CurrentTouchDeltaScreen) && TSMath.IsNearlyZero(m_FirstTouchDeltaScreen))
			{
				m_FirstTouchDeltaScreen = m_CurrentTouchDeltaScreen;
			}

			// The swipe ends if it has lasted over 0.1 s and the finger has rested for over 0.035
			// s, or if the finger moved back toward the start. Once it ends, this block does not
			// run again until the next TouchBegins.
			if (swipe_time > 0.1f && touch_not_moving_time > 0.035f)
            {
				m_bSwipeActive = false;					
			}
			else if (m_ScreenSwipeDistSq < last_swipe_dist)
			{
				m_bSwipeActive = false;
			}
			else
			{
				m_bSwipeActive = true;

				// Both points are projected onto the game plane, so the jump direction follows the
				// latest world-space step, not the whole swipe.
				Vector2 cur_location = m_Spider.CurrentGamePlane.ScreenPointToGameLocation(m_CurrentTouchLocationScreen, false);
				Vector2 prev_location = m_Spider.CurrentGamePlane.ScreenPointToGameLocation(m_PreviousTouchLocationScreen, false);

				m_CurrentTouchDeltaWorld = cur_location - prev_location;

				m_JumpInputDirection = m_CurrentTouchDeltaWorld.normalized;

				float total_time = GameEngine.CurrentSimTime - m_TouchStartTime;
				float swipe_magnitude = m_TotalTouchDeltaScreen.magnitude;
				m_JumpInputSpeed = swipe_magnitude / total_time;

				// The threshold scales with the camera. Swipes shorter than it give the slow air
				// speed and longer ones give the fast speed.
				if (swipe_magnitude < GameEngine.Singleton.SwipeDistForFastAir * Spider.CameraScaleFactor)
				{
					m_JumpInputSpeed = GameEngine.Singleton.DiscreteAirSpeedSlow;
				}
                else
                {
					m_JumpInputSpeed = GameEngine.Singleton.DiscreteAirSpeedFast;
				}
			}
		}
	}

	private void TouchEnds(Vector2 screen_pos)
	{
		if (!m_bTouchActive)
			return;
		
		m_bTouchActive = false;
		
		if (m_bSwipeActive)
		{
			// Measured to the last moved position, not to the release position passed in.
			Vector2 swipeVector = m_CurrentTouchLocationScreen - m_FirstTouchLocationScreen;
			
			if (swipeVector.sqrMagnitude > Mathf.Pow(1.1f, 2.0f))
			{
				m_LastSwipe.bJustHappened = true;
				m_LastSwipe.first_loc_screen = m_FirstTouchLocationScreen;
				m_LastSwipe.last_loc_screen = m_CurrentTouchLocationScreen;
				m_LastSwipe.magnitude_sq = swipeVector.sqrMagnitude;
				m_LastSwipe.direction = swipeVector.normalized;

				m_LastSwipe.swipe_time = GameEngine.CurrentSimTime - m_TouchStartTime;
			}
		}

		m_PreviousTouchDeltaScreen = Vector2.zero;
		m_CurrentTouchDeltaScreen = Vector2.zero;
		m_TotalTouchDeltaScreen = Vector2.zero;
		m_bSwipeActive = false;
		
		m_PreviousTouchLocationScreen = m_CurrentTouchLocationScreen;
		m_CurrentTouchLocationScreen = screen_pos;
		
		// A tap must be shorter than SingleClickThreshold, and its end must lie within
		// MaxTouchDrift of its start.
		bool bIsTap = GameEngine.CurrentSimTime - m_TouchStartTime < GameEngine.Singleton.SingleClickThreshold;
		
		if (bIsTap)
		{
			float max_drift = GameEngine.Singleton.MaxTouchDrift;
			Vector2 cur_pos = screen_pos;
			bool bClose = Spider.CheckScreenLocationDistance(m_FirstTouchLocationScreen, cur_pos, max_drift);

			SpiderBehavior sb = (SpiderBehavior)m_Spider.GetCurrentBehavior();
			if (bClose)
			{					
				m_bSingleTapJustHappened = true;

				if (m_bFirstTouchOnOwner)
				{
					m_bTapOnOwnerJustHappened = true;
				}
				else
				{
					// A tap away from the spider can aim a jump at the tap point and spoof a JUMP
					// release, unless the setting is off or the spider is top-down.
					if (Settings.Singleton.TouchTapToJump != 0 && !m_Spider.IsTopDown())
					{					
						SetJumpInputForScreenPos(screen_pos, true);
					}

					if (sb.NotifySingleTap(screen_pos))
						return;
				}
			}
		}
	}


	/// <summary>
	/// Ends the gesture without recording a swipe or tap. The first, previous and current positions
	/// keep their values.
	/// </summary>
	private void TouchCancel()
	{
		m_bTouchActive = false;		
		m_CurrentTouchDeltaScreen = Vector2.zero;
		m_TotalTouchDeltaScreen = Vector2.zero;
		m_bSwipeActive = false;
	}

	public void SetJumpInputForScreenPos(Vector2 screen_pos, bool bSpoofJumpButton)
    {
		Vector2 mouse_pos = m_Spider.CurrentGamePlane.ScreenPointToGameLocation(screen_pos, false);
		Vector2 spider_pos = m_Spider.Position2;
		Vector2 spider_pos_screen = m_Spider.CurrentGamePlane.GameLocationToScreen(spider_pos);
		float mouse_dist = (mouse_pos - spider_pos).magnitude;

		Vector2 mouse_pos_screen = screen_pos;

		// The direction is taken in screen space from the projected spider position, while the
		// distance used for speed is measured on the game plane.
		m_JumpInputDirection = (mouse_pos_screen - spider_pos_screen).normalized;

		if (m_Spider.bIsWorldMapSpider)
		{
			m_JumpInputSpeed = 0.0f;
		}
		else
		{
			m_JumpInputSpeed = GetJumpSpeedForMouseDistance(mouse_dist);
		}

		if (bSpoofJumpButton)
		{
			// When input is blocked or no device is attached, this spoofs the release on
			// NullControl.
			GetControlForButtonID(ButtonID.JUMP).SpoofWasReleased();
		}
	}

	/// <summary>
	/// Below the spider's threshold T the speed is slow; beyond 3T it is fast; in between it blends
	/// linearly. For example, T=2 and distance 4 give norm (4-2)/4 = 0.5, halfway between the slow
	/// and fast speeds.
	/// </summary>
	private float GetJumpSpeedForMouseDistance(float distance)
    {
		float discrete_slow_max = m_Spider.GetMouseClickJumpSpeedDistThresh();
		float discrete_fast_max = discrete_slow_max * 3.0f;
		float ret = GameEngine.Singleton.DiscreteAirSpeedSlow;

		if (distance > discrete_fast_max)
			ret = GameEngine.Singleton.DiscreteAirSpeedFast;
		else if (distance > discrete_slow_max && distance < discrete_fast_max)
		{
			float norm = (distance - discrete_slow_max) / (discrete_fast_max - discrete_slow_max);
			ret = GameEngine.Singleton.DiscreteAirSpeedSlow + norm * (GameEngine.Singleton.DiscreteAirSpeedFast - GameEngine.Singleton.DiscreteAirSpeedSlow);
		}

		return ret;
	}
	
	/// <summary>
	/// Returns the raw device direction, without the dead zone or normalizing applied in
	/// UpdateKeyInput.
	/// </summary>
	public Vector2 GetStickDirection()
	{
		return (Vector2)m_InputDevice.Direction;
	}

	public Vector2 GetRightStickDirection()
	{
		return m_InputDevice.RightStick.Vector;
	}

	public Vector2 GetMouseDirection()
	{		
		return m_InputDevice.RightStick.Vector;
	}
}
