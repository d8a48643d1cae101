/*
 * Drives one insect's lunge at a spider as a four-phase state machine. ShouldActivate picks a
 * spider that is within range, inside a forward cone and optionally in line of sight. Init then
 * enters PRE_ATTACK, and UpdateBehavior advances PRE_ATTACK, ATTACKING, POST_ATTACK and RETURNING
 * each frame. SetPhase does the one-time entry work of each phase (audio, animation, timers,
 * vulnerability, feedback objects), while UpdateBehavior does the per-frame work and decides when
 * to move on. The lunge either follows an interpolator to a computed destination or accelerates
 * along a fixed direction. NotifyDamagedSpider sets the flag that sends a successful insect
 * straight back to its recorded start, and Finish stamps the cooldown and resets the phase so the
 * next Init starts cleanly.
 */
using System;
using UnityEngine;

public class InsectBehavior_Attack : InsectBehavior
{
    public AnimInfo pre_attack_anim_info;
    public AnimInfo attack_anim_info;
    public AnimInfo post_attack_anim_info;
    public AnimInfo return_anim_info;

    public AudioGroup pre_attack_audio;
    public AudioGroup attack_audio;
    public AudioGroup post_attack_audio;

    public GameObject pre_attack_feedback;
    public GameObject vulnerable_feedback;

    public bool face_target_pre_attack = true;
    public bool orient_with_target_pre_attack = false;
    public bool return_to_start_post_attack = true;
    public bool keep_moving_after_wall_hit = false;
    /// <summary>
    /// Caps how long the non-interpolated lunge lasts; it is rolled in Init and counted down only
    /// during the ATTACKING phase.
    /// </summary>
    float attack_timer;

    public bool bUseAttackInterpolator = false;

    public bool orient_with_dest_post_attack = false;
    public bool should_jitter_after_miss = false;

    public bool bCheckLineOfSightBeforeAttack = false;

    /// <summary>
    /// Captured on entering PRE_ATTACK; the RETURNING phase flies back to this point.
    /// </summary>
    Vector2 original_location = Vector2.zero;

    public InsectBehavior post_attack_behavior = null;

    /// <summary>
    /// Assigned only when ShouldActivate returns true, and read every update without a null check,
    /// so the behavior must be started through a successful ShouldActivate.
    /// </summary>
    Spider spider_to_attack;

	public float pre_attack_time_min = 0.75f;
	public float pre_attack_time_max = 1.25f;
	public float attack_time_min = 0.66f;
	public float attack_time_max = 0.66f;
	public float post_attack_timer_min = 2f;
	public float post_attack_timer_max = 3f;

	public float attack_spider_distance = 100f;
	public float attack_spider_cone_angle = 60f; // degrees away from forward insect base direction
	public float attack_move_max_distance = 120f; // move continuously until you hit a wall, to max of this distance

	public float attack_acceleration = 250f;
	public float attack_deceleration = -200f;
	public float attack_max_speed = 350f;

	float pre_attack_timer;
	float post_attack_timer = 0f; // wait this amount of time before returning to original location after attack
	float current_move_speed;

    public INTERP attack_interp_type = INTERP.Deceleration;
    SmoothInterpolator2D attack_move_interpolator = new SmoothInterpolator2D();

    /// <summary>
    /// Set by NotifyDamagedSpider during the lunge and cleared on entering PRE_ATTACK and
    /// ATTACKING; a set flag sends the insect to RETURNING instead of POST_ATTACK.
    /// </summary>
    bool m_bDamagedSpider = false;

	public float rot_degrees_per_second = 360f;

	public bool only_vulnerable_post_attack = true;
	public bool no_damage_to_spider_post_attack = true;
    public bool face_dest_post_attack = true;

	/// <summary>
	/// Seconds a spider must have spent on its current game plane before ShouldActivate can pick it
	/// as a target.
	/// </summary>
	float ignore_spider_time_new_game_plane = 5f;

	Vector2 attack_direction = Vector2.zero;
	Vector2 attack_destination = Vector2.zero;

