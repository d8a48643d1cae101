/*
 * Drives the spider after death. Init records the start position, plays the death animation and
 * stops jumping, and gives a nearly motionless spider a launch along its surface normal when that
 * normal points at least partly upward. Each UpdateBehavior then runs a ballistic fall under
 * gravity, bouncing off steep surfaces and settling on ones that face mostly up, until the spider
 * settles or kTimeOutTime seconds pass. Once settled, a countdown runs and sets the fade-out
 * request as it nears zero, and PositionSettled exposes the settled state.
 */
using UnityEngine;

public class SpiderBehavior_Death : SpiderBehavior
{
    /// <summary>
    /// Seconds of settled countdown; the fade-out request is set once the countdown drops below
    /// 0.5.
    /// </summary>
    const float kTimeBeforeActivatingUI = 1.5f;
    const float kTimeOutTime = 5f;
    public AnimInfo DeathAnimation;

    private bool m_bSettled;
    private bool m_bFadeOutRequested;
    private float m_TimeBeforeActivatingUI;
    private float m_FallTime;
    private Vector2 m_StartDeathLocation;
    private float m_TotalDeathTravelDistance;

    /// <summary>
    /// Lower bound on fall time plus countdown at landing, so a quick landing still waits this long
    /// in total.
    /// </summary>
    const float kMinDeathTimeBeforeUI = 2f;

    public SpiderBehavior_Death() { }

    public bool PositionSettled{ get { return m_bSettled; } }

    protected override void Awake()
    {
        base.Awake();

        m_FallTime = 0f;
        m_TimeBeforeActivatingUI = kTimeBeforeActivatingUI;
        m_bFadeOutRequested = false;
        m_TotalDeathTravelDistance = 0f;
    }

    public override void Init()
    {
        m_StartDeathLocation = GetSpider().Position2;
        m_TotalDeathTravelDistance = 0f;

        GetSpider().StartAnim(DeathAnimation);

        GetSpider().MarkNotJumping();
        if(GetSpider().jump_blur)
        {
            GetSpider().jump_blur.TurnOffBlur();
        }

        // Only a nearly still spider, with speed under 0.01, gets a kick of 150 world-scaled units
        // along its normal, and only if that normal does not face downward. Otherwise the existing
        // velocity carries the fall.
        if(GetSpider().FallingVelocity.sqrMagnitude <= 0.0001f)
        {
            float s = 150 * GameEngine.Singleton.WorldScalar;
            Vector2 fall_dir = GetSpider().NormalVector;

            if(Vector2.Dot(fall_dir, -Vector2.up) < 0f)
            {
                GetSpider().FallingVelocity = fall_dir * s;
            }
        }

        GetSpider().ClearGraphEdge();

        // A top-down spider starts settled, so unless its death type is FALLING it never moves and
        // only runs the countdown.
        if(GetSpider().IsTopDown())
        {
            m_bSettled = true;
        }
        else
        {
            m_bSettled = false;
        }

        m_FallTime = 0f;
    }

    public override void UpdateBehavior(float deltaTime)
    {
        m_FallTime += deltaTime;
        // After kTimeOutTime seconds of behavior time the update stops entirely, which freezes
        // both the countdown and the position.
        if(m_FallTime > kTimeOutTime)
        {
            return;
        }

        // A FALLING death keeps moving every frame while also counting as settled and fading out.
        // The countdown therefore runs during the fall, and the early return below prevents a
        // second move.
        if(GetSpider().DeathType == Spider.DamageType.FALLING)
        {
            m_bFadeOutRequested = true;
            m_bSettled = true;
            UpdateSpiderPosition(deltaTime);
        }

        if(m_bSettled)
        {
            m_TimeBeforeActivatingUI -= deltaTime;

            // With the default 1.5 seconds, the request fires after about 1 second of settled
            // time.
            if(!m_bFadeOutRequested && m_TimeBeforeActivatingUI < 0.5f)
            {
                m_bFadeOutRequested = true;
            }

            return;
        }

        UpdateSpiderPosition(deltaTime);
    }

    private void UpdateSpiderPosition(float deltaTime)
    {
        Vector2 gravity_v = GameEngine.Singleton.Gravity*deltaTime;

        Vector2 velocity = GetSpider().FallingVelocity + gravity_v;
        GetSpider().FallingVelocity = velocity;

        Vector2 old_pos = GetSpider().Position2;
        Vector2 vel_dir = GetSpider().FallingVelocity.normalized;
        // The check segment extends one radius ahead along the velocity, so the spider's leading
        // edge rather than its center finds the surface.
        Vector2 new_pos = old_pos + GetSpider().FallingVelocity*deltaTime + vel_dir*GetSpider().Radius;

        Vector2 offset_from_surface = vel_dir*-GetSpider().Radius;

        TSPlaneEdgeHitInfo hit_info;
        if(GetSpider().CurrentGamePlane.LineCheck(out hit_info, old_pos, new_pos, 0f, CollisionType.Blocking) != 0) // if we hit something: purposely not checking debris layer here since debris layer is for non-colliding visuals, only terrain at any given location on this layer should collide (unless it's a spider web layer)
        {
            Vector2 hit_point = hit_info.point;
            Vector2 hit_normal = hit_info.edgeNormal;

            // Adds the distance from the last impact, or from the start, to this hit; near-zero
            // segments are skipped.
            Vector2 dist_traveled = m_StartDeathLocation - hit_point;
            if(dist_traveled.sqrMagnitude > 0.0001f)
            {
                m_TotalDeathTravelDistance += dist_traveled.magnitude;
            }
            m_StartDeathLocation = GetSpider().Position2;

            GetSpider().SFX_DeathCollision.Play(GetSpider().m_AudioSource);

            // only settle into position if we've hit the ground
            float min_speed_for_continued_bounce = 120 * GameEngine.Singleton.WorldScalar;

            float up_dot = Vector2.Dot(Vector2.up, hit_normal);

            // Surfaces whose normal has a dot product with up below 0.75, steeper than about 41
            // degrees, bounce the spider along the normal at a fixed world-scaled 120. Flatter
            // surfaces settle it.
            if(up_dot<0.75f)
            {
                GetSpider().FallingVelocity = hit_normal * min_speed_for_continued_bounce;
            }
            else
            {
                m_bSettled = true;

                m_TimeBeforeActivatingUI = kTimeBeforeActivatingUI;

                // Example: landing after 0.2 s gives 0.2 + 1.5 = 1.7, which is under 2, so the
                // countdown becomes 1.8.
                float total_time = m_FallTime + m_TimeBeforeActivatingUI;

                if(total_time < kMinDeathTimeBeforeUI)
                {
                    float adjust_time = kMinDeathTimeBeforeUI - total_time;
                    m_TimeBeforeActivatingUI += adjust_time;
                }

                // Backs off one radius from the hit point, against the travel direction.
                GetSpider().gameObject.transform.position = hit_point + offset_from_surface;

                if(hit_normal.sqrMagnitude > 0.0001f)
                {
                    GetSpider().SetOrientationByNormal(hit_normal);
                }
            }
        }
        else
        {
            // With no hit, the spider faces its travel direction and moves. The stored position
            // removes the radius added to new_pos, so the net step is velocity times deltaTime.
            Vector2 forward_vector = new_pos - old_pos;
            if(forward_vector.sqrMagnitude > 0.0001f)
            {
                forward_vector.Normalize();
                GetSpider().AlignWithFallDirection(forward_vector);
            }
            GetSpider().gameObject.transform.position = new_pos + offset_from_surface;
        }
    }

    public override void Finish()
    {
        // do nothing
    }
}
