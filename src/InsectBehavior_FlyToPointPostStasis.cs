using UnityEngine;

/// <summary>
/// This is a behavior that will cause the Insect to fly to a point on the level with its normal flight rules
/// (same as path flight, random flight) and then hand control of the Insect back to its default pending behavior
/// </summary>
public class InsectBehavior_FlyToPointPostStasis : InsectBehavior 
{
	#region FIELDS

    [HideInInspector]
    public Vector2 flight_destination = Vector2.zero;

    public bool orient_with_flight_direction;
    public bool bank_into_flight_direction;

    public float travel_move_speed = 100.0f;
    public float travel_acceleration = 100.0f;
    public float travel_rot_speed = 540.0f;
    public bool use_jitter = true;
    public InsectBehavior next_behavior;
    #endregion

    #region BUILT_IN
    
    #endregion

    #region FUNCTIONS

    public bool HasValidDestination()
    {
        // A destination at exactly the world origin, or near it, counts as unset.
        return !TSMath.IsNearlyZero(flight_destination);        
    }

    public void SetDestination(Transform dest)
    {
        flight_destination = dest.position;
    }

    #endregion
    #region EVENTS_AND_OVERRIDES
    /// <summary>
    /// Initialize the data for this behavior, which chooses a random point on the level
    /// and then flies to it
    /// </summary>
    public override void Init()
    {
        base.Init();

        // If the insect is stasised while a post break out flight override is set, make the
        // break out behavior use this as its next after breaking out
        InsectBehavior_Trapped insectBehavior_Trapped = GetInsect().GetBehaviorOfType(typeof(InsectBehavior_Trapped)) as InsectBehavior_Trapped;
        if (insectBehavior_Trapped != null)
        {
            insectBehavior_Trapped.override_post_break_out_behavior = this;
        }

        if (use_jitter)
        {
            GetInsect().TurnOnJitter();
        }
        else
        {
            GetInsect().TurnOffJitter();
        }

        Pathfinder_Reset();
        Pathfinder_InitData(travel_move_speed, travel_acceleration, travel_rot_speed);
        Pathfinder_FindPath(flight_destination);
        // The home location moves to the destination, so behaviours that measure distance from
        // home treat this point as the new home.
        GetInsect().HomeLocation = flight_destination;
        GetInsect().ResetRotation();

        GetInsect().CurrentGraphEdge = null;

        ResetFlight();
    }

    /// <summary>
    /// Called every frame when this behavior is active
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        if (Pathfinder_FollowPath(deltaTime))
        {
            GetInsect().TurnOffJitter();

            // Clear the post breakout flight override that might have been set since we're going to behave normally
            // after this now
            InsectBehavior_Trapped insectBehavior_Trapped = GetInsect().GetBehaviorOfType(typeof(InsectBehavior_Trapped)) as InsectBehavior_Trapped;
            if (insectBehavior_Trapped != null)
            {
                insectBehavior_Trapped.override_post_break_out_behavior = null;
            }

            // Enabling the next behaviour is what hands over control. With none set, the insect
            // falls back to its default.
            if (next_behavior != null)
            {
                next_behavior.enabled = true;
            }
            else
            {
                GetInsect().ReturnToDefaultBehavior();
            }
            return;
        }

        if (orient_with_flight_direction)
        {
            GetInsect().OrientToFaceLocation(GetInsect().Position2 + GetInsect().ActualVelocity, 0.0f);
        }

        if (bank_into_flight_direction)
        {
            GetInsect().UpdateBankIntoTurns(deltaTime);
        }
    }
    #endregion
}
