using UnityEngine;

/// <summary>
/// This is a behavior that chooses a point to fly to and then flies to it, landing on the first
/// graph that is encountered along the way.
/// </summary>
public class InsectBehavior_FindLandingSpot : InsectBehavior
{
    #region FIELDS

    enum FindSpotState
    {
        Travelling,
        Landing
    }
    FindSpotState my_state;
    public int num_landing_spot_checks = 5;
    Vector2 landing_destination = Vector2.zero;
    TSGraphEdge dest_graph_edge;

    public float min_preferred_distance = 150.0f; // each insect will have a minimum preferred distance from its current position that it'll try to use when finding
    public float max_flight_distance = 500.0f; // also, those insects that use raycast to find candidate points will have a max radius that they'll try
    public float travel_move_speed = 100.0f;
    float landing_timer;
    public float landing_time_min = 0.5f;
    public float landing_time_max = 0.5f;

    public bool orient_with_flight_direction;
    public bool bank_into_flight_direction;

    // PARAMETERS THAT SUPPORT INTERPOLATION TO THE LANDING POINT
    public bool bInterpolateToLandingPoint;
    SmoothInterpolator2D landing_interpolator = new SmoothInterpolator2D();
    SmoothInterpolator1D landing_rot_interpolator = new SmoothInterpolator1D();
    float landing_interp_time = 0.25f;
    INTERP landing_interp_type = INTERP.Cosine;
    bool bLandingInterpActive = false;
    SmoothInterpolator1D slowdown_anim_interp = new SmoothInterpolator1D();

    [HideInInspector]
    public bool bReturningFromLongDistance;

    bool bHasLandingSpot = false;
    #endregion

    #region BUILT_IN
    public override bool LOD_MustStayActive()
    {
        // Returning from far away keeps the behaviour active under LOD even when the base flag is
        // off.
        return bLODMustStayActive || bReturningFromLongDistance;
    }

    #endregion

    #region IENUMBER_IMPLEMENTATIONS
    /// <summary>
    /// Initializes the state and chosen landing spot of this behavior
    /// </summary>
    public override void Init()
    {
        base.Init();

        GetInsect().TurnOnJitter();

        // find a land destination
        bHasLandingSpot = false;
        landing_destination = FindLandingSpot();

        if (!bHasLandingSpot)
        {
            Debug.LogWarning("WARNING:  InsectBehavior_FindLandingSpot is unable to find ANY landing spot whatsoever... trying to fall back on Jitter behavior.");
            // The method returns at once so the pathfinding setup below never runs toward a zero
            // destination.
            SetOwnerBehavior(typeof(InsectBehavior_Jitter));
            return;
        }

        Pathfinder_Reset();
        Pathfinder_InitData(travel_move_speed, 100.0f, 540.0f);
        Pathfinder_FindPath(landing_destination);

        GetInsect().ResetRotation();
        my_state = FindSpotState.Travelling;
        // The edge is cleared while in flight and only restored on landing, so edge-based logic
        // does not act on the old perch.
        GetInsect().CurrentGraphEdge = null;

        ResetFlight();
    }
    #endregion

    #region HELPERS
    /// <summary>
    /// Finds a landing spot the insect can fly to
    /// 
    /// </summary>
    /// <returns></returns>
    Vector2 FindLandingSpot()
    {
        Vector2 land_destination = Vector2.zero;

        // compute quality values for all candidate points and land on whichever one is best
        if (GetInsect().use_landing_points && GetInsect().MarkupContainer)
        {
            InsectLandingPoint goodPoint = GetInsect().MarkupContainer.FindLandingPoint(GetInsect().Position2, GetInsect().CurrentGamePlane, min_preferred_distance, 
                                                                                       useDistanceRange: true, 
                                                                                       wander_range_check: GetInsect().ValidWanderZones, checker_type: GetInsect().LandingPointType );
            if (goodPoint)
            {
                bHasLandingSpot = true;
                GetInsect().CurrentLandingPoint = goodPoint;
                dest_graph_edge = goodPoint.graph_edge;
                Vector2 pointLocation = goodPoint.transform.position;
                Vector2 line_normal = (Vector2)dest_graph_edge.Normal;

                // position it in the centered over the point, just above the graph edge, based on a ground radius
                land_destination = pointLocation + line_normal * GetInsect().GroundRadius;

                // == RETURN the prime candidate, plz
                return land_destination;
            }
            else
            {
                // we've failed to find a point, so let's make sure to revert away from using landing points
                GetInsect().CurrentLandingPoint = null;
            }
        }

        // find the farthest destination on a graph within range, checking several random directions
        int num_spot_checks_remaining = num_landing_spot_checks;
        // The best distance is kept squared, so it compares directly with the squared hit
        // distances below; starting at zero means any in-range hit beats it.
        float best_sdist_found = 0.0f;
        
        while (num_spot_checks_remaining > 0)
        {
            Vector2 dir = Vector2.up;
            float random_angle = Random.Range(-180.0f, 180.0f);
            dir = TSMath.RotateVector(dir, random_angle);

            TSPlaneEdgeHitInfo hit;
            Vector2 base_loc = GetInsect().Position2;
            Vector2 far_away_pos = base_loc + (dir * 1000.0f);

            // Each probe casts 1000 units out along a random direction. Only a hit on a blocking
            // edge gives a candidate, and a miss still uses up one of the checks.
            byte result = GetInsect().CurrentGamePlane.LineCheck(out hit, GetInsect().Position2, far_away_pos, 0.0f, CollisionType.Blocking);
            if ((result & TSCollision.RESULT_HIT_EDGE) != 0)
            {
                // Squared distance avoids a square root; it is checked against max_flight_distance
                // squared. For example, a 500 limit becomes 250000.
                float distance = (hit.point - base_loc).sqrMagnitude;
                if (distance > (max_flight_distance * max_flight_distance))
                {
                    // slow algorithm of removing too-distances is slow, but fine
                    num_spot_checks_remaining--;
                    continue;
                }

                // The farthest in-range hit wins, so the insect prefers long flights. Each sample
                // overwrites the destination and edge only when it beats the best so far.
                if (distance > best_sdist_found)
                {
                    best_sdist_found = distance;
                    // The point is pushed off the surface by the ground radius along the edge
                    // normal, so the insect lands beside the edge and not inside it.
                    land_destination = hit.point + (hit.edgeNormal * GetInsect().GroundRadius);
                    dest_graph_edge = hit.edge;
                    bHasLandingSpot = true;
                }
            }

            num_spot_checks_remaining--;
        }
        // If no probe hit within range, this returns Vector2.zero and bHasLandingSpot stays false.
        // Init checks that flag and not the returned vector.
        return land_destination;        
    }
    #endregion

