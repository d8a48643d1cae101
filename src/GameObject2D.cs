/*
 * Base component for 2D game objects. It keeps a list of behaviors, one of them current. Each
 * Update lets the first non-current behavior that can and should activate enable itself, then
 * updates the current behavior. SetCurrentBehavior switches by behavior type: it finishes and
 * disables the old behavior before initializing and enabling the new one, and a type set while
 * none is current becomes the default. It also tracks its registered game plane, current and
 * previous graph edges, and a ten-entry position and rotation history used for velocity.
 * ApplyVerifiedMove moves the object with collision-checked sliding.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObject2D : MonoBehaviour
{
	public GamePlane CurrentGamePlane;

	private AbstractBehavior m_PreviousBehavior;
	private AbstractBehavior m_CurrentBehavior;
	
	private AbstractBehavior m_PendingBehavior;
	private System.Type m_DefaultBehaviorType;

	private List< AbstractBehavior > m_Behaviors = new List< AbstractBehavior >();

	private bool m_bInitialized;
	private float m_TimeOfBirth;

	public const int kNumPreviousLocations = 10;
	/// <summary>
	/// Index 0 is the newest sample; CalculateActualVelocity shifts older samples toward the end.
	/// </summary>
	private Vector2[] m_PreviousLocations = new Vector2[kNumPreviousLocations];
	private Vector3   m_PreviousLocation;

	private bool m_UpdatePosition3D;

	TSGraphEdge m_CurrentGraphEdge;
	TSGraphEdge m_PreviousGraphEdge;

	float rotation_degrees;

	private float[] m_PreviousRotations = new float[kNumPreviousLocations];
	private Vector2 m_ActualVelocity;

	/// <summary>
	/// The Z used by SetPositionZ; the base setter ignores values and the getter returns 0.
	/// </summary>
	public virtual float ZOffset
	{
		set { }
		get { return 0; }
	}

	public System.Type DefaultBehaviorType
	{
		set { m_DefaultBehaviorType = value; }
		get { return m_DefaultBehaviorType; }
	}

	public AbstractBehavior PendingBehavior
	{
		get { return m_PendingBehavior; }
	}

	protected List< AbstractBehavior > Behaviors
	{
		get { return m_Behaviors; }
	}

	public bool UpdatePosition3D
	{
		set { m_UpdatePosition3D = value; }
		get { return m_UpdatePosition3D; }
	}

	public bool Initialized
	{
		get { return m_bInitialized; }
	}

	public TSGraphEdge CurrentGraphEdge {
		get {
			return m_CurrentGraphEdge;
		}
		// A null current edge is never saved as previous, so after ClearGraphEdge the previous
		// edge still holds the last real edge.
		set {
			if (m_CurrentGraphEdge != null) {
				m_PreviousGraphEdge = m_CurrentGraphEdge;
			}
			m_CurrentGraphEdge = value;
		}
	}

	public TSGraphEdge PreviousGraphEdge {
		get {
			return m_PreviousGraphEdge;
		}
	}

	public void ClearGraphEdge() {
		CurrentGraphEdge = null;
	}

	protected float RotationDegrees{
		get{
			return rotation_degrees;
		}
		set{
			rotation_degrees = value;
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		// Init runs from Start, so Initialized stays false until Unity calls Start.
		Init();
	}

	protected virtual void Init()
	{
		m_TimeOfBirth = GameEngine.CurrentSimTime;
		m_bInitialized = true;
		m_UpdatePosition3D = true;
	}

	public virtual void SetCurrentGamePlane(GamePlane newPlane, Transform entryPoint = null)
	{
		Vector2 entryPos = Vector2.zero;
		if(entryPoint != null)
		{
			entryPos = entryPoint.position;
		}
		
		SetCurrentGamePlane(newPlane, entryPos);
	}
	/// <summary>
	/// Unregisters from the old plane before switching. An entryPosition that TSMath.IsNearlyZero
	/// accepts leaves the position unchanged; the Transform overload passes zero when it gets no
	/// entry point.
	/// </summary>
	public virtual void SetCurrentGamePlane(GamePlane newPlane, Vector2 entryPosition)
	{
		if(CurrentGamePlane != null)
		{
			CurrentGamePlane.UnregisterGameObjectFromPlane(this.gameObject);
		}

		CurrentGamePlane = newPlane;
		if(RegisterToGamePlane())
		{
			CurrentGamePlane.RegisterGameObjectOnPlane(this.gameObject);
		}

		if(!TSMath.IsNearlyZero(entryPosition))
		{
			transform.position = entryPosition;
		}
	}

	public virtual bool RegisterToGamePlane()
	{
		return true;
	}

	void Update()
	{
		UpdateGameObject( Time.deltaTime );
	}

	protected void SetPositionZ()
	{
		Vector3 pos = transform.position;
		pos.z = ZOffset;
		transform.position = pos;
	}

	protected virtual void UpdateGameObject(float deltaTime)
	{
		// Scans in list order and enables only the first non-current behavior whose CanActivate
		// and ShouldActivate both return true. Enabling it here does not make it current.
		for( int i = 0 ; i < m_Behaviors.Count ; i++ )
		{
			AbstractBehavior behavior = m_Behaviors[ i ];

			if( behavior == GetCurrentBehavior() ) continue;

			if(behavior.CanActivate() && behavior.ShouldActivate())
			{
				behavior.enabled = true;
				break;
			}
		}
		
		// The current behavior is still updated in a frame where another behavior was enabled
		// above.
		if(GetCurrentBehavior() != null)
		{
			GetCurrentBehavior().UpdateBehavior( deltaTime );
			GetCurrentBehavior().UpdatePCUI();
		}
	}


	public Vector2 Position2
	{
		get { return transform.position; }
	}


	public float GetTimeOfBirth()
	{
		return m_TimeOfBirth;
	}

	public AbstractBehavior GetCurrentBehavior()
	{
		return m_CurrentBehavior;
	}

	public AbstractBehavior GetPreviousBehavior()
	{
		return m_PreviousBehavior;
	}

	public void AddBehavior( AbstractBehavior behavior )
	{
		m_Behaviors.Add(behavior);
	}

	/// <summary>
	/// Returns the first match in list order, or null.
	/// </summary>
	public AbstractBehavior GetBehaviorOfType( System.Type type )
	{
		foreach( AbstractBehavior behavior in m_Behaviors )
		{
			if( behavior.GetBehaviorType() == type )
			{
				return behavior;
			}
		}

		return null;
	}

	public bool SetCurrentBehavior( System.Type type )
	{
		// Asking for the type that is already current changes nothing and returns false.
		if (m_CurrentBehavior != null && m_CurrentBehavior.GetBehaviorType() == type)
		{
			return false;
		}

		if( m_CurrentBehavior == null )
		{
			// if there isn't a current behavior, disable any that aren't what you want to enable next
			foreach( AbstractBehavior behavior in m_Behaviors ) {
				if (behavior != null && behavior.enabled && behavior.GetType() != type) {
					behavior.enabled = false;
				}
			}
			
			// and then assume this is a desire to set a default type.  In the case where it's not null,
			// the Finish of the current behavior might end up changing it
			m_DefaultBehaviorType = type;
		}

		foreach( AbstractBehavior behavior in m_Behaviors ) 
		{
			if( behavior.GetBehaviorType() == type )
			{
				m_PendingBehavior = behavior;

				// isFinishing is true only while Finish and FinishAudio run on the outgoing
				// behavior.
				if( m_CurrentBehavior != null )
				{
					m_CurrentBehavior.isFinishing = true;
					m_CurrentBehavior.Finish();
					m_CurrentBehavior.FinishAudio();
					m_CurrentBehavior.enabled = false;
					m_CurrentBehavior.isFinishing = false;
				}

				// The previous behavior is recorded even when it was null, so after the first
				// switch GetPreviousBehavior returns null.
				m_PreviousBehavior = m_CurrentBehavior;
				m_CurrentBehavior = behavior;
				m_PendingBehavior = null;

				m_CurrentBehavior.Init();
				m_CurrentBehavior.enabled = true;
				return true;
			}
		}

		// With no match, the current behavior keeps running. If none was current, the default type
		// and the disabling above have already been applied.
		Debug.Log( string.Format("  WARNING:  Can not find behavior matching type {0}", type) );
		return false;
	}

	public void ReturnToDefaultBehavior()
	{
		SetCurrentBehavior(m_DefaultBehaviorType);
	}

	public void DestroyGameObject2D(GameObject2D to_destroy)
	{
		Destroy(to_destroy.gameObject);
	}


	protected void CalculateActualVelocity(float deltaTime)
	{
		// Velocity is the displacement from the newest stored sample divided by deltaTime; with
		// deltaTime 0 the old velocity is kept. For example, moving from (0,0) to (1,0) in 0.5 s
		// gives (2,0).
		m_ActualVelocity = deltaTime > 0 ? (Position2 - m_PreviousLocations[0]) / deltaTime : m_ActualVelocity;

		// Copies from the end backward so each slot takes its neighbor's value before that
		// neighbor is overwritten; the oldest sample drops off.
		for( int i = kNumPreviousLocations - 1 ; i > 0 ; i-- )
		{
			m_PreviousLocations[i] = m_PreviousLocations[i -1];
			m_PreviousRotations[i] = m_PreviousRotations[i - 1];
		}
		m_PreviousLocations[0] = Position2;
		m_PreviousRotations[0] = RotationDegrees;
	}

	public Vector2 ActualVelocity{
		get{
			return m_ActualVelocity;
		}
	}

	public Vector2[] PreviousLocations
	{
		get { return m_PreviousLocations; }
	}

	public float [] PreviousRotations{
		get { return m_PreviousRotations; }
	}

	public virtual float GetRadius()
	{
		return 0.0f;
	}

	public virtual void SetActorLocation(Vector2 loc) {
		transform.position = loc;
	}

	public virtual Vector2 GetActorLocation() {
		return Position2;
	}

    public virtual void PreDestroy() {

    }

	public virtual bool IsInStasis() {
		return false;
	}

	// moves the actor toward the desired direction, sliding along level geometry it hits.
	// **returns false if the move was stopped by a head-on collision, true otherwise**
	public bool ApplyVerifiedMove(float deltaTime, Vector2 desired_move_dir, float desired_move_speed, bool bDebugPrint = false)
	{
		float remaining_move_dist = desired_move_speed * deltaTime; // remaining_move_dist * desired_move_dir = desired_move_vector
		

		Vector2 desired_new_loc = GetActorLocation() + desired_move_dir * remaining_move_dist;
		
		// try to move to desired_new_loc
		string dbg_print = "ApplyTopDownMove\n";
		dbg_print += "desired move dir:         " + desired_move_dir + "\n";
		dbg_print += "move speed:               " + desired_move_speed + "\n";
		dbg_print += "remaining move dist:      " + remaining_move_dist + "\n";
		dbg_print += "desired move loc:         " + desired_new_loc + "\n";

		float radius = GetRadius();

		desired_new_loc = GetActorLocation();
		Vector2 new_loc = desired_new_loc;
		TSPlaneEdgeHitInfo hit_info;
		byte result;
		
		// not more than 4 push-ins
		for( int push_count = 4; remaining_move_dist > 0f && push_count > 0; push_count-- )
		{
			// new_loc keeps the position at the start of this pass so the push-back distance can
			// be measured. Each pass casts the circle along the current direction for the
			// remaining distance. After four passes any distance left is dropped.
			new_loc = desired_new_loc;

			result = CurrentGamePlane.CircleCheckAlignedOnly( out hit_info, desired_new_loc, desired_move_dir, remaining_move_dist, radius, -desired_move_dir, true, TSCollisionLayers.LevelGeometry);
			if( ( result & 1 ) != 0 ) // blocked
			{
				dbg_print += "remaining move dist:      " + remaining_move_dist + "\n";
				dbg_print += "hit loc:                  " + hit_info.point + "\n";
				dbg_print += "hit normal:               " + hit_info.edgeNormal + "\n";

				// push back
				desired_new_loc = hit_info.centroid + hit_info.edgeNormal;
				
				dbg_print += "new_loc after push_back:  " + desired_new_loc + "\n";

				// if it just hit straight on, it can't move any further in that direction
				float angle = TSMath.GetUnsignedAngleBetween(hit_info.edgeNormal, desired_move_dir) * Mathf.Rad2Deg;
				dbg_print += "hit angle:                " + angle + "\n";
				if( angle >= 170.0f )
				{
					SetActorLocation(desired_new_loc);
					return false;
				}
				
				// subtract the distance flown
				float dist_to_hit = ( desired_new_loc - new_loc ).magnitude;
				// The distance from the pass's start to the pushed-back position is charged
				// against the remaining budget.
				remaining_move_dist -= dist_to_hit;
				
				dbg_print += "dist to hit:              " + dist_to_hit + "\n";
				dbg_print += "remaining move dist:      " + remaining_move_dist + "\n";
				
				// update desired move to slide along edge you hit
				Vector2 edge_A = TSMath.Vector3_To_Vector2(hit_info.edge.Direction);
				Vector2 edge_B = -edge_A;
				float edged_dot_product = Vector2.Dot(desired_move_dir, edge_A); // are you going to hit the edge ccw of perpendicular to normal
				// Slides along whichever edge direction has a positive dot product with the move.
				// For example, moving (1,-1) into an edge with direction (1,0) gives dot 1, so the
				// slide follows (1,0). A dot of exactly 0 picks the reverse direction.
				if(edged_dot_product > 0)
				{
					desired_move_dir = edge_A;
					dbg_print += "** slide along edge_A:    " + edge_A + "\n";
				}
				else
				{
					desired_move_dir = edge_B;
					dbg_print += "** slide along edge_B:    " + edge_B + "\n";
				}
			} else {
				dbg_print += "--circle check - no collision - finishing move \n";
				// With no hit, the rest of the distance is applied in the current direction.
				desired_new_loc += desired_move_dir * remaining_move_dist;
				break; // no collision - done!
			}
		} // for( int push_count = 4; remaining_move_dist > 0 && push_count > 0; push_count-- )
		
		// Reached when the move finished or the passes ran out; both cases return true.
		SetActorLocation(desired_new_loc);
		
		dbg_print += "\n    APPLYING MOVE TO NEW LOCATION : " + desired_new_loc;
		return true; // we had move at the end of it
	} // ApplyVerifiedMove()
}
