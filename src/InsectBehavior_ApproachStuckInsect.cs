/*
 * Polls about once a second for an edible insect stuck in a web that is within range and in clear
 * line of sight, and returns true from ShouldActivate when one is found. Once running, the insect
 * plays a notice animation for time_to_notice seconds, then accelerates toward the stuck insect
 * through FlyToPoint, then coasts on in its last flight direction for one second before enabling
 * cancel_approach_behavior. Finish sets the state to Idle and delays the next poll by five
 * seconds. The previous target is skipped when choosing a new one, and it is only forgotten 20
 * seconds after the last Finish.
 */
using UnityEngine;
using System.Collections.Generic;

// if it finds a caught insect, this behavior will trigger and take it towards it
public class InsectBehavior_ApproachStuckInsect : InsectBehavior {
	
	/// <summary>
	/// Init always starts at NoticeStuckInsect, and only Finish sets Idle.
	/// </summary>
	private enum ApproachState {
		Idle,
		NoticeStuckInsect,
		ApproachStuckInsect,
		ContinueAfterApproach,
	}
	
	private Insect attract_to_insect;
	public InsectBehavior cancel_approach_behavior;
	
	public float attract_max_distance = 250f;
	public float time_to_notice = 1f;
	public AnimInfo notice_anim;
	public float approach_acceleration = 500f;
	public float approach_max_speed = 150f;
	public float rotation_deg_per_second = 1080f;
	public AnimInfo fly_anim;
	
	/// <summary>
	/// This is passed straight to FlyToPoint as near_enough_dist, with no insect radius added.
	/// </summary>
	private float close_enough_dist = 10f;
	private float time_between_checks = 1f;
	
	private ApproachState approach_state;
	private float notice_timer;
	private float current_speed;
	private float check_insects_timer;
	
	private Vector2 continue_dir = Vector2.zero;
	private float continue_timer;

	private float last_exit_time;

	void Start()
	{
		// The first poll comes after a random 0 to 1 seconds.
		check_insects_timer = Random.Range( 0f, 1f );
	}
	
	public override void Init()
	{
		base.Init();
		
		GetInsect().TurnOffJitter();
		GetInsect().CurrentGraphEdge = null;	// need to get out from the touch of scripted placement
		
		ResetFlight();
		
		current_speed = 0f;
		// Counts down while in NoticeStuckInsect.
		notice_timer = time_to_notice;
		approach_state = ApproachState.NoticeStuckInsect;

		GetInsect().StartAnim(notice_anim);
		
		// start facing stuck insect
		if (attract_to_insect != null)
			GetInsect().OrientToFaceLocation(attract_to_insect.Position2, 0f);
	}
	
	public override void Finish()
	{
		approach_state = ApproachState.Idle;
		check_insects_timer = 5f;

		last_exit_time = Time.time;
	}
	
	public override void UpdateBehavior( float deltaTime )
	{
		base.UpdateBehavior(deltaTime);
		
		// The target can become null here, so the behavior hands off to cancel_approach_behavior
		// instead of flying.
		if (attract_to_insect == null)  // insect might have been eaten...
		{
			cancel_approach_behavior.enabled = true;
			return;
		}
		
		switch( approach_state ) {
			
			case ApproachState.NoticeStuckInsect:
				
				notice_timer -= deltaTime;
				// The test is strictly below zero. With time_to_notice 1 and 0.3 s frames, the
				// timer goes 0.7, 0.4, 0.1, -0.2, so flight starts on the fourth frame.
				if( notice_timer < 0f ) {
					approach_state = ApproachState.ApproachStuckInsect;
					GetInsect().StartAnim(fly_anim);
				}
				
				break;
			
			case ApproachState.ApproachStuckInsect:
				
				// With acceleration 500 and max 150, the speed hits the cap after 0.3 s of
				// approach.
				current_speed = current_speed + deltaTime * approach_acceleration;
				current_speed = Mathf.Min(approach_max_speed, current_speed);
				
				// FlyToPoint also returns true once the direction to the target turns more than 90
				// degrees from the direction it captured at the start, so overshooting still ends
				// the approach.
				if (FlyToPoint(deltaTime, attract_to_insect.Position2, current_speed, rotation_deg_per_second, close_enough_dist, false))
				{
					// If the fly direction is zero, the continue_dir seeded in ShouldActivate is
					// kept.
					if (!TSMath.IsNearlyZero(m_CurrentFlyDirection))
						continue_dir = m_CurrentFlyDirection;
					continue_timer = 1f;
					approach_state = ApproachState.ContinueAfterApproach;
				}
				
				break;
			
			case ApproachState.ContinueAfterApproach:
			
				current_speed = current_speed + deltaTime * approach_acceleration;
				current_speed = Mathf.Min(approach_max_speed, current_speed);
				continue_timer -= deltaTime;
			
				if (continue_timer < 0f)
				{
					cancel_approach_behavior.enabled = true;
				}
				else
				{
					GetInsect().BaseLocation = GetInsect().BaseLocation + continue_dir * (current_speed * deltaTime);
				}
			break;
		}	
	}
	
	public override bool ShouldActivate()
	{
		// Subtracting one interval and adding the leftover keeps polls about time_between_checks
		// apart.
		check_insects_timer -= Time.deltaTime;
		if (check_insects_timer > 0f)
			return false;

		check_insects_timer += time_between_checks;
		
		if (attract_to_insect != null)
		{
			// should we check that the insect that is being attracted to is still around?
			if (Time.time - last_exit_time > 20)  // might not be there anymore, but don't want to thrash
				attract_to_insect = null;
		}
		
		List<Insect> insects_to_check = GameEngine.Singleton.CurrentLevelData.GetAllEdibleInsects();
		Insect closest_insect = null;
		float dist_to_closest = float.PositiveInfinity;
		for (int i = 0; i < insects_to_check.Count; ++i)
		{
			Insect cur_insect = insects_to_check[i];
			// The current target is excluded, so any new activation must pick a different insect.
			if (cur_insect == attract_to_insect)
				continue;
			
			if (cur_insect.CurrentSpiderWeb != null)
			{
				float sqr_dist = (GetInsect().Position2 - cur_insect.Position2).sqrMagnitude;
				// dist_to_closest holds a squared distance, so both tests compare squares.
				if (sqr_dist < (attract_max_distance * attract_max_distance) && sqr_dist < dist_to_closest)
				{
					TSPlaneEdgeHitInfo hitInfo;
					byte intersect_test = GetGamePlane().LineCheck(out hitInfo, GetInsect().Position2, cur_insect.Position2, 0.0f, CollisionType.Blocking);
					// A candidate is only accepted when LineCheck returns zero.
					if (intersect_test == 0)
					{
						dist_to_closest = sqr_dist;
						closest_insect = cur_insect;
					}
				}
			}
			
			
		}
		
		if (closest_insect != null)
		{
			attract_to_insect = closest_insect;
			// This is the fallback coast direction if flight ends with a zero direction.
			continue_dir = (attract_to_insect.Position2 - GetInsect().Position2).normalized;
			return true;
		}
		
		return false;
	}

}
