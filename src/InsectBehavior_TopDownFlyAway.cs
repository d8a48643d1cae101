/*
 * Makes a resting insect take off, fly to one of the placed Destinations and land, then enables
 * post_flight_behavior. Init enters TAKING_OFF, where z_interpolator moves ZOffset to
 * in_flight_z_offset; FLYING heads for a destination picked once on entering that state; LANDING
 * eases ZOffset back to DefaultZOffset; DONE hands over. Finish resets the state and stamps
 * last_landing_time, which a spider touch checks against time_before_fly_again before enabling the
 * behavior again.
 */
using UnityEngine;
using TigerForge;
using System;


public class InsectBehavior_TopDownFlyAway : InsectBehavior
{
	private enum FlyState {
		UNDEFINED,
		TAKING_OFF,
		FLYING,
		LANDING,
		DONE
	};


	public InsectBehavior post_flight_behavior;


	// members
	private FlyState fly_state = FlyState.UNDEFINED;
	
	private Vector2 flight_destination = Vector2.zero;

	/// <summary>
	/// Shared by takeoff and landing; landing starts from the interpolator's current value, so the
	/// descent begins wherever the climb left ZOffset.
	/// </summary>
	SmoothInterpolator1D z_interpolator = new SmoothInterpolator1D();



	public bool activate_on_spider_touch = true;

	public Transform[] Destinations;

	int last_num_dests;

	
	public float takeoff_interp_time = 0.5f;
	public float landing_interp_time = 0.5f;

	public float fly_speed = 200f;
	public float rot_per_second = 360f;
	
	public float in_flight_z_offset = -50f;
	
	public float min_desired_distance = 250f;			// don't fly somewhere that's too close

	public bool rotate_with_flight_direction = true;	// e.g. lightning bugs, but not moths

	public float time_before_fly_again = 5f;			// wait x seconds before flying when our flight completes

	/// <summary>
	/// Starts far in the past so the first touch passes the cooldown: at Time.time 0, 0 - (-100) =
	/// 100 exceeds the default 5 seconds.
	/// </summary>
	float last_landing_time = -100f;



	void OnValidate()
	{
		if (Destinations == null)
			return;

		if (Application.isPlaying)
			return;

		Vector3 offset = new Vector3(75f, 0f);

		for (int i = 0; i < Destinations.Length; i++)
		{
			if (Destinations[i] == null)
				continue;


			// Only destinations left at the origin, or entries appended since the last validation,
			// are moved; already placed ones keep their positions.
			if (TSMath.IsNearlyZero(Destinations[i].position) ||
			    (last_num_dests > 0 && Destinations.Length != last_num_dests && i >= last_num_dests))
			{
				// Places entry i 75 units right of this object and 75*i units up, so index 2 lands
				// at offset (75, 150).
				Destinations[i].position = transform.position + new Vector3(75f, offset.x * i);
			}
		}

		last_num_dests = Destinations.Length;
	}



	// INIT
	public override void Init() 
	{
		base.Init();
		// Finish sets the state to UNDEFINED, which lets this transition run again, because
		// SetFlyState ignores a request for the current state.
		SetFlyState(FlyState.TAKING_OFF);
	}

	public override void Finish() 
	{
		SetFlyState(FlyState.UNDEFINED);
		last_landing_time = Time.time;
	}


	// ACTIVATION
	void OnCollisionEnter2D(Collision2D other)
	{
		CheckForActivationOnTouch(other.gameObject);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		CheckForActivationOnTouch(other.gameObject);
	}

	void CheckForActivationOnTouch(GameObject other)
	{
		if (activate_on_spider_touch)
		{
			Spider spider = other.GetComponent<Spider>();
			if (spider != null)
			{
				if (CanActivate())
				{
					if (Time.time - last_landing_time > time_before_fly_again)
						enabled = true;
					return;
				}
			}
		}
	}



