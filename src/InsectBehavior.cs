using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base insect behaviour with shared flight, path following, wander zone and audio helpers for
/// derived behaviours.
/// </summary>
public class InsectBehavior : AbstractBehavior {
	
	protected Vector2 m_CurrentFlyDirection;
	AudioSource m_audioSource;
	
	public AudioGroup audio_on_init;
	public AnimInfo InitAnim;

	protected float remaining_turn_degrees = 0f;
	
	public bool CanAttack = false;				// defines whether this is a dangerous creature

	public bool CanDamageSpider = false;		// object that could potentially damage the spider (at some reasonable speed or through some physical contact)

	public bool bLODMustStayActive = true; // Insects like bird/mushroom need to always update like when near the spider at a distance
										   // where the spider is not updated.

	public InsectPhysics InitPhysics = InsectPhysics.NO_PHYSICS;

	private InsectMarkupContainer m_pMarkupContainer = null;

	// Temporary storage for vector that insects should turn to when they finish turning
	private Vector2 initial_dir_to_next_point = Vector2.zero;

	// Path following state
	private float Pathfinder_current_speed;
	private List<Vector2> Pathfinder_path_to_node;
	private int Pathfinder_path_to_node_index;
	protected float Pathfinder_MaxSpeed;
	protected float Pathfinder_Acceleration;
	protected float Pathfinder_RotSpeed;
	private float Pathfinder_close_enough_path_dist = 10f;
	
	public override bool LOD_MustStayActive()
	{
		return bLODMustStayActive;
	}

