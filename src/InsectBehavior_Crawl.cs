/*
 * Moves an insect back and forth along the graph edges of its game plane, alternating idle pauses
 * with crawl legs of random length. Position is kept as m_LocationOnEdge, a 0-to-1 fraction along
 * the current edge. InitCrawl derives this fraction and UpdateCrawl advances it through the graph
 * each frame, moving onto the next edge as needed and offsetting the point by the insect's ground
 * radius. UpdateCrawl also ends legs early at move-constraint boundaries and at surfaces steeper
 * than max_surface_angle, setting the idle timer and turn-around flag that UpdateBehavior acts on.
 * Optionally it finds a spot to burrow; the insect then leaves the graph, moves in a straight
 * line, and fades out and deactivates when it has a skeleton.
 */
using System;
using UnityEngine;

// general - move along the edge you are currently on


public class InsectBehavior_Crawl : InsectBehavior
{
    /// <summary>
    /// A zero value means no direction has been chosen yet, and Init then picks Right or Left at
    /// random.
    /// </summary>
    RelativeMove relative_move_dir;

	public float crawl_distance_min;
	public float crawl_distance_max;
    /// <summary>
    /// Length of a full leg, rolled in Init; the first leg after Init covers only half of it.
    /// </summary>
    float m_CrawlDistance;
    /// <summary>
    /// Distance left in the current leg; when it reaches zero, the full leg length is reloaded and
    /// an idle pause starts.
    /// </summary>
    float m_CrawlDistanceToGo;

    float m_IdleTimer;
    float m_CurrentMoveSpeed;

    public bool use_root_motion = false;

    public float idle_time_min = 1f;
    public float idle_time_max = 1.5f;

	public float crawl_acceleration = 150f;
	public float crawl_deceleration = -200f;
	public float crawl_max_speed = 200f;
    /// <summary>
    /// Cosine of max_surface_angle, compared against the up-component of edge normals in
    /// UpdateCrawl.
    /// </summary>
    float max_angle_dot;
    public float max_surface_angle = 180f;

    public AnimInfo crawl_idle_anim_info;
    public AnimInfo crawl_loop_anim_info;

	public AudioGroup crawl_idle_audio;
	public AudioGroup crawl_loop_audio;

    public bool turn_around_after_stop = true;

    public float lookahead_distance;

    [HideInInspector]
    public bool start_moving_immediately = false;
    public bool flip_directions_on_reinit = false;

    [HideInInspector]
    public bool flip_directions_on_next_init = false;

    public bool check_for_burrow;

    public bool burrow_use_exit_points;

    SmoothInterpolator1D burrow_fader = new SmoothInterpolator1D();
    float burrow_timer;
    /// <summary>
    /// Seconds between the wall checks used for burrowing.
    /// </summary>
    float burrow_check_freq = 1f;
    bool is_burrowing;

    Vector2 burrow_direction = Vector2.zero;

    // better not to have a LOD system - this one has critical dependencies that will result in the insect occasionally walking off into space!
    public override bool LOD_MustStayActive()
    {
        // This is always kept out of LOD deactivation so the crawl update
        // keeps running.
        return true;
    }

    protected override void Awake()
    {
        base.Awake();

        // A surface counts as too steep when its normal's dot with up falls below this value. At
        // the default of 180 degrees the value is -1, so no surface is rejected; at 90 degrees it
        // is 0, which rejects surfaces whose normals point downward.
        max_angle_dot = Mathf.Cos(Mathf.Deg2Rad * max_surface_angle);
    }

    /// <summary>
    /// Requests one turn-around when the current idle pause ends; TurnAround clears it.
    /// </summary>
    private bool turn_around_after_idle = false;

    public override bool ShouldActivate()
    {
        // Always returns false, so this behavior never activates through this check and has to be
        // enabled by other code.
        return false;
    }

