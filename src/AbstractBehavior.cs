using UnityEngine;
using System;

public abstract class AbstractBehavior : MonoBehaviour
{
	#region Member Variables

	protected GameObject2D m_Owner;
	public int priority;
	[HideInInspector]
	public bool isFinishing;
	#endregion

	#region Unity Lifecycle
	
	public abstract void Init();
	
	public abstract void UpdateBehavior(float deltaTime);

	public abstract void Finish();

	private void OnEnable()
	{
		// A behaviour enabled during stasis neither takes over nor restarts its audio.
		if (m_Owner.IsInStasis()) return;

		// Only set ourselves as the current behavior if the GO has already been initialized.
		// If not, it means we're still in the setup phase. So defer to the system to pick
		// the correct behavior. This is necessary to ensure that priority is set correctly.
		if (m_Owner.Initialized)
		{
			SetOwnerBehavior(this.GetType());
		}
		else
		{
			m_Owner.DefaultBehaviorType = this.GetType();
		}

		RestartAudioOnEnable();
	}
	#endregion

	#region Unity Lifecycle
	protected virtual void Awake()
	{
		m_Owner = gameObject.GetComponent<GameObject2D>();
		m_Owner.AddBehavior(this);
	}
	#endregion

	#region Accessors

	public Type GetBehaviorType()
	{
		return GetType();
	}

	public void SetOwnerBehavior(Type type)
	{
		m_Owner.SetCurrentBehavior(type);
	}
	
	public virtual GameObject2D GetOwner()
	{
		return m_Owner;
	}
	
	public virtual GamePlane GetGamePlane()
	{
		return m_Owner.CurrentGamePlane;
	}
	#endregion

	#region Audio
	public virtual void FinishAudio() {}
	#endregion

	#region Notification
	public virtual void NotifySilkThreadBroken(SilkThread silk_thread){}
	#endregion

	#region LOD

	protected virtual void RestartAudioOnEnable()
	{
	}

	public virtual bool LOD_MustStayActive()
	{
		return false;
	}

	#endregion

	#region Priority

	/// <summary>
	/// Equal priority never replaces the current behaviour.
	/// </summary>
	public bool CanActivate()
	{
		AbstractBehavior b = m_Owner.GetCurrentBehavior();

		// If there's no currently active behavior, then this can happily activate
		if (b == null) return true;

		// If this has a higher priority than the currently active behavior (strictly higher)
		if (this.priority > b.priority) return true;

		// Base case
		return false;
	}

	public virtual bool ShouldActivate()
	{
		return false;
	}

	#endregion

	#region old
	
	public virtual void UpdatePCUI() {}
	
	private enum ClosestHitDir
	{
		none = 0,
		left,
		right,
		center
	}
	
	protected bool IsClearPath(Vector2 start, Vector2 direction, float check_distance, float check_radius, out Vector2 hit_loc, out Vector2 hit_normal)
	{
		// Create smaller lines to test for collision
		Vector2 start_1 = start;
		Vector2 start_2 = start + TSMath.ROTATE_LEFT(direction) * check_radius;
		Vector2 start_3 = start + TSMath.ROTATE_RIGHT(direction) * check_radius;
		// Each line runs check_radius past check_distance, and the hit distance is shortened by
		// check_radius below. With distance 5 and radius 0.5, the lines are 5.5 long, and a hit at
		// 3 gives hit_loc 2.5 along direction. Lengths match world units only when direction has
		// length 1.
		Vector2 offset = direction * (check_distance + check_radius);
		
		Vector2 end_center = start_1 + offset;
		Vector2 end_left = start_2 + offset;
		Vector2 end_right = start_3 + offset;
		
		// Default to the end of the segment
		hit_loc = start_1 + direction * check_distance;
		// With no hit, hit_loc stays at check_distance and the normal faces back along direction.
		hit_normal = -direction;
		
		// Vars to hold info on each response
		TSPlaneEdgeHitInfo hit_info_left;
		TSPlaneEdgeHitInfo hit_info_center;
		TSPlaneEdgeHitInfo hit_info_right;
		ClosestHitDir closest_info;
		float closest_sqr_distance;
		// Infinity lets the first hit always become the closest.
		closest_info = ClosestHitDir.none;
		closest_sqr_distance = Mathf.Infinity;
		
		// Check each line to see if it hits something
		byte result = GetGamePlane().LineCheck(out hit_info_left, start_2, end_left, 0f, CollisionType.Blocking);
		byte result_center = GetGamePlane().LineCheck(out hit_info_center, start_1, end_center, 0f, CollisionType.Blocking);
		byte result_right = GetGamePlane().LineCheck(out hit_info_right, start_3, end_right, 0f, CollisionType.Blocking);
		
		// Determine which is closest and gets priority
		if ((result_center & 1) != 0 && hit_info_center.sqrDistance < closest_sqr_distance)
		{
			// Set the closest request to center
			closest_info = ClosestHitDir.center;
			closest_sqr_distance = hit_info_center.sqrDistance;
			
			// Update the distance based on the check radius
			float shortDistance = Mathf.Max(0, Mathf.Sqrt(hit_info_center.sqrDistance) - check_radius);
			hit_loc = start_1 + direction * shortDistance;
			hit_normal = hit_info_center.edgeNormal;
		}
		
		// Checks run centre, right, left with a strict comparison, so on equal distances the
		// earlier line keeps the result.
		if ((result_right & 1) != 0 && hit_info_right.sqrDistance < closest_sqr_distance)
		{
			// Set the closest request to right
			closest_info = ClosestHitDir.right;
			closest_sqr_distance = hit_info_right.sqrDistance;
			
			// Update the distance based on the check radius
			float shortDistance = Mathf.Max(0, Mathf.Sqrt(hit_info_right.sqrDistance) - check_radius);
			// Side hits are still projected onto the centre line from start_1, so hit_loc always
			// lies on the centre line.
			hit_loc = start_1 + direction * shortDistance;
			hit_normal = hit_info_right.edgeNormal;
		}
		
		if ((result & 1) != 0 && hit_info_left.sqrDistance < closest_sqr_distance)
		{
			// Set the closest request to left
			closest_info = ClosestHitDir.left;
			closest_sqr_distance = hit_info_left.sqrDistance;
			
			// Update the distance based on the check radius
			float shortDistance = Mathf.Max(0, Mathf.Sqrt(hit_info_left.sqrDistance) - check_radius);
			hit_loc = start_1 + direction * shortDistance;
			hit_normal = hit_info_left.edgeNormal;
		}
		
		if (closest_info != ClosestHitDir.none)
		{
			// We've hit a wall!
			return false;
		}
		
		// We've not hit a wall!
		return true;
	}
	
	#endregion

}
