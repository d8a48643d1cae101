using UnityEngine;

/// <summary>
/// This is a physics-based behavior that will cause the Insect to fly back and forth between 
/// the two extremes of a circle on either side of its original level placement, while also dodging
/// spiders that get too close
/// </summary>
public class InsectBehavior_HoverPhysical : InsectBehavior
{
    #region FIELDS
    public float hover_acceleration = 300.0f;
    public float hover_max_speed = 175.0f;
    public float hover_move_time = 1.0f;
    float move_timer;

    public float init_dodge_distance = 100.0f;
    public float dodge_accel = 200.0f;

    bool accelerated_to_max_speed;
    bool m_bMovingRight;

    Vector2 current_dodge_dir = Vector2.zero;
    GameObject2D dodge_target = null;

    public float HoverAcceleration
    {
        get
        {
            return hover_acceleration * GameEngine.Singleton.WorldScalar;
        }
    }

    public float HoverMaxSpeed
    {
        get
        {
            return hover_max_speed * GameEngine.Singleton.WorldScalar;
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
    /// Picks a random starting direction and resets the move timer
    /// </summary>
    public override void Init()
    {
        base.Init();
        GetInsect().TurnOffJitter();


        m_bMovingRight = Random.Range(0, 2) == 0 ? true : false;

        GetInsect().CurrentGraphEdge = null;

        move_timer = hover_move_time;
    }

    /// <summary>
    /// Controls BOTH the hover logic (moving back and forth between the left and right extremes), as well
    /// as the dodge logic (moving away from spiders that get too close).
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        UpdateHoverForce(deltaTime);
        UpdateAvoidanceForce(deltaTime);
    }

    /// <summary>
    /// Update method for apply horizontal forces to control simple hover behavior
    /// </summary>
    /// <param name="deltaTime"></param>
    void UpdateHoverForce(float deltaTime)
    {
        // don't hover when dodging
        if (!TSMath.IsNearlyZero(current_dodge_dir))
        {
            return;
        }

        Vector2 hover_dir = (m_bMovingRight) ? Vector2.right : -Vector2.right;
        // This holds the squared speed and is compared against the squared max speed.
        float curr_speed = GetInsect().gameObject.GetComponent<Rigidbody2D>().velocity.sqrMagnitude;
        if (curr_speed > (HoverMaxSpeed * HoverMaxSpeed))
        {
            accelerated_to_max_speed = true;
        }

        // when returning from dodging, it'll be dropped and have a higher speed, so we need a check
        // to ignore this above check and keep moving back into our allowed max speed, if it's higher
        if (accelerated_to_max_speed)
        {
            hover_dir = Vector2.zero;
        }
        else
        {
            hover_dir *= HoverAcceleration;
        }

        GetInsect().gameObject.GetComponent<Rigidbody2D>().AddForce(hover_dir);

        // move back the other way
        move_timer -= Time.deltaTime;
        if (move_timer < 0.0f)
        {
            m_bMovingRight = !m_bMovingRight;
            move_timer = hover_move_time;
            accelerated_to_max_speed = false;
        }
    }

    public float InitDodgeDistance
    {
        get
        {
            return init_dodge_distance * GameEngine.Singleton.WorldScalar;
        }
    }
    /// <summary>
    /// Method to control dodge behavior.  It works with collisions.  Effectively, if they dodge, they're dodging until the next collision, hence the collision
    /// being found and the current_dodge_dir being reset afterwards
    /// </summary>
    /// <param name="deltaTime"></param>
    void UpdateAvoidanceForce(float deltaTime)
    {
        // check for all spiders, but really only for one i guess.  Hopefully this approach can be beneficial in future behaviors and not
        // just for an "Only One Spider around" scenario

        for (int i = 0; i < GameEngine.Singleton.CurrentLevelData.AllSpiders.Count; i++)
        {
            Spider spider_check = GameEngine.Singleton.CurrentLevelData.AllSpiders[i];
            float dist_to_check = (spider_check.Position2 - GetInsect().Position2).sqrMagnitude;
            if (dist_to_check < (InitDodgeDistance * InitDodgeDistance))
            {
                // start to dodge!
                dodge_target = spider_check;

                Vector2 avoid_dir = GetInsect().Position2 - dodge_target.Position2;
                avoid_dir.Normalize();

                current_dodge_dir = avoid_dir;

            }

            // The force is added once per spider in the list, whether that spider is near or not,
            // so it scales with the spider count while a dodge direction is set.
            Vector2 dodge_force = current_dodge_dir * dodge_accel;
            // The dodge force is not scaled by WorldScalar, unlike the hover values.
            GetComponent<Rigidbody2D>().AddForce(dodge_force);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // reset the dodge dir so we don't dodge forever:
        current_dodge_dir = Vector2.zero;
    }
    #endregion
}
