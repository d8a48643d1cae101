/*
 * Models one strand of silk from an anchor to a target and drives it through a per-frame state
 * machine. A spun thread is connected to a target and snapped straight over half a second. It then
 * searches the other usable threads for crossings, walks those crossings depth-first to find
 * closed polygons that become webs, and bridges nearby free ends with virtual threads before
 * drawing itself as a stretched mesh. Each crossing is recorded on both threads, stored relative
 * to the other thread's start path so it follows that path when it moves. Breaking a thread tears
 * down its virtual threads, webs and crossing records and can spawn a soft-body remnant.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SilkThread : GameObject2D 
{
	/// <summary>
	/// One crossing with another thread. The location is kept in the local space of the other
	/// thread's StartDynamicPath transform when there is one, so otherThread must be set before
	/// location is assigned, as the constructor does.
	/// </summary>
	internal struct Intersection 
	{
		public SilkThread otherThread;
		private Vector3    localLocation;
		
		public Intersection (SilkThread otherThread, Vector2 location) : this()
		{
			this.otherThread = otherThread;
			this.location    = location;
		}
	
		
		/// <summary>
		/// Converts on every access. Example: with the other thread's path at world (100, 0),
		/// unrotated and unscaled, setting (110, 5) stores (10, 5); once the path moves to (200, 0)
		/// the getter returns (210, 5). With no path the value is stored and returned as is.
		/// </summary>
		public Vector2 location
		{
			get 
			{
				if (otherThread.StartDynamicPath == null){
					return localLocation;
				}
				Vector3 worldLoc = otherThread.StartDynamicPath.transform.TransformPoint(localLocation);
				return TSMath.Vector3_To_Vector2(worldLoc);
			}
			set
			{
				if (otherThread.StartDynamicPath == null){
					localLocation = value;
				} else {
					Vector3 worldLoc = TSMath.Vector2_To_Vector3(value);
					localLocation = otherThread.StartDynamicPath.transform.InverseTransformPoint(worldLoc);
				}	
			}
		}

	}

	/// <summary>
	/// Real threads run Spinning, then Snapping once ConnectThreadToTarget is called, then
	/// FindWebs, LookForVirtualThreads and PostWebCreation for one update each, ending in Finished.
	/// Virtual threads start at VirtualThreadFindIntersections, and top-down threads stay in
	/// TopDownSpinning until FinishTopDownThread.
	/// </summary>
	internal enum SilkThreadState
	{
		Spinning,
		Snapping,
		FindWebs,
		LookForVirtualThreads,
		PostWebCreation,
		Finished,
		TopDownSpinning,
		TopDownFinished,

		VirtualThreadFindIntersections,
		VirtualThreadFindWebs,
		VirtualThreadFinished,
	}

	private LineRenderer m_LineRenderer;

	public Color m_BrokenThreadColor = new Color(1,1,1,0.5f);
	public Color m_TautThreadColor   = Color.white;
	private Color m_CurrentColor		 = Color.white;
	/// <summary>
	/// Used for both line renderer widths, the finished mesh's y and z scale and the remnant's
	/// width.
	/// </summary>
	public float m_SilkWidth = 4.0f;
	public float kThreadPointZ = 0.1f;
	public Mesh  sharedMesh;
	public Material sharedMaterial;

	/// <summary>
	/// Set from outside; while spinning it blends the line colour, 0 giving the taut colour and 1
	/// the broken colour.
	/// </summary>
	private float  m_PercentageToMaxSilkThreadLength;

	/// <summary>
	/// Prefab cloned by BreakThread for the falling remnant; not used when breaking immediately.
	/// </summary>
	public SoftBodyThread  m_BrokenThread;

	float  m_CreationTime;
	Spider m_Owner;
	GamePlane m_CreatedOnGamePlane;
	SilkThreadState m_State;

	/// <summary>
	/// Set when crossings or webs change; the Finished state then waits
	/// m_FixupDirtyIntersectionTimer seconds before rebuilding the thread points.
	/// </summary>
	bool m_bDirtyIntersections;
	float m_FixupDirtyIntersectionTimer;
	bool m_bIsVirtual;
	/// <summary>
	/// Raised on every thread that gains a crossing, so SearchForIntersections sorts each touched
	/// thread once at the end.
	/// </summary>
	bool m_bNeedsIntersectionsSorted;
	bool m_bCompletedWithHornetTackle;
	bool m_bBroken;

	/// <summary>
	/// Anchor is the end spun from and Target the end connected to. Each holds a real location, an
	/// embedded location used by the crossing search, and its path, edge, web and left/right
	/// virtual thread slots.
	/// </summary>
	AnchorInfo m_AnchorInfo;
	AnchorInfo m_TargetInfo;

	/// <summary>
	/// Drawn by the line renderer while spinning or snapping, rebuilt from the crossings by
	/// FixupPostSnapThreadPoints, and used as the collider outline for top-down threads.
	/// </summary>
	List<ThreadPoint> m_ThreadPoints;
	/// <summary>
	/// Holds at most one entry per other thread, mirrored on that thread, sorted by descending x
	/// then y once sorting runs.
	/// </summary>
	List<Intersection> m_Intersections;
	List<SpiderWeb> m_ConnectedWebs;

	/// <summary>
	/// Cosine of the largest allowed turn between consecutive polygon sides, so the turn test
	/// compares dot products directly. Example: a 60 degree limit gives 0.5.
	/// </summary>
	float m_CosMaxAngleBetweenThreads;
	/// <summary>
	/// Seconds since snapping began; the snap completes at 0.5.
	/// </summary>
	float m_SnapTimer;

	public float CreationTime
	{
		get { return m_CreationTime; }
	}

	public bool Virtual
	{
		get { return m_bIsVirtual; }
	}
	
	public AnchorInfo AnchorInfo
	{
		get {return m_AnchorInfo;}
	}
	
	public AnchorInfo TargetInfo
	{
		get{return m_TargetInfo;}
	}

	public List<ThreadPoint> GetThreadPoints()
	{
		return m_ThreadPoints;
	}

	/// <summary>
	/// Returns a new array each call, so callers may change the connected webs while walking the
	/// result.
	/// </summary>
	public SpiderWeb[] ConnectedWebs
	{
		get { return m_ConnectedWebs.ToArray(); }
	}

	public DynamicSpiderPath StartDynamicPath
	{
		get
		{
			return m_AnchorInfo.dynamicSpiderPath;
		}
	}

	public DynamicSpiderPath EndDynamicPath
	{
		get
		{
			return m_TargetInfo.dynamicSpiderPath;
		}
	}

	/// <summary>
	/// Sets up a real thread as it starts spinning. The anchor's path comes from the web when
	/// starting on one, otherwise from the graph owning the start node of the owner's anchored
	/// edge, so attachedWeb must be non-null when bStartsOnWeb is true.
	/// </summary>
	public void InitializeSilkThread(Spider owner, Vector2 anchor, Vector2 anchor_real, bool bStartsOnWeb, SpiderWeb attachedWeb, SpiderCollisionGraphEdge graphEdge)
	{	
		m_Owner				  = owner;
		m_State				  = SilkThreadState.Spinning;
		m_bDirtyIntersections = false;
		m_FixupDirtyIntersectionTimer = 0.0f;
		m_bIsVirtual		  = false;
		m_bNeedsIntersectionsSorted = false;
		m_bCompletedWithHornetTackle = false;
		if (bStartsOnWeb){
			m_AnchorInfo.dynamicSpiderPath = attachedWeb.DynamicSpiderPath;
		} else {
			m_AnchorInfo.dynamicSpiderPath = m_Owner.AnchoredGraphEdge.GetStartNode().Graph.GetComponent<DynamicSpiderPath>();
		}
		m_AnchorInfo.connectedEdge     = graphEdge;
		m_AnchorInfo.real_location     = anchor_real;
		m_AnchorInfo.embedded_location = anchor;
		m_AnchorInfo.bOnWeb			   = bStartsOnWeb;
		m_AnchorInfo.associatedWeb     = attachedWeb;
		

		// Each initializer allocates fresh lists, so reinitialising drops earlier points,
		// crossings and webs.
		m_CosMaxAngleBetweenThreads = Mathf.Cos(Mathf.Deg2Rad * GameEngine.Singleton.MaxAngleBetweenThreads);
		m_ThreadPoints     = new List<ThreadPoint>();
		m_Intersections    = new List<Intersection>();
		m_ConnectedWebs    = new List<SpiderWeb>();

		m_CreatedOnGamePlane = m_Owner.CurrentGamePlane;
		SetCurrentGamePlane(owner.CurrentGamePlane, null);

		if (m_AnchorInfo.connectedEdge != null){
			m_AnchorInfo.connectedEdge.RegisterSilkThread(this);
		}
		if (StartDynamicPath != null)
		{
			StartDynamicPath.AddSilkThread(this);
		}
	}

	/// <summary>
	/// Sets up a virtual thread with both ends known. Neither end is marked as on a web, and unlike
	/// the real-thread overload it does not call SetCurrentGamePlane; Init later copies the owner's
	/// plane.
	/// </summary>
	public void InitializeSilkThread(Spider owner, Vector2 anchor, Vector2 anchor_real, 
									DynamicSpiderPath anchorDynamicPath, 
									Vector2 target, Vector2 target_real, 
									DynamicSpiderPath targetDynamicPath,
									SpiderCollisionGraphEdge graphEdge)
	{
		m_Owner				  = owner;
		m_State				  = SilkThreadState.VirtualThreadFindIntersections;
		m_bDirtyIntersections = false;
		m_FixupDirtyIntersectionTimer = 0.0f;
		m_bIsVirtual		  = true;
		m_bNeedsIntersectionsSorted = false;
		m_bCompletedWithHornetTackle = false;


		m_AnchorInfo.dynamicSpiderPath = anchorDynamicPath;
		m_AnchorInfo.connectedEdge     = graphEdge;
		m_AnchorInfo.real_location     = anchor_real;
		m_AnchorInfo.embedded_location = anchor;
		m_AnchorInfo.bOnWeb			   = false;
		
		m_TargetInfo.dynamicSpiderPath = targetDynamicPath;
		m_TargetInfo.real_location     = target_real;
		m_TargetInfo.embedded_location = target;
		m_TargetInfo.bOnWeb			   = false;
		
		m_CosMaxAngleBetweenThreads = Mathf.Cos(Mathf.Deg2Rad * GameEngine.Singleton.MaxAngleBetweenThreads);
		m_ThreadPoints     = new List<ThreadPoint>();
		m_Intersections    = new List<Intersection>();
		m_ConnectedWebs    = new List<SpiderWeb>();
		
		m_CreatedOnGamePlane = m_Owner.CurrentGamePlane;
		
		if (m_AnchorInfo.connectedEdge != null){
			m_AnchorInfo.connectedEdge.RegisterSilkThread(this);
		}
		
		if (StartDynamicPath != null)
		{
			StartDynamicPath.AddSilkThread(this);
		}
	}
	
	/// <summary>
	/// The object must carry a LineRenderer; it starts with no vertices.
	/// </summary>
	protected override void Init()
	{
		m_CreationTime = Time.time;
		CurrentGamePlane = m_Owner.CurrentGamePlane;
		base.Init();
		m_LineRenderer = GetComponent<LineRenderer>();
		m_LineRenderer.SetVertexCount(0);
		m_LineRenderer.SetWidth(m_SilkWidth,m_SilkWidth);
	}

	/// <summary>
	/// Finished threads sit at kThreadPointZ, the same depth used for their mesh and line points;
	/// other states use zero.
	/// </summary>
	public override float ZOffset
	{
		get { return (m_State == SilkThreadState.Finished) ? kThreadPointZ : 0.0f; }
	}
	/// <summary>
	/// In Finished the line renderer is switched off and a shared mesh is stretched between the
	/// real anchor and target. In other states the thread points feed the line renderer and the
	/// colour eases toward a state-dependent target.
	/// </summary>
	void UpdateThreadLineRenderer()
	{
		if (m_State == SilkThreadState.Finished)
		{
			m_LineRenderer.enabled = false;
			Vector3 dir = TSMath.Vector2_To_Vector3(m_TargetInfo.real_location - m_AnchorInfo.real_location);
			// Mesh components are added once; later calls only move, rotate and scale the object.
			if (!base.gameObject.GetComponent<MeshRenderer>()){
				MeshRenderer mesh = base.gameObject.AddComponent<MeshRenderer>();
				MeshFilter filter = base.gameObject.AddComponent<MeshFilter>();
				filter.sharedMesh = sharedMesh;
				mesh.sharedMaterial = sharedMaterial;
			}
			Vector2 pos = (m_AnchorInfo.real_location + m_TargetInfo.real_location)*0.5f;
			Vector3 pos3 = TSMath.Vector2_To_Vector3(pos);
			transform.position = new Vector3(pos3.x, pos3.y, kThreadPointZ);
			
			Vector3 forward = Vector3.Cross(dir, Vector3.forward);
			
			// Rotation is skipped for a near-zero length, where LookRotation has no usable
			// direction, so the previous rotation stays.
			if (dir.sqrMagnitude > 0.0001f)
				transform.rotation = Quaternion.LookRotation(dir, forward) *  Quaternion.Euler(90, 90, 0);
			
			// Example: ends at (0,0) and (30,40) give a centre of (15,20) and an x scale of 50.
			transform.localScale = new Vector3(dir.magnitude, m_SilkWidth, m_SilkWidth);
			return;
		}

		// Point 0 is left out and WebComponent points are skipped. With three or more vertices the
		// second is moved to the midpoint of the first and third: (0,0), (5,9), (10,0) draws as
		// (0,0), (5,0), (10,0).
		List<Vector3> vertices = new List<Vector3>();
		for (int i=1; i<m_ThreadPoints.Count; ++i)
		{
			if (m_ThreadPoints[i].type != ThreadPointType.WebComponent){
				vertices.Add(new Vector3(m_ThreadPoints[i].loc.x, m_ThreadPoints[i].loc.y, kThreadPointZ));
			}
		}
		int n = vertices.Count;
		if (n>2){vertices[1] = (vertices[0]+vertices[2])*0.5f;}
		bool findLastPt = false;
		// Outside spinning, one extra vertex is appended at the real target after the collected
		// points.
		if (m_State != SilkThreadState.Spinning && m_State != SilkThreadState.TopDownSpinning){
			findLastPt = true;
			n++;
		}
		m_LineRenderer.SetVertexCount(n);
		for (int i=0; i<vertices.Count; ++i){
			m_LineRenderer.SetPosition(i, vertices[i]);
		}
		if (findLastPt){
			m_LineRenderer.SetPosition(n-1, TSMath.Vector2_To_Vector3(m_TargetInfo.real_location));
		}

		//-- Do some coloring
		Color targetColor;
		switch (m_State)
		{
			case SilkThreadState.Spinning:
			case SilkThreadState.TopDownSpinning:
				targetColor = Color.Lerp(m_TautThreadColor, m_BrokenThreadColor, m_PercentageToMaxSilkThreadLength);
				break;
			default:
				targetColor = m_TautThreadColor;
				break;
		}

		// Moves ten percent of the way to the target colour per call, so a change settles over
		// several frames.
		m_CurrentColor    = Color.Lerp(m_CurrentColor, targetColor, 0.1f);
		m_LineRenderer.SetColors(m_CurrentColor, m_CurrentColor);
	}

	protected override void UpdateGameObject (float deltaTime)
	{
	
		base.UpdateGameObject (deltaTime);
		// TopDownFinished has no case, so such threads are neither redrawn nor advanced here.
		switch (m_State)
		{
			case SilkThreadState.Spinning:
			case SilkThreadState.TopDownSpinning:
				UpdateThreadLineRenderer();
				break;
			case SilkThreadState.Snapping:
			{
				bool bFinishedSnap = UpdateSnap(deltaTime);
				if (bFinishedSnap)
				{
					// Runs in the update where the snap completes, while this thread is still in
					// Snapping, so CanBeUsedInWeb keeps it out of its own search.
					SearchForIntersections();
					m_State = SilkThreadState.FindWebs;
				}
				UpdateThreadLineRenderer();
				break;
			}
			case SilkThreadState.FindWebs:
			{
				FindAndCreateWebs();
				m_State = SilkThreadState.LookForVirtualThreads;
				break;
			}
			case SilkThreadState.LookForVirtualThreads:
			{
				CreateVirtualSilkThreads();
				m_State = SilkThreadState.PostWebCreation;
				break;
			}
			case SilkThreadState.PostWebCreation:
			{
				FixupPostSnapThreadPoints();
				m_State = SilkThreadState.Finished;
				break;
			}
			case SilkThreadState.Finished:
			{
				//-- This attempts to correct for mismatches in thread calcuations and visual representations
				if (m_bDirtyIntersections){
					// Counts down the random delay armed by AddActualIntersection or
					// AddNewConnectedWeb, then rebuilds the points from the current crossings.
					m_FixupDirtyIntersectionTimer -= deltaTime;
					if (m_FixupDirtyIntersectionTimer < 0.0f){
						FixupPostSnapThreadPoints();
						m_bDirtyIntersections = false;
						UpdateThreadLineRenderer();
					}
				}
				UpdateThreadLineRenderer();
				break;
			}
			case SilkThreadState.VirtualThreadFindIntersections:
			{
				SearchForIntersections();
				m_State = SilkThreadState.VirtualThreadFindWebs;
				break;
			}
			case SilkThreadState.VirtualThreadFindWebs:
			{
				FindAndCreateWebs();
				m_State = SilkThreadState.VirtualThreadFinished;
				break;
			}
			// Virtual threads stop here and are not drawn by this update.
			case SilkThreadState.VirtualThreadFinished:
			{
				break;
			}

		}

		SetPositionZ();
	}

	/// <summary>
	/// Pulls the inner points toward evenly spaced spots on the line from the real anchor to the
	/// real target; the first and last points stay put. snapPct rises from 0 to 1 over 0.5 seconds
	/// and is applied to the already moved point, so motion compounds toward the line. Returns true
	/// once the full half second has passed.
	/// </summary>
	bool UpdateSnap(float deltaTime)
	{
		int numPoints = m_ThreadPoints.Count;
		LineSegment targetSegment = new LineSegment(m_AnchorInfo.real_location, m_TargetInfo.real_location);
		m_SnapTimer += deltaTime;
		float snapPct = Mathf.Min(m_SnapTimer / 0.5f, 1.0f);
		bool isFinishedSnap = (snapPct >= 0.9999f);

		for (int idx=1; idx<numPoints-1; ++idx)
		{
			ThreadPoint tp = m_ThreadPoints[idx];
			Vector2 prevLoc = tp.loc;

			// The spot for point idx is at fraction (idx-1)/(numPoints-1). Example: with 5 points,
			// point 1 goes to the anchor, point 2 a quarter along and point 3 half way.
			Vector2 updatedLoc = (targetSegment.B - targetSegment.A)*((float)(idx-1)/(numPoints-1))+targetSegment.A;
			float xx = Mathf.Lerp(prevLoc.x, updatedLoc.x, snapPct);
			float yy = Mathf.Lerp(prevLoc.y, updatedLoc.y, snapPct);

			tp.loc = new Vector2(xx, yy);
			m_ThreadPoints[idx] = tp;
		}
		return isFinishedSnap;
	}

	/// <summary>
	/// With fewer than two crossings the thread becomes its two real ends. Otherwise it starts at
	/// the real end nearer the first sorted crossing, adds a midpoint and crossing for each pair
	/// that passes the side test, closes with a midpoint and the far end, then tags points near an
	/// existing web as WebComponent.
	/// </summary>
	void FixupPostSnapThreadPoints()
	{
		m_ThreadPoints.Clear();
		int numSegments = m_Intersections.Count;
		if (numSegments < 2){
			AddThreadPoint(m_AnchorInfo.real_location, ThreadPointType.Anchor);
			AddThreadPoint(m_TargetInfo.real_location, ThreadPointType.Anchor);
		} else {
			// Crossings are sorted by coordinates rather than along the thread, so comparing the
			// anchor's embedded point with the first and last crossing shows which end the list
			// starts from.
			float sqrMag_startToEmb = (m_AnchorInfo.embedded_location - m_Intersections[0  ].location).SqrMagnitude();
			float sqrMag_endToEmb   = (m_AnchorInfo.embedded_location - m_Intersections[numSegments-1].location).SqrMagnitude();

			Vector2 currentpt;
			if (sqrMag_startToEmb < sqrMag_endToEmb)
			{
				currentpt = m_AnchorInfo.real_location;
			}
			else
			{
				currentpt = m_TargetInfo.real_location;
			}

			// If an end's real and embedded locations coincide, its vector normalises to zero, the
			// dot tests below can never be negative, and no inner points are added.
			Vector2 dirStart = m_AnchorInfo.embedded_location - m_AnchorInfo.real_location;
			Vector2 dirEnd   = m_TargetInfo.embedded_location - m_TargetInfo.real_location;
			dirStart.Normalize();
			dirEnd.Normalize();
			AddThreadPoint(currentpt, ThreadPointType.Anchor);
			for (int n=0; n<m_Intersections.Count; ++n)
			{
				Vector2 p	= (currentpt+m_Intersections[n].location)*0.5f;
				currentpt = m_Intersections[n].location;


				Vector2 v1 = p - m_AnchorInfo.real_location;
				Vector2 v2 = p - m_TargetInfo.real_location;
				v1.Normalize();
				v2.Normalize();

				// A segment is kept only if its midpoint lies on the far side of each real end
				// from that end's embedded point, i.e. between the real ends; currentpt advances
				// either way.
				if (Vector2.Dot(dirStart, v1) < 0.0f && Vector2.Dot(dirEnd, v2) < 0.0f)
				{
					AddThreadPoint(p,		 ThreadPointType.NoWeb);
					AddThreadPoint(currentpt,ThreadPointType.NoWeb);
				}
					
			}
			

			Vector2 last;
			if (sqrMag_startToEmb < sqrMag_endToEmb)
			{
				last = m_TargetInfo.real_location;
			}
			else
			{
				last = m_AnchorInfo.real_location;
			}

			Vector2 mid = (currentpt+last)*0.5f;
			AddThreadPoint(mid, ThreadPointType.NoWeb);
			AddThreadPoint(last,ThreadPointType.Anchor);
			for (int n=0; n<m_ThreadPoints.Count; ++n)
			{
				Vector2 loc = m_ThreadPoints[n].loc;
				// Assigning a field of a list element directly requires ThreadPoint to be a
				// reference type. Points within 10 world-scaled units of a web on the creation
				// plane are tagged so the line renderer skips them.
				if (SpiderWebContainer.Singleton.CheckForSpiderWeb(loc,m_CreatedOnGamePlane, 10.0f*GameEngine.Singleton.WorldScalar)){
					m_ThreadPoints[n].type = ThreadPointType.WebComponent;
				}
			}
		}
	}
	
	/// <summary>
	/// Every point records the anchor's path. A TopDownThread point also rebuilds the edge collider
	/// from all points so far.
	/// </summary>
	public void AddThreadPoint(Vector2 loc, ThreadPointType type)
	{
		ThreadPoint tp = new ThreadPoint();
		tp.dynamicSpiderPath = m_AnchorInfo.dynamicSpiderPath;
		tp.loc   = loc;
		tp.type  = type;
		 
		m_ThreadPoints.Add(tp);
		if (type == ThreadPointType.TopDownThread)
		{
			AddTopDownThreadCollisionEdge();
		}	
	}

	/// <summary>
	/// Both target locations get the same point, so the moving target has no embedded offset while
	/// spinning.
	/// </summary>
	public void SetTarget(Vector2 updatedTarget)
	{
		m_TargetInfo.embedded_location = updatedTarget;
		m_TargetInfo.real_location     = updatedTarget;
	}

	/// <summary>
	/// Both null gives false. For the same path: false if ALLOW_ALWAYS, otherwise true only while
	/// moving with ALLOW_WHEN_NOT_MOVING, or with ALLOW_WHEN_NOT_MOVING_OR_SPIDER_IN_BOUNDS and no
	/// spider in bounds. For different paths, including one null, true if either is moving.
	/// </summary>
	public static bool WillThreadImmediatelySnap(DynamicSpiderPath path_a, DynamicSpiderPath path_b)
	{
		if (path_a == null && path_b == null){
			return false;
		}
		
		if (path_a == path_b)
		{
			if (path_a.allowedInternalSilkThreadType == DynamicSpiderPath.InternalSilkThreadType.ALLOW_ALWAYS){
				return false;
			}
			
			if (path_a.IsMoving)
			{
				if (path_a.allowedInternalSilkThreadType == DynamicSpiderPath.InternalSilkThreadType.ALLOW_WHEN_NOT_MOVING){
					return true;
				} else if (path_a.allowedInternalSilkThreadType == DynamicSpiderPath.InternalSilkThreadType.ALLOW_WHEN_NOT_MOVING_OR_SPIDER_IN_BOUNDS && 
						  !path_a.HasSpiderInBounds){
					return true;
				}
			}
			return false;
		}
		
		if (path_a != null && path_a.IsMoving){
			return true;
		}
		
		if (path_b != null && path_b.IsMoving){
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Detaches from the owner, breaks virtual threads at either end, removes its webs through the
	/// owner, erases every crossing record pointing here, optionally spawns a remnant and destroys
	/// the object. breakImmediate skips only the remnant.
	/// </summary>
	public void BreakThread (bool breakImmediate = false)
	{
		// Breaking virtual threads and webs can reach this thread a second time, also within the
		// frame it broke in, before Destroy takes effect.
		if (this == null || !gameObject || m_bBroken){
			return;
		}
		// Set before the recursive breaks, so a virtual thread that leads back here stops at the
		// guard.
		m_bBroken = true;
		if (m_Owner)
		{
			m_Owner.RemoveSilkThread(this);
		}


		if (m_AnchorInfo.leftVirtualSilkThread){m_AnchorInfo.leftVirtualSilkThread.BreakThread();}
		if (m_AnchorInfo.rightVirtualSilkThread){m_AnchorInfo.rightVirtualSilkThread.BreakThread();}
		if (m_TargetInfo.leftVirtualSilkThread){m_TargetInfo.leftVirtualSilkThread.BreakThread();}
		if (m_TargetInfo.rightVirtualSilkThread){m_TargetInfo.rightVirtualSilkThread.BreakThread();}

		// The index steps back after each removal call, so the same slot is read again on the next
		// pass; null entries are stepped over.
		for (int i=0; i<m_ConnectedWebs.Count; ++i)
		{
			SpiderWeb web = m_ConnectedWebs[i];
			if (web != null)
			{
				m_Owner.RemoveSpiderWeb(web, false);
				i--;
			}
		}

		// Crossing records are mirrored, so each other thread's list is cleared of entries
		// pointing here; the set stops a thread listed more than once from being rescanned.
		HashSet<SilkThread> processedThreads = new HashSet<SilkThread>();

		foreach (Intersection intersect in m_Intersections)
		{
			SilkThread thread = intersect.otherThread;
			if (processedThreads.Contains(thread)){continue;}
			processedThreads.Add(thread);
			List<Intersection> theirIntersections = thread.m_Intersections;
			for (int i=theirIntersections.Count-1; i>=0; --i)
			{
				if (theirIntersections[i].otherThread == this){theirIntersections.RemoveAt(i);}
			}
		}

		if (!breakImmediate)
		{
			Vector2 threadAnchor = m_AnchorInfo.real_location;
			Vector2 threadTarget = m_TargetInfo.real_location;
	        // Integer division of the length by 16, clamped to 2..16. Example: length 100 gives 6,
	        // length 20 gives 1 raised to 2, length 400 gives 25 cut to 16.
	        int numPoints = Mathf.Clamp((int)(threadTarget - threadAnchor).magnitude / 16, 2, 16);
			SoftBodyThread brokenThread = (SoftBodyThread)GameObject.Instantiate(m_BrokenThread);
			
			LineRenderer lineRenderer = brokenThread.gameObject.GetComponent<LineRenderer>();
			lineRenderer.SetWidth(m_SilkWidth,m_SilkWidth);

			// A thread broken while spinning hangs from the owner back to the anchor, follows the
			// owner, lasts one second and gets a sideways push at its middle point.
			if (m_State == SilkThreadState.Spinning)
			{
				Vector3 hornetPos = m_Owner.gameObject.transform.position;
				Vector3 end = TSMath.Vector2_To_Vector3(m_AnchorInfo.real_location);
				brokenThread.GenerateThread(hornetPos, end, numPoints, CurrentGamePlane, false, 0,0.05f,0.9f, true,false);

				brokenThread.m_StartObjectToFollow = m_Owner.gameObject;
				brokenThread.GetComponent<SoftBodyThreadLineRenderer>().m_LifeTime = 1;
				
				Vector3 dir = hornetPos - end;
				Vector3 perp = Vector3.Cross(Vector3.forward, dir);
				TSSoftBody.AddForce(brokenThread.m_SoftBodyPoints[brokenThread.m_SoftBodyPoints.Length/2], perp*1000);
			}
			else if (m_State == SilkThreadState.TopDownFinished)
			{
				// A finished top-down thread leaves a remnant built from this thread that never
				// expires.
				brokenThread.GenerateTopDownThread(this, CurrentGamePlane, true, 1.0f, 1.0f, 1.0f, true, false);
				brokenThread.GetComponent<SoftBodyThreadLineRenderer>().m_LifeTime = float.PositiveInfinity;
			}
			else
			{
				// Any other state leaves a remnant spanning the real anchor and target.
				Vector3 start = TSMath.Vector2_To_Vector3(m_AnchorInfo.real_location);
				Vector3 end = TSMath.Vector2_To_Vector3(m_TargetInfo.real_location);
				brokenThread.GenerateThread(start, end, numPoints, CurrentGamePlane, true,0.9f,0.2f,1.0f, false,false);
			}
		}

		Destroy(gameObject);
	}
	
	/// <summary>
	/// Fixes the target end of a spun thread and starts the snap. The target's path comes from the
	/// web when bIsOnWeb is true, otherwise from the target edge's graph. The thread then registers
	/// with the target edge, the paths and any webs at either end.
	/// </summary>
	public void ConnectThreadToTarget(Vector2 embedded_target, Vector2 real_target, bool bIsOnWeb, TSGraphEdge targetEdge, SpiderWeb attachedWeb)
	{
		if (bIsOnWeb){
			m_TargetInfo.dynamicSpiderPath = attachedWeb.DynamicSpiderPath;
		} else {
			m_TargetInfo.dynamicSpiderPath = targetEdge.GetStartNode().Graph.GetComponent<DynamicSpiderPath>();
		}

		m_TargetInfo.embedded_location = embedded_target;
		m_TargetInfo.real_location = real_target;
		m_TargetInfo.bOnWeb		   = bIsOnWeb;
		m_TargetInfo.associatedWeb = attachedWeb;
		

		if (targetEdge != null){
			SpiderCollisionGraphEdge edge = targetEdge.GetComponent<SpiderCollisionGraphEdge>();
			m_TargetInfo.connectedEdge = edge;
			edge.RegisterSilkThread(this);
		}
		
		// Only a thread spanning two different paths is handed to them as breakable on move; a
		// thread within one path is not.
		if (StartDynamicPath != EndDynamicPath)
		{
			if (StartDynamicPath != null){
				StartDynamicPath.AddOnMoveBreakableThread(this);
			}
			if (EndDynamicPath != null){
				EndDynamicPath.AddOnMoveBreakableThread(this);
			}

		}
		
		if (EndDynamicPath != null)
		{
			EndDynamicPath.AddSilkThread(this);
		}
		
		if (m_AnchorInfo.bOnWeb){
			m_AnchorInfo.associatedWeb.AddAnchoredThread(this);
		}
		if (m_TargetInfo.bOnWeb){
			m_TargetInfo.associatedWeb.AddAnchoredThread(this);
		}
		// Runs only when the anchor's embedded and real points differ by more than 0.0001.
		// FindAnchorLocation gets the real anchor and the unit direction from the embedded target
		// to it, with an embed distance only for web anchors.
		if ( (m_AnchorInfo.embedded_location - m_AnchorInfo.real_location).SqrMagnitude() > 0.0001f*0.0001f){
			
			Vector2 shootDir = m_AnchorInfo.real_location - m_TargetInfo.embedded_location;
			shootDir.Normalize(); //shoot towards our real target
			//fire a ray towards our location

			float embedDist = m_AnchorInfo.bOnWeb ? GameEngine.Singleton.ThreadWebEmbedOffset : 0.0f;
			TSGraphEdge isect_edge = m_AnchorInfo.connectedEdge? m_AnchorInfo.connectedEdge.gameObject.GetComponent<TSGraphEdge>() : null;
			m_AnchorInfo.embedded_location = m_Owner.FindAnchorLocation(m_AnchorInfo.real_location, shootDir, m_CreatedOnGamePlane, embedDist, isect_edge);
			
			
			// Keeps the target's real-to-embedded distance but lays it along shootDir. Example:
			// embedded target (0,0), real target (0,5) and shootDir (1,0) give a real target of
			// (5,0).
			Vector2 diff = (m_TargetInfo.real_location - m_TargetInfo.embedded_location);
			float remainingDist = diff.magnitude;
			Vector2 travelledTo  = m_TargetInfo.embedded_location + shootDir*remainingDist;
			m_TargetInfo.real_location = travelledTo;
		}
		
		m_State = SilkThreadState.Snapping;
		m_SnapTimer = 0.0f;
		// Checked after all registrations, so a thread whose anchor web is already breaking goes
		// through the full teardown at once.
		if (m_AnchorInfo.associatedWeb && m_AnchorInfo.associatedWeb.IsBreaking){
			BreakThread();
		}
	}

	/// <summary>
	/// Tests this thread's embedded segment against each usable thread on the same plane, records
	/// each new pair on both threads, then sorts every thread whose list grew. Nothing happens
	/// unless an object tagged SilkThreadParent exists.
	/// </summary>
	void SearchForIntersections(SilkThread ignoreThread=null)
	{
		GameObject parent = GameObject.FindGameObjectWithTag("SilkThreadParent");
		if (parent == null){return;}
		
		List<SilkThread> allThreads = SilkThreadContainer.Singleton.GetAllSilkThreads();
		
		LineSegment segment = new LineSegment(m_AnchorInfo.embedded_location,m_TargetInfo.embedded_location);
		foreach (SilkThread thread in allThreads)
		{	
			if (thread == ignoreThread){continue;}
			if (!thread.CanBeUsedInWeb()){continue;}
			if (thread.CurrentGamePlane != this.CurrentGamePlane){continue;}
			LineSegment otherSegment = new LineSegment(thread.m_AnchorInfo.embedded_location, thread.m_TargetInfo.embedded_location);
			Vector2 intersection;

			if (TSMath.LineSegmentIntersect(segment, otherSegment, out intersection))
			{
				PossiblyAddIntersections(this, thread, intersection);

			}

		}

		foreach (SilkThread thread in allThreads){
			if (thread.m_bNeedsIntersectionsSorted){
				thread.SortIntersections();
			}
		}
	}


	/// <summary>
	/// Also arms the dirty timer with a random 0.2 to 0.5 second delay before the Finished state
	/// rebuilds the points.
	/// </summary>
	void AddActualIntersection(Vector2 loc, SilkThread otherThread)
	{
			Intersection intersection = new Intersection(otherThread, loc);
			m_Intersections.Add(intersection);
			m_bDirtyIntersections = true;
			m_FixupDirtyIntersectionTimer = UnityEngine.Random.Range(0.2f,0.5f);
			m_bNeedsIntersectionsSorted = true;
	}

	/// <summary>
	/// Returns early if threadA already records threadB, keeping one record per pair; otherwise
	/// both threads get the same point, each pointing at the other.
	/// </summary>
	void PossiblyAddIntersections(SilkThread threadA, SilkThread threadB, Vector2 intersect_pt)
	{
		int numIntersect = threadA.m_Intersections.Count;
		for (int n=0; n<numIntersect; ++n)
		{
			Intersection intersect = threadA.m_Intersections[n];
			if (intersect.otherThread == threadB){
				return;
			}
		}

		Vector2 loc = intersect_pt;
		Vector2 locOther = intersect_pt;

		if (!threadA.ValidateIntersection(loc)){
			return;
		}
		if (!threadB.ValidateIntersection(locOther)){
			return;
		}
		
		threadA.AddActualIntersection(loc, threadB);
		threadB.AddActualIntersection(locOther, threadA);
	}

	/// <summary>
	/// Locations are read through the other thread's path, so the order uses current world
	/// positions. Example: (5,1), (5,3), (9,0) sort to (9,0), (5,3), (5,1).
	/// </summary>
	void SortIntersections()
	{
		m_Intersections.Sort(delegate(Intersection a, Intersection b) { 
				if (a.location.x != b.location.x) {
					return -a.location.x.CompareTo(b.location.x); 
				}
				return -a.location.y.CompareTo(b.location.y); 
		});
		m_bNeedsIntersectionsSorted = false;
	}
	

	bool ValidateIntersection(Vector2 intersect_pt)
	{

		return true;
	}
	
	bool CanBeUsedInWeb()
	{
		//Can only be used in a new web if it is done spinning or has already finished.
		return m_State != SilkThreadState.Spinning && 
			   m_State != SilkThreadState.Snapping;
	}
	
	/// <summary>
	/// Finds closed polygons formed by this thread and the threads crossing it, keeps the best
	/// non-overlapping ones and creates a web for each through the owner. A side along this thread
	/// needs two crossings.
	/// </summary>
	void FindAndCreateWebs()
	{
		if (m_Intersections.Count <= 1){
			//no polys can be made with thread
			return;
		}
		//-- A poly is a collection of points, all connected together through a set of threads
		//-- This is done through a depth first search

		//threads   -- the current path of threads within the poly
		List<SilkThread> threads = new List<SilkThread>();
		//inters    -- the intersection points along the current path of the poly
		List<SilkThread.Intersection > inters = new List<Intersection>();
		//polys     -- the discovered poly paths
		List<PolyData> polys   = new List<PolyData>();

		threads.Add(this);

		//-- On the first loop we look at ALL of the intersecting threads
		int lastIntersectionIdx = (m_Intersections.Count-1);
		// Seeds a side along this thread from crossing n1 to a later n2 and passes it to FindPolys
		// with the thread at n2 as the next side. The second loop seeds the same sides in the
		// reverse direction, so polygons on both sides of this thread are reached.
		for (int n1=0; n1<lastIntersectionIdx; ++n1)
		{
			Intersection  isect        = m_Intersections[n1];
			inters.Add(isect);
			
			for (int n2=lastIntersectionIdx; n2>n1; n2--)
			{
				
				Intersection otherIsect = m_Intersections[n2];
				SilkThread otherOtherThread      = otherIsect.otherThread;
				if (!otherOtherThread.CanBeUsedInWeb()){continue;}
				if ((isect.location-otherIsect.location).SqrMagnitude() < 0.0001f){continue;} //to protect vs dupes 
				
				inters.Add(otherIsect);
				threads.Add(otherOtherThread);
				FindPolys(threads,inters,polys);
				threads.RemoveAt(threads.Count-1);
				inters.RemoveAt(inters.Count-1);
			}
			inters.RemoveAt(inters.Count-1);
		}
		
		for (int n1=lastIntersectionIdx; n1>0; --n1)
		{
			Intersection  isect        = m_Intersections[n1];
			inters.Add(isect);
			
			for (int n2=0; n2<n1; ++n2)
			{
				
				Intersection otherIsect = m_Intersections[n2];
				SilkThread otherOtherThread      = otherIsect.otherThread;
				if (!otherOtherThread.CanBeUsedInWeb()){continue;}
				if ((isect.location-otherIsect.location).SqrMagnitude() < 0.0001f){continue;} //to protect vs dupes 
				
				inters.Add(otherIsect);
				threads.Add(otherOtherThread);
				FindPolys(threads,inters,polys);
				threads.RemoveAt(threads.Count-1);
				inters.RemoveAt(inters.Count-1);
			}
			inters.RemoveAt(inters.Count-1);
		}

		// Highest ValueScore first, so in the overlap pass a better polygon claims its area before
		// weaker ones.
		polys.Sort(delegate(PolyData a, PolyData b) { 
			return b.poly.ValueScore.CompareTo(a.poly.ValueScore); 
		});

		//make sure not to double up on an area;
		int numPolys = polys.Count;
		List<bool> bDelete = new List<bool>();
		for (int n=0; n<numPolys; ++n){
			bDelete.Add(false);
		}	
		
		// Working back from the lowest score, polygons under MinWebArea are marked until the first
		// large enough one; only this trailing run is tested.
		for (int n=numPolys-1; n>=0; --n)
		{
			if (polys[n].poly.Area < GameEngine.Singleton.MinWebArea){
				bDelete[n] = true;
			} else {
				break;
			}
		}
		
		// Each kept polygon is grown by two world-scaled units, and any lower-scored polygon whose
		// centre falls inside is dropped, so a loop found by both seeding passes yields one web.
		float ZERO_TOL = 2.0f*GameEngine.Singleton.WorldScalar;
		for (int n1=0; n1<numPolys-1; ++n1)
		{
			if (bDelete[n1]){continue;}
			Poly2D grow = polys[n1].poly.Copy();
			grow.Grow(ZERO_TOL);
			for (int n2=numPolys-1; n2>n1; --n2)
			{
				if (bDelete[n2]){continue;} //we will already be deleting it
				Poly2D poly = polys[n2].poly;
				if (grow.Contains(poly.GetCenter())){
					bDelete[n2] = true;
				}
			}
		}
		
		//-- The final list of webs to create is in polys, along with the set of threads that make
		//-- up those webs. We can associate webs with threads with that
		Spider owner = m_Owner;
		// Each web uses this thread's start path and the polygon's threads, and every one of those
		// threads records it.
		List<SpiderWeb> webs = new List<SpiderWeb>();
		for (int n=0; n<polys.Count; ++n) 
		{
			bool bInVisible = false;
			if (bDelete[n]){continue;}
			PolyData        pd    = polys[n];
			Poly2D          poly    = pd.poly;
			
			SpiderWeb newWeb = owner.AddNewSpiderWeb(poly, pd.num_virtual_threads, bInVisible, 
			StartDynamicPath,
			polys[n].threads.ToArray());
			webs.Add(newWeb);
			
			//-- Add web info to thread info
			foreach (SilkThread thread in pd.threads){
				thread.AddNewConnectedWeb(newWeb);
			}
		}

		// The game mode is notified once with all webs from this call, and not at all when none
		// were made.
		if (webs.Count > 0)
		{
			GameEngine.Singleton.CurrentLevelData.CurrentGameMode.NotifyWebsCreated(owner,webs);
		}
	}

	/// <summary>
	/// Depth-first walk for one polygon. The last two intersections give the direction of the side
	/// just travelled; the walk moves along 'other' from where it crosses 'current', trying
	/// crossings on the side dirCurrentPerp points to. threads and intersections stay the same
	/// length and are pushed and popped around each recursion, so callers see them unchanged.
	/// </summary>
	void FindPolys(
		List<SilkThread> threads, 
		List<Intersection> intersections,
		List<PolyData> poly_data,
		float radians_travelled = 0)
	{
		int max_support_size = 10;
		int numIntersect = intersections.Count;
		// Paths are capped at ten crossings.
		if (numIntersect > max_support_size){return;} //special case fail
		
		Vector2 dirCurrent = (intersections[numIntersect-1].location - intersections[numIntersect-2].location);
		dirCurrent.Normalize();
		Vector2 dirCurrentPerp = TSMath.RotateVector(dirCurrent, -90.0f);

		SilkThread current = threads[numIntersect-2];
		SilkThread other   = threads[numIntersect-1];
		SilkThread start   = threads[0];
		// On the first step current is the start thread, so no loop can close yet.
		bool bNeedToCloseLoop = (start != current);
		
		// A thread with fewer than two crossings cannot carry another side.
		if (other.m_Intersections.Count <= 1){return;}
        			
		// Webs already shared by the two threads, used below to reject a turn that wraps around an
		// existing web.
		List<SpiderWeb> commonWebs = new List<SpiderWeb>();
       	foreach (SpiderWeb web in other.m_ConnectedWebs)
		{
			foreach (SpiderWeb myOldWeb in current.m_ConnectedWebs)
			{
				if (web == myOldWeb){
					commonWebs.Add(web);
				}
			}
		}

		//find other intersect with current
		int startOfs = 0;
		// Where other crosses current; the next side starts here.
		for ( ; startOfs < other.m_Intersections.Count; ++startOfs)
		{
			if (other.m_Intersections[startOfs].otherThread == current){break;}
		}
		
		Vector2 pathStart = other.m_Intersections[startOfs].location;
		int otherCount = other.m_Intersections.Count;
		int n = 0;

		while (n < otherCount)
		{
			if (n == startOfs)
			{
				n++;
				continue;
			}

			Intersection isect = other.m_Intersections[n];
			SilkThread t			      = isect.otherThread;

			if (!t.CanBeUsedInWeb()){
				n++;
				continue;
			}
			Vector2 dirOther = isect.location - pathStart;
			if (dirOther.SqrMagnitude() < 0.0001f)
			{
				n++;
				continue;
			}
			dirOther.Normalize();

			float dotRight = Vector2.Dot(dirCurrentPerp, dirOther);

			// Crossings on the negative side of dirCurrentPerp lie the wrong way along other. One
			// before startOfs makes the scan jump past startOfs; one after it ends the scan, since
			// sorted points on a straight thread stay in order along it.
			if (dotRight < 0)
			{
				if (n<startOfs){
					n = startOfs+1;
					continue;
				} else {
					break;
				}
			}
			// A turn sharper than the allowed angle ends this whole call, not just this candidate.
			float dot  = Vector2.Dot(dirCurrent, dirOther);
			if (dot < m_CosMaxAngleBetweenThreads)
			{
				//fails max bend
				return;
			}
			
			//we can't go to the right if the path has already bent to the left enough to eclipse the web
			foreach (SpiderWeb web in commonWebs)
			{
				Vector2 webCenter = web.Poly.GetCenter();
				Vector2 dirOtherPerp = TSMath.RotateVector(dirOther, -90.0f);
				Vector2 localLoc = webCenter - isect.location;
				localLoc.Normalize();
				
				Vector2 dirEclipse = webCenter - pathStart;
				dirEclipse.Normalize();

				float dotOtherPerpLocal = Vector2.Dot(dirOtherPerp, localLoc);
				float dotCurWebPerp     = Vector2.Dot(dirCurrentPerp,dirEclipse);
				
				// Rejects the step when the shared web's centre lies on the positive perpendicular
				// side both of the new side and of the current direction from the side's start.
				if (dotOtherPerpLocal > 0.0f && dotCurWebPerp > 0.0f)
				{
					return;
				}
			}
			
			// Closing needs the start thread back within 0.1 units of the first recorded point,
			// with total turning at most 2π. Example: turns of 1.5, 1.6 and 1.7 radians sum to
			// 4.8, within 6.28.
			if (bNeedToCloseLoop && t == start && 
			    (isect.location - intersections[0 ].location).SqrMagnitude() < 0.01f)
			{
				float numRadiansTravelled = radians_travelled;
				float thisTurnAmount      = Mathf.Acos(dot);
				numRadiansTravelled      += thisTurnAmount;
				if (numRadiansTravelled <= Mathf.PI*2.0f)
				{
					//found our closed loop
					CreateAndAddPoly(poly_data, intersections,threads);
				}
			}
			
			// Threads already on the path are not revisited, which also bounds the recursion.
			if (!threads.Contains(t))
			{
				float numRadiansTravelled = radians_travelled;
				float thisTurnAmount      = Mathf.Acos(dot);
				numRadiansTravelled      += thisTurnAmount;
				if (numRadiansTravelled <= Mathf.PI*2)
				{
					intersections.Add(isect);
					threads.Add(t);
					FindPolys(threads,intersections,poly_data,numRadiansTravelled);
					threads.RemoveAt(threads.Count-1);
					intersections.RemoveAt(intersections.Count-1);
				}
			}
			n++;
		}
	}

	/// <summary>
	/// One vertex per crossing in walk order. The thread list is copied because the caller keeps
	/// pushing and popping the shared list.
	/// </summary>
	void CreateAndAddPoly(List<PolyData> poly_data, List<Intersection> intersections, List<SilkThread> threads)
	{
		PolyData pd = new PolyData(m_CreatedOnGamePlane);
		pd.threads	     = new List<SilkThread>(threads);
		foreach (Intersection intersect in intersections)
		{
			pd.poly.AddVert(intersect.location);
		}

		int real_thread_count = 0;
		int virtual_thread_count = 0;
		foreach (SilkThread thread in pd.threads){
			if (!thread.m_bIsVirtual){
				real_thread_count += 1;
			} else {
				virtual_thread_count += 1;
			}
		}

		// Polygons with fewer than three real threads are discarded.
		if (real_thread_count >= 3)
		{
			pd.num_virtual_threads = virtual_thread_count;
			poly_data.Add(pd);
		}
	}

	/// <summary>
	/// Arms the dirty timer with a random delay under 0.3 seconds so the points are rebuilt once
	/// the web exists.
	/// </summary>
	void AddNewConnectedWeb(SpiderWeb newWeb)
	{
		m_ConnectedWebs.Add(newWeb);
		m_bDirtyIntersections = true;
		m_FixupDirtyIntersectionTimer = UnityEngine.Random.Range(0.0f,0.3f);
	}

	public void RemoveConnectedWeb(SpiderWeb web)
	{
		m_ConnectedWebs.Remove(web);
	}

	public bool IsPartOfStrongWeb()
	{

		for (int i=0; i<m_ConnectedWebs.Count; ++i)
		{
			SpiderWeb web = m_ConnectedWebs[i];
			if (web.StrongWeb){
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Each point is pushed 15 world-scaled units further out along the line between them and
	/// passed with the original point; each end takes its own thread's start path.
	/// </summary>
	SilkThread AddVirtualSilkThread(SilkThread pThreadA, SilkThread pThreadB, Vector2 ptA, Vector2 ptB)
	{
		Vector2 dir = ptB - ptA;
		dir.Normalize();
		
		float extendDist = 15.0f*GameEngine.Singleton.WorldScalar;
		Vector2 locA = ptA + -dir*extendDist;
		Vector2 locB = ptB + dir*extendDist;
		SilkThread pNewThread = m_Owner.AddNewSilkThread(locA,ptA,pThreadA.StartDynamicPath,locB,ptB,pThreadB.StartDynamicPath,m_Owner);
		return pNewThread;
	}

	/// <summary>
	/// Bridges this thread's free ends to nearby ends of other real threads. For each end not on a
	/// web and each other end within VirtualThreadDistance and not on a web, a virtual thread is
	/// made when both facing side slots are free, and it is stored in the slot on both ends. A
	/// thread already crossed is skipped unless the crossing lies beyond VirtualThreadRejectDist
	/// from that end.
	/// </summary>
	void CreateVirtualSilkThreads()
	{
		GameObject parent = GameObject.FindGameObjectWithTag("SilkThreadParent");
		if (parent == null){return;}
		
		// Iterates a copy, so threads added to the container during the loop are not visited in
		// this pass.
		List<SilkThread> allThreads = new List<SilkThread>(SilkThreadContainer.Singleton.GetAllSilkThreads());

		// Squared to compare with sqrMagnitude.
		float threshSq = Mathf.Pow(GameEngine.Singleton.VirtualThreadDistance, 2);
		float rejectSq = Mathf.Pow(GameEngine.Singleton.VirtualThreadRejectDist, 2);
		
		int numIntersections = m_Intersections.Count;
		Vector2 intersection = default(Vector2);
		bool bIsIntersecting = false;
			
		// This thread's sides come from the anchor-to-target direction; dir is reused in the loop
		// for the other thread, which leaves rightDir and leftDir unchanged.
		Vector2 dir = m_TargetInfo.real_location - m_AnchorInfo.real_location;
		dir.Normalize();
		Vector2 rightDir = TSMath.RotateVector(dir, -90.0f);
		Vector2 leftDir  = -rightDir;
		foreach (SilkThread other in allThreads)
		{
			if (other == this){continue;} //safety check
			if (!other.CanBeUsedInWeb()){continue;}
			if (other.m_bIsVirtual){continue;}  //do not use virtual threads as a target point
			
			// Skips threads whose four end slots are all taken.
			if (other.m_AnchorInfo.bHasCreatedVirtualThread_Right &&
				other.m_AnchorInfo.bHasCreatedVirtualThread_Left &&
				other.m_TargetInfo.bHasCreatedVirtualThread_Right &&
				other.m_TargetInfo.bHasCreatedVirtualThread_Left){continue;}
			
			//-- If this is false multiple virtual threads can be created with other
			bIsIntersecting = false;
			for (int n=0; n<numIntersections; ++n)
			{
				if (m_Intersections[n].otherThread == other)
				{
					bIsIntersecting = true;
					intersection    = m_Intersections[n].location;
					break;
				}
			}
			
			if (!m_AnchorInfo.bOnWeb)
			{
				float sqrMag = 0;
				if (bIsIntersecting){
					sqrMag = (intersection - m_AnchorInfo.real_location).sqrMagnitude;
				}
				if (!bIsIntersecting || sqrMag > rejectSq)
				{
					//Have we violated the Anchor?
					Vector2 dirAnchorToOtherAnchor = other.m_AnchorInfo.real_location - m_AnchorInfo.real_location;
					float distAnchorToOtherAnchor = dirAnchorToOtherAnchor.sqrMagnitude;
					if (distAnchorToOtherAnchor < threshSq && !other.m_AnchorInfo.bOnWeb)
					{
						dirAnchorToOtherAnchor.Normalize();
						dir = other.m_TargetInfo.real_location - other.m_AnchorInfo.real_location;
						dir.Normalize();
						// An end's Right slot is on the right when looking from that end into its
						// thread; the other end's direction is taken the same way. The pair is
						// linked only if this end sits on the other end's opposite side, and both
						// slots are free.
						bool bToRight = (Vector2.Dot(dirAnchorToOtherAnchor, rightDir) > 0.0f);
						
						if (bToRight && !m_AnchorInfo.bHasCreatedVirtualThread_Right)
						{
							Vector2 leftDir2  = TSMath.RotateVector(dir, 90);
							bool bAnchorToOtherAnchorRightOfOtherLeftDir = (Vector2.Dot(dirAnchorToOtherAnchor, leftDir2) < 0.0f);
							if (bAnchorToOtherAnchorRightOfOtherLeftDir && !other.m_AnchorInfo.bHasCreatedVirtualThread_Left)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_AnchorInfo.real_location, other.m_AnchorInfo.real_location);
								m_AnchorInfo.bHasCreatedVirtualThread_Right = true;
								m_AnchorInfo.rightVirtualSilkThread         = pNewThread;
								other.m_AnchorInfo.bHasCreatedVirtualThread_Left 		= true;
								other.m_AnchorInfo.leftVirtualSilkThread   		= pNewThread;
							}
						}
						else if (!bToRight && !m_AnchorInfo.bHasCreatedVirtualThread_Left)
						{
							Vector2 right2  = TSMath.RotateVector(dir, -90);
							bool bAnchorToOtherAnchorLeftOfOtherRight = (Vector2.Dot(dirAnchorToOtherAnchor, right2) < 0.0f);
							if (bAnchorToOtherAnchorLeftOfOtherRight && !other.m_AnchorInfo.bHasCreatedVirtualThread_Right)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_AnchorInfo.real_location, other.m_AnchorInfo.real_location);
								m_AnchorInfo.bHasCreatedVirtualThread_Left = true;
								m_AnchorInfo.leftVirtualSilkThread         = pNewThread;
								other.m_AnchorInfo.bHasCreatedVirtualThread_Right 		= true;
								other.m_AnchorInfo.rightVirtualSilkThread   		= pNewThread;
							}
						}
					}
					
					//Have we violated the Target
					Vector2 dirAnchorToOtherTarget = other.m_TargetInfo.real_location - m_AnchorInfo.real_location;
					float distAnchorToOtherTarget = dirAnchorToOtherTarget.sqrMagnitude;
					if (distAnchorToOtherTarget < threshSq && !other.m_TargetInfo.bOnWeb)
					{
						dirAnchorToOtherTarget.Normalize();
						Vector2 dirOtherTargetToAnchor = other.m_AnchorInfo.real_location - other.m_TargetInfo.real_location;
						dirOtherTargetToAnchor.Normalize();
						
						// -- Test for left/right
						bool bToRight = (Vector2.Dot(dirAnchorToOtherTarget, rightDir) > 0.0f);
						
						if (bToRight && !m_AnchorInfo.bHasCreatedVirtualThread_Right)
						{
							Vector2 leftDir2  = TSMath.RotateVector(dirOtherTargetToAnchor, 90);
							bool bAnchorToTargetRightOfTargetLeftDir = (Vector2.Dot(dirAnchorToOtherTarget, leftDir2) < 0.0f);
							if (bAnchorToTargetRightOfTargetLeftDir && !other.m_TargetInfo.bHasCreatedVirtualThread_Left)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_AnchorInfo.real_location, other.m_TargetInfo.real_location);
								m_AnchorInfo.bHasCreatedVirtualThread_Right = true;
								m_AnchorInfo.rightVirtualSilkThread         = pNewThread;
								other.m_TargetInfo.bHasCreatedVirtualThread_Left 		= true;
								other.m_TargetInfo.leftVirtualSilkThread   		= pNewThread;
							}
						}
						else if (!bToRight && !m_AnchorInfo.bHasCreatedVirtualThread_Left)
						{
							Vector2 right2  = TSMath.RotateVector(dirOtherTargetToAnchor, -90);
							bool bAnchorToTargetLeftOfTargetRightDir = (Vector2.Dot(dirAnchorToOtherTarget, right2) < 0.0f);
							if (bAnchorToTargetLeftOfTargetRightDir && !other.m_TargetInfo.bHasCreatedVirtualThread_Right)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_AnchorInfo.real_location, other.m_TargetInfo.real_location);
								m_AnchorInfo.bHasCreatedVirtualThread_Left = true;
								m_AnchorInfo.leftVirtualSilkThread         = pNewThread;
								other.m_TargetInfo.bHasCreatedVirtualThread_Right 		= true;
								other.m_TargetInfo.rightVirtualSilkThread   		= pNewThread;
							}
						}
					}
				}
			}
			
			// The target end repeats the tests mirrored: looking from the target into the thread
			// its right is leftDir, so a neighbour on the leftDir side fills the target's Right
			// slot.
			if (!m_TargetInfo.bOnWeb)
			{
				float sqrMag = 0;
				if (bIsIntersecting){
					sqrMag = (intersection - m_TargetInfo.real_location).sqrMagnitude;
				}
				if (!bIsIntersecting || sqrMag > rejectSq)
				{
					//-- Test if both the target or anchor loc of the other thread is within a certain
					//-- distance from our target. If so, we make a virtual thread from the target to
					//-- the other's anchor and the other's target, respectively
					
					//----- Have we violated the Anchor?
					Vector2 dirTargetToOtherAnchor = other.m_AnchorInfo.real_location - m_TargetInfo.real_location;
					float distTargetToOtherAnchor = dirTargetToOtherAnchor.sqrMagnitude;
					if (distTargetToOtherAnchor < threshSq && !other.m_AnchorInfo.bOnWeb)
					{
						dirTargetToOtherAnchor.Normalize();
						dir = other.m_TargetInfo.real_location - other.m_AnchorInfo.real_location;
						dir.Normalize();
						bool bToLeft = (Vector2.Dot(dirTargetToOtherAnchor, leftDir) > 0.0f);
						
						if (bToLeft && !m_TargetInfo.bHasCreatedVirtualThread_Right)
						{
							Vector2 leftDir2  = TSMath.RotateVector(dir, 90);
							bool bTargetToOtherAnchorLeftOfOtherLeftDir = (Vector2.Dot(dirTargetToOtherAnchor, leftDir2) < 0.0f);
							if (bTargetToOtherAnchorLeftOfOtherLeftDir && !other.m_AnchorInfo.bHasCreatedVirtualThread_Left)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_TargetInfo.real_location, other.m_AnchorInfo.real_location);
								m_TargetInfo.bHasCreatedVirtualThread_Right = true;
								m_TargetInfo.rightVirtualSilkThread         = pNewThread;
								other.m_AnchorInfo.bHasCreatedVirtualThread_Left 		= true;
								other.m_AnchorInfo.leftVirtualSilkThread   		= pNewThread;
							}
						}
						else if (!bToLeft && !m_TargetInfo.bHasCreatedVirtualThread_Left)
						{
							Vector2 right2  = TSMath.RotateVector(dir, -90);
							bool bTargetToOtherAnchorRightOfOtherRightDir = (Vector2.Dot(dirTargetToOtherAnchor, right2) < 0.0f);
							if (bTargetToOtherAnchorRightOfOtherRightDir && !other.m_AnchorInfo.bHasCreatedVirtualThread_Right)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_TargetInfo.real_location, other.m_AnchorInfo.real_location);
								m_TargetInfo.bHasCreatedVirtualThread_Left = true;
								m_TargetInfo.leftVirtualSilkThread         = pNewThread;
								other.m_AnchorInfo.bHasCreatedVirtualThread_Right 		= true;
								other.m_AnchorInfo.rightVirtualSilkThread   		= pNewThread;
							}
						}
					}
					
					//Have we violated the Target
					Vector2 dirTargetToOtherTarget = other.m_TargetInfo.real_location - m_TargetInfo.real_location;
					float distTargetToOtherTarget = dirTargetToOtherTarget.sqrMagnitude;
					if (distTargetToOtherTarget < threshSq && !other.m_TargetInfo.bOnWeb)
					{
						dirTargetToOtherTarget.Normalize();
						Vector2 dirOtherTargetToAnchor = other.m_AnchorInfo.real_location - other.m_TargetInfo.real_location;
						dirOtherTargetToAnchor.Normalize();
						
						// -- Test for left/right
						bool bToLeft = (Vector2.Dot(dirTargetToOtherTarget, leftDir) > 0.0f);
						
						if (bToLeft && !m_TargetInfo.bHasCreatedVirtualThread_Right)
						{
							Vector2 leftDir2  = TSMath.RotateVector(dirOtherTargetToAnchor, 90);
							bool bTargetToOtherTargetLeftOfOtherLeftDir = (Vector2.Dot(dirTargetToOtherTarget, leftDir2) < 0.0f);
							if (bTargetToOtherTargetLeftOfOtherLeftDir && !other.m_TargetInfo.bHasCreatedVirtualThread_Left)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_TargetInfo.real_location, other.m_TargetInfo.real_location);
								m_TargetInfo.bHasCreatedVirtualThread_Right = true;
								m_TargetInfo.rightVirtualSilkThread         = pNewThread;
								other.m_TargetInfo.bHasCreatedVirtualThread_Left 		= true;
								other.m_TargetInfo.leftVirtualSilkThread   		= pNewThread;
							}
						}
						else if (!bToLeft && !m_TargetInfo.bHasCreatedVirtualThread_Left)
						{
							Vector2 right2  = TSMath.RotateVector(dirOtherTargetToAnchor, -90);
							bool bTargetToOtherTargetRightOfOtherRightDir = (Vector2.Dot(dirTargetToOtherTarget, right2) < 0.0f);
							if (bTargetToOtherTargetRightOfOtherRightDir && !other.m_TargetInfo.bHasCreatedVirtualThread_Right)
							{
								SilkThread pNewThread				 = AddVirtualSilkThread(this, other,m_TargetInfo.real_location, other.m_TargetInfo.real_location);
								m_TargetInfo.bHasCreatedVirtualThread_Left = true;
								m_TargetInfo.leftVirtualSilkThread         = pNewThread;
								other.m_TargetInfo.bHasCreatedVirtualThread_Right 		= true;
								other.m_TargetInfo.rightVirtualSilkThread   		= pNewThread;
							}
						}
					}
				}
			}
		}	
	}

	public void SetPercentageToMaxSilkThreadLength(float percentage)
	{
		m_PercentageToMaxSilkThreadLength = percentage;
	}

	public bool IsFinished()
	{
		return m_State == SilkThreadState.Finished;
	}

	/// <summary>
	/// Drawn only when the current camera renders this layer: yellow lines from each real end to
	/// its embedded point, and a cyan sphere of radius 2 at each crossing.
	/// </summary>
	void OnDrawGizmos()
	{
		if ((Camera.current.cullingMask & (1<<this.gameObject.layer)) == 0){
			return;
		}
		Gizmos.color = Color.yellow;

		
		Vector2 startR  = m_AnchorInfo.real_location;
		Vector2 startE  = m_AnchorInfo.embedded_location;
		Vector2 endR   = m_TargetInfo.real_location;
		Vector2 endE    = m_TargetInfo.embedded_location;

		Gizmos.DrawLine(startR, startE);
		Gizmos.DrawLine(endR, endE);

		Gizmos.color = Color.cyan;
	
		foreach (Intersection isect in m_Intersections)
		{
			Vector3 sphere = new Vector3(isect.location.x, isect.location.y, 0);
			Gizmos.DrawWireSphere(sphere,2.0f);
		}
	}

	/// <summary>
	/// No path, edge or web; the real and embedded anchor are the same point, and nothing is
	/// registered with a path or edge.
	/// </summary>
	public void InitializeTopDownSilkThread(Spider owner, Vector2 anchor)
	{	
		m_Owner				  = owner;
		m_State				  = SilkThreadState.TopDownSpinning;
		m_bDirtyIntersections = false;
		m_FixupDirtyIntersectionTimer = 0.0f;
		m_bIsVirtual		  = false;
		m_bNeedsIntersectionsSorted = false;
		m_bCompletedWithHornetTackle = false;
		m_AnchorInfo.dynamicSpiderPath = null;
		m_AnchorInfo.connectedEdge     = null;
		m_AnchorInfo.real_location     = anchor;
		m_AnchorInfo.embedded_location = anchor;
		m_AnchorInfo.bOnWeb			   = false;
		m_AnchorInfo.associatedWeb     = null;


		m_CosMaxAngleBetweenThreads = Mathf.Cos(Mathf.Deg2Rad * GameEngine.Singleton.MaxAngleBetweenThreads);
		m_ThreadPoints     = new List<ThreadPoint>();
		m_Intersections    = new List<Intersection>();
		m_ConnectedWebs    = new List<SpiderWeb>();

		m_CreatedOnGamePlane = m_Owner.CurrentGamePlane;
		SetCurrentGamePlane(owner.CurrentGamePlane, null);
	}

	/// <summary>
	/// From TopDownFinished the update no longer redraws the thread, and breaking it leaves a
	/// lasting remnant.
	/// </summary>
	public void FinishTopDownThread()
	{
		m_State = SilkThreadState.TopDownFinished;
	}

	/// <summary>
	/// Replaces the trigger edge collider's outline with all thread points. The first call with two
	/// or more points adds a kinematic, gravity-free Rigidbody2D and a trigger EdgeCollider2D.
	/// </summary>
	void AddTopDownThreadCollisionEdge()
	{
		if (m_ThreadPoints.Count < 2){return;}

		if (GetComponent<Collider2D>() == null)
		{
			gameObject.AddComponent<Rigidbody2D>();
			GetComponent<Rigidbody2D>().gravityScale = 0.0f;
			GetComponent<Rigidbody2D>().isKinematic = true;
			gameObject.AddComponent<EdgeCollider2D>();
			GetComponent<Collider2D>().isTrigger = true;
		}
		EdgeCollider2D col = gameObject.GetComponent<Collider2D>() as EdgeCollider2D;

		Vector2[] pts = new Vector2[m_ThreadPoints.Count];
		for (int n=0; n<pts.Length; ++n){
			pts[n] = m_ThreadPoints[n].loc;
		}
		col.points = pts; 
	}
}
