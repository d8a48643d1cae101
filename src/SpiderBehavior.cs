/*
 * Abstract base for spider behaviors. It provides the shared airborne velocity update, plus
 * helpers that subclasses call to hand the spider to the web-crawl behavior or to reset the
 * camera. Awake turns the configured consistent-swipe angle into a cosine threshold once.
 * CalculateAirVelocity compares dot products of unit vectors against that threshold to decide
 * whether a swipe or tap redirect is close enough to the current flight direction. The same method
 * also moves the owning spider's jump phase from FIRST_JUMP to POST_FIRST_JUMP and from
 * SECOND_JUMP to POST_SECOND_JUMP, so repeated calls drive that state forward.
 */
using UnityEngine;

public abstract class SpiderBehavior : AbstractBehavior
{
	/// <summary>
	/// Cosine of the consistent-swipe angle. A dot product above it means the two unit directions
	/// lie within that angle; for example, 45 degrees gives about 0.707.
	/// </summary>
	private float m_ConsistentSwipeDot;

    protected SpiderBehavior() { }

    protected override void Awake()
    {
        base.Awake();

        // Computed once rather than every frame, and it needs GameEngine.Singleton to exist when
        // Awake runs.
        m_ConsistentSwipeDot = Mathf.Cos(GameEngine.Singleton.ConsistentSwipeAngle * Mathf.Deg2Rad);
    }

    public Spider GetSpider()
    {
        // An owner that is not a Spider makes this cast throw.
        return (Spider)GetOwner();
    }

