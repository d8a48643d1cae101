/*
 * Builds and animates a spider web inside a polygon, then runs it as a soft body. SetPoly
 * subdivides the outline, computes a jittered spiral from the centroid out to the outline, creates
 * one LineMesh per outline point for the radial threads, and fills a colored triangle-fan
 * background mesh. Update then moves through the states in order: radial threads converge, the
 * spiral is drawn point by point, and the web becomes a Verlet soft body in Simulating or
 * Breaking. The simulation runs either in FixedUpdate or on a solver thread, which is chosen by
 * device class. In both cases it writes m_WebPoints back into the spiral and radial LineMeshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpiderWebRenderer : MonoBehaviour
{
	#region variables
	float m_PixelOffsetZ = 2;
	public float radial_thread_width = 1;
	public float spiral_thread_width = 1.5f;
	public Color startColor = Color.white;
	public Color endColor = Color.white;
	public Color startColorStrong = Color.white;
	public Color endColorStrong = Color.white;
	public int maxSpiralPoints = 100;
	public int maxSpiralPointsLowEnd = 50;
	/// <summary>
	/// One node of the web. It holds its own position until a SoftBodyPoint is attached, and after
	/// that it reads and writes through that point.
	/// </summary>
	internal class WebPoint
	{
		Vector3 position;
		public SoftBodyPoint softBodyPoint;
		public Vector3 lastSettledPosition;

		public WebPoint( Vector3 position )
		{
			this.position = position;
		}
		
		/// <summary>
		/// Once softBodyPoint is set, the stored position field is no longer read. Writes then move
		/// the simulated point directly, so the value changes with the solver.
		/// </summary>
		public Vector3 Position
		{
			get
			{
				if( softBodyPoint == null )
					return position;
				else
					return softBodyPoint.position;
			}
			set
			{
				if( softBodyPoint == null )
					position = value;
				else
					softBodyPoint.position = value;
			}
		}
	}
	/// <summary>
	/// Even indices are spiral points and odd indices are segment midpoints. Index 0 is the centre,
	/// and the last 2*N entries (N being the subdivided outline length) end on the outer ring.
	/// </summary>
	WebPoint[] m_WebPoints;
	/// <summary>
	/// Point mass used by TSSoftBody. Its position and last position feed the Verlet integration,
	/// and fixed points serve as anchors.
	/// </summary>
	internal class SoftBodyPoint : ITSSoftBodyPointMass
	{
		public SoftBodyPoint( Vector3 position, bool fixedPosition = false, float mass = 1 ) 
		{ 
			this.position = position; 
			m_lastPosition = position;
			m_fixedPosition = fixedPosition; 
			m_mass = mass;
		}
		public Vector3 position;
		private Vector3 m_lastPosition;
		private float m_mass = 1.0f;
		private float m_inverseMass = -1.0f;
		private Vector3 m_acceleration = Vector3.zero;
		private bool m_fixedPosition;
		private float m_damping = 1.0f;

		public GamePlane CurrentGamePlane;
		public bool CheckCollisions;

		public Vector3 Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
		public Vector3 LastPosition
		{
			get
			{
				return m_lastPosition;
			}
			set
			{
				m_lastPosition = value;
			}
		}
		public float Mass
		{
			get
			{
				return m_mass;
			}
			set
			{
				m_mass = value;
				m_inverseMass = m_mass;
			}
		}

		/// <summary>
		/// Computed lazily as 1/mass while the field still holds the -1 sentinel, then cached.
		/// </summary>
		public float InvMass
		{
			get
			{
				if(m_inverseMass == -1.0f)
					m_inverseMass = 1.0f / m_mass;
				return m_inverseMass;
			}
		}

		public Vector3 Acceleration
		{
			get
			{
				return m_acceleration;
			}
			set
			{
				m_acceleration = value;
			}
		}
		public bool FixedPosition
		{
			get
			{
				return m_fixedPosition;
			}
			set
			{
				m_fixedPosition = value;
			}
		}
		public float Damping
		{
			get
			{
				return m_damping;
			}
			set
			{
				m_damping = value;
			}
		}
		public List<ITSSoftBodyLink> links = new List<ITSSoftBodyLink>();
		public float GravityScalar = 1;
	}
	internal class SoftBodyLink : ITSSoftBodyLink
	{
		private ITSSoftBodyPointMass m_pointMassA;
		private ITSSoftBodyPointMass m_pointMassB;
		private float m_stiffness;
		private float m_restingDistance;

		public SoftBodyLink( ITSSoftBodyPointMass massA, ITSSoftBodyPointMass massB, float stiffness, float restingScale )
		{
			m_pointMassA = massA;
			m_pointMassB = massB;
			m_stiffness = stiffness;
			// The rest length is taken from the two points' positions at construction, scaled
			// down. With restingScale 0.55, a link created 10 units long pulls toward 5.5 and so
			// keeps the web taut.
			m_restingDistance = (massA.Position - massB.Position).magnitude * restingScale; 
		}

		public ITSSoftBodyPointMass PointMassA
		{
			get
			{
				return m_pointMassA;
			}
		}
		public ITSSoftBodyPointMass PointMassB
		{
			get
			{
				return m_pointMassB;
			}
		}
		public float Stiffness
		{
			get
			{
				return m_stiffness;
			}
			set
			{
				m_stiffness = value;
			}
		}
		public float RestingDistance
		{
			get
			{
				return m_restingDistance;
			}
			set
			{
				m_restingDistance = value;
			}
		}
	}
	SoftBodyPoint[] m_SoftBodyPoints;
	public const bool USE_SEPARATE_THREAD_SOFTBODY_SIMULATION_LOW_END = true;
	public const bool USE_SEPARATE_THREAD_SOFTBODY_SIMULATION_HIGH_END = false;
	/// <summary>
	/// Chooses between the threaded solver and FixedUpdate, based on the device's performance class
	/// and the two constants above.
	/// </summary>
	bool UseThreadedSimulation
	{
		get
		{
			if(PerformanceManager.Singleton.IsLowPerformanceDevice())
				return USE_SEPARATE_THREAD_SOFTBODY_SIMULATION_LOW_END;
			return USE_SEPARATE_THREAD_SOFTBODY_SIMULATION_HIGH_END;
		}
	}
	/// <summary>
	/// Set when the last simulation step moved no line point by more than the 0.25 tolerance. While
	/// it is true, integration is skipped until something wakes the web.
	/// </summary>
	bool m_SimulationAtRest;
	Poly2D m_SoftBodyPoly;
	/// <summary>
	/// Holds one entry per subdivided outline point: the original vertex index, or -1 for a point
	/// inserted by subdivision.
	/// </summary>
	int[] m_PolyPointIndexes;
	public float distance_per_division = 32;
	public float distance_per_division_low_end = 80;
	public float distance_subdivide_outer = 128;

	public Material radial_thread_material;
	public Material spiral_thread_material;

	public Material web_background_material;

	public Color32 background_color_center = Color.white;
	public Color32 background_color_outer = Color.white;
	public Color32 background_color_center_strong = Color.white;
	public Color32 background_color_outer_strong = Color.white;
	#endregion

	bool BEEFY_STRONG_WEB_VISUALS = true;

	public float fadeOutWeb_NonSoftBody = 0.5f;
	public float fadeBackgroundOnBreakTime = 1f;

	Poly2D m_WebPoly;

	Vector3[] m_staticSubdividedPoly;
	GameObject webParent;

	LineMesh[] shooting_to_center;
	LineMesh spiral;
	Mesh m_BackgroundMesh;
	
	/// <summary>
	/// The transform matrix seen last time. A change means the object moved, so world positions of
	/// non-simulated points have to be carried along.
	/// </summary>
	Matrix4x4 m_LastWorldToLocalTransformMatrix;

	#region States
	internal enum SpiderWebState
	{
		None,
		ShootingRadialThreads,
		DrawingSpiral,
		Simulating,
		Breaking,
	}

	SpiderWebState webState;
	float stateStartTime;
	#endregion

	#region Animation Times
	public float radial_thread_converge_time = 0.3f; // in seconds
	public float spiral_thread_time_per_point = 0.15f; // in seconds
	public float min_spiral_thread_time = 0.25f;
	public float max_spiral_thread_time = 2f; // the spiral has to fly all the way into the center, so don't animate it as quickly as the radial threads.
	float spiral_thread_time;

	int num_divisions;
	float min_length;
	int current_spiral_point;

	/// <summary>
	/// The target substep length. Larger frame times are split into about this many seconds per
	/// Verlet step.
	/// </summary>
	const float desiredDeltaTime = (1.0f/60.0f);

	object webSimulationHandle;
	float lastWebSimulationTime;

	bool rendererVisible;

	bool m_ForceUpdateSoftBody;
	/// <summary>
	/// True once a snapshot of settled positions exists. While the web is off screen, the points
	/// snap back to this snapshot instead of simulating.
	/// </summary>
	bool m_hasLastSettledPosition;
	#endregion

	/// <summary>
	/// Must be called once before Update runs, because it allocates every array and mesh the other
	/// methods index into. A strong web scales the thread widths and swaps colours first, so
	/// everything built below uses the strong values.
	/// </summary>
	public void SetPoly( Poly2D poly, bool bIsStrongWeb )
	{
		if( bIsStrongWeb && BEEFY_STRONG_WEB_VISUALS )
		{
			radial_thread_width *= 1.33f;
			spiral_thread_width *= 1.25f;

			startColor = startColorStrong;
			endColor = endColorStrong;

			background_color_center = background_color_center_strong;
			background_color_outer = background_color_outer_strong;
		}

		webParent = new GameObject("SpiderWeb_Renderer");
		webParent.transform.parent = poly.GamePlane.transform;
		m_WebPoly = poly;
			
		Vector3 center = Vector3.zero;
		
		List<int> polyPointIndexes = new List<int>();
		List<Vector3> subdivided_poly = new List<Vector3>();
		// Walks each polygon edge, including the closing edge from the last vertex back to the
		// first.
		for (int i = 0; i < m_WebPoly.Verts.Count; i++)
		{
			Vector3 next_vert = (Vector3)m_WebPoly.Verts[(i + 1) % m_WebPoly.Verts.Count];
			Vector3 this_vert = (Vector3)m_WebPoly.Verts[i];
			
			polyPointIndexes.Add(i);
			subdivided_poly.Add(this_vert);
			
			Vector3 diff = next_vert - this_vert;
			
			// Inserts evenly spaced points on long edges. A 300-unit edge with a spacing of 128
			// gives 2 extra points, at 1/3 and 2/3 of the edge.
			int num_subdivisions = (int)(diff.magnitude / distance_subdivide_outer);
			for( int j = 0; j < num_subdivisions; ++j )
			{
				subdivided_poly.Add(this_vert + diff * ((j + 1) / (float)(num_subdivisions+1)));
				polyPointIndexes.Add(-1);
			}
		}
		
		m_PolyPointIndexes = polyPointIndexes.ToArray();
		m_staticSubdividedPoly = subdivided_poly.ToArray();
			
		// The centre is the plain average of the subdivided points, so densely subdivided edges
		// pull it toward themselves.
		foreach (Vector3 vert in m_staticSubdividedPoly)
		{
			center += vert;
		}
		center /= m_staticSubdividedPoly.Length;
			
		float sqSmallestR = float.PositiveInfinity;
		foreach (Vector3 vert in m_staticSubdividedPoly)
		{
			float r = (vert - center).sqrMagnitude;
			if (r < sqSmallestR)
				sqSmallestR = r;
		}
            
		min_length = Mathf.Sqrt(sqSmallestR);
		float distance_per_division_temp;
		float rSquare;
		bool lowEnd = PerformanceManager.Singleton.IsLowPerformanceDevice();
		distance_per_division_temp = lowEnd ? distance_per_division_low_end : distance_per_division;

		// This holds the smallest radius again, not its square, despite the variable name.
		rSquare = Mathf.Sqrt((float)sqSmallestR);
		// divide smallest radial length by the divisions per length
		// round up to get num divisions
		int num_divisions1 = Mathf.CeilToInt(rSquare / distance_per_division_temp) + 1;
			
		// find the avg magnitude of the points on the poly
		rSquare = 0;
		foreach (Vector3 vert in m_staticSubdividedPoly)
		{
			rSquare += (vert - center).magnitude;
		}
		
		int num_divisions2 = Mathf.CeilToInt((rSquare / m_staticSubdividedPoly.Length) / distance_per_division_temp) + 1;
		
		// Ring count blends the smallest and the average radius. For example, a min radius of 100
		// and an average of 200 at spacing 32 give 5 and 8, then (int)(7 + 0.625) = 7.
		num_divisions = (int)(num_divisions2 * .875f + num_divisions1 * .125f);
			
		// Hard limit the number of spiral points...
		int totalSpiralPoints = num_divisions * m_staticSubdividedPoly.Length;
		int totalAllowedSpiralPoints = lowEnd ? maxSpiralPointsLowEnd : maxSpiralPoints;
		// Caps the total spiral points. With 20 outline points and a cap of 100, 7 rings become
		// 100/20 = 5, and never fewer than 2.
		if (totalSpiralPoints > totalAllowedSpiralPoints)
			num_divisions = Mathf.Max(totalAllowedSpiralPoints / m_staticSubdividedPoly.Length, 2);
			
		// Draw Shooting Radial Threads.
		shooting_to_center = new LineMesh[m_staticSubdividedPoly.Length];
		// Each radial thread starts as a zero-length, two-point line at its outline point.
		// UpdateRadialThreadCreation then extends it.
		for (int i = 0; i < m_staticSubdividedPoly.Length; i++)
		{
			GameObject new_thread = new GameObject("RadialThread_" + i);
			new_thread.transform.parent = webParent.transform;
			new_thread.transform.position = Vector3.zero + m_PixelOffsetZ * Vector3.forward;
			new_thread.transform.rotation = Quaternion.identity;
			LineMesh to_center = new_thread.AddComponent<LineMesh>();
			to_center.sharedMaterial = radial_thread_material;
			to_center.AddPoint(m_staticSubdividedPoly[i], Color.white, radial_thread_width);
			to_center.AddPoint(m_staticSubdividedPoly[i], Color.white, radial_thread_width);
			to_center.SetColorsByGradient(endColor, startColor);
			shooting_to_center[i] = to_center;
		}
		
		// Calculate spiral thread points.
		List<Vector3> spiral_points = new List<Vector3>();
		spiral_points.Add(center);

		int current_point = 0;
		int divisions_completed = 1;
		Vector3 point;
		// Emits one point per outline direction per ring, with rings running from 1 to
		// num_divisions. The result is 1 + num_divisions*N points, and the last one is exactly the
		// final outline point.
		while (true)
		{
			Vector3 diff = m_staticSubdividedPoly[current_point] - center;
			float percent = (float)divisions_completed / (float)num_divisions;
			// Radius eases from min_length toward the full outline distance with percent^4, then
			// gets scaled by percent. Inner rings therefore stay near-circular and small, while
			// only the last ring (percent 1) lands on the outline.
			float radius = Mathf.Lerp(min_length, diff.magnitude, Mathf.Pow(percent, 4));
			point = (diff.normalized * radius * percent) + center;
			
			if (divisions_completed < num_divisions)
			{
				// Random outward jitter of up to percent*min_length/num_divisions. It is skipped
				// on the last ring, so the outer ring stays on the outline.
				point += (diff.normalized * (Random.value) * percent * (min_length / num_divisions));
			}
			spiral_points.Add(point);
			
			if (current_point == (m_staticSubdividedPoly.Length - 1) && divisions_completed == num_divisions)
				break;

			current_point++;
			if (current_point >= m_staticSubdividedPoly.Length)
			{
				current_point = 0;
				divisions_completed++;
			}
		}
		
		// Set up points.
		m_WebPoints = new WebPoint[spiral_points.Count * 2 - 1];
		// Interleaves midpoints between consecutive spiral points, giving 2*count-1 web points.
		for (int i = 0; i < m_WebPoints.Length; i++)
		{
			if (i % 2 == 0)
			{
				m_WebPoints[i] = new WebPoint(spiral_points[i / 2]);
			}
			else
			{
				Vector3 a = spiral_points[i / 2];
				Vector3 b = spiral_points[i / 2 + 1];
				Vector3 middle = (a + b) * .5f;
				m_WebPoints[i] = new WebPoint(middle);
			}
		}
		
		MeshFilter m_Fil = GetComponent<MeshFilter>();
		if( m_Fil == null )
			m_Fil = gameObject.AddComponent<MeshFilter>();
		MeshRenderer m_Ren = GetComponent<MeshRenderer>();
		if( m_Ren == null )
			m_Ren = gameObject.AddComponent<MeshRenderer>();
		m_BackgroundMesh = new Mesh();
		m_Fil.mesh = m_BackgroundMesh;
		m_Ren.sharedMaterial = web_background_material;
		
		// Triangle fan: vertex 0 is the centre and vertices 1..N are the outline. The last
		// triangle wraps back to vertex 1 to close the fan.
		Vector3[] verts = new Vector3[m_staticSubdividedPoly.Length+1];
		int[] tris = new int[m_staticSubdividedPoly.Length * 3];
		verts[0] = transform.InverseTransformPoint(center);
		Color32[] cols = new Color32[verts.Length];
		cols[0] = background_color_center;
		for( int i = 0; i < m_staticSubdividedPoly.Length; ++i )
		{
			// Outer vertices are pushed further along +Z than the threads, so the background
			// renders behind them, then converted to local space.
			verts[i+1] = transform.InverseTransformPoint(m_staticSubdividedPoly[i] + Vector3.forward * (m_PixelOffsetZ+2) );
			cols[i+1] = background_color_outer;
			tris[i*3] = 0;
			tris[i*3+1] = i+1;
			tris[i*3+2] = ((i == m_staticSubdividedPoly.Length-1) ? 1 : i+2 );
		}
		m_BackgroundMesh.vertices = verts;
		m_BackgroundMesh.uv = new Vector2[verts.Length];
		m_BackgroundMesh.colors32 = cols;
		m_BackgroundMesh.triangles = tris;
		m_BackgroundMesh.RecalculateNormals();
		m_BackgroundMesh.RecalculateBounds();
		
		stateStartTime = Time.time;
		webState = SpiderWebState.ShootingRadialThreads;
		m_LastWorldToLocalTransformMatrix = transform.worldToLocalMatrix;
			
		// Duration is clamped between the minimum and the maximum. With 41 web points, 0.15*41/2 =
		// 3.075 s is clamped to 2 s.
		spiral_thread_time = Mathf.Clamp(spiral_thread_time_per_point * m_WebPoints.Length / 2, min_spiral_thread_time, max_spiral_thread_time);
	}

	public Poly2D GetPolyFromSoftBody()
	{
		if( m_SoftBodyPoly == null )
			return m_WebPoly;
		return m_SoftBodyPoly;
	}

	/// <summary>
	/// Maps outline index i to its web point on the outer ring, which is the even index
	/// 2*((num_divisions-1)*N + i + 1).
	/// </summary>
	WebPoint SubdividedPoints( int i )
	{
		return m_WebPoints[ m_WebPoints.Length - m_staticSubdividedPoly.Length*2 + 1 + i*2 ];
	}
	WebPoint Center
	{
		get
		{
			return m_WebPoints[0];
		}
	}

	/// <summary>
	/// Drives the creation states by elapsed time since stateStartTime. Soft body stepping is left
	/// to FixedUpdate or the solver thread.
	/// </summary>
	void Update( )
	{
		float passedTime = Time.time - stateStartTime;
		if( webState == SpiderWebState.ShootingRadialThreads )
		{
			UpdateRadialThreadCreation( passedTime );
			UpdatePointsLocalWorldLocation();
		}
		else if( webState == SpiderWebState.DrawingSpiral )
		{
			for (int i = 0; i < m_staticSubdividedPoly.Length; i++)
			{
				LineMesh to_center = shooting_to_center[i];
				Vector3 poly_point = SubdividedPoints(i).Position;
				Vector3 animated_diff = Center.Position - poly_point;
				
				to_center.SetPosition(0, poly_point);
				// Keeps each thread's inner end fixed at (1/num_divisions)^2 of the way from the
				// centre, the point where the radial animation stopped.
				to_center.SetPosition(1, Center.Position - animated_diff * Mathf.Pow(1f / num_divisions, 2));
			}
				
			UpdateSpiralCreation(Time.time - stateStartTime);
			UpdatePointsLocalWorldLocation();
		}
		else if ( webState == SpiderWebState.Simulating )
		{
			UpdatePointsLocalWorldLocation();
		}
		else if ( webState == SpiderWebState.Breaking )
		{	
			// Without soft bodies the threads cannot fall, so their materials fade instead.
			// Because each frame lerps from the already reduced alpha, the fade speeds up, and it
			// reaches 0 once t is 1 or more.
			if(Settings.Singleton.SoftBodyEnabled == 0)
			{
				float t = ((Time.time - stateStartTime)/fadeOutWeb_NonSoftBody);
				Material spiralMaterial = spiral.renderer.material;
				Color tint = spiralMaterial.GetColor("_TintColor");
				tint.a = Mathf.Lerp(tint.a, 0, t);
				spiralMaterial.SetColor("_TintColor",tint);

				foreach( var thread in shooting_to_center ) 
				{
					Material mat = thread.renderer.material;
					Color tint2 = mat.GetColor("_TintColor");
					tint2.a = Mathf.Lerp(tint2.a, 0, t);
					mat.SetColor("_TintColor",tint2);
				}
			}

			{
			Color32[] newColors = new Color32[m_BackgroundMesh.vertexCount];
			// Color32.Lerp clamps t, so the background reaches fully clear after
			// fadeBackgroundOnBreakTime and stays there.
			float t = ((Time.time - stateStartTime) / fadeBackgroundOnBreakTime);
			newColors[0] = Color32.Lerp( background_color_center, Color.clear, t );
			for( int i = 0; i < m_staticSubdividedPoly.Length; ++i )
			{
				newColors[i+1] = Color32.Lerp( background_color_outer, Color.clear, t );
			}
			
			m_BackgroundMesh.colors32 = newColors;
			}
		}

		// Visibility is cached here for the solver and for HitWeb, which may not query the
		// renderer themselves.
		if (spiral != null)
			rendererVisible = spiral.GetComponent<Renderer>().isVisible;
	}

	void UpdateSoftBodyPoly()
	{
		// Rebuilt from the outer ring, keeping only points that correspond to original vertices.
		// The resulting polygon has the same vertex count as the input polygon.
		m_SoftBodyPoly = new Poly2D( m_WebPoly.GamePlane );
		for( int i = 0; i < m_staticSubdividedPoly.Length; ++i )
		{
			if( m_PolyPointIndexes[i] >= 0 )
			{
				int idx = m_WebPoints.Length - m_staticSubdividedPoly.Length*2 + 1 + i*2;
				m_SoftBodyPoly.AddVert( TSMath.Vector3_To_Vector2(m_WebPoints[idx].Position) );
			}
		}
	}

	/// <summary>
	/// When the transform changes, each point's world position is mapped through the old
	/// world-to-local matrix and back out through the new transform. Free simulated points are left
	/// to the solver.
	/// </summary>
	void UpdatePointsLocalWorldLocation()
	{
		if( transform.worldToLocalMatrix != m_LastWorldToLocalTransformMatrix )
		{
			m_ForceUpdateSoftBody = true;
			for( int i = 0; i < m_WebPoints.Length; ++i )
			{
				if( Settings.Singleton.SoftBodyEnabled == 0 ||
				    m_WebPoints[i].softBodyPoint == null ||
				    m_WebPoints[i].softBodyPoint.FixedPosition )
				{
					Vector3 pos = m_LastWorldToLocalTransformMatrix.MultiplyPoint(m_WebPoints[i].Position);
					m_WebPoints[i].Position = transform.TransformPoint(pos);
				}
			}
			
			// Marks the soft body for a forced refresh and refreshes the outline polygon, so both
			// reflect the moved anchors.
			UpdateSoftBodyPoly();
			
			m_LastWorldToLocalTransformMatrix = transform.worldToLocalMatrix;
		}
	}

	/// <summary>
	/// On the main thread this steps the simulation directly. With threading on, it only copies
	/// positions into the line meshes after a forced refresh.
	/// </summary>
	void FixedUpdate()
	{	
		if( UseThreadedSimulation == false )
		{
			Vector2 gravity = GameEngine.Singleton.Gravity;
			
			if (webState == SpiderWebState.Simulating)
			{
				UpdateWebSoftBodySimulation( Time.deltaTime, gravity );
			}
			else if( webState == SpiderWebState.Breaking )
			{
				UpdateWebSoftBodySimulation( Time.deltaTime, gravity );
			}
		}
		else if( m_ForceUpdateSoftBody && (webState == SpiderWebState.Simulating || webState == SpiderWebState.Breaking) ) 
		{
			m_ForceUpdateSoftBody = false;
			
			for (int i = 0; i < m_WebPoints.Length; i++)
			{
				spiral.SetPosition(i, m_WebPoints[i].Position);
			}

			for (int i = 0; i < shooting_to_center.Length; i++)
			{
				for (int j = 0; j < num_divisions; j++)
				{
					// Each step in j moves outward by one full ring, which is 2*N web points,
					// giving web point index 2*(j*N + i).
					int index = (j * m_staticSubdividedPoly.Length * 2) + i * 2;
					shooting_to_center[i].SetPosition(j, m_WebPoints[index].Position);
				}
			}
		}
	}
	
	/// <summary>
	/// Called from FixedUpdate or registered with the solver thread. It integrates the points,
	/// syncs the LineMeshes, and tracks rest and settled snapshots.
	/// </summary>
	void UpdateWebSoftBodySimulation(float deltaTime, Vector2 gravity)
	{
		if(Settings.Singleton.SoftBodyEnabled == 1)
		{
			if(m_ForceUpdateSoftBody)
			{
				// A forced refresh invalidates the settled snapshot, because the anchors may have
				// moved.
				m_hasLastSettledPosition = false;
			}
			else if(!rendererVisible)
			{
				
	// We want this thing to "settle back down" after force occurs...
				if (!m_SimulationAtRest && m_hasLastSettledPosition)
				{
					// While off screen and disturbed, the points snap back to the settled
					// snapshot, with velocity zeroed by matching LastPosition, instead of paying
					// for simulation.
					m_SimulationAtRest = true;
					foreach(var pt in m_SoftBodyPoints)
					{
						if(pt != null)
						{	
							for( int i = 0; i < m_WebPoints.Length; ++i )
							{
								if(m_WebPoints[i].softBodyPoint != null)
								{
									m_WebPoints[i].softBodyPoint.position = m_WebPoints[i].lastSettledPosition;
									m_WebPoints[i].softBodyPoint.LastPosition = m_WebPoints[i].lastSettledPosition;
								}
								spiral.SetPosition(i, m_WebPoints[i].Position);
							}
							
							for (int i = 0; i < shooting_to_center.Length; i++)
							{
								for (int j = 0; j < num_divisions; j++)
								{
									int index = (j * m_staticSubdividedPoly.Length * 2) + i * 2;
									shooting_to_center[i].SetPosition(j, m_WebPoints[index].Position);
								}
							}
						}
					}	
				}
				
				// Off screen, the method always stops here, whether it snapped or not.
				return;
			}
			m_ForceUpdateSoftBody = false;
			
			if(!m_SimulationAtRest)
			{
	// We want to split our update into smaller updates for better results.
				int updateSteps = Mathf.RoundToInt(deltaTime/desiredDeltaTime);
				// Substeps come from rounding: 0.05 s gives 3 steps of about 0.0167 s. Anything
				// under 1/120 s rounds to 0, so that call integrates nothing.
				float fixedDeltaTime = deltaTime/(float)updateSteps;
				for(int i = 0; i < updateSteps; ++i)
				{
					// All constraints are resolved before any position moves, so each step sees a
					// consistent set of positions.
					foreach(var pt in m_SoftBodyPoints)
					{
						if(pt != null)
							TSSoftBody.UpdateVerletConstraints( pt, fixedDeltaTime, pt.links );
					}
					foreach(var pt in m_SoftBodyPoints)
					{
						if(pt != null)
							TSSoftBody.UpdateVerletPosition( pt, fixedDeltaTime, gravity * pt.GravityScalar, pt.CurrentGamePlane, pt.CheckCollisions );
					}
				}
			}
			
			// Assumed at rest until some spiral point is found to have moved beyond 0.25. Radial
			// thread changes do not affect this flag.
			m_SimulationAtRest = true;
			
			for (int i = 0; i < m_WebPoints.Length; i++)
			{
				if (!TSMath.IsEqual(spiral.GetPosition(i), m_WebPoints[i].Position, 0.25f))
				{
					m_SimulationAtRest = false;
					spiral.SetPosition(i, m_WebPoints[i].Position);
				}
			}
			
			for (int i = 0; i < shooting_to_center.Length; i++)
			{
				for (int j = 0; j < num_divisions; j++)
				{
					int index = (j * m_staticSubdividedPoly.Length * 2) + i * 2;
					if (!TSMath.IsEqual(shooting_to_center[i].GetPosition(j), m_WebPoints[index].Position, 0.25f))
					{
						shooting_to_center[i].SetPosition(j, m_WebPoints[index].Position);
					}
				}
			}
			
			// The first rest after a disturbance records the snapshot used while off screen. This
			// is never done while breaking, so a broken web is not restored.
			if(webState != SpiderWebState.Breaking && m_SimulationAtRest && !m_hasLastSettledPosition)
			{
				m_hasLastSettledPosition = true;
				for( int i = 0; i < m_WebPoints.Length; ++i )
				{
					m_WebPoints[i].lastSettledPosition = m_WebPoints[i].Position;
				}
			}
		}
		else if( m_ForceUpdateSoftBody )
		{
			// Soft body is disabled here, so the only change comes from transform moves, which are
			// copied straight into the lines.
			m_ForceUpdateSoftBody = false;
			
			for (int i = 0; i < m_WebPoints.Length; i++)
			{
				spiral.SetPosition(i, m_WebPoints[i].Position);
			}
			
			for (int i = 0; i < shooting_to_center.Length; i++)
			{
				for (int j = 0; j < num_divisions; j++)
				{
					int index = (j * m_staticSubdividedPoly.Length * 2) + i * 2;
					shooting_to_center[i].SetPosition(j, m_WebPoints[index].Position);
				}
			}
		}
	}

	void UpdateRadialThreadCreation(float passedTime)
	{
		float percent = passedTime / radial_thread_converge_time;

		if (percent >= 1)
		{
			// Once the radial threads have converged, the spiral LineMesh is created with two
			// points at the centre and spiral drawing begins.
			webState = SpiderWebState.DrawingSpiral;
			stateStartTime = Time.time;
				
			// Set up spiral
			GameObject spiral_po = new GameObject("Spiral");
			spiral_po.transform.parent = webParent.transform;
			spiral_po.transform.position = Vector3.zero + m_PixelOffsetZ * Vector3.forward;
			spiral_po.transform.rotation = Quaternion.identity;
			spiral = spiral_po.AddComponent<LineMesh>();
			spiral.sharedMaterial = spiral_thread_material;
				
			spiral.AddPoint(Center.Position, Color.white, spiral_thread_width);
			spiral.AddPoint(Center.Position, Color.white, spiral_thread_width);
			spiral.SetColorsByGradient(startColor, endColor);
			spiral.TileX = 0.5f;
			current_spiral_point = 1;
		}
		
		for (int i = 0; i < m_staticSubdividedPoly.Length; i++)
		{
			LineMesh to_center = shooting_to_center[i];
			Vector3 poly_point = SubdividedPoints(i).Position;
			Vector3 animated_diff = Center.Position - poly_point;
			
			to_center.SetPosition(0, poly_point);
			// Mathf.Lerp clamps percent, so overshoot, including infinity from
			// SkipCreationAnimation, leaves the thread at its final length.
			to_center.SetPosition(1, Vector3.Lerp(poly_point, Center.Position - animated_diff * Mathf.Pow(1f / num_divisions, 2), percent));
		}
	}
	void UpdateSpiralCreation(float passedTime)
	{
		for (int i = 0; i < current_spiral_point; i++)
		{
			spiral.SetPosition(i, m_WebPoints[i].Position);
		}
		
		float percentDone = (((float)passedTime) / spiral_thread_time);
		// Measures how far past the current segment the animation is, in segment units. With 41
		// points and half the time gone, that is 20.5 minus (current_spiral_point - 1).
		float divisionPercent = (percentDone - ((1.0f / m_WebPoints.Length) * (current_spiral_point - 1))) * m_WebPoints.Length;
		
		spiral.SetPosition(current_spiral_point, Vector3.Lerp(m_WebPoints[current_spiral_point - 1].Position, m_WebPoints[current_spiral_point].Position, divisionPercent));
		
		// Each whole unit adds one spiral point. A new point starts at the previous position
		// unless a full segment is left, and it is moved to its target on later frames.
		for(; divisionPercent >= 1; divisionPercent -= 1)
		{
			if (current_spiral_point == m_WebPoints.Length - 1)
			{
				// The state changes before CreateSoftBodyPoints, so its SkipCreationAnimation call
				// finds no creation state and does nothing.
				webState = SpiderWebState.Simulating;
				CreateSoftBodyPoints();
				if( UseThreadedSimulation )
				{
					ThreadedVerletSolver.Singleton.RegisterVerletThread( UpdateWebSoftBodySimulation );
				}
				break;
			}
			
			current_spiral_point++;
			Vector3 endr = divisionPercent > 1 ? m_WebPoints[current_spiral_point].Position : m_WebPoints[current_spiral_point - 1].Position;
			spiral.AddPoint(endr, Color.white, spiral_thread_width);
			spiral.SetColorsByGradient(startColor, endColor);
		}
	}
	/// <summary>
	/// Two separate ifs: finishing the radial stage switches to DrawingSpiral, and the second check
	/// then immediately completes the spiral as well.
	/// </summary>
	void SkipCreationAnimation()
	{
		// Skip the creation animation
		if (webState == SpiderWebState.ShootingRadialThreads)
		{
			UpdateRadialThreadCreation(float.PositiveInfinity);
		}
		if (webState == SpiderWebState.DrawingSpiral)
		{
			UpdateSpiralCreation(float.PositiveInfinity);
		}
	}

	void CreateSoftBodyPoints()
	{
		SkipCreationAnimation();
		
		m_SoftBodyPoints = new SoftBodyPoint[ m_WebPoints.Length ];
		
		for( int i = 0; i < m_SoftBodyPoints.Length; ++i )
		{
			// Points from index Length - 2*N onward (the outer ring and its midpoints) are fixed
			// anchors.
			SoftBodyPoint pt = new SoftBodyPoint( m_WebPoints[i].Position, i >= m_WebPoints.Length - m_staticSubdividedPoly.Length*2, 1);
			pt.GravityScalar = 1;
			pt.Damping = .95f;
			m_SoftBodyPoints[i] = pt;
			m_WebPoints[i].softBodyPoint = pt;

			if( i > 0 )
			{
				// Here's the stronger anchors, to make sure the simulation goes.
				SoftBodyLink link = new SoftBodyLink( pt, m_WebPoints[i-1].softBodyPoint, i % 2 == 0 ? 0.15f : .95f, .55f );
				// Chains each point to the previous one along the spiral. Midpoints get stiffness
				// 0.95 and spiral points 0.15, with rest length 0.55 of the current gap.
				m_WebPoints[i].softBodyPoint.links.Add( link );
			}
			if( i == (m_WebPoints.Length-1) )
			{
				// Ties the final point to the point one ring inward.
				SoftBodyLink link = new SoftBodyLink( pt, m_WebPoints[i-m_staticSubdividedPoly.Length*2].softBodyPoint, i % 2 == 0 ? 0.15f : .95f, .55f );
				pt.links.Add( link );
			}
		}

			// Animate the Center Radial Threads.
		
		for (int i = 0; i < shooting_to_center.Length; i++)
		{
			LineMesh to_center = shooting_to_center[i];
			to_center.Clear();
				
			Vector3 animated_diff = SubdividedPoints(i).Position - Center.Position;
			for (int j = 0; j < num_divisions; j++)
			{
				// Radial threads are rebuilt with num_divisions evenly spaced points from the
				// centre to the outline, matching the per-ring indices used when syncing.
				to_center.AddPoint((Center.Position + animated_diff * j / (float)(num_divisions - 1)), Color.white, radial_thread_width);
			}
			
			to_center.SetColorsByGradient(startColor, endColor);
		}
			
		for( int i = 2; i < m_WebPoints.Length; i += 2 )
		{
			int idx = i - m_staticSubdividedPoly.Length*2;
			// Links each spiral point to the point one ring inward, or to the centre for the first
			// ring, with full stiffness and rest length 0.75.
			SoftBodyLink link = new SoftBodyLink( m_WebPoints[i].softBodyPoint, m_WebPoints[idx < 0 ? 0 : idx].softBodyPoint, 1, .75f );
			m_WebPoints[i].softBodyPoint.links.Add( link );
		}
		
		UpdateSoftBodyPoly();
	}

	/// <summary>
	/// Pushes points near position away from it. This only happens in Simulating, while visible and
	/// on non-low-end devices.
	/// </summary>
	[NGUICustomDebugMethod( "Player:HitWeb" )]
	public void HitWeb( Vector2 position, float forceScalar = 1, bool hitClosest = false )
	{
		if( PerformanceManager.Singleton.IsLowPerformanceDevice() == true )
		{
			return;
		}
		if( webState != SpiderWebState.Simulating )
			return;
		if( rendererVisible == false )
			return;
		m_SimulationAtRest = false;
		Vector3 position3d = TSMath.Vector2_To_Vector3(position);
		// The radius is a quarter metre in world units. scale = 1 - d²/r² falls from 1 at the hit
		// to 0 at the radius, so a point at half the radius gets 0.75 of the force.
		float m_MaxDistance = 0.25f * GameEngine.Singleton.MetersToWorldSpace;
		float m_FallOff = 1 / (m_MaxDistance*m_MaxDistance);
		if(hitClosest)
		{
			Vector3 closeDif = Vector3.zero;
			float sqDist = float.PositiveInfinity;
			SoftBodyPoint pointHit = null;
			for( int i = 0; i < m_WebPoints.Length; ++i )
			{
				Vector3 dif = m_WebPoints[i].Position - position3d;
				if( dif.sqrMagnitude < sqDist && dif.sqrMagnitude < m_MaxDistance * m_MaxDistance )
				{
					closeDif = dif;
					sqDist = dif.sqrMagnitude;
					pointHit = m_WebPoints[i].softBodyPoint;
				}
			}
			if(sqDist < float.PositiveInfinity)
			{
				float scale = 1 - closeDif.sqrMagnitude * m_FallOff;
				TSSoftBody.AddForce(pointHit, scale * 40000 * forceScalar * closeDif.normalized );
			}
		}
		else
		{
			for( int i = 0; i < m_WebPoints.Length; ++i )
			{
				Vector3 dif = m_WebPoints[i].Position - position3d;
				if( dif.sqrMagnitude < m_MaxDistance * m_MaxDistance )
				{
					float scale = 1 - dif.sqrMagnitude * m_FallOff;
					// Force points from the hit toward each point, so the web is pushed outward
					// from the impact.
					TSSoftBody.AddForce(m_WebPoints[i].softBodyPoint, scale * 40000 * forceScalar * dif.normalized );
				}
			}
		}
	}
	
	/// <summary>
	/// Overwrites every link's stiffness with the same value, erasing the per-link stiffness set at
	/// creation, and wakes the simulation.
	/// </summary>
	public void SetSoftBodyGravityCoefficientAndLinkStrength( float gravityCoefficient, float linkStrength )
	{
		if(m_WebPoints != null)
		{
			m_SimulationAtRest = false;
			foreach( WebPoint pt in m_WebPoints )
			{
				if( pt.softBodyPoint != null )
				{
					pt.softBodyPoint.GravityScalar = gravityCoefficient;
					foreach( SoftBodyLink link in pt.softBodyPoint.links )
					{
						link.Stiffness = linkStrength;
					}
				}
			}
		}
	}
	
	[NGUICustomDebugMethod( "Player:BreakWeb" )]
	public void BreakWeb( GamePlane collidingPlane )
	{
		// Skipping the animation first creates the soft body points, so the gravity and link
		// changes below have points to act on.
		SkipCreationAnimation();
		
		SetSoftBodyGravityCoefficientAndLinkStrength( 1.0f, 0.05f );
		TurnOnWebCollision( collidingPlane );
		
		stateStartTime = Time.time;
		m_hasLastSettledPosition = false;
		webState = SpiderWebState.Breaking;
	}
	
	/// <summary>
	/// Assigns the plane to every simulated point and wakes the simulation.
	/// </summary>
	public void TurnOnWebCollision( GamePlane collidingPlane )
	{
		if( m_WebPoints != null )
		{
			m_SimulationAtRest = false;
			foreach( WebPoint pt in m_WebPoints )
			{
				if( pt.softBodyPoint != null )
				{
					pt.softBodyPoint.CurrentGamePlane = collidingPlane;
					if( UseThreadedSimulation == false )
					{
						// To avoid a race condition with the other thread, we will only set this value on the main thread
						// if we aren't using the second thread
						pt.softBodyPoint.CheckCollisions = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the outer anchor points, or an empty list before the soft body exists.
	/// </summary>
	public List<ITSSoftBodyPointMass> GetFixedSoftBodyPoints()
	{
		List<ITSSoftBodyPointMass> pts = new List<ITSSoftBodyPointMass>();
		if( m_WebPoints != null )
		{
			foreach( WebPoint pt in m_WebPoints )
			{
				if( pt.softBodyPoint != null && pt.softBodyPoint.FixedPosition )
				{
					pts.Add( pt.softBodyPoint );
				}
			}
		}
		return pts;
	}

	void OnDrawGizmos()
	{
		int layerFlag = 1 << gameObject.layer;
		if ((Camera.current.cullingMask & layerFlag) == 0)
			return;
		
		// Red means moving, blue means at rest, and green means at rest with a settled snapshot.
		Gizmos.color = (m_SimulationAtRest ? Color.blue : Color.red);
		if( m_SimulationAtRest && m_hasLastSettledPosition )
			Gizmos.color = Color.green;
		Poly2D poly = GetPolyFromSoftBody();
		for( int i = 0; i < poly.NumVerts; ++i )
		{
			Gizmos.DrawLine( poly.Verts[i], poly.Verts[ (i+1)%poly.NumVerts ] );
		}	
	}

	/// <summary>
	/// Destroys the parent object holding the thread LineMeshes, since it is attached to the game
	/// plane and not to this object.
	/// </summary>
	void OnDestroy()
	{
		// App destroying, abort
		if (GameEngine.s_bAppShuttingDown)
			return;

		if ( webParent )
			Destroy( webParent.gameObject );
	}
		
	/// <summary>
	/// A linear scan that keeps the two nearest web points by squared distance. Offsets run from
	/// each point to position, and an index stays -1 if fewer points exist.
	/// </summary>
	public void GetClosestPointsAndOffsets( Vector3 position, out int webAnchorIndexA, out Vector3 webAnchorOffsetA, out int webAnchorIndexB, out Vector3 webAnchorOffsetB )
	{
		Vector3 closestPoint = Vector3.zero, secondClosestPoint = Vector3.zero;
		float closestDiff = float.PositiveInfinity, secondClosestDiff = float.PositiveInfinity;
		
		int closestIdx = -1, secondClosestIdx = -1;
		
		for( int i = 0; i < m_WebPoints.Length; ++i )
		{
			WebPoint pt = m_WebPoints[i];
			
			float dist = (pt.Position-position).sqrMagnitude;
			if( dist < closestDiff )
			{
				secondClosestDiff = closestDiff;
				secondClosestPoint = closestPoint;
				secondClosestIdx = closestIdx;

				closestDiff = dist;
				closestPoint = pt.Position;
				closestIdx = i;
			}
			else if( dist < secondClosestDiff )
			{
				// A point that ties the closest distance lands here, becoming second closest.
				secondClosestDiff = dist;
				secondClosestPoint = pt.Position;
				secondClosestIdx = i;
			}
		}
		
		webAnchorIndexA = closestIdx;
		webAnchorOffsetA = position - closestPoint;
		
		webAnchorIndexB = secondClosestIdx;
		webAnchorOffsetB = (position - secondClosestPoint);	
	}

	/// <summary>
	/// idx follows the m_WebPoints layout: even indices are spiral points and odd ones are
	/// midpoints.
	/// </summary>
	public Vector3 GetWebSpiralPointPosition( int idx )
	{
		return m_WebPoints[idx].Position;
	}
}
