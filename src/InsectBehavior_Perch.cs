using UnityEngine;

/// <summary>
/// This is a behavior that allows an Insect to snap to whatever point it's currently on and
/// remain there.  It also takes turns performing variants of perch animations to simulate
/// wing movement and general life while it sits there.
/// </summary>
public class InsectBehavior_Perch : InsectBehavior 
{
    #region FIELDS
    // We can perch in a variety of animations
    public AnimInfo[] perch_anim_list;

    int perch_loop_index;
    float perch_loop_timer;
    public float perch_loop_state_time_min = 2.0f;
    public float perch_loop_state_time_max = 3.0f;

    public InsectBehavior leave_perch_behavior;
    float leave_perch_timer;
    public float leave_perch_time_min = 5.0f;
    public float leave_perch_time_max = 10.0f;
    #endregion

    #region

    #endregion
    #region IENUMBER_IMPLEMENTATIONS
    /// <summary>
    /// Uses SnapToPoint to position the insect supported graph edge before setting up the perching
    /// animations
    /// </summary>
    public override void Init()
    {
        base.Init();

        // This insect will start with a random perch behavior from its options
        perch_loop_index = UnityEngine.Random.Range(0, perch_anim_list.Length - 1);
        SetNextPerchLoopAnim();

        // Jitter is removed immediately, not eased, so the snap to the surface below is not
        // offset.
        GetInsect().TurnOffJitterImmediate();

        // used to fail in < 0.09.4 versions for some reason, but now we do a raycast to the surface to make sure
        // it's flush with the surface (and not just snapped to the current graph edge)
        if (GetInsect().CurrentGraphEdge == null)
        {
            // With no edge, this tries to find ground first so the edge check below has a chance
            // of passing.
            GetInsect().FindGroundInDirectionImmediately(GetInsect().GetFindGroundDirection());
        }

        // this is old... i think there are no longer non-landing point insects?
        bool no_landing_point_pos = false;
        if (GetInsect().use_landing_points && GetInsect().CurrentLandingPoint != null)
        {
            GetInsect().PositionOnLandingPoint(GetInsect().CurrentLandingPoint);

            no_landing_point_pos = true;
        }

        // ooh boy this should definitely not exist.  let's at least write warning that'll make it clear this insect should be revisited
        if (!no_landing_point_pos)
        {
            // if no graph, just raycast along the "find ground" direction to the nearest surface and set the angle/position?  

            if (GetInsect().CurrentGraphEdge == null)
            {
                Debug.LogError("An insect is trying to perch but can't seem to find a graph edge.  Investigate its markup settings perhaps?", gameObject);
                return;
            }

            // This probes along the negative edge normal for up to 500 units and snaps onto
            // whatever blocking edge it hits first.
            Vector2 raycastOrigin = GetInsect().Position2;
            Vector2 raycastDir = (Vector2)(-GetInsect().CurrentGraphEdge.Normal);

            TSPlaneEdgeHitInfo hit;
            // 500 is like a big enough maximum surface distance, right...?
            byte cast_result = GetInsect().CurrentGamePlane.LineCheck(out hit, raycastOrigin, raycastOrigin + raycastDir * 500.0f, 0.0f, CollisionType.Blocking);
            if ((cast_result & TSCollision.RESULT_HIT_EDGE) != 0)
            {
                GetInsect().PositionOnGraphEdge(hit);
            }
        }

        if (leave_perch_behavior != null)
        {
            leave_perch_timer = Random.Range(leave_perch_time_min, leave_perch_time_max);
        }
    }

    /// <summary>
    /// Every frame, this function is called to advance the current animation state and
    /// play variants of perching animations
    /// </summary>
    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        perch_loop_timer -= deltaTime;
        if (perch_loop_timer < 0.0f)
        {
            SetNextPerchLoopAnim();
        }

        if (leave_perch_behavior != null)
        {
            leave_perch_timer -= deltaTime;
            if (leave_perch_timer < 0.0f)
            {
                leave_perch_behavior.enabled = true;
                return;
            }
        }

    }
    #endregion

    #region FUNCTIONS

    void SetNextPerchLoopAnim()
    {
        if (perch_anim_list.Length == 0)
        {
            Debug.LogWarning("Perch behavior has no animations in its anim list.", gameObject);
            return;
        }
        // With a single animation the loop timer is never reset, so this is called again every
        // frame once the timer goes negative.
        if (perch_anim_list.Length == 1)
        {
            GetInsect().StartAnim(perch_anim_list[0]);
        }
        else
        {
            perch_loop_timer = Random.Range(perch_loop_state_time_min, perch_loop_state_time_max);
            // Cycles through the list in order, wrapping back to the start.
            perch_loop_index = (perch_loop_index + 1) % perch_anim_list.Length;
            GetInsect().StartAnim(perch_anim_list[perch_loop_index]);
        }
    }
    #endregion
}
