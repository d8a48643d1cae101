using UnityEngine;

// Kinematic crawl behavior; InsectBehavior_TopDownCrawlPhysical is the Rigidbody-based version.
public class InsectBehavior_TopDownCrawl : InsectBehavior
{
    #region Enums
    // TURNING also counts down the idle timer before moving on.
    public enum MoveState { TURNING, MOVING, IDLING };
    public MoveState move_state = MoveState.IDLING;
    public float turn_before_move_angle_thresh = 45f; // turn, when new destination angle is more than this
    #endregion


    #region Crawl Strategy
    // Different Crawl Strategies available - further below
    public enum CrawlStrategy { RANDOM_WANDER, PATROL_BACK_AND_FORTH };
    public CrawlStrategy crawl_strategy = CrawlStrategy.RANDOM_WANDER;

    // RANDOM_WANDER
    public float wander_max_angle_delta = 90f;
    public float crawl_dist_min = 50;	// how far can a fly crawl at a time
    public float crawl_dist_max = 100;	//			from its prev dest

    // PATROL_BACK_AND_FORTH
    private Vector2 patrol_A = Vector2.zero;	// keep track of the two points being patrolled
    private Vector2 patrol_B = Vector2.zero;
    private bool patrol_points_set = false;
    public float patrol_angle = 30f;
    public float patrol_distance = 75f;
    #endregion


    #region Movement Variables
    public float crawl_acceleration = 150f;
    /// <summary>
    /// A negative value, passed to CalculateMoveSpeed as the rate while idling so the speed decays.
    /// </summary>
    public float crawl_deceleration = -200f;
    public float crawl_max_speed = 250f;
    public float move_rot_deg_per_second = 360f;

    // Mutable Vars
    private Vector2 crawl_destination = Vector2.zero;
    private float current_move_speed = 0;
    private float idle_timer = 0; // how much longer to sleep
    // LERP movement system
    SmoothInterpolator1D rot_interp = new SmoothInterpolator1D();
    public float idle_rot_deg_per_second = 720f;
    public bool face_move_direction = true;

    public AnimInfo idle_anim_info;
    public AnimInfo crawl_anim_info;

    public float idle_time_min = 0.0f;
    public float idle_time_max = 0.0f;
    #endregion


    #region Wander Sub-regions
    public bool crawl_in_wander_zones_only = false;
    /// <summary>
    /// Set only by ValidateWanderZones when it disabled zone-only crawling. Finish uses it to turn
    /// crawl_in_wander_zones_only back on.
    /// </summary>
    bool reset_wander_zone_flag = false;
    #endregion


    #region Movement State Variables
    bool stuck_in_thread = false;
    public float stuck_movespeed = 20f;
    public float water_pool_movespeed = 50f;
    private float previous_move_angle = 0.0f;
    private float current_move_angle = 0.0f;
    #endregion


    #region Flee From Player
    // flee from player
    public bool flee_from_player;
    public float flee_player_dist = 250f;
    #endregion


    // Initialize the behavior.
    public override void Init()
    {
        base.Init();
        move_state = MoveState.IDLING;
        // A random starting heading, so RANDOM_WANDER insects do not all set off the same way.
        current_move_angle = UnityEngine.Random.Range(0.0f, 360.0f);
        this.previous_move_angle = this.current_move_angle;
        this.GetInsect().StartAnim(this.idle_anim_info);
        // Picks the target before ValidateWanderZones runs, so the first target is checked against
        // the zone flag as it was configured.
        SetNextMoveTarget();
        ValidateWanderZones();
    }

    public override void Finish()
    {
        // Did we RESET a wander zone? Put it back the way it was.
        if (this.reset_wander_zone_flag)
        {
            this.reset_wander_zone_flag = false;
            // Restores the configured setting so the next Init sees crawl_in_wander_zones_only as
            // authored.
            this.crawl_in_wander_zones_only = true;
        }
    }
    
