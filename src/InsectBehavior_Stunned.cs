/*
 * Holds an insect stunned and jittering while it slides away from the edge it was tackled into,
 * then enables post_stunned_behavior. Init can force tackle_means_bounce on, saving the prior
 * value for Finish to restore. It sets up a bounce-back interpolation and draws a random stun
 * duration. Each frame, UpdateBehavior moves the insect along that interpolation and counts the
 * timer down. NotifySpiderPush lengthens the stun.
 */
using UnityEngine;

/// <summary>
/// This is a behavior that will cause the Insect to stay stunned with jitter, bouncing back from
/// the edge it was tackled into, before handing control to its post stunned behavior
/// </summary>
public class InsectBehavior_Stunned : InsectBehavior 
{
    #region FIELDS
    float stunned_timer;
    public float stunned_time_min = 2.0f;
    public float stunned_time_max = 3.0f;

    public bool make_insect_bouncable;
    bool initially_bouncable;

    public float additional_stun_time_per_bounce = 1.0f;

    public InsectBehavior post_stunned_behavior;
    
    // Bounce Back Stuff
    public INTERP bounceback_interp_type;
    SmoothInterpolator2D bounceback_interpolator = new SmoothInterpolator2D();
    public float bounceback_radius_multiplier = 4.0f;
    public float bounceback_time = 1.0f;
    #endregion

    #region IENUMERABLE_IMPLEMENTATIONS
    public override void Init()
    {
        base.Init();

        if (make_insect_bouncable)
        {
            // The saved value is only captured and restored under make_insect_bouncable, so that
            // flag must not change between Init and Finish.
            initially_bouncable = GetInsect().tackle_means_bounce;
            GetInsect().tackle_means_bounce = true;
        }
        


        InitBounceBack();
        stunned_timer = Random.Range(stunned_time_min, stunned_time_max);

        GetInsect().TurnOnJitter();
        GetInsect().ResetRotation();
        GetInsect().CurrentGraphEdge = null;
        GetInsect().IsStunned = true;
    }

    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        UpdateBounceBack(deltaTime);

        stunned_timer -= deltaTime;
        if (stunned_timer < 0.0f)
        {
            GetInsect().IsStunned = false;
            post_stunned_behavior.enabled = true;
        }
    }

    public override void Finish()
    {
        if (make_insect_bouncable)
        {
            GetInsect().tackle_means_bounce = initially_bouncable;
        }
    }
    #endregion

    void InitBounceBack()
    {
        //here we init our interpolator.
        if (GetInsect().TackledIntoEdge != null)
        {
            // Use the closest point on the plane that the tackle hit on
            Vector2 plane_pt = GetInsect().TackledIntoEdge.GetClosestPointAlongPlane( GetInsect().BaseLocation, GetInsect().CurrentGamePlane );
            Vector2 into_plane_dir = (Vector2)GetInsect().TackledIntoEdge.Normal;

            // The target sits off the plane point along the edge normal. For example, with Radius
            // 10 and multiplier 4, it lies 40 units out from the edge.
            Vector2 target_loc = plane_pt + into_plane_dir * GetInsect().Radius * bounceback_radius_multiplier;

            // This is only set up when the insect has a tackled edge; otherwise UpdateBounceBack
            // works with whatever state the interpolator already holds.
            bounceback_interpolator.Setup(GetInsect().BaseLocation, target_loc, bounceback_time, bounceback_interp_type);
        }
    }

    void UpdateBounceBack(float deltaTime)
    {
        bool lastUpdateFinished = bounceback_interpolator.Interpolate(deltaTime);
        // The interpolator drives BaseLocation only while it is still running, so once the bounce
        // finishes the insect stays where it stopped.
        if (!lastUpdateFinished)
        {
            GetInsect().BaseLocation = bounceback_interpolator.GetValue();
        }
    }

    public override void NotifySpiderPush(Vector2 push_dir)
    {
        // Each spider push extends the remaining stun. For example, 1.5 seconds left plus the
        // default 1.0 gives 2.5 seconds before post_stunned_behavior takes over.
        stunned_timer += additional_stun_time_per_bounce;
    }
}
