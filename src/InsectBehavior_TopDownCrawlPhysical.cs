using UnityEngine;


/// <summary>
/// Physics-based wander that pushes a Rigidbody2D in a chosen direction for a random time. It
/// bounces off graph edges, can be squished against them, and steers back into wander zones.
/// </summary>
public class InsectBehavior_TopDownCrawlPhysical : InsectBehavior
{
    // MoveState (moving or idling)
    public enum MoveState { MOVING, IDLING };
    public MoveState 	move_state = MoveState.IDLING;
	
	// "Crawl Strategy"
	public float		wander_max_angle_delta = 90f;
	public float		crawl_time_min = 1f;
	public float		crawl_time_max = 1.25f;
	

    // Rigidbody physics system
	public float		crawl_acceleration = 150f;
	public float		decelerate_drag = 10f;
	public float		crawl_max_speed = 250f;
	
	// Rotations
    public bool			face_move_direction = true;
	
	// Mutable
	Vector2	crawl_direction = Vector2.zero;

    // Idle/move time
    public float		idle_time_min = 0f;
    public float		idle_time_max = 0f;

    // Animations
    public AnimInfo		idle_loop_anim;
    public AnimInfo		crawl_loop_anim;

    // Not crawling outside wander zones. This returns insects
    //	who are trying to run outside a wander zone back INSIDE a wander zone.
    public bool			respect_wander_zones = true;
	Vector2				last_wander_safe_loc = Vector2.zero;
    /// <summary>
    /// Zone membership is sampled at most once every 0.05 seconds of frame time, not every frame.
    /// </summary>
    float				wander_check_timer = 0.05f;

    // Ability to slow down in thread 
    bool				stuck_in_thread = false;
    public float		stuck_slowdown_speed = 5f;
    public float		water_pool_movespeed = 50f;
    
    // Edge collisions - move away from things
    private float		move_timer = 0f; // how long we have left to move
    private bool		move_collision_happened = false;
    private Vector2		next_move_direction = Vector2.zero;
    public bool 		cardinal_directions_only = false;
    
    // Squishable code
    public bool 		is_squishable = false;
    private Spider 		touching_spider;
    /// <summary>
    /// Compared against the spider's squared speed, so the effective speed threshold is the square
    /// root of 200, about 14.
    /// </summary>
    private float 		spider_speed_thresh_to_squish = (float)200f;
    private float 		last_spider_touch_time;
	
	// Flee from player
	public bool			flee_from_player;
    public float		flee_player_dist = 250f;

	// keep track of away from wander zone
	private float		current_move_angle = 0f;
	private float		idle_timer = 0f; // how much longer to sleep
	
	private InsectWanderZone last_known_wander_zone = null;
	private bool		returning_to_wander_zone;

    // Initialize Flying, Idling towards random position (in random range).
    public override void Init()
    {
        base.Init();
        
        // start by moving zero
        this.UpdateMoveSpeed();
        this.move_collision_happened = false;
        
        move_state = MoveState.IDLING;
        current_move_angle = UnityEngine.Random.Range(0.0f, 360.0f);
        this.GetInsect().StartAnim(idle_loop_anim);
        SetNextMoveTarget();
        
        if (respect_wander_zones)
        {
            InsectWanderZone current_wander_zone = this.GetValidWanderZoneAtLoc(GetInsect().Position2);
            if (current_wander_zone)
            {
                this.last_known_wander_zone = current_wander_zone;
                this.last_wander_safe_loc = GetInsect().Position2;
            }
        }
    }