    // HACK: 
    // 	By design, the GetInsect().ValidWanderZones array cannot be blank. However, it is useful for
    //	an Enemy_Crawling scriptable entity to have an empty array. Therefore, this fun hack
    //	checks if the fly is stuck without valid wander zones and clears the flag if so, and resets it if the fly is finished.
    private void ValidateWanderZones()
    {
        // If not crawling in wander zones only, there is nothing to validate.
        if (!this.crawl_in_wander_zones_only)
        {
            return;
        }
        
        // If the valid wander zones array is NULL (should never happen), leave the flag alone.
        if (this.GetInsect().ValidWanderZones == null)
        {
            return;
        }
        
        foreach (InsectWanderZone iwz in this.GetInsect().ValidWanderZones)
        {
            if (iwz.Contains(this.GetInsect().Position2))
            {
                return;
            }
        }
        
        // However, in this case, none of the insect's wander zones contains it.
        this.crawl_in_wander_zones_only = false;
        this.reset_wander_zone_flag = true;
    }
    
    // Update the behavior.
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        switch (this.move_state)
        {
            // Sleeping. 
            case MoveState.IDLING:
                // Decreases Timer.
                if (idle_timer > 0)
                    this.idle_timer -= deltaTime;
                // Choose new Pos when Timer goes 0.
                else
                    SetNextMoveTarget();
                // Decelerate.
                this.UpdateMoveSpeed(deltaTime, false);
                GetInsect().StartAnim(this.idle_anim_info);
                break;

            // Moving toward destination
            case MoveState.MOVING:
                // Accelerate.
                this.UpdateMoveSpeed(deltaTime, true);
                // Arrives at Pos.
                this.MoveToDestination(deltaTime);
                GetInsect().StartAnim(this.crawl_anim_info);
                break;

            // Turning before moving
            case MoveState.TURNING:
                // Decreases Timer.
                if (idle_timer > 0)
                {
                    this.idle_timer -= deltaTime;
                }
                
                // Turns to face the next destination. Exit TURNING when done AND idle_timer <= 0.
                if (this.TurnToDestination(deltaTime) && this.idle_timer <= 0f)
                {
                    this.move_state = MoveState.MOVING;
                }
                
                GetInsect().StartAnim(this.idle_anim_info);
                break;

        }
    }


    // Return whether or not the next destination is ok.
    private bool IsDestinationOK(Vector2 dest)
    {
        // If not crawl in wander zones only, return TRUE (KEEP CRAWLING)
        if (!this.crawl_in_wander_zones_only)
        {
            return true;
        }
        
        // If the valid wander zones array is NULL (should never happen), return TRUE
        if (this.GetInsect().ValidWanderZones == null)
        {
            return true;
        }
        
        
        // The path must stay on wander zones all the way to the destination.
        if (IsContinuousWanderZonePath(this.GetInsect().Position2, dest))
        {
            return true;
        }
        
        
        // Otherwise, the fly is crawling halfway over a wander zone's edge. It must not crawl there.
        return false;
    }
    

    // Set the Next Target Position
    private void SetNextMoveTarget()
    {
        switch (this.crawl_strategy)
        {
            case CrawlStrategy.RANDOM_WANDER:
                // Decide where we want to wander to
                float radius = GetInsect().Radius;
                Vector2 center = GetInsect().Position2;
				// Passes float bounds, so Random.Range is inclusive of crawl_dist_max.
				float crawl_distance = UnityEngine.Random.Range(this.crawl_dist_min, crawl_dist_max);
                float delta_angle = UnityEngine.Random.Range(-this.wander_max_angle_delta, this.wander_max_angle_delta);
                // The heading accumulates across picks, so the path meanders. With a 90-degree
                // limit, each new heading is within plus or minus 90 of the last.
                this.current_move_angle = this.current_move_angle + delta_angle;
                Vector2 dest_dir = TSMath.DegreesToVector(this.current_move_angle);
                
                // If we want to flee from player, do that
                Spider s = WantsToFleeFromPlayer();
                if (s != null)
                {
                    Vector2 flee_dir = this.GetInsect().Position2 - s.Position2;
                    flee_dir.Normalize();
                    
                    Vector2 flee_dest = center + flee_dir * crawl_distance;
                    if (IsDestinationOK(flee_dest))
                    {
                        // Only the direction changes. The flee keeps the same random
                        // crawl_distance, and if the flee target lies outside the zones the random
                        // wander direction is kept.
                        dest_dir = flee_dir;
                    }
                }
                
                // Am I crawling wherever I want... or only between wander zones?
                Vector2 dest = center + dest_dir * crawl_distance;
                Vector2 track_loc, track_target;
                // A rejected target leaves the state at IDLING with idle_timer still at or below
                // zero, so another target is tried next frame.
                if (IsDestinationOK(dest) && IsClearPath(center, dest_dir, crawl_distance, radius, out track_loc, out track_target))
                {
                    this.crawl_destination = center + dest_dir * crawl_distance;
                    
                    // If this is NOT an acute angled change, rotate then traverse.
                    float angle_delta = TSMath.GET_DEGREE_DELTA(this.current_move_angle, this.previous_move_angle);
                    if (angle_delta > this.turn_before_move_angle_thresh)
                    {
                        this.ResetFlight();
                        this.InitTurnInterpolator();
                        this.move_state = MoveState.TURNING;
                    }
                    // Otherwise, traverse and turn at the same time, which looks odd, but behaves better over short distants.
                    else
                    {
                        this.move_state = MoveState.MOVING;
                    }
                }
                // Otherwise, I'm not crawling anywhere & just pick another target while idling.
                else
                {
                    this.move_state = MoveState.IDLING;
                }
                break;
                
            // Fly will fly back and forth between two patrol points.
            case CrawlStrategy.PATROL_BACK_AND_FORTH:
                // PATROL_BACK_AND_FORTH uses BaseLocation, not Position2, as its reference point.
                // The patrol points are fixed the first time this runs.
                Vector2 pos = this.GetInsect().BaseLocation;
                
                // If the patrol points have not been set yet,
                // Initialize them.
                if (!this.patrol_points_set)
                {
                    // The two points are mirrored through the base. With an angle of 30 and a
                    // distance of 75, they sit 150 units apart along a 30-degree line.
                    Vector2 patrol_offset = TSMath.DegreesToVector(patrol_angle) * patrol_distance;
                    
                    this.patrol_A = pos + patrol_offset;
                    this.patrol_B = pos - patrol_offset;
                    this.patrol_points_set = true;
                    
                    // Randomize the initial destination
                    if (UnityEngine.Random.Range(0,2) == 0)
                    {
                        this.crawl_destination = this.patrol_A;
                    }
                    else
                    {
                        this.crawl_destination = this.patrol_B;
                    }
                }
                // Otherwise, swap the patrol points (move towards the other one)
                else
                {
                    // Determine which position is closer
                    float distA = (patrol_A - pos).sqrMagnitude;
                    float distB = (patrol_B - pos).sqrMagnitude;
                    
                    // Heads for the point farther from the base location.
                    if (distA < distB)
                    {
                        this.crawl_destination = this.patrol_B;
                    }
                    else
                    {
                        this.crawl_destination = this.patrol_A;
                    }
                }
                
                ResetFlight();
                InitTurnInterpolator();
                move_state = MoveState.TURNING;
                break;
        }


    }


    // A thread on the floor holds the insect back while it touches it, until the frame ends.
    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "SilkThread")
        {
            this.stuck_in_thread = true;
        }
    }

    void LateUpdate()
    {
        this.stuck_in_thread = false;
    }

    // While destinated, update steering speed.
    private void UpdateMoveSpeed(float deltaTime, bool bAccelerate)
    {
        float max_vel = this.crawl_max_speed;
        
        // Am I stuck in thread?
        if (this.stuck_in_thread)
        {
            // When the insect is also in a water pool, the water-pool speed below overrides this
            // one.
            max_vel = this.stuck_movespeed;
        }
        
        if (this.GetInsect().InTopDownWaterPool)
        {
            max_vel = this.water_pool_movespeed;
        }
        
        // Update my movement speed towards my max
        this.current_move_speed = CalculateMoveSpeed(deltaTime, this.current_move_speed, bAccelerate ? this.crawl_acceleration : this.crawl_deceleration, max_vel);
    }


    // Arrive at Pos and update movement.
    private void MoveToDestination(float deltaTime)
    {
        // Arrival radius in world units. A destination closer than this counts as reached
        // immediately.
        float arrive_distance = 10;
        
        // Move towards destination
        if (FlyToPoint(deltaTime, this.crawl_destination, this.current_move_speed, this.move_rot_deg_per_second, arrive_distance, true))
        {
            // Idle for some time when destination arrived
            this.idle_timer = (float)(UnityEngine.Random.Range(idle_time_min, idle_time_max));
            this.previous_move_angle = this.current_move_angle;
            this.move_state = MoveState.IDLING;
        }
        
        // Management - update rotation angle
        Vector2 vel = this.GetInsect().ActualVelocity;
        if (!TSMath.IsNearlyZero(vel))
        {
            vel.Normalize();
            // The angle is measured from the +x axis. A left-facing sprite is turned an extra 180
            // degrees so it is not drawn upside down.
            float angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, vel);
            if (this.face_move_direction)
            {
                if (this.GetInsect().FacingRight)
                {
                    this.GetInsect().SetRotation(angle);
                }
                else
                {
                    this.GetInsect().SetRotation(angle + 180f);
                }
            }
        }
    }
    
    
    
    // Init - initializes rotation interpolators, used when we want to face a destination before flying to it
    private void InitTurnInterpolator()
    {
        float start_angle = this.GetInsect().GetRotation();
        
        Vector2 dir_to_destination = this.crawl_destination - this.GetInsect().Position2;
        dir_to_destination.Normalize();
        
        float end_angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, dir_to_destination);

        start_angle  = TSMath.DEGREE_NORMALIZE(start_angle);
        end_angle = TSMath.DEGREE_NORMALIZE(end_angle);
        
        float angle_difference = Mathf.Abs(end_angle - start_angle);
        
        // Makes the turn take the short way round. For example, starting at 350 and ending at 10
        // gives end 370, a 20-degree turn instead of 340.
        if (angle_difference >= 180f)
        {
            
            if (start_angle < end_angle)
                start_angle += 360f;
            else
                end_angle += 360f;
        }
        
        angle_difference = Mathf.Abs(end_angle - start_angle);
        // Turn duration in seconds. 90 degrees at 720 degrees per second gives 0.125 seconds.
        float rot_time = angle_difference / this.idle_rot_deg_per_second;
        this.rot_interp.Setup(start_angle, end_angle, rot_time, INTERP.SmoothStep, 0);
    }
    
    
    // Update the rotation interpolators, used when we want to face a destination before flying to it
    private bool TurnToDestination(float deltaTime)
    {
        
        bool bDone = this.rot_interp.Interpolate(deltaTime);
        
        this.GetInsect().SetRotation(rot_interp.GetValue());
        
        return bDone;
    }
    
    
    // If we want to flee the player, flee, unless the player is far away.
    private Spider WantsToFleeFromPlayer()
    {
        if (!this.flee_from_player)
        {
            return null;
        }
        
        Spider closest = null;
        // Compares squared distances to avoid square roots. The limit shrinks as closer spiders
        // are found, so the nearest one within range is returned.
        float check_dist_sq = this.flee_player_dist * this.flee_player_dist;
        float curr_dist_sq;
        foreach (Spider s in GameEngine.Singleton.CurrentLevelData.AllSpiders)
        {
            curr_dist_sq = (s.Position2 - this.GetInsect().Position2).sqrMagnitude;
            if (curr_dist_sq < check_dist_sq)
            {
                closest = s;
                check_dist_sq = curr_dist_sq;
            }
        }
        return closest;
    }



    // -------- DEBUG CODE BELOW

    // Draw Gizmo in Editor when this is selected.
    public void OnDrawGizmosSelected()
    {
        
        // Skips drawing when the scene camera does not render this object's layer.
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
        {
            return;
        }
        
        // Show patrol range if necessary
        if (crawl_strategy == CrawlStrategy.PATROL_BACK_AND_FORTH)
        {
            if (Application.isPlaying)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(patrol_A, 2);
                Gizmos.DrawSphere(patrol_B, 2);
            }
            else
            {
                Gizmos.color = Color.yellow;
                
                Vector2 curr_center_pos = new Vector2(transform.position.x, transform.position.y);
                Vector2 offset = TSMath.DegreesToVector(patrol_angle) * patrol_distance;
                
                Gizmos.DrawLine(curr_center_pos + offset, curr_center_pos - offset);
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(curr_center_pos + offset, 2);
                Gizmos.DrawSphere(curr_center_pos - offset, 2);
            }
        }
    }

}
