using UnityEngine;

/// <summary>
/// This is a behavior that will cause the Insect to fly back and forth between 
/// two diametrically opposed points on either side of its current location, spaced
/// horizontally from one another.
/// </summary>
public class InsectBehavior_Hover : InsectBehavior
{
    #region FIELDS
    public float hover_distance = 100.0f;
    public float hover_acceleration = 300.0f;
    public float hover_speed = 175.0f;
    public float close_enough_path_dist = 10.0f;
    bool m_bMovingRight;
    Vector2 m_LeftDestination;
    Vector2 m_RightDestination;
    Vector2 m_CurrentDestination;
    float current_speed;

    // Parameters specifically for returning home at level loads from other insects near a point
    public InsectBehavior_Dodge ReturnHomeDodgeBehavior;
    float check_to_return_home_timer = 0.0f;

    public float HoverDistance
    {
        get
        {
            return hover_distance * GameEngine.Singleton.WorldScalar;
        } 
    }

    public float HoverAcceleration
    {
        get
        {
            return hover_acceleration * GameEngine.Singleton.WorldScalar;
        }
    }

    public float HoverSpeed
    {
        get
        {
            return hover_speed * GameEngine.Singleton.WorldScalar;
        }
    }

    public float CloseEnoughPathDist
    {
        get
        {
            return close_enough_path_dist * GameEngine.Singleton.WorldScalar;
        }
    }
    #endregion

    #region BUILT_IN

    protected override void Awake()
    {
        base.Awake();
        current_speed = 0.0f;
    }
    #endregion
    #region IENUMBER_IMPLEMENTATIONS
    /// <summary>
    /// Calculates the two offset points on either side of the insect's current position it can cross back and forth between.
    /// </summary>
    public override void Init()
    {
        base.Init();
        GetInsect().TurnOffJitter();
        ResetFlight();


        float radius_offset = GetInsect().Radius * 1.5f;

        Vector2 base_loc = GetInsect().BaseLocation;

        // Left/Right destinations
        TSPlaneEdgeHitInfo hit;
        // The end points are limited by open space, so near a wall the hover span can be shorter
        // than HoverDistance on that side.
        m_LeftDestination = GetOpenLocationInDirection(base_loc, -Vector2.right, HoverDistance, radius_offset, out hit);
        TSPlaneEdgeHitInfo hit2;
        m_RightDestination = GetOpenLocationInDirection(base_loc, Vector2.right, HoverDistance, radius_offset, out hit2);
        
        // start moving in a random direction
        m_bMovingRight = Random.Range(0, 2) == 0 ? true : false;
        if (m_bMovingRight)
        {
            m_CurrentDestination = m_RightDestination;
        }
        else
        {
            m_CurrentDestination = m_LeftDestination;
        }

        GetInsect().CurrentGraphEdge = null;

        // The home check runs about every 10 seconds, with jitter so insects do not all check on
        // the same frame.
        check_to_return_home_timer = Random.Range(9.5f, 10.5f);
    }

    /// <summary>
    /// Called every frame to move the insect to and from the chosen end points
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);
        current_speed = current_speed + deltaTime * HoverAcceleration;
        current_speed = Mathf.Min(HoverSpeed, current_speed);

        // A very large turn rate makes the direction flip at each end point effectively instant.
        float turn_rate = 100000.0f;
        if (FlyToPoint(deltaTime, m_CurrentDestination, current_speed, turn_rate, CloseEnoughPathDist))
        {
            m_bMovingRight = !m_bMovingRight;
            if (m_bMovingRight)
            {
                m_CurrentDestination = m_RightDestination;
            }
            else
            {
                m_CurrentDestination = m_LeftDestination;
            }
        }

        // check to return home?  this is mostly so that they'll return from 2am after-hours prior to spawning back in Reality
        if (ReturnHomeDodgeBehavior != null)
        {
            check_to_return_home_timer -= deltaTime;
            if (check_to_return_home_timer < 0.0f)
            {
                check_to_return_home_timer = Random.Range(9.5f, 10.5f);
                float homeDist = (GetInsect().HomeLocation - GetInsect().BaseLocation).magnitude;

                // The 150 limit is not scaled by WorldScalar, unlike the hover distances.
                if (homeDist > 150.0f)
                {
                    ReturnHomeDodgeBehavior.bUseToReturnHomeImmediately = true;
                    ReturnHomeDodgeBehavior.enabled = true;
                }
            }
        }

    }
    #endregion
}