    public override void Init()
    {
        base.Init();

        if ((int)relative_move_dir == 0)
        {
            relative_move_dir = UnityEngine.Random.Range(0, 2) == 0 ? RelativeMove.Right : RelativeMove.Left;
        }
        else if (flip_directions_on_reinit && !start_moving_immediately)
        {
            // Only one of these branches runs per Init. flip_directions_on_reinit is ignored while
            // start_moving_immediately is set, and flip_directions_on_next_init flips once and
            // then clears itself.
            relative_move_dir = relative_move_dir == RelativeMove.Right ? RelativeMove.Left : RelativeMove.Right;
        }
        else if (flip_directions_on_next_init)
        {
            relative_move_dir = relative_move_dir == RelativeMove.Right ? RelativeMove.Left : RelativeMove.Right;
            flip_directions_on_next_init = false;
        }

        InitCrawl();

        m_CrawlDistance = UnityEngine.Random.Range(crawl_distance_min, crawl_distance_max);
        // The first leg after Init is half a full leg; later legs use the full distance.
        m_CrawlDistanceToGo = m_CrawlDistance * 0.5f;

        // start_moving_immediately is a one-shot request: it is consumed here and skips the
        // initial idle pause.
        if (start_moving_immediately)
        {
            start_moving_immediately = false;
            m_IdleTimer = 0f;
        }
        else
        {
            SetIdleTimer();
        }

        GetInsect().StartAnim(crawl_idle_anim_info);
        crawl_idle_audio.Play(GetAudioSource());

        // Clears any turn-around left pending from before this Init.
        turn_around_after_idle = false;
    }

    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        // While burrowing, the insect keeps accelerating and moves in a straight line, and the
        // edge crawl no longer runs.
        if (is_burrowing)
        {
            UpdateMoveSpeedForCrawling(deltaTime);
            UpdateBurrow(deltaTime);
        }
        else
        {
            // During an idle pause the insect first decelerates; the timer only counts down once
            // its speed has fallen below 1.
            if (m_IdleTimer > 0f)
            {
                float previous_move_speed = m_CurrentMoveSpeed;
                m_CurrentMoveSpeed = CalculateMoveSpeed(deltaTime, m_CurrentMoveSpeed, crawl_deceleration, crawl_max_speed);

                if (m_CurrentMoveSpeed < 1f)
                {
                    GetInsect().StartAnim(crawl_idle_anim_info);

                    // On the frame the speed first drops below 1, idle audio plays once and, if
                    // enabled, the insect turns around.
                    if (previous_move_speed >= 1f)
                    {
                        crawl_idle_audio.Play(GetAudioSource());
                        if (turn_around_after_stop)
                        {
                            TurnAround();
                            m_CurrentMoveSpeed = 0f;
                        }
                    }

                    m_IdleTimer -= deltaTime;
                }
            }

            // This is not an else branch, so a timer that runs out this frame starts the insect
            // accelerating in the same update.
            if (m_IdleTimer <= 0f)
            {
                if (turn_around_after_idle)
                {
                    TurnAround();
                }
                UpdateMoveSpeedForCrawling(deltaTime);
            }

            // Runs even while idle, so a slowing insect keeps sliding along its edge at its
            // decaying speed.
            UpdateCrawl(deltaTime);
        }
    }

    void UpdateMoveSpeedForCrawling(float deltaTime)
    {
        float previous_move_speed = m_CurrentMoveSpeed;
        m_CurrentMoveSpeed = CalculateMoveSpeed(deltaTime, m_CurrentMoveSpeed, crawl_acceleration, crawl_max_speed);
        // The animation rate follows speed but never drops below half: at a speed of 50 with a 200
        // maximum, the ratio 0.25 is raised to 0.5.
        float move_speed_scalar = Mathf.Max(.5f, m_CurrentMoveSpeed / crawl_max_speed);

        if (m_CurrentMoveSpeed > 1f)
        {
            // Loop audio starts only on the frame the speed rises past 1.
            if (previous_move_speed <= 1f)
            {
                crawl_loop_audio.Play(GetAudioSource());
            }

            GetInsect().StartAnim(crawl_loop_anim_info);
            GetInsect().SetCurrentAnimRateScalar(move_speed_scalar);
        }
    }
    
    public override void Finish()
    {
    
    }


    /// <summary>
    /// Position as a fraction of the current edge measured from its start node; UpdateCrawl
    /// rebuilds the world point from this fraction every frame.
    /// </summary>
    float m_LocationOnEdge;

    void InitCrawl()
    {
        TSGraphEdge current_edge = GetInsect().CurrentGraphEdge;
        Vector2 current_pos = current_edge.GetClosestPointAlongPlane(GetInsect().BaseLocation, GetInsect().CurrentGamePlane);

        // For example, a point 30 units from the start of a 120-unit edge gives 0.25.
        m_LocationOnEdge = (current_pos - current_edge.GetStartNode().GetPosition2D()).magnitude / current_edge.Magnitude;
    }

	void UpdateCrawl(float deltaTime)
    {
        TSGraphEdge current_edge = GetInsect().CurrentGraphEdge;
        TSGraph current_graph = current_edge.Graph;
        Vector2 current_pos = (current_edge.GetEndNode().GetPosition2D() - current_edge.GetStartNode().GetPosition2D()) * m_LocationOnEdge + current_edge.GetStartNode().GetPosition2D();

		bool moveRight = relative_move_dir == RelativeMove.Right;

        // move walking insect along edge, or hand off to nextEdge if at end

        float move_dist = m_CurrentMoveSpeed * deltaTime;
        if (use_root_motion)
        {
            // With root motion, the animation's x offset replaces speed times time as the distance
            // moved.
            move_dist = GetInsect().RootMotion.x;
        }

		// The result holds the new point, the edge it lies on (which may be a following edge) and
		// that edge's normal.
		TSPlaneEdgeHitInfo walkPosInfo = current_graph.MoveInDirectionAlongPlane(current_edge, current_pos, moveRight, move_dist, GetGamePlane());

        bool is_in_move_constraints_before = GetInsect().IsInMoveConstraints(current_pos);
        bool is_in_move_constraints_after = GetInsect().IsInMoveConstraints(walkPosInfo.point);
        // Leaving the move constraints ends the leg at once. Zeroing the remaining distance makes
        // the check just below start an idle pause, after which the insect turns around.
        if (is_in_move_constraints_before && !is_in_move_constraints_after)
        {
            m_CrawlDistanceToGo = 0f;
            turn_around_after_idle = true;
        }
        

        m_CrawlDistanceToGo -= move_dist;
        if (m_CrawlDistanceToGo <= 0f)
        {
            m_CrawlDistanceToGo = m_CrawlDistance;
            SetIdleTimer();
        }

        Vector3 hit_normal = walkPosInfo.edgeNormal;

        // Up-component of the surface normal at the new point, tested against max_angle_dot below.
        float normal_dot = Vector2.Dot(Vector2.up, hit_normal);

        // find normal of point we would be if we moved in this direction after crossing over the current edge..
        if (lookahead_distance > 0.0001f)
        {
            TSPlaneEdgeHitInfo walk_lookahead_info = current_graph.MoveInDirectionAlongPlane(current_edge, current_pos, moveRight, lookahead_distance, GetGamePlane());
            Vector3 lookahead_normal = walk_lookahead_info.edgeNormal;

            float lookahead_dot = Vector2.Dot(Vector2.up, lookahead_normal);
            // Keeps the lower of the two readings, so a too-steep surface ahead stops the insect
            // before it reaches that surface.
            if (lookahead_dot < normal_dot)
            {
                normal_dot = lookahead_dot;
            }

            bool is_in_lookahead_constraints = GetInsect().IsInMoveConstraints(walk_lookahead_info.point);
            // A constraint boundary within lookahead_distance ends the leg early, just as crossing
            // it above would, but before the insect gets there.
            if (is_in_move_constraints_before && !is_in_lookahead_constraints)
            {
                m_CrawlDistanceToGo = m_CrawlDistance;
                SetIdleTimer();
                turn_around_after_idle = true;
            }

            // Burrow checks need the lookahead hit, so they run only when lookahead_distance is
            // positive.
            if (check_for_burrow)
            {
                UpdateCheckForBurrow(deltaTime, walk_lookahead_info);
            }
        }

        // If the surface is too steep, the insect does not move this frame; it may turn around,
        // and an idle pause is started.
        if (normal_dot < max_angle_dot)
        {
            if (turn_around_after_stop)
            {
                TurnAround();
                m_CurrentMoveSpeed = 0f;
            }

            if (m_CrawlDistanceToGo > 0f)
            {
                m_CrawlDistanceToGo = m_CrawlDistance;
                SetIdleTimer();
            }
            return;
        }

        // Recomputed against walkPosInfo.edge, because the move may have carried the insect onto
        // another edge.
        m_LocationOnEdge = (walkPosInfo.point - walkPosInfo.edge.GetStartNode().GetPosition2D()).magnitude / walkPosInfo.edge.Magnitude;
        GetInsect().CurrentGraphEdge = walkPosInfo.edge;

        // calculate bias
        bool interpolateWalkPlane = false;
        Vector2 walk_pos_bias;

        walk_pos_bias = SpiderBehavior_Walking.GetInterpolatedWalkPositionOffset(GetInsect().CurrentGraphEdge, m_LocationOnEdge, walkPosInfo, ref interpolateWalkPlane);

        // set new location
        GetInsect().BaseLocation = walkPosInfo.point + walk_pos_bias * GetInsect().GroundRadius;

        // set rotation and facing
        if (move_dist > .0001f)
        {
            // Facing and rotation change only when the insect actually moved, so a stopped insect
            // keeps its last pose.
            GetInsect().SetFacing(relative_move_dir == RelativeMove.Right);
            GetInsect().SetRotationByNormal(walk_pos_bias);
        }
    }

    void TurnAround()
    {
        relative_move_dir = relative_move_dir == RelativeMove.Left ? RelativeMove.Right : RelativeMove.Left;
        // Clears the pending flag so the turn happens only once.
        turn_around_after_idle = false;
    }

    void SetIdleTimer()
    {
        // Leaves a running pause untouched, so several triggers during one pause do not extend it.
        if (m_IdleTimer > 0f)
            return;

        m_IdleTimer = UnityEngine.Random.Range(idle_time_min, idle_time_max);
    }

    bool UpdateCheckForBurrow(float deltaTime, TSPlaneEdgeHitInfo lookAheadHitInfo)
    {
        // In exit-point mode, the insect burrows when it is within any exit point's radius,
        // heading 1000 units along that point's Direction.
        if (burrow_use_exit_points)
        {
            var markup = FindMarkupContainer();
            if (markup)
            {
                for (int i = 0; i < markup.inchworm_exit_points.Length; ++i)
                {
                    InchwormExitPoint exit_point = markup.inchworm_exit_points[i];
                    Vector2 exit_pos = exit_point.transform.position;
                    float dist_squared = (exit_pos - GetInsect().Position2).sqrMagnitude;
                    if (dist_squared < (exit_point.Radius * exit_point.Radius))
                    {
                        Vector2 burrow_end = exit_pos + exit_point.Direction * 1000f;
                        InitBurrow(burrow_end);
                        return true;
                    }
                }
                // When a markup container is found, exit points replace the wall check entirely;
                // when none is found, the wall check below runs instead.
                return false;
            }
        }

        // check for a wall a few times a second - no need to check every frame
        burrow_timer -= deltaTime;
        if (burrow_timer <= 0f)
        {
            // Adding rather than assigning carries any overshoot over, keeping checks at one per
            // burrow_check_freq seconds.
            burrow_timer += burrow_check_freq;

            float vertical_dot = Vector2.Dot(Vector2.up, lookAheadHitInfo.edgeNormal);
            // An absolute dot below 0.5 means the edge normal is within 60 degrees of horizontal,
            // which makes the edge a wall-like surface.
            if (Mathf.Abs(vertical_dot) < 0.5f)
            {
                // check to see if there's a wall in our way
                Vector2 base_wall_check = lookAheadHitInfo.point + lookAheadHitInfo.edgeNormal * -10f;
                // The check starts 10 units behind the surface along the reversed normal, and runs
                // 1000 units opposite to the side chosen by the sign of normal.x.
                Vector2 fwd_dir = lookAheadHitInfo.edgeNormal.x > 0 ? Vector2.right : -Vector2.right;
                Vector2 fwd_wall_check = base_wall_check + fwd_dir * -1000f;

                TSPlaneEdgeHitInfo fwd_wall_hit_info;
                byte result = GetInsect().CurrentGamePlane.LineCheck(out fwd_wall_hit_info, base_wall_check, fwd_wall_check, 0f, CollisionType.Blocking);
                // Burrowing starts when the line check reports no Solid bit, or when the blocking
                // edge belongs to a graph of another game plane.
                if ((result & (byte)HitCode.Solid) == 0 ||
                    (fwd_wall_hit_info.graph && fwd_wall_hit_info.graph.AssociatedPlane != GetInsect().CurrentGamePlane))
                {
                    // if we found a wall, burrow into it
                    InitBurrow(fwd_wall_check);
                    return true;
                }
            }
        }

        return false;
    }

    void InitBurrow(Vector2 burrow_end)
    {
        is_burrowing = true;
        // A straight-line direction from the current base location, used by every UpdateBurrow
        // step.
        burrow_direction = burrow_end - GetInsect().BaseLocation;
        burrow_direction.Normalize();

        // Alpha fades linearly from 1 to 0 over 5 seconds of interpolation time.
        burrow_fader.Setup(1f, 0f, 5f, INTERP.Linear, 0f);
    }

    void UpdateBurrow(float deltaTime)
    {
        float move_dist = m_CurrentMoveSpeed * deltaTime;
        // Moves along burrow_direction without using the graph.
        GetInsect().BaseLocation = GetInsect().BaseLocation + move_dist * burrow_direction;

        if (move_dist > 0.0001f)
        {
            GetInsect().SetRotationByDirection(burrow_direction);
        }

        var skel = GetInsect().Skeleton;
        // Fading and the final deactivation happen only when the insect has a skeleton; without
        // one, it keeps moving indefinitely.
        if (skel)
        {
            burrow_fader.Interpolate(deltaTime);
            skel.skeleton.A = burrow_fader.GetValue();
            if (burrow_fader.IsAtTarget())
            {
                // The whole insect object is switched off once fully transparent.
                GetInsect().gameObject.SetActive(false);
            }
        }
    }

    public void SetRelativeMoveDir(RelativeMove dir)
    {
        // Setting a nonzero value before Init stops Init from choosing a random direction.
        relative_move_dir = dir;
    }
}