    /// <summary>
    /// Normally returns current_velocity plus gravity times deltaTime. A qualifying touch swipe
    /// instead replaces the velocity with one of two fixed speeds along the swipe and skips gravity
    /// for that step. A jump release or thread press during POST_FIRST_JUMP can replace it with the
    /// spider's initial falling velocity.
    /// </summary>
    public Vector2 CalculateAirVelocity(float deltaTime, Vector2 current_velocity)
    {
        Vector2 full_velocity = current_velocity;

        SpiderInput spider_input = GetSpider().SpiderInput;
        bool bUsedSwipe = false;

        switch(spider_input.m_InputType)
        {
        case InputType.TOUCH:
            {
                // With no active swipe the phase advances: FIRST_JUMP becomes POST_FIRST_JUMP
                // while the jump control is not released, and SECOND_JUMP becomes
                // POST_SECOND_JUMP.
                if(!spider_input.m_bSwipeActive)
                {
                    if(GetSpider().CurrentJumpPhase == JumpPhase.FIRST_JUMP 
                        && !spider_input.GetControlForButtonID(ButtonID.JUMP).WasReleased)
                    {
                        GetSpider().CurrentJumpPhase = JumpPhase.POST_FIRST_JUMP;
                    }
                    else if(GetSpider().CurrentJumpPhase == JumpPhase.SECOND_JUMP)
                    {
                        GetSpider().CurrentJumpPhase = JumpPhase.POST_SECOND_JUMP;
                    }
                }

                if(GetSpider().IsJumping()
                    && spider_input.m_bSwipeActive
                    && GetSpider().CanAdjustJumpInAir())
                {
                    float min_swipe_scalar = GameEngine.Singleton.MinSwipeMagnitudeToJump * Spider.CameraScaleFactor;

                    // Both the total screen swipe length and this frame's world-space delta must
                    // pass their minimums. Squared magnitudes are compared with squared thresholds
                    // so no square roots are needed.
                    if(spider_input.m_TotalTouchDeltaScreen.sqrMagnitude > Mathf.Pow(min_swipe_scalar,2) 
                        && spider_input.m_CurrentTouchDeltaWorld.sqrMagnitude > Mathf.Pow(GameEngine.Singleton.MinSwipeSizeToAdjust,2))
                    {
                        Vector2 current_delta_normal = spider_input.m_CurrentTouchDeltaWorld.normalized;
                        Vector2 last_velocity_normal = current_velocity.normalized;

                        float swipe_dot = Vector2.Dot(current_delta_normal, last_velocity_normal);

                        // Only a swipe pointing within the consistent angle of the current motion
                        // redirects the jump. Starting from POST_FIRST_JUMP, such a swipe also
                        // counts as the second jump.
                        if(swipe_dot > m_ConsistentSwipeDot)
                        {
                            if(GetSpider().CurrentJumpPhase == JumpPhase.POST_FIRST_JUMP)
                            {
                                GetSpider().CurrentJumpPhase = JumpPhase.SECOND_JUMP;
                                GetSpider().SFX_JumpStrong.Play(GetSpider().m_AudioSource);
                            }

                            bUsedSwipe = true;

                            float tap_time = (GameEngine.CurrentSimTime-spider_input.m_TouchStartTime);
                            float distance = spider_input.m_TotalTouchDeltaScreen.magnitude;
                            float distance_rate = distance/tap_time;

                            // Speed comes in two discrete steps: a swipe shorter than the
                            // camera-scaled threshold gets the slow air speed, and any longer
                            // swipe gets the fast one.
                            if(distance < GameEngine.Singleton.SwipeDistForFastAir * Spider.CameraScaleFactor)
                            {
                                distance_rate = GameEngine.Singleton.DiscreteAirSpeedSlow;
                            }
                            else
                            {
                                distance_rate = GameEngine.Singleton.DiscreteAirSpeedFast;
                            }

                            Vector2 swipe_normal = spider_input.m_TotalTouchDeltaScreen.normalized;
                            // The direction comes from the total screen-space swipe, not from this
                            // frame's world delta used in the angle test.
                            full_velocity = swipe_normal*distance_rate;
                        }
                    }
                }
            }
            break;
        case InputType.MOUSE_KEYBOARD:
        // Mouse, keyboard and gamepad input only advance the jump phase here; any redirection
        // comes from the release check below.
        case InputType.GAMEPAD:
            {
                 if(GetSpider().CurrentJumpPhase == JumpPhase.FIRST_JUMP 
                    && !spider_input.GetControlForButtonID(ButtonID.JUMP).WasReleased)
                    {
                        GetSpider().CurrentJumpPhase = JumpPhase.POST_FIRST_JUMP;
                    }
                    else if(GetSpider().CurrentJumpPhase == JumpPhase.SECOND_JUMP)
                    {
                        GetSpider().CurrentJumpPhase = JumpPhase.POST_SECOND_JUMP;
                    }
            }
            break;
        }

        if(GetSpider().IsJumping())
        {
            // A released jump control or the thread control can trigger the second jump. It is
            // taken only from POST_FIRST_JUMP and only if the recalculated initial falling
            // velocity points within the consistent angle of the current motion, and it goes
            // straight to POST_SECOND_JUMP.
            if(spider_input.GetControlForButtonID(ButtonID.JUMP).WasReleased
               || spider_input.GetControlForButtonID(ButtonID.THREAD))
            {
                if(GetSpider().CurrentJumpPhase == JumpPhase.POST_FIRST_JUMP)
                {
                    Vector2 tap_jump_velocity = GetSpider().CalculateInitialFallingVelocity();

                    Vector2 tap_jump_normal = tap_jump_velocity.normalized;
                    Vector2 last_velocity_normal = current_velocity.normalized;

                    float tap_jump_dot = Vector2.Dot(tap_jump_normal, last_velocity_normal);

                    if(tap_jump_dot > m_ConsistentSwipeDot)
                    {
                        GetSpider().SFX_JumpStrong.Play(GetSpider().m_AudioSource);
                        GetSpider().CurrentJumpPhase = JumpPhase.POST_SECOND_JUMP;
                        full_velocity = tap_jump_velocity;
                    }
                }
            }
        }

        // Gravity is skipped on a step where a swipe set the velocity, so the chosen swipe speed
        // is applied exactly.
        if(!bUsedSwipe)
        {
            Vector2 offset = GameEngine.Singleton.Gravity*deltaTime;
            full_velocity += offset;
        }

        return full_velocity;
    }

    /// <summary>
    /// Default returns false; subclasses override this to react to a tap.
    /// </summary>
    public virtual bool NotifySingleTap(Vector2 screen_location)
    {
        return false;
    }

	public virtual bool CancelMoveDirectionWhenJumpButtonPressed()
	{
		return true;
	}

	public virtual void  NotifyTackleFinished()
	{
		// do nothing
	}

	/// <summary>
	/// The web is stored on the spider before the switch, so it is already set when the crawl
	/// behavior takes over.
	/// </summary>
	protected void EnterWebCrawlBehavior(SpiderWeb web)
	{
		GetSpider().CurrentSpiderWeb = web;
		SetOwnerBehavior(typeof(SpiderBehavior_WebCrawl));
	}

    protected void CancelFreeLookCamera(bool bImmediate)
    {
        // The camera is looked up by tag on every call. Only a missing CameraManager component is
        // tolerated; the tagged object itself is assumed to exist.
        GameObject camobj = GameObject.FindWithTag("MainCamera");
        CameraManager camManager = camobj.GetComponent<CameraManager>();
        if(camManager != null)
        {
            camManager.CancelFreeLook(bImmediate);
        }
    }
}