    // Update the behavior.
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);
		
        switch (move_state)
        {
            // Sleeping. 
            case MoveState.IDLING:
                // Decreases Timer.
                if (this.idle_timer > 0)
                    this.idle_timer -= deltaTime;
                // Choose new Pos when Timer goes 0.
                else
                    SetNextMoveTarget();		// this transitions us to MOVING
                // Physics system - Slows down walker so it "stops on a dime"
                this.GetComponent<Rigidbody2D>().drag = decelerate_drag;
                GetInsect().StartAnim(this.idle_loop_anim);
                break;

            // Moving toward destination
            case MoveState.MOVING:
                // Drag is zeroed while moving so only MaxPhysicalVelocity limits speed. While
                // idling, high drag stops the body quickly.
                this.GetComponent<Rigidbody2D>().drag = 0;              
                this.UpdateMoveSpeed();
                // Arrives at Pos.
                this.MoveToDestination(deltaTime);
                this.CheckWanderZone();
                if (this.GetComponent<Rigidbody2D>().velocity.sqrMagnitude > 1f)
                {
                    GetInsect().StartAnim(this.crawl_loop_anim);
                }
                else
                {
                    GetInsect().StartAnim(this.idle_loop_anim);
                }
                break;
        }
    }


    // Set the Next Target Position
    private void SetNextMoveTarget()
    {
        // A pending edge-bounce direction takes priority over both random and flee choices.
        if (move_collision_happened)
        {
            this.crawl_direction = this.next_move_direction;
        }
        else if (this.cardinal_directions_only)
        {
            // The int overload of Random.Range excludes its upper bound, so this yields 0 to 3.
            int step_direction = UnityEngine.Random.Range(0, 4);
            switch (step_direction)
            {
                case 0:
                    this.crawl_direction = Vector2.up;
                    break;
                case 1:
                    this.crawl_direction = -Vector2.up;
                    break;
                case 2:
                    this.crawl_direction = Vector2.right;
                    break;
                default:
                    this.crawl_direction = -Vector2.right;
                    break;
            }
        }
		
		// If we want to flee from player, do that
		else
		{
			Spider s = WantsToFleeFromPlayer();
			if (s != null)
			{
				this.crawl_direction = GetInsect().Position2 - s.Position2;
				this.crawl_direction.Normalize();
			}
			else
			{
				float delta_angle = UnityEngine.Random.Range(-this.wander_max_angle_delta, this.wander_max_angle_delta);
	            this.current_move_angle = this.current_move_angle + delta_angle;
				this.crawl_direction = TSMath.DegreesToVector(this.current_move_angle);
			}
		}


        // Crawl for some time in the chosen direction
        this.move_timer = (float)(UnityEngine.Random.Range(crawl_time_min, crawl_time_max));

        this.move_collision_happened = false;

        // Am I crawling wherever I want, or only wander zones?
        if (respect_wander_zones)
        {
            InsectWanderZone current_wander_zone = this.GetValidWanderZoneAtLoc(this.GetInsect().Position2);
            if (current_wander_zone)
            {
                this.returning_to_wander_zone = false;
                this.last_known_wander_zone = current_wander_zone;
                this.last_wander_safe_loc = GetInsect().Position2;
            }
            else
            {
                // Head back towards the last known wander zone
                if (this.last_known_wander_zone != null)
                {
                    this.crawl_direction = this.last_known_wander_zone.GetCenter() - this.GetInsect().Position2;
                    this.crawl_direction.Normalize();
                    this.move_state = MoveState.MOVING;
                    this.returning_to_wander_zone = true;
                    return;
                }
                // Otherwise keep moving until a wander zone is found
                else
                {
                    // With no zone ever known, the direction keeps its current value. The insect
                    // keeps moving until CheckWanderZone finds a zone.
                    this.move_state = MoveState.MOVING;
                    this.returning_to_wander_zone = true;
                    return;
                }
            }
            
            // Calculate the destination from current pos
            float travel_dist = this.GetInsect().MaxPhysicalVelocity * this.move_timer;
            Vector2 dest = this.GetInsect().Position2 + this.crawl_direction * travel_dist;
            
            if (!IsContinuousWanderZonePath(this.GetInsect().Position2, dest))
            {
                this.move_state = MoveState.IDLING;
                // A short retry delay so a rejected direction is re-rolled almost at once.
                this.idle_timer = 0.1f;
                return;
            }
        }

        this.move_state = MoveState.MOVING;
    }
    

    // Checks whether the fly is still on a wander zone.
    private void CheckWanderZone()
    {
        // If not respecting wander zones, return as-is
        if (!this.respect_wander_zones)
        {
            return;
        }
        
        // Otherwise, update the timer
        this.wander_check_timer -= Time.deltaTime;
        if (this.wander_check_timer > 0)
        {
            return;
        }
        // Adds to the timer rather than resetting it, so a long frame's overshoot carries into the
        // next interval.
        this.wander_check_timer += 0.05f;
        
        
        
        // Otherwise, determine if fly is on a wander zone
        InsectWanderZone current_wander_zone = this.GetValidWanderZoneAtLoc(this.GetInsect().Position2);
        
        // If not returning to wander zone (going off wander zone)
        if (!this.returning_to_wander_zone)
        {
            // Check if we're off wander zone
            if (current_wander_zone)
            {
                this.last_known_wander_zone = current_wander_zone;
                this.last_wander_safe_loc = this.GetInsect().Position2;
            }
            // We've just stepped off a wander zone.
            else
            {
                this.returning_to_wander_zone = true;
                // Heads back toward the last point known to be inside a zone, not toward the
                // zone's centre.
                this.crawl_direction = this.last_wander_safe_loc - this.GetInsect().Position2;
                this.crawl_direction.Normalize();
            }
        }
        // If we're returning to ANY kind of wander zone
        else
        {
            // Back on a wander zone
            if (current_wander_zone)
            {
                this.returning_to_wander_zone = false;
                // Back on a zone, a fresh target is chosen straight away instead of finishing the
                // return leg.
                this.SetNextMoveTarget();
                return;
            }
        }
    }

    // While crawling, update steering speed.
    private void UpdateMoveSpeed()
    {
        float max_vel = this.crawl_max_speed;
        
        // Am I stuck in thread?
        if (this.stuck_in_thread)
        {
            max_vel = this.stuck_slowdown_speed;
        }
        
        if (this.GetInsect().InTopDownWaterPool)
        {
            max_vel = this.water_pool_movespeed;
        }

        this.GetInsect().MaxPhysicalVelocity = max_vel;
    }


    // Arrive at Pos and update movement (no steering agent on this one, we're using physics!)
    private void MoveToDestination(float deltaTime)
    {
        this.MoveInDirection_Physical(deltaTime, this.crawl_direction, this.crawl_acceleration);

        this.move_timer -= deltaTime;
        // Moving ends when the time runs out, not when a point is reached.
        if (this.move_timer < 0)
        {
            // Idle for some time when destination arrived
            this.idle_timer = (float)(UnityEngine.Random.Range(idle_time_min, idle_time_max));
            this.move_state = MoveState.IDLING;
        }

        // Management - update rotation angle
        Vector2 vel = this.GetInsect().ActualVelocity;
        if (!TSMath.IsNearlyZero(vel))
        {
            vel.Normalize();
            float angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, vel);
            if (this.face_move_direction)
            {
                if (this.GetInsect().FacingRight)
                    this.GetInsect().SetRotation(angle);
                else
                    this.GetInsect().SetRotation(angle + 180);
            }
        }
    }
    
    
    // PIPE IN OUR OWN COLLISION DETECTION - checks for thread collision
    void OnTriggerStay2D(Collider2D col)
    {
        // Check thread collision
        if (col.gameObject.tag != "SilkThread")
        {
            return;
        }
        
        // We're stuck in a thread - just low-profile hack the fly speed for now.
        this.stuck_in_thread = true;
    }

    // Collision with edges

    void OnCollisionEnter2D(Collision2D other)
    {
        // Check for SQUISH first, because it doesn't trigger new directions
        if (this.is_squishable)
        {
            Spider s = other.gameObject.GetComponent<Spider>();
            if (s != null)
            {
                // The spider is only remembered here. The squish itself happens in
                // OnCollisionStay2D when this insect is also pressed against an edge.
                if (s.ActualVelocity.sqrMagnitude > this.spider_speed_thresh_to_squish)
                {
                    this.touching_spider = s;
                    this.last_spider_touch_time = Time.time;
                }
                
                // Any spider contact on a squishable insect returns early, so it never counts as
                // an edge bounce.
                return;
            }
        }
        
        // Only the first edge hit before the next target pick sets a bounce direction, so touching
        // several edges does not overwrite it.
        if (!this.move_collision_happened)
        {
            TSGraphEdge collider = other.gameObject.GetComponent<TSGraphEdge>();
            if (collider != null)
            {
                this.move_collision_happened = true;
                
                // If cardinal directions only, handle situation cardinally
                if (this.cardinal_directions_only)
                {
                    this.next_move_direction = this.ChooseValidCardinalDirAwayFrom(collider.Normal);
                }
                // Otherwise we can use any direction we'd like
                else
                {
                    this.next_move_direction = collider.Normal;
                    
                    // Spreads the bounce up to 45 degrees either side of the edge normal so
                    // insects do not bounce straight back and forth.
                    float deflect_angle = UnityEngine.Random.Range(-45f, 45f);
                    this.next_move_direction = TSMath.RotateVector(this.next_move_direction, deflect_angle);
                }
            }
        }
    }

    // Collision stays in area without room to get to next target (or moves into it)

    void OnCollisionStay2D(Collision2D other)
    {
        // Check for SQUISH against an edge
        if (this.is_squishable)
        {
            TSGraphEdge collider = other.gameObject.GetComponent<TSGraphEdge>();
            if (collider != null)
            {
                this.CheckForSquish();
            }
        }
    }
    
    void LateUpdate()
    {
        this.stuck_in_thread = false;
    }
    
    // remaining functions
    
    private Vector2 ChooseValidCardinalDirAwayFrom(Vector2 edge_normal)
    {
        // Make sure it's facing away from a wall
        float[] dot_prod = new float[4];
        
        // find dot product with last wall normal in all directions
        dot_prod[0] = Vector2.Dot(edge_normal, Vector2.up);
        dot_prod[1] = Vector2.Dot(edge_normal, -Vector2.up);
        dot_prod[2] = Vector2.Dot(edge_normal, Vector2.right);
        dot_prod[3] = Vector2.Dot(edge_normal, -Vector2.right);
        
        // IF we collided with both lengthwise walls or both widthwise walls,
        // our dot product for both of those would be 0. This shouldn't happen,
        // because flies are smaller, but theoretically it could happen if we collided with both ends at once.
        
        // find count of directions that meet criterion
        int valid_dir_count = 0;
        for (int i = 0; i < 4; ++i)
        {
            // Rejects directions more than about 135 degrees from the normal, since cos 135 is
            // about -0.707. For a normal pointing up, down is excluded and left, right and up
            // remain.
            if (dot_prod[i] > -0.707f) // > cos(degree_thresh)
            {
                ++valid_dir_count;
            }
        }
        
        // choose a random direction that meets criterion
        int valid_dir_random = UnityEngine.Random.Range(0, valid_dir_count);
        int valid_dir = 0;
        int valid_seen = 0;
        for (int i = 0; i < 4; ++i)
        {
            if (dot_prod[i] > -0.707f)
            {
                if (valid_seen == valid_dir_random)
                {
                    valid_dir = i;
                    break;
                }
                ++valid_seen;
            }
        }
        
        switch (valid_dir)
        {
        case 0:
            return Vector2.up;
        case 1:
            return -Vector2.up;
        case 2:
            return Vector2.right;
        case 3:
            return -Vector2.right;
        default:
            return Vector2.up;
        }
    }
    

    private void CheckForSquish()
    {
        // Squishes only if the fast spider contact happened within the last 0.05 seconds, tying
        // the squish to a recent impact.
        if (Time.time - this.last_spider_touch_time > 0.05f)
        {
            return;
        }
        
        this.touching_spider.EatInsect(this.GetInsect(), InsectEatenType.EATEN_BY_TOUCH);
    }


	// If we want to flee the player, flee, unless the player is far away.
	private Spider WantsToFleeFromPlayer()
	{
		if (!this.flee_from_player)
		{
			return null;
		}
		
		Spider closest = null;
		float check_dist_sq = this.flee_player_dist * this.flee_player_dist;
		float curr_dist_sq;
		foreach (Spider s in GameEngine.Singleton.CurrentLevelData.AllSpiders)
		{
			curr_dist_sq = (s.Position2 - GetInsect().Position2).sqrMagnitude;
			if (curr_dist_sq < check_dist_sq)
			{
				closest = s;
				check_dist_sq = curr_dist_sq;
			}
		}
		return closest;
	}
}
