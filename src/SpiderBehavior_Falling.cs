using UnityEngine;

/// <summary>
/// Airborne behaviour: steers, then checks tackles, webs and landing surfaces in that order each
/// frame.
/// </summary>
public class SpiderBehavior_Falling : SpiderBehavior
{
    public AnimInfo ScrambleAnim;
    public AnimInfo JumpCycleAnim;

    private float behavior_start_time; // Debug

    public SpiderBehavior_Falling() { }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Init()
    {
        CancelFreeLookCamera(false);

        if(GetSpider().ShouldSlip)
        {
            GetSpider().ShouldSlip = false;
            GetSpider().StartAnim(ScrambleAnim);
            GetSpider().IsSlipping = true;
        }
        else
        {
            GetSpider().StartAnim(JumpCycleAnim);
        }

        if(GetSpider().IsJumping())
        {
            Vector2 initial_jump_velocity = GetSpider().CalculateInitialFallingVelocity();
            GetSpider().FallingVelocity = initial_jump_velocity;

            GetSpider().AddDynamicPathVelocityToInitialJump();

            if(GetSpider().jump_blur)
            {
                GetSpider().jump_blur.TurnOnBlur();
            }

            // Lets a jump at the slow discrete speed still count as light despite rounding, since
            // the comparison is on squared lengths.
            float discrete_max_speed = GameEngine.Singleton.DiscreteAirSpeedSlow+5; // @HARDCODE: Add 5 to fix floating point error in following comparison
            if(initial_jump_velocity.sqrMagnitude <= discrete_max_speed*discrete_max_speed)
            {
                GetSpider().SFX_JumpLight.Play(GetSpider().m_AudioSource);
            }
            else
            {
                GetSpider().SFX_JumpStrong.Play(GetSpider().m_AudioSource);
            }

        }

        GetSpider().ClearGraphEdge();

        Vector2 fallingVelocity = GetSpider().FallingVelocity;
        GetSpider().AlignWithFallDirection(fallingVelocity.normalized);

        // Set after aligning to the fall direction, so that orientation is applied immediately.
        GetSpider().ForceRotation = true;

        behavior_start_time = Time.time; // Debug
    }

    public override void UpdateBehavior(float deltaTime)
    {
        if(GetSpider().IsPlayingAnim(ScrambleAnim) && GetSpider().IsCurrentAnimFinished())
        {
            GetSpider().StartAnim(JumpCycleAnim);
        }

        GetSpider().FallingVelocity = CalculateAirVelocity(deltaTime, GetSpider().FallingVelocity);

        Vector2 spider_position;
        Vector2 old_pos = GetSpider().Position2;
        Vector2 new_pos = old_pos + GetSpider().FallingVelocity*deltaTime;

        // Do pre-collision checks before collision checks

        // see if we should tackle if there's a spider tackle
        if(GetSpider().UpdateTackle(old_pos, new_pos) == true)
        {
            return;
        }

        SpiderWeb hit_web = SpiderWebContainer.Singleton.CheckForSpiderWeb(old_pos, new_pos, GetGamePlane(), out spider_position);
        bool bWebIsBlocked = false;
        if(hit_web != null)
        {
            // Check to see if our path is blocked by an edge
            TSPlaneEdgeHitInfo hit_info;
            byte linecheck_hitplanes = GetGamePlane().LineCheck(out hit_info, old_pos, spider_position, 0f, CollisionType.Blocking); // here I'm intentionally not checking the debris layer (it's for non-colliding visuals) 
            // Despite its name, bWebIsBlocked is true when the line check did not hit the current
            // plane, meaning the path to the web is clear and the spider sticks.
            if ((linecheck_hitplanes & (byte)HitPlaneFlags.HIT_CURRENT) != 0)
            {
                bWebIsBlocked = false; //@NOTE: only allow webs to stick if our path isn't blocked by a surface
            }
            else
            {
                bWebIsBlocked = true;
            }
        }

        if(bWebIsBlocked) // web collision with no obstruction
        {
            GetSpider().transform.position = spider_position;
            GetSpider().CurrentSpiderWeb = hit_web;

            if(hit_web)
            {
                // If finishing the tackle changes behaviour, it returns so the web crawl does not
                // override it.
                if(GetSpider().FinishTackle(true, null)) // @HACK - finish the tackle always: purposely passing null giving no graph edge
                {
                    return;
                }
                EnterWebCrawlBehavior(hit_web);
            }
        }
        else // no web collision, either web failed sticky test or there's nothing in the way
        {
            Vector2 initial_fall_loc = GetSpider().Position2; // this should be the same as old_pos
            Vector2 predicted_fall_loc = GetSpider().FallingVelocity*deltaTime + initial_fall_loc;

            // Starts the check slightly behind the spider, so a moving surface that has already
            // passed its position is still detected.
            Vector2 backwards_check_offset = ((initial_fall_loc - predicted_fall_loc).normalized)*GameEngine.Singleton.DistanceToCheckBehindSpiderForMovingObjects;

            TSPlaneEdgeHitInfo hit_info;
            byte linecheck_hitplanes = GetGamePlane().DoubleLineCheck(out hit_info, initial_fall_loc + backwards_check_offset, predicted_fall_loc, 0f, CollisionType.Blocking, 0.02f); // purposely not checking debris layer here since debris layer is for non-colliding visuals, only terrain at any given location on this layer should collide (unless it's a spider web layer)
            if ((linecheck_hitplanes & (byte)HitPlaneFlags.HIT_CURRENT) != 0)
            {
                // Make 800% sure that the surface is valid for a landing - disallow it if not.  This force a jump from the ground to be done, which should be more intuitive
                if((linecheck_hitplanes & (byte)HitPlaneFlags.HIT_CROSSED) != 0)
                {
                    if(GetSpider().CanWalkOnSlipperySurface(hit_info.edgeNormal))
                    {
                        GetSpider().SFX_Landing.Play(GetSpider().m_AudioSource);
                    }
                }
                else
                {
                    GetSpider().SFX_Landing.Play(GetSpider().m_AudioSource);
                }

                Vector2 hit_point = hit_info.point;
                GetSpider().transform.position = hit_point;
                GetSpider().SetOrientationByNormal(hit_info.edgeNormal);
                GetSpider().CurrentGraphEdge = hit_info.edge;
                GetSpider().EnterWalkingBehavior(false);
            }
            else
            {
                // Reset these in case for some reason we failed to start the new anim (attacking a web will only do this on certain frames)
                Vector2 falling_vel = GetSpider().FallingVelocity;
                GetSpider().AlignWithFallDirection(falling_vel.normalized);

                Vector2 pos = GetSpider().Position2;
                GetSpider().transform.position = pos + falling_vel*deltaTime;
            }

        }
    }

	public override void  Finish()
	{
		// Any pending tackle is finished with the current edge, which is null unless a landing set
		// one.
		GetSpider().FinishTackle(true, GetSpider().CurrentGraphEdge);
        GetSpider().MarkNotJumping();
        GetSpider().CancelRebounceTimer();
	}

	public override void  NotifyTackleFinished()
	{
        GetSpider().StartAnim(JumpCycleAnim);
	}

    public override void UpdatePCUI()
    {
        Spider spider = GetSpider();
        if(spider.PCUI == null)
        {
            return;
        }

        if(GameEngine.Singleton.IsGamePaused())
        {
            return;
        }

        spider.PCUI.UIState = MouseUIState.SHOW_JUMP_INDICATOR;
    }

    public float GetBehaviorExecutionTime()
    {
        return Time.time - behavior_start_time;
    }
}