    #region VIRTUAL
    /// <summary>
    /// Act according to the current state of this behavior
    /// </summary>
    /// <param name="deltaTime"></param>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        // see Init for how this insect is targeting a point and travelling to it
        switch (my_state)
        {
            case FindSpotState.Travelling:
                // update flight, keep going until hit the target or a graph edge "TargetActive" 
                if (Pathfinder_FollowPath(deltaTime))
                {
                    GetInsect().TurnOffJitter();
                    
                    // The landing duration is fixed here. The animation loop rate eases linearly
                    // from 1 to 0.5 over that same time.
                    landing_timer = Random.Range(landing_time_min, landing_time_max);
                    slowdown_anim_interp.Setup(1.0f, 0.5f, landing_timer, INTERP.Linear);

                    if (bInterpolateToLandingPoint)
                    {
                        GetInsect().CurrentGraphEdge = dest_graph_edge;
                        // figure out the start/end points and interpolate between them, facing landing rotation as well
                        float destination_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.up, (Vector2)GetInsect().CurrentGraphEdge.Normal);
                        landing_interpolator.Setup(GetInsect().BaseLocation, landing_destination, landing_interp_time, landing_interp_type);
                        landing_rot_interpolator.Setup(GetInsect().GetRotation(), destination_rot, landing_interp_time, landing_interp_type);
                        bLandingInterpActive = true;
                    }
                    
                    my_state = FindSpotState.Landing;
                }
                if (orient_with_flight_direction)
                {
                    GetInsect().OrientToFaceLocation(GetInsect().Position2 + GetInsect().ActualVelocity, 0.0f);
                }
                
                if (bank_into_flight_direction)
                {
                    GetInsect().UpdateBankIntoTurns(deltaTime);
                }

                break;
            case FindSpotState.Landing:
                
                if (bInterpolateToLandingPoint && bLandingInterpActive)
                {
                    bool bIsAtTarget = landing_interpolator.Interpolate(deltaTime);
                    Vector2 v = landing_interpolator.GetValue();
                    GetInsect().BaseLocation = v;

                    landing_rot_interpolator.Interpolate(deltaTime);
                    float rot_value = landing_rot_interpolator.GetValue();
                    GetInsect().SetRotation(rot_value);

                    if (bIsAtTarget)
                    {
                        bLandingInterpActive = false;
                    }
                }

                // slow down fly loop over time.  could use something else obviously:
                slowdown_anim_interp.Interpolate(deltaTime);
                float rate_scalar = slowdown_anim_interp.GetValue();
                GetInsect().SetCurrentAnimRateScalar(rate_scalar);

                // When landing without interpolation, banking still runs because nothing else sets
                // the rotation during this state.
                if (!bInterpolateToLandingPoint && bank_into_flight_direction)
                {
                    GetInsect().UpdateBankIntoTurns(deltaTime);
                }

                landing_timer -= deltaTime;
                if (landing_timer < 0.0f)
                {
                    // The destination edge is set again before handing over, because Perch uses
                    // CurrentGraphEdge when there is no landing point.
                    GetInsect().CurrentGraphEdge = dest_graph_edge;                    
                    SetOwnerBehavior(typeof(InsectBehavior_Perch));
                }
                break;
        }

    }

    public override bool CanBeKnockedDown()
    {
        return true;
    }

    public override void Finish()
    {
        // The long-distance return flag lasts only one run of this behaviour.
        bReturningFromLongDistance = false;
    }

    #endregion
}
