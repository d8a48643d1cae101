/*
 * Makes an Insect that hangs from a soft-body thread, built on Init from the tail up to the first
 * blocking edge above it. The thread's first and last points become the tail and ceiling anchors,
 * and while the thread is uncut, either anchor inside the level's LOD area keeps the worm active.
 * Unless the thread is fading away, each update switches the thread object on or off with that
 * activity and skips the base update when inactive.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Inchworm : Insect
{
	public SoftBodyThread m_SoftBodyThread;
	private TSSoftBodyPointMass m_TailAnchorPoint = null;
	private TSSoftBodyPointMass m_ThreadCeilingAnchorPoint = null;

	public Inchworm() : base(false)
	{
	}

	public Vector2 TailPosition
	{
		// The tail sits half the worm's size above BaseLocation, in world units. Example: m_Size 2
		// and WorldScalar 0.5 put the tail 0.5 above the base; the setter subtracts the same
		// offset.
		get { return BaseLocation + Vector2.up * m_Size * 0.5f * GameEngine.Singleton.WorldScalar; }
		set { BaseLocation = value - Vector2.up * m_Size * 0.5f * GameEngine.Singleton.WorldScalar; }
	}

	public ITSSoftBodyPointMass TailAnchorPoint
	{
		get{ return m_TailAnchorPoint; }
	}

	public ITSSoftBodyPointMass ThreadCeilingAnchorPoint
	{
		get{ return m_ThreadCeilingAnchorPoint; }
	}

	protected override void Init()
	{
		base.Init();

		if(m_SoftBodyThread)
		{
			CreateInitialThread();
		}
	}
	
	public override float GetWebCheckTime()
	{
		if(GetCurrentBehavior() != null && GetCurrentBehavior().GetType() == typeof(InsectBehavior_Falling))
		{
			return kWebCheckTimeVeryFast; // falling fast.
		}
		
		return kWebCheckTime;
	}

	bool InfiniteCameraCanSeePoint( Camera camera, Vector3 point )
	{
		Vector3 viewport_point = camera.WorldToViewportPoint(point);
		return viewport_point.z > 0 && new Rect(0, 0, 1, 1).Contains(viewport_point);
	}

	protected override bool IsLODActive()
	{
		if(LOD_NeverDisable)
		{
			return true;
		}
		
		LevelData level_data = GameEngine.Singleton.CurrentLevelData;
		if(level_data == null)
		{
			return false;
		}

		if(m_SoftBodyThread != null)
		{
			if(!m_SoftBodyThread.IsCut && m_ThreadCeilingAnchorPoint != null && m_TailAnchorPoint != null)
			{
				// The worm stays active while either end of an uncut thread is inside the LOD
				// area. This only applies once both anchor points have been created.
				if(level_data.IsOutsideLODArea(m_ThreadCeilingAnchorPoint.transform.position) == false ||
				   level_data.IsOutsideLODArea(m_TailAnchorPoint.transform.position) == false)
				{
					return true;
				}
			}
		}
		
		if(GetCurrentBehavior() && GetCurrentBehavior().LOD_MustStayActive())
		{
			return true;
		}
		
		return IsInActiveLODRange;
	}

	void CreateInitialThread()
	{
		Vector2 anchor_pos = TailPosition;

		TSPlaneEdgeHitInfo hitInfo;
		// Casts 99999 units straight up; only the LineIntersection flag of the result decides
		// whether a ceiling was found.
		if((CurrentGamePlane.LineCheck( out hitInfo, anchor_pos, anchor_pos + Vector2.up * 99999.0f, 0.0f, CollisionType.Blocking ) & IntersectionResult.LineIntersection) > IntersectionResult.NoIntersection)
		{
			Vector2 hit_point = hitInfo.point;
			Vector3 vector3_hit = TSMath.Vector2_To_Vector3(hit_point);
			Vector3 vector3_anchor = TSMath.Vector2_To_Vector3(anchor_pos);
			
			int segment_length = 16;
			if(PerformanceManager.Singleton.IsLowPerformanceDevice())
			{
				segment_length = 100000;
			}
			
			float distance = (vector3_hit - vector3_anchor).magnitude;
			// Distance over the segment length converted from pixels, truncated. Example: distance
			// 3.2 with PixelsToWorldSpace 0.01 gives 3.2 / 0.16 = 20 segments; the low-performance
			// length gives 0 unless the distance exceeds 1000.
			int num_segments = (int)(distance / (segment_length*GameEngine.Singleton.PixelsToWorldSpace));

			m_SoftBodyThread.GenerateThread( vector3_anchor, vector3_hit, num_segments, CurrentGamePlane, false, 1.0f, 1.0f, 1.0f, false, true );

			// Point 0 is taken as the tail and the last point as the ceiling, following the
			// anchor-then-hit order passed to GenerateThread.
			m_TailAnchorPoint = m_SoftBodyThread.m_SoftBodyPoints[0];
			m_ThreadCeilingAnchorPoint = m_SoftBodyThread.m_SoftBodyPoints[m_SoftBodyThread.m_SoftBodyPoints.Length-1];

			// Pushes the tail sideways by a random force between -10000 and 10000.
			TSSoftBody.AddForce(m_TailAnchorPoint, Vector3.right * Random.Range(-10000.0f, 10000.0f) );
		}
		else
		{
			Debug.LogError("Inchworm cannot anchor anywhere!");
		}
	}

	protected override void UpdateGameObject(float deltaTime)
	{
		if(m_SoftBodyThread != null && m_SoftBodyThread.IsFadingAway == false)
		{
			if(IsLODActive() == false)
			{
				m_SoftBodyThread.gameObject.SetActive(false);
				return;
			}
			else
			{
				m_SoftBodyThread.gameObject.SetActive(true);
			}
		}

		base.UpdateGameObject(deltaTime);
	}
}