	// PRIVATE.
	void SetFlyState(FlyState new_fly_state)
	{
		if (fly_state == new_fly_state)
			return;

		fly_state = new_fly_state;

		switch (fly_state)
		{
		case FlyState.UNDEFINED:
			break;
		case FlyState.TAKING_OFF:
			z_interpolator.Setup(GetInsect().ZOffset, in_flight_z_offset, takeoff_interp_time, INTERP.Linear, 0f);
			break;
		case FlyState.FLYING:
			flight_destination = FindFlightDestination();
			break;
		case FlyState.LANDING:
			z_interpolator.Setup(z_interpolator.GetValue(), GetInsect().DefaultZOffset, landing_interp_time, INTERP.Linear, 0f);
			break;
		case FlyState.DONE:
			post_flight_behavior.enabled = true;
			break;
		}
	}


	// UPDATE.
	public override void UpdateBehavior(float deltaTime)
	{
		base.UpdateBehavior(deltaTime);

		switch (fly_state)
		{
		case FlyState.TAKING_OFF:
			{
				bool interp_finished = z_interpolator.Interpolate(deltaTime);
				GetInsect().ZOffset = z_interpolator.GetValue();

				if (interp_finished)
					SetFlyState(FlyState.FLYING);
				break;
			}
		case FlyState.FLYING:
			// if close to destination, change states

			if (FlyToPoint(deltaTime, flight_destination, fly_speed, rot_per_second, 10f))
			{
				// Once FlyToPoint reports true the descent starts and the rotation step is skipped
				// this frame.
				SetFlyState(FlyState.LANDING);
				return;
			}
			else if (rotate_with_flight_direction)
			{
				Vector2 flight_dir = GetInsect().ActualVelocity.normalized;
				// Angle from the +x axis to the velocity in degrees; sprites not facing right get
				// 180 added so their front leads.
				float new_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, flight_dir);
	
				if (GetInsect().FacingRight)
				{
					GetInsect().SetRotation(new_rot);
				}
				else
				{
					GetInsect().SetRotation(new_rot + 180f);
				}
			}
			break;
		case FlyState.LANDING:
			bool landing_interp_finished = z_interpolator.Interpolate(deltaTime);
			GetInsect().ZOffset = z_interpolator.GetValue();

			if (landing_interp_finished)
				SetFlyState(FlyState.DONE);
			break;
		}
	}


	Vector2 FindFlightDestination()
	{
		// Up to five random picks look for a destination farther than min_desired_distance;
		// squared distances are compared, so the default 250 means more than 62500.
		int num_attempts = 5;

		while (num_attempts-- > 0)
		{
			int rand_val = UnityEngine.Random.Range(0, Destinations.Length);
			if (Destinations[rand_val] != null)
			{
				Vector2 rand_dest = (Vector2)Destinations[rand_val].position;
	
				// check how far the destination is from our current position
				Vector2 diff_vec = rand_dest - GetInsect().Position2;
				float dist_sq = diff_vec.sqrMagnitude;
	
				if (dist_sq > min_desired_distance * min_desired_distance)
					return rand_dest;
			}
		}


		// just return a random destination
		int rand_val_bailout = UnityEngine.Random.Range(0, Destinations.Length);
		// Fallback after five misses: any random entry, or the insect's own position when that
		// slot is null.
		if (Destinations[rand_val_bailout] == null)
			return GetInsect().Position2;
		return (Vector2)Destinations[rand_val_bailout].position;
	}



	void OnDrawGizmosSelected()
	{
		if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
			return; // dont draw gizmos for hidden camera objects


		if (Destinations != null)
		{
			Gizmos.color = MoreColors.TomatoRed;
			
			Gizmos.color = new Color(Gizmos.color.r, Gizmos.color.g, Gizmos.color.b, 0.5f);

			foreach (Transform t in Destinations)
			{
				// insurance against a random null in the middle of a list. you never know!
				if (t == null)
					continue;

				Gizmos.DrawLine(transform.position, t.position);
			}
		}
	}
}