	enum AttackPhase
	{
		UNDEFINED,
		PRE_ATTACK,
		ATTACKING,
		POST_ATTACK,
		RETURNING
	}

	AttackPhase attack_phase = AttackPhase.UNDEFINED;

    CameraManager m_CameraManager;

    /// <summary>
    /// Time.time stamped by Finish; ShouldActivate refuses to activate until time_between_attacks
    /// seconds have passed since then. Because it starts at 0, the first attack also waits until
    /// time_between_attacks seconds into play.
    /// </summary>
    float last_attack_finished = 0f;
    public float time_between_attacks;

	public override void Init()
	{
		base.Init ();
		// Finish resets attack_phase to UNDEFINED, so the same-phase guard in SetPhase does not
		// skip this entry.
		SetPhase (AttackPhase.PRE_ATTACK);
		attack_timer = UnityEngine.Random.Range(attack_time_min, attack_time_max);
        // Turned back on for every attack, because entering POST_ATTACK may have switched it off.
        CanDamageSpider = true;
		if (pre_attack_feedback != null)
		{
			pre_attack_feedback.SetActive (true);
			var shadows = pre_attack_feedback.GetComponentInChildren<MakeDropShadow> ();
			if (shadows != null)
			{
				shadows.TryUpdateShadowTextMesh (true);
			}
		}

        // Cached here, so until the first Init runs, ShouldActivate sees null and skips its
        // cinematic check.
        m_CameraManager = Camera.main.GetComponent<CameraManager>();
	}
	
	public override void Finish()
	{
        last_attack_finished = Time.time;
        attack_phase = AttackPhase.UNDEFINED;
		// Rebases the insect's base location to wherever the attack left it.
		GetInsect ().BaseLocation = GetInsect().Position2;
		if (only_vulnerable_post_attack)
		{
			GetInsect ().SetVulnerability (false);
		}

		if (pre_attack_feedback && pre_attack_feedback.activeSelf)
		{
			pre_attack_feedback.SendMessage ("Dismiss", SendMessageOptions.DontRequireReceiver);

		}
		if (vulnerable_feedback && vulnerable_feedback.activeSelf)
		{
			vulnerable_feedback.SendMessage ("Dismiss", SendMessageOptions.DontRequireReceiver);

		}
	}

