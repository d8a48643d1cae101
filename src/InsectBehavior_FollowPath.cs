using UnityEngine;

/// <summary>
/// This is a behavior that should be in charge of any dynamic path following of the insect.  This could either be
/// modifying the insect's velocity so that it flies down a gamplane edge, or it could be specifying its rotation
/// so that it faces the direction of travel, or it could be another behavior that completely takes over the locomotion
/// of the insect and moves it by directly translating it in space.
/// </summary>
public class InsectBehavior_FollowPath : InsectBehavior 
{
    #region FIELDS
    public enum FlightPathRotationStrategy
    {
        DO_NOTHING, 
        ROTATE_WITH_FLIGHT_DIR,
        FACE_FLIGHT_DIR
    }

    public float close_enough_on_path = 10.0f;
    public float rotate_degrees_per_second = 540.0f;
    public bool rotate_with_flight_direction = true;
    public bool orient_with_flight_direction = true;

    public float fly_speed_min = 250.0f;
    public float fly_speed_max = 250.0f;
    public float fly_speed_accel = 200.0f;
    public float fly_speed_decel = -200.0f;
    public float fly_speed_max_weak_web = 100.0f;

    public float slow_into_turn_thresh_degrees = 10.0f; // if there's less than 10 degrees to turn, slow down!
    public bool slow_over_weak_webs = false;
    public float fly_loop_rate_max = 1.0f;

    private float current_fly_speed;

    public bool smart_patrol;

    public bool stop_at_patrol_points = false;
    public float stop_time_min;
    public float stop_time_max;
    float stop_timer;

    [HideInInspector]
    public bool pathfind_to_first_point = false;

    bool bPathfindInitialized = false;
    
    float CloseEnoughDistance
    {
        get
        {
            return close_enough_on_path * GameEngine.Singleton.WorldScalar;
        }
    }
    #endregion

    #region BUILT_IN
    protected override void Awake()
    {
        base.Awake();
    }
    #endregion

    #region IENUMBER_IMPLEMENTATIONS
    /// <summary>
    /// This function initializes the parameters of this behavior.  
    /// This behavior assumes that it has been set to be the new behavior that is about to take control of the insect.
    /// It resets its fly speed and flight state and, if requested, sets up a path to the first path node.
    /// </summary>
    public override void Init()
    {
        base.Init();
        current_fly_speed = fly_speed_min;
        GetInsect().CurrentGraphEdge = null;

        ResetFlight();
        if (smart_patrol)
        {
            GetInsect().MarkPathForSmartPatrol();
        }
        if (pathfind_to_first_point)
        {
            bPathfindInitialized = true;
            GetInsect().SetNextPathNodeTarget();
            Vector2 firstPointLocation = GetInsect().GetCurrentPathNodeLoc();

            //update pathfinder
            Pathfinder_Reset();
            Pathfinder_InitData(fly_speed_max, fly_speed_accel, rotate_degrees_per_second);
            Pathfinder_SetCurrentSpeed(current_fly_speed);
            Pathfinder_FindPath(firstPointLocation);
        }
        else
        {
            bPathfindInitialized = false;
        }
    }

    /// <summary>
    /// Called every frame this behavior has control of the insect to allow it to update its position
    /// and other properties.  
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        // Without an Init that set up a path, the flag is forced off so a value set from outside
        // cannot make it follow an uninitialised path.
        if (!bPathfindInitialized)
        {
            pathfind_to_first_point = false;
        }

        if (pathfind_to_first_point)
        {

            if (Pathfinder_FollowPath(deltaTime))
            {
                pathfind_to_first_point = false;
                // Reaching the first node through pathfinding advances to the next node, so normal
                // patrol starts from the second point.
                GetInsect().SetNextPathNodeTarget();
            }
        }
        else
        {
            //=== Flight Management ===
            Vector2 targetLocation = GetInsect().GetCurrentPathNodeLoc();

            // While the stop timer is running, the insect does not fly. When it expires, the
            // target advances once.
            if (stop_at_patrol_points && stop_timer > 0.0f)
            {
                stop_timer -= deltaTime;
                if (stop_timer <= 0.0f)
                {
                    GetInsect().SetNextPathNodeTarget();
                }
            }
            else
            {
                if (FlyToPoint(deltaTime, targetLocation, current_fly_speed, rotate_degrees_per_second,
                    CloseEnoughDistance, false))
                {
                    if (stop_at_patrol_points)
                    {
                        // The node target is not advanced here; that happens when the stop timer
                        // runs out above.
                        stop_timer = Random.Range(stop_time_min, stop_time_max);
                    } 
                    else
                    {
                        GetInsect().SetNextPathNodeTarget();
                    }
                }
            }

            if (slow_over_weak_webs && !GetInsect().CollidingWithWeakWeb)
            {
                GetInsect().SetCurrentAnimRateScalar(fly_loop_rate_max);
            }

            if (slow_over_weak_webs && GetInsect().CollidingWithWeakWeb)
            {
                // figure out the new speed and modify the loop rate as well
                current_fly_speed = CalculateMoveSpeed(deltaTime, current_fly_speed, fly_speed_accel * GameEngine.Singleton.WorldScalar, fly_speed_max_weak_web * GameEngine.Singleton.WorldScalar);

                // The loop rate scales with speed relative to the unscaled fly_speed_max. For
                // example, at speed 50 with a max of 100 and a rate max of 1, the rate is 0.5.
                float loop_rate = fly_loop_rate_max * (current_fly_speed / (fly_speed_max));
                GetInsect().SetCurrentAnimRateScalar(loop_rate);
            }
            else if (stop_at_patrol_points && stop_timer > 0.0f || remaining_turn_degrees > slow_into_turn_thresh_degrees)
            {
                current_fly_speed = CalculateMoveSpeed(deltaTime, current_fly_speed, fly_speed_decel * GameEngine.Singleton.WorldScalar, fly_speed_max * GameEngine.Singleton.WorldScalar);
                // Slowing down never goes below the scaled minimum fly speed.
                current_fly_speed = Mathf.Max(current_fly_speed, fly_speed_min * GameEngine.Singleton.WorldScalar);
            }
            else
            {
                // figure out the new speed and modify the loop rate as well
                current_fly_speed = CalculateMoveSpeed(deltaTime, current_fly_speed, fly_speed_accel * GameEngine.Singleton.WorldScalar, fly_speed_max * GameEngine.Singleton.WorldScalar);
            }
        }
        //=== Orientation Management===
        Vector2 actual_flight_dir = m_CurrentFlyDirection.normalized;
        float flight_dir_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, actual_flight_dir);

        if (orient_with_flight_direction)
        {
            Vector2 loc_to_face = GetInsect().Position2 + m_CurrentFlyDirection * 100.0f;
            GetInsect().OrientToFaceLocation(loc_to_face, 0.0f);
        }

        // Rotation usage:
        if (rotate_with_flight_direction)
        {
            if (GetInsect().FacingRight)
            {
                GetInsect().SetRotation(flight_dir_rot);
            }
            else
            {
                // Facing left flips the sprite, so 180 degrees is added to keep the flight angle
                // pointing forward.
                GetInsect().SetRotation(flight_dir_rot + 180.0f);
            }
        }

    }
    #endregion
}