	protected override void Awake()
	{
		base.Awake();

		// for insects
		m_CurrentFlyDirection = Vector2.zero;
		m_audioSource = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Drops the clip reference so the destroyed insect no longer holds it.
	/// </summary>
	void OnDestroy()
	{
		if( m_audioSource != null )
		{
			m_audioSource.clip = null;
			m_audioSource = null;
		}
	}
	
	public override void Init()
	{
		audio_on_init.Play(GetAudioSource());
		if( InitAnim.HasData() )
			GetInsect().StartAnim( InitAnim );
		
		GetInsect().SetInsectPhysics(InitPhysics);
	}

	protected override void RestartAudioOnEnable()
	{
		if(GetInsect() == null )			
			return;
		// Only a looping init sound with clips is restarted after re-enable; one-shot init sounds
		// are not replayed.
		if( audio_on_init.m_clipList.Length == 0 )
			return;
		if( audio_on_init.m_LoopAudio == false )
			return;
		
		AudioSource source = GetAudioSourceMatching(audio_on_init);
		if(source != null)
		{
			source.Play();
		}
	}

	public override void UpdateBehavior( float deltaTime )
	{
		// override
	}

	public override void Finish()
	{
		// override
	}

	/// <summary>
	/// Stops looping sounds from the child AudioSourcePool when the behaviour finishes.
	/// </summary>
	public override void FinishAudio()
	{
		AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
		if( pool != null ) {
			pool.StopLoopsOnBehaviorFinish();
		}
	}

	// may want to return a bool indicating whether this was handled or not
	public virtual bool NotifySpiderCollision( Spider spider ) {
		return false;
	}

	public virtual void NotifyWebBroken( SpiderWeb web ) {
		
		// re-define in derived classes, if needed
		
	}

	public virtual void NotifyDamagedSpider() {
		
		// re-define in derived classes, if needed
		
	}

	public virtual bool NotifyTackleFinished( Spider tackling_spider ) {
		// re-define in derived classes, if needed
		return false;  // return true if item was eaten
	}
	
	public virtual void NotifySpiderPush( Vector2 push_dir ) {
		// re-define in derived classes, if needed
	}

	public virtual bool CanBeKnockedDown() {
		// re-define in derived classes
		return false;
	}

	public Insect GetInsect()
	{
		return (Insect) base.GetOwner();
	}
	
	public void ResetFlight()
	{
		// For FlyToPoint implementation
		initial_dir_to_next_point = Vector2.zero;
		
		m_CurrentFlyDirection = Vector2.zero;
	}

	// returns whether we have successfully flown in the direction of the target
	// This function is guaranteed to move the insect at least a little bit so that we
	// don't get stuck in a loop trying to reach a point
	// Will return true if the insect gets close or if the insect has started pointing away from the destination
	public bool FlyToPoint(float deltaTime, Vector2 destination, float fly_speed, float rot_degrees_per_second, float near_enough_dist, bool bApplyVerifiedMove = false)
	{
		bool bSuccess = false;
		Vector2 to_dest = destination - GetInsect().BaseLocation;
		float dist_to_dest = to_dest.magnitude;
		if (dist_to_dest < near_enough_dist)
			bSuccess = true;

		to_dest.Normalize();

		// A zero vector means no target direction is captured yet, which happens after ResetFlight
		// or a finished leg.
		if (TSMath.IsNearlyZero(initial_dir_to_next_point))
		{
			// capture the initial dir to the next point
			initial_dir_to_next_point = to_dest;
		}

		// A negative dot means the insect has flown past the target relative to the first heading,
		// so it counts as arrived rather than circling back.
		float dot_prod_to_start_dir = Vector2.Dot(initial_dir_to_next_point, to_dest);
		if (dot_prod_to_start_dir < 0f)  // indicates we're probably facing away from intended target
			bSuccess = true;

		// dot with previous move dir and apply rotation
		if (m_CurrentFlyDirection.sqrMagnitude < 1e-08f)
			m_CurrentFlyDirection = to_dest;
		
		// Turning is capped per frame; at 1080 deg/s and 0.02 s the heading turns at most 21.6
		// degrees.
		if (!bSuccess)
		{
			float signed_angle_rad = TSMath.GetSignedAngleBetween(m_CurrentFlyDirection, to_dest);
			remaining_turn_degrees = Mathf.Abs(Mathf.Rad2Deg * signed_angle_rad);
			float sign = Mathf.Sign(signed_angle_rad);
			signed_angle_rad = sign * Mathf.Min(Mathf.Deg2Rad * rot_degrees_per_second * deltaTime, Mathf.Abs(signed_angle_rad));
			m_CurrentFlyDirection = TSMath.RotateVector(m_CurrentFlyDirection, Mathf.Rad2Deg * signed_angle_rad);
		}
		
		// The insect always moves this frame, even on success, so repeated calls cannot stall in
		// place.
		if (bApplyVerifiedMove)
		{
			bool bMoved = GetInsect().ApplyVerifiedMove(deltaTime, m_CurrentFlyDirection, fly_speed, false);
			// A blocked verified move is reported as success so the caller moves on instead of
			// pushing into the obstacle.
			if (!bMoved)
				bSuccess = true;
		}
		else
		{
			GetInsect().BaseLocation = GetInsect().BaseLocation + m_CurrentFlyDirection * (fly_speed * deltaTime);
		}
		
		// Clearing the captured direction lets the next target capture a fresh one.
		if (bSuccess)  // hopefully new dir is good to go for next time?
			initial_dir_to_next_point = Vector2.zero;

		return bSuccess;
	}
	
	public void MoveInDirection_Physical(float deltaTime, Vector2 direction, float fly_speed)
	{
		if( GetInsect().CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_NO_ROTATION ||
			GetInsect().CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_WITH_ROTATION)
		{
			// Force is scaled by mass so fly_speed gives the same acceleration whatever the body's
			// mass.
			Vector2 force = direction *  (fly_speed * GetInsect().GetComponent<Rigidbody2D>().mass);
			GetComponent<Rigidbody2D>().AddForce( force );
		}
	}

	/// <summary>
	/// Returns a point along direction, pulled back by push_back from any blocking edge within
	/// distance plus push_back.
	/// </summary>
	protected Vector2 GetOpenLocationInDirection( Vector2 start, Vector2 direction, float distance, float push_back, out TSPlaneEdgeHitInfo hitInfo )
	{
		Vector2 test_dest = start + distance * direction;
		Vector2 push_dest = start + (distance + push_back) * direction;

		// can fly there if it's free
		byte intersect_test = GetInsect().CurrentGamePlane.LineCheck( out hitInfo, start, push_dest, 0.0f, CollisionType.Blocking);
		
		// Bit 1 of the line check result marks a blocking hit.
		if( (intersect_test & 1) != 0) {
			
			float distance_to_intersect = Mathf.Sqrt(hitInfo.sqrDistance);
			// With a hit at 30 and push_back 10 the destination is 20 along the direction; a hit
			// closer than push_back gives a point behind start.
			float new_dist = distance_to_intersect - push_back;
			
			test_dest = start + new_dist * direction;

		}

		return test_dest;
	}
	
	// deltaTime is time elapsed since previous frame
	// current_speed is the hold-over speed from previous move and will be capped by max speed
	// After returning, the updated speed should be hung onto for next time
	public static float CalculateMoveSpeed(float deltaTime, float current_speed, float acceleration, float max_speed)
	{
		// Speed grows by acceleration times deltaTime, clamped to 0 to max_speed; 100 + 0.1*500 =
		// 150 with max 120 gives 120.
		float move_speed = 0f;
		
		move_speed = current_speed + deltaTime * acceleration;

		// cap at max speed
		move_speed = Mathf.Clamp( move_speed, 0f, max_speed );

		return move_speed;
	}

	protected InsectMarkupContainer FindMarkupContainer()
	{
		// The container lookup result is cached; while none is found the search repeats on each
		// call.
		if (m_pMarkupContainer == null)
		{
			GameObject pObj = GameObject.FindGameObjectWithTag("InsectMarkupContainer");
			if (pObj != null)
				m_pMarkupContainer = pObj.GetComponent<InsectMarkupContainer>();
		}

		return m_pMarkupContainer;
	}

	protected void Pathfinder_Reset()
	{
		Pathfinder_current_speed = 0f;
	}

	protected void Pathfinder_SetCurrentSpeed(float speed)
	{
		Pathfinder_current_speed = speed;
	}

	protected void Pathfinder_InitData(float max_speed, float accel, float rot_speed)
	{
		Pathfinder_MaxSpeed = max_speed;
		Pathfinder_Acceleration = accel;
		Pathfinder_RotSpeed = rot_speed;
	}

	protected void Pathfinder_FindPath(Vector2 cur_dest)
	{
		TSGraph graph = GetInsect().m_NavigationGraph;
		// The old list is cleared before being replaced by the new path.
		if (Pathfinder_path_to_node != null)
			Pathfinder_path_to_node.Clear();

		TSGraphNode start_node = graph.FindClosestNodeAlongPlane(GetInsect().BaseLocation, GetInsect().CurrentGamePlane);
		TSGraphNode end_node = graph.FindClosestNodeAlongPlane(cur_dest, GetInsect().CurrentGamePlane);
		List<TSGraphNode> node_path = graph.FindPath(start_node, end_node);
		Pathfinder_path_to_node = graph.GetPathLocations(node_path, cur_dest);
		// Path points at the start are culled before following, and the index restarts at 0 with
		// flight state reset.
		GetInsect().CullPathStart(Pathfinder_path_to_node);
		Pathfinder_path_to_node_index = 0;
		ResetFlight();
	}

	protected void Pathfinder_FindPath(TSGraphNode dest_node)
	{
		TSGraph graph = GetInsect().m_NavigationGraph;
		if (Pathfinder_path_to_node != null)
			Pathfinder_path_to_node.Clear();

		TSGraphNode start_node = graph.FindClosestNodeAlongPlane(GetInsect().BaseLocation, GetInsect().CurrentGamePlane);
		List<TSGraphNode> node_path = graph.FindPath(start_node, dest_node);
		Pathfinder_path_to_node = graph.GetPathLocations(node_path, dest_node.PositionAlongPlane);
		GetInsect().CullPathStart(Pathfinder_path_to_node);
		Pathfinder_path_to_node_index = 0;
		ResetFlight();
	}

	// returns true once the end of the path has been reached
	protected bool Pathfinder_FollowPath(float deltaTime)
	{
		Pathfinder_current_speed = Pathfinder_current_speed + deltaTime * Pathfinder_Acceleration;
		Pathfinder_current_speed = Mathf.Min(Pathfinder_MaxSpeed, Pathfinder_current_speed);

		Vector2 cur_point = Pathfinder_path_to_node[Pathfinder_path_to_node_index];
		// The reach distance includes the insect radius, so larger insects advance to the next
		// point sooner.
		float near_enough_dist = Pathfinder_close_enough_path_dist + GetInsect().Radius;
		if (FlyToPoint(deltaTime, cur_point, Pathfinder_current_speed, Pathfinder_RotSpeed, near_enough_dist, false))
		{
			Pathfinder_path_to_node_index++;
			if (Pathfinder_path_to_node_index >= Pathfinder_path_to_node.Count)
				return true;
		}

		return false;
	}

	protected AudioSource GetAudioSource()
	{
		AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
		if( pool != null ) {
			return pool.GetAudioSource(false);
		}
		
		return m_audioSource;
	}
	
	/// <summary>
	/// Returns a pooled or own source whose clip belongs to the group and is not playing, or null.
	/// </summary>
	protected AudioSource GetAudioSourceMatching(AudioGroup audio_group)
	{
		AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
		if( pool != null ) {
			foreach( AudioClip clip in audio_group.m_clipList ) {
				AudioSource chk_source = pool.GetSourceMatchingClip(clip);
				if( chk_source != null && ! chk_source.isPlaying ) {
					return chk_source;
				}
			}
		}

		if( m_audioSource == null ) {
			return null;
		}
		
		// The insect's own source is never returned while playing, so a running sound is not
		// restarted.
		if( m_audioSource.isPlaying ) {
			return null;
		}

		foreach( AudioClip clip in audio_group.m_clipList ) {
			if( clip == m_audioSource.clip )
				return m_audioSource;
		}
		
		return null;
	}

	// may return null
	protected InsectWanderZone GetValidWanderZoneAtLoc(Vector2 loc)
	{
		foreach (InsectWanderZone pWanderZone in GetInsect().ValidWanderZones)
		{
			if (pWanderZone.Contains(loc))
				return pWanderZone;
		}

		return null;
	}

	/// <summary>
	/// Samples every 25 units from start to end, plus end itself, and fails if any sample lies
	/// outside all valid wander zones.
	/// </summary>
	protected bool IsContinuousWanderZonePath(Vector2 start, Vector2 end)
	{
		Vector2 dir = end - start;
		float dist_to_dest = dir.magnitude;
		dir.Normalize();
		float increment = 25f;

		float cur_dist = increment;
		// Start itself is not sampled; a segment shorter than 25 checks only end.
		while (cur_dist < dist_to_dest)
		{
			Vector2 cur_pos = start + cur_dist * dir;
			if (GetValidWanderZoneAtLoc(cur_pos) == null)
				return false;  // missed a spot!

			cur_dist += increment;
		}

		if (GetValidWanderZoneAtLoc(end) == null)
			return false;

		return true;  // all spots covered!
	}

}