	public override void UpdateBehavior(float deltaTime)
	{
		base.UpdateBehavior (deltaTime);

        // While the target is hidden or a cinematic plays, the whole update is skipped, which
        // freezes every phase timer and all movement.
        if (!spider_to_attack.IsVisible)
        {
            return;
        }

        if ((m_CameraManager != null) && m_CameraManager.IsPlayingCinematic())
        {
            return;
        }

		switch(attack_phase)
		{
		case AttackPhase.PRE_ATTACK:
                if (face_target_pre_attack)
                {
                    RotateTowardsSpider(deltaTime);
                }
                if (orient_with_target_pre_attack)
                {
                    GetInsect().OrientToFaceLocation(spider_to_attack.Position2, 0f);
                }
			pre_attack_timer -= deltaTime;
			if (pre_attack_timer < 0f)
			{
				SetPhase(AttackPhase.ATTACKING);
			}
			break;

		case AttackPhase.ATTACKING:
            if (bUseAttackInterpolator)
            {
                // Interpolated lunge: the position comes straight from the interpolator, and the
                // phase ends only when it reports completion. A hit then skips POST_ATTACK and
                // returns at once.
                bool bFinished = attack_move_interpolator.Interpolate(deltaTime);
                GetInsect().BaseLocation = attack_move_interpolator.GetValue();

                if (bFinished)
                {
                    if (m_bDamagedSpider)
                    {
                        SetPhase(AttackPhase.RETURNING);
                    }
                    else
                    {
                        SetPhase(AttackPhase.POST_ATTACK);
                    }
                }
            }
            else
            {
                UpdateMoveSpeed(deltaTime, true);

                // Moves along the direction fixed when ATTACKING began, so a target that moves
                // afterwards is not followed.
                bool hit_solid = GetInsect().ApplyVerifiedMove(deltaTime, attack_direction, current_move_speed, false);

                attack_timer -= deltaTime;

                // Parses as (!keep_moving_after_wall_hit && !hit_solid) || attack_timer < 0.
                // Either case leads to POST_ATTACK even if the spider was damaged in the same
                // frame; only otherwise does a hit return straight away. With
                // keep_moving_after_wall_hit true, only the timer or a hit ends the lunge.
                if (!keep_moving_after_wall_hit && !hit_solid || attack_timer < 0f)
                {
                    SetPhase(AttackPhase.POST_ATTACK);
                }
                else if (m_bDamagedSpider)
                {
                    SetPhase(AttackPhase.RETURNING);
                }
            }
			break;

		case AttackPhase.POST_ATTACK:
			// Applies attack_deceleration to the speed that was zeroed on entering this phase.
			UpdateMoveSpeed(deltaTime, false);
			if (should_jitter_after_miss)
			{
				// Called on every frame of the phase while the flag is set.
				GetInsect ().TurnOnJitter ();
			}
			
            post_attack_timer -= deltaTime;
            if (post_attack_timer < 0f)
            {
                if (vulnerable_feedback && vulnerable_feedback.activeSelf)
                {
                    vulnerable_feedback.SendMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
                }
                if (return_to_start_post_attack)
                {
                    SetPhase(AttackPhase.RETURNING);
                }
                else
                {
                    if (post_attack_behavior != null)
                    {
                        post_attack_behavior.enabled = true;
                    }
                    else
                    {
                        GetInsect().ReturnToDefaultBehavior();
                    }
                    // Returns right after handing off, so none of this behavior's phase logic runs
                    // again this frame.
                    return;
                }
            }
			break;
		case AttackPhase.RETURNING:
			UpdateMoveSpeed(deltaTime, true);
			// A true result from FlyToPoint means the start point was reached; control then passes
			// to post_attack_behavior, or to the insect's default behavior when none is set.
			if (FlyToPoint(deltaTime, original_location, current_move_speed, rot_degrees_per_second, 10f, false))
			{
                // attack completed
                if (post_attack_behavior != null)
                {
                    post_attack_behavior.enabled = true;
                }
                else
                {
                    GetInsect().ReturnToDefaultBehavior();
                }
                return;
			}
            else
            {
                if (face_dest_post_attack)
                {
                    // Faces the actual velocity rather than the destination. A near-zero velocity
                    // is skipped because it cannot be normalized, which leaves the rotation
                    // unchanged; a velocity along +x gives an angle of 0 degrees.
                    Vector2 return_dir = GetInsect().ActualVelocity;
                    if (!TSMath.IsNearlyZero(return_dir))
                    {
                        return_dir.Normalize();
                        float angle_deg = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, return_dir);
                        GetInsect().SetRotation(angle_deg);
                    }
                }
                if (orient_with_dest_post_attack)
                {
                    GetInsect().OrientToFaceLocation(original_location, 0f);
                }
			}
			break;
		}
	}

	void SetPhase(AttackPhase phase)
	{
		// Entry work runs only on a real change of phase, so a repeated request for the current
		// phase does not replay audio or reroll timers.
		if (phase == attack_phase)
		{
			return;
		}

		attack_phase = phase;
		switch(attack_phase)
		{
		case AttackPhase.PRE_ATTACK:
			pre_attack_audio.Play (GetAudioSource());
			// Falls back to the main attack animation when no pre-attack animation is configured.
			if (pre_attack_anim_info.HasData())
			{
				GetInsect().StartAnim (pre_attack_anim_info);
			}
			else
			{
				GetInsect().StartAnim (attack_anim_info);
			}
			pre_attack_timer = UnityEngine.Random.Range (pre_attack_time_min, pre_attack_time_max);

			// Recorded at the start of each attack; RETURNING later flies back to this point.
			original_location = GetInsect().Position2;
			current_move_speed = 0f;
            m_bDamagedSpider = false;
			
			break;
		case AttackPhase.ATTACKING:
			if (pre_attack_feedback && pre_attack_feedback.activeSelf)
			{
                pre_attack_feedback.SendMessage ("Dismiss", SendMessageOptions.DontRequireReceiver);
			}

            m_bDamagedSpider = false;

			attack_audio.Play (GetAudioSource());
			GetInsect().StartAnim (attack_anim_info);

			// The direction is computed once here and is not updated for the rest of the lunge.
			attack_direction = spider_to_attack.Position2 - GetInsect().Position2;
			attack_direction.Normalize();

            Vector2 normal;
            // The return value of IsClearPath is ignored; only its out value attack_destination is
            // used, and only by the interpolator branch below.
            IsClearPath(GetInsect().Position2, attack_direction, attack_move_max_distance, GetInsect().Radius, out attack_destination, out normal);
            ResetFlight();

            if (bUseAttackInterpolator)
            {
                Vector2 start_pt = GetInsect().Position2;
                float dist = (start_pt - attack_destination).magnitude;
                // The duration comes from covering the distance at attack_max_speed: a 120-unit
                // path at 350 takes about 0.34 seconds, and attack_interp_type shapes the motion
                // within that time.
                float time = dist / attack_max_speed;
                attack_move_interpolator.Setup(GetInsect().Position2, attack_destination, time, attack_interp_type, 0f);
            }
			
			break;
		case AttackPhase.POST_ATTACK:
			post_attack_audio.Play (GetAudioSource());
			GetInsect().StartAnim (post_attack_anim_info);

			current_move_speed = 0f;

			if (no_damage_to_spider_post_attack)
			{
                // Stays off until the next Init sets it back to true.
                CanDamageSpider = false;
			}

			if (only_vulnerable_post_attack)
			{
				// Opens the vulnerable window, which RETURNING or Finish closes again.
				GetInsect ().SetVulnerability (true);
				if (vulnerable_feedback != null)
				{
					vulnerable_feedback.SetActive (true);
					var shadows = vulnerable_feedback.GetComponentInChildren<MakeDropShadow> ();
					if (shadows != null)
					{
						shadows.TryUpdateShadowTextMesh (true);
					}
				}
			}

			// This random wait is counted down in UpdateBehavior before the insect returns or
			// hands off.
			post_attack_timer = UnityEngine.Random.Range (post_attack_timer_min, post_attack_timer_max);
            break;
		
		case AttackPhase.RETURNING:
			GetInsect().StartAnim (return_anim_info);

			if (only_vulnerable_post_attack)
			{
				// Closes the vulnerability window opened on entering POST_ATTACK.
				GetInsect ().SetVulnerability (false);
			}

			ResetFlight ();

			break;
		}
	}

	void UpdateMoveSpeed(float deltaTime, bool bAccelerate)
	{
		if (!bAccelerate)
		{
			// Both branches use the same CalculateMoveSpeed call and differ only in the rate
			// passed; attack_deceleration defaults to a negative rate.
			current_move_speed = CalculateMoveSpeed(deltaTime, current_move_speed, attack_deceleration, attack_max_speed);
		}
		else
		{
		 	current_move_speed = CalculateMoveSpeed(deltaTime, current_move_speed, attack_acceleration, attack_max_speed);
		}
	}

	void ApplyMove(float deltaTime)
	{
	}

    public void RotateTowardsSpider(float deltaTime)
    {
        Vector2 spider_pos = spider_to_attack.Position2;
        Vector2 spider_dir = spider_pos - GetInsect().Position2;
        // A near-zero offset, meaning the insect sits on the spider, is skipped because it cannot
        // be normalized.
        if (!TSMath.IsNearlyZero(spider_dir))
        {
            spider_dir.Normalize();
            GetInsect().SetRotationByDirection(spider_dir);
        }
    }

	public override bool ShouldActivate()
	{
        // The cheap gates run first: whether the insect can attack, whether a cinematic is
        // playing, then the cooldown since the last Finish.
        if (!GetInsect().CanAttack)
        {
            return false;
        }

        if ((m_CameraManager != null) && m_CameraManager.IsPlayingCinematic())
        {
            return false;
        }

        float since_last_attack = Time.time - last_attack_finished;
        if (since_last_attack < time_between_attacks)
        {
            return false;
        }

        for (int i = 0; i < GameEngine.Singleton.CurrentLevelData.AllSpiders.Count; ++i)
        {
            Spider spider = GameEngine.Singleton.CurrentLevelData.AllSpiders[i];

            // if the spider has just beamed to this plane, give it a little bit so that the player can react before getting attacked
            float spider_time_on_plane = spider.GetTimeOnCurrentGamePlane();
            if (spider_time_on_plane < ignore_spider_time_new_game_plane)
            {
                continue;
            }

            // check if in distance
            float dist_squared = (spider.Position2 - GetInsect().Position2).sqrMagnitude;
            // Compares squared distances, so no square root is needed; the default range of 100 is
            // compared against 10000.
            if (dist_squared < attack_spider_distance * attack_spider_distance)
            {
                // check if in cone
                Vector2 spider_dir = spider.Position2 - GetInsect().Position2;
                // Forward is the insect's rotation plus 180 degrees. The cone spans
                // attack_spider_cone_angle on each side of that direction, which is 120 degrees
                // wide at the default of 60.
                Vector2 forward_dir = TSMath.DegreesToVector(GetInsect().GetRotation() + 180f);
                spider_dir.Normalize();

                float angle = TSMath.GetUnsignedAngleBetween(spider_dir, forward_dir) * Mathf.Rad2Deg;
                if (angle < attack_spider_cone_angle)
                {
                    // do a line check from the insect to the spider to make sure there's a clear path
                    if (bCheckLineOfSightBeforeAttack)
                    {
                        Vector2 start_pt = GetInsect().Position2;
                        Vector2 end_pt = spider.Position2;
                        TSPlaneEdgeHitInfo hit_info;
                        byte result = GetGamePlane().LineCheck(out hit_info, start_pt, end_pt, 0f, CollisionType.Blocking);
                        // Any Solid bit in the line check result means a blocking surface lies
                        // between the insect and the spider. Activation is then refused outright
                        // rather than trying the next spider.
                        if ((result & (byte)HitCode.Solid) != 0)
                        {
                            return false;
                        }
                    }
                    
                    spider_to_attack = spider;
                    return true;
                }
                else
                {
                    // The first spider found inside the range decides the result: one outside the
                    // cone returns false without checking the remaining spiders.
                    return false;
                }
            }
        }
		return false;
	}

	public void OnDrawGizmosSelected()
	{
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
        {
            // if we shouldn't render this insect, exit...
            return;
        }

		// Draws only in edit mode. It draws two cone edges of length attack_spider_distance at
		// plus and minus the cone angle from the transform's z rotation, joined by a closing line.
		if (!Application.isPlaying)
		{
			Gizmos.color = Color.gray;
			Vector2 base_pt = new Vector2 (transform.position.x, transform.position.y);
			Vector2 forward_dir = TSMath.DegreesToVector(transform.rotation.eulerAngles.z);
			Vector2 unit_1 = TSMath.RotateVector (forward_dir, -attack_spider_cone_angle);
			Vector2 unit_2 = TSMath.RotateVector (forward_dir, attack_spider_cone_angle);

			Gizmos.DrawLine (base_pt, base_pt + unit_1 * attack_spider_distance);
			Gizmos.DrawLine (base_pt, base_pt + unit_2 * attack_spider_distance);
			Gizmos.DrawLine (base_pt + unit_1 * attack_spider_distance, base_pt + unit_2 * attack_spider_distance);
		}
	}

    public override void NotifyDamagedSpider()
    {
        // Read during ATTACKING to choose RETURNING over POST_ATTACK.
        m_bDamagedSpider = true;
    }
}
