using UnityEngine;

/// <summary>
/// This is a behavior that will cause the Insect to remain stationary with jitter in a specified location
/// </summary>
public class InsectBehavior_Jitter : InsectBehavior 
{
    #region FIELDS
    public bool face_flight_direction;
    public bool rotate_with_flight_direction;
    public bool use_landing_points_if_available;
    #endregion
    #region BUILT_IN

    protected override void Awake()
    {
        base.Awake();
    }
    #endregion
    #region IENUMBER_IMPLEMENTATIONS
    /// <summary>
    /// Set up the insect's base transform and velocity
    /// </summary>
    public override void Init()
    {
        base.Init();
        GetInsect().TurnOnJitter();
        GetInsect().ResetRotation();
        GetInsect().CurrentGraphEdge = null;

        // A jittering insect that is allowed to use landing points will first attempt to find a landing spot
        // and fly to it (if possible) to start its lifecycle again
        if (use_landing_points_if_available && GetInsect().use_landing_points && GetInsect().MarkupContainer)
        {
            InsectLandingPoint goodPoint = GetInsect().MarkupContainer.FindLandingPoint(GetInsect().Position2, GetInsect().CurrentGamePlane, 150.0f,
                                                                                       useDistanceRange: true,
                                                                                       wander_range_check: GetInsect().ValidWanderZones, checker_type: GetInsect().LandingPointType);
            if (goodPoint != null)
            {
                // OFF TO THE RACES YOU PRETTY THING!
                SetOwnerBehavior(typeof(InsectBehavior_FindLandingSpot));
            }
        }
    }

    /// <summary>
    /// Called every frame this behavior has control of the insect to allow it to update its position
    /// and other properties.  
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        if (face_flight_direction)
        {
            Vector2 transform2d = new Vector2(GetInsect().transform.position.x, GetInsect().transform.position.y);
            Vector2 loc_to_face = transform2d + GetInsect().ActualVelocity * 100.0f;
            GetInsect().OrientToFaceLocation(loc_to_face, 0.0f);
        }
        if (rotate_with_flight_direction)
        {
            Vector2 actual_flight_dir = GetInsect().ActualVelocity.normalized;
            float flight_dir_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, actual_flight_dir);
            if (GetInsect().FacingRight)
            {
                GetInsect().SetRotation(flight_dir_rot);
            }
            else
            {
                GetInsect().SetRotation(flight_dir_rot + 180.0f);
            }
        }
    }

    public override void Finish()
    {
        // Jitter turned on in Init is turned off on exit so the next behaviour starts without it.
        GetInsect().TurnOffJitter();
    }
    #endregion
}
