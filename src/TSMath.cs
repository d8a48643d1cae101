using UnityEngine;
using System.Collections.Generic;

// LineSegment is a struct to pass around line segments for the intersection methods, also has a helper method to find the closest point

public struct LineSegment
{
    public LineSegment(Vector2 start, Vector2 end) 
    {
        A = start;
        B = end;
    }

    public LineSegment(float start_x, float start_y, float end_x, float end_y) 
    {
        A = new Vector2(start_x, start_y);
        B = new Vector2(end_x, end_y);
    }
    public Vector2 A;
    public Vector2 B;

    // Returns the point on the segment closest to C, found with the dot product
    public Vector2 GetClosestPoint(Vector2 C)
    {   
        // s is the projection of C onto AB as a fraction of its length: 0 at A, 1 at B. With A
        // equal to B the divide is 0/0 and s is NaN, so both tests fail and A plus NaN is
        // returned.
        Vector2 a = C - A;
        Vector2 b = B - A;
        float s = Vector2.Dot(a, b) / Vector2.Dot(b, b);

        // Before the line segment?
        if (s <= 0)
        { 
            return A;
        }
        // Past the line segment?
        else if (s >= 1)
        {
            return B;
        }

        // On the line segment, so return A + what we found was the scalar from the dot product
        return (A + b * s);
    }
}

[System.Serializable]
public class Poly2D
{
    private GamePlane m_AssociatedPlane; // the plane that this poly is referencing for verts
    private List<Vector2> m_Verts;
    private Vector2 m_Min;
    private Vector2 m_Max;
    private float m_CachedArea;
    private bool m_CachedAreaDirty;

    public Poly2D(GamePlane associatedPlane)
    {
        Init(Vector2.zero, Vector2.zero, associatedPlane);
    }

    public Poly2D(Vector2 min, Vector2 max, GamePlane associatedPlane)
    {
        Init(min, max, associatedPlane);
    }
	
    public Poly2D(Vector2 min, Vector2 max, GamePlane associatedPlane, float cachedArea)
	{
        Init(min, max, associatedPlane, cachedArea);
	}
	
    // Added for convenience: There is a case where we need the Game Plane for an associated Poly but it's not producing at all times.
    // Thus instead of deriving the game plane every frame, we should be able to just grab it from the poly itself.
    public GamePlane GamePlane
    {
        get { return m_AssociatedPlane; }
    }

    public int NumVerts
    {
        get { return m_Verts.Count; }
    }

    /// A deep copy of this poly.
    public Poly2D Copy()
    {
        return (new Poly2D(m_AssociatedPlane){
            m_Verts = new List<Vector2>(m_Verts),
            m_Min = m_Min,
            m_Max = m_Max,
            m_CachedArea = m_CachedArea,
            m_CachedAreaDirty = m_CachedAreaDirty});
    }
	
    public List<Vector2> Verts
    {
        get { return m_Verts; }
    }

    public float Area
    {
        get
        {
            // The cache is trusted only while clean; AddVert and Grow mark it dirty. A cachedArea
            // passed to a constructor is not read, because Init sets the dirty flag anyway.
            if (!m_CachedAreaDirty)
            {
                return m_CachedArea;
            }

            // Needs at least one vertex or m_Verts[0] throws. With one or two vertices the loop
            // never runs and the area is 0.
            float totalArea = 0 ;
            // Fan-triangulating the faces from the first vertex of a face, can be done because we are working with only Polys.
            Vector2 startVert = m_Verts[0];
            for (int i = 1; i < NumVerts - 1; ++i)
            {
                Vector2 current = m_Verts[i];
                Vector2 next = m_Verts[i+1];
                // Calcuate the lengths of the triangle's sides, for heorn's formula
                float sideA = (current - startVert).magnitude;
                float sideB = (next - current).magnitude;
                float sideC = (startVert - next).magnitude;
                float s = (sideA + sideB + sideC) * 0.5f; // s == semiperimeter noting /2 used to get half
                // Rounding can push this product slightly below zero for a degenerate triangle,
                // so it is clamped at zero before Sqrt.
                float inner = s * (s - sideA) * (s - sideB) * (s - sideC);
                float area = Mathf.Sqrt(Mathf.Max(0f, inner));
                totalArea += area; 
            }
            // Cache away the calculations.
            m_CachedAreaDirty = false;
            m_CachedArea = totalArea; 

            return m_CachedArea;
        }
    }
	
	public float ValueScore
	{
		get
		{
			//* In basic terms, our cell's value is determined by two things: its area and its number of vertices
 			//* NumVerts should be much more important than area, so we make it 10,000x more important
 			//* This ensures that a poly with more vertices is prioritized over a larger poly, even if the larger one is marginally larger.
			float vertScore = NumVerts * 10000;
			float areaScore = Area;
			
			return vertScore + areaScore;
		}
	}
	
	// Shared setup for the constructors, the game plane is injected here.
    private void Init(Vector2 min, Vector2 max, GamePlane associatedPlane = null, float cachedArea = 0)
    {
        // Starts dirty so the first Area read computes from the real vertices.
        m_CachedAreaDirty = true;
        m_Min = min;
        m_Max = max;
        m_CachedArea = cachedArea;
        m_Verts = new List<Vector2>();
        m_AssociatedPlane = associatedPlane;
    }

    public void AddVert(Vector2 a)
    {
        m_Verts.Add(a);
        // The first vertex seeds the box, overriding whatever min and max came from the
        // constructor. Later vertices only widen it.
        if (m_Verts.Count == 1)
        {
            m_Min = a;
            m_Max = a;
        }
        else
        {
            if (a.x < m_Min.x)
            {
                m_Min.x = a.x;
            }
            if (a.x > m_Max.x)
            {
                m_Max.x = a.x;
            }
            if (a.y < m_Min.y)
            {
                m_Min.y = a.y;
            }
            if (a.y > m_Max.y)
            {
                m_Max.y = a.y;
            }
        }
        m_CachedAreaDirty = true;
    }

    // Using the half plane algorithm seen here: http://gamedev.stackexchange.com/questions/53696/2d-convex-polygon-in-point-intersection
    // The poly being tested must be clockwise in winding order (as the web search builds them), that is required. We could add an auto fix, but we won't, because that's a little slow and we don't need it.
    public bool Contains(Vector2 pt)
    {
        // A cheap bounding-box reject before the per-edge tests.
        if (pt.x < m_Min.x || pt.x > m_Max.x || pt.y < m_Min.y || pt.y > m_Max.y)
        {
            return false;
        }

        Vector2 lineEdge;
        Vector2 point;
        int numVerts = NumVerts;
        for (int i = 0; i < numVerts; i++)
        {
            // lineEdge is the edge direction turned a quarter turn clockwise, (dy, -dx), which
            // points inward for a clockwise polygon; the test rejects negative dot, so this keeps
            // points on the side the normal points to.
            lineEdge.x = m_Verts[(i + 1) % numVerts].y - m_Verts[i].y;
            lineEdge.y = m_Verts[i].x - m_Verts[(i + 1) % numVerts].x;
            point.x = pt.x - m_Verts[i].x;
            point.y = pt.y - m_Verts[i].y;
            float test = Vector2.Dot(point, lineEdge); 
            // Outside?
            if( test < -0.0001f )
            {
                return false;
            }
        }
        return true;
    }

    // If entire poly is contained in this poly...
    public bool Contains(Poly2D test_poly)
    {
        // Polys on different planes never contain each other, even when their coordinates overlap.
        if(test_poly.GamePlane != this.GamePlane)
        {
            return false;
        }
        // Testing only vertices is enough because both polys are convex.
        for (int i = 0; i < test_poly.NumVerts; ++i)
        {
            if (!Contains(test_poly.Verts[i]))
            {
                return false;
            }
        }
        return true;
    }

    public Vector2 GetCenter()
    {
        Vector2 center = Vector2.zero;
        for (int i = 0; i < NumVerts; ++i)
        {
            center += m_Verts[i];
        }
        // Divides by zero when there are no vertices, giving NaN.
        center /= NumVerts;
        return center;
    }

    public void Grow(float size)
    {
        // Vertex mean, not the area centroid; each vertex moves by exactly size along its own
        // direction from it. A vertex lying on the center normalizes to zero and stays put.
        Vector2 center = GetCenter();
        // The box starts inverted so the first grown vertex sets both bounds.
        m_Min = new Vector2(float.PositiveInfinity,float.PositiveInfinity);
        m_Max = new Vector2( float.NegativeInfinity, float.NegativeInfinity );
        for (int i = 0; i < NumVerts; ++i)
        {
            Vector2 vert = m_Verts[i];
            // Translate ourselves to move away from center
            Vector2 dirFromCenter = vert - center;
            dirFromCenter.Normalize();
            dirFromCenter *= size;
            vert += dirFromCenter;
            // Update bounding box as we go
            if (vert.x < m_Min.x)
            {
                m_Min.x = vert.x;
            }
            if (vert.x > m_Max.x)
            {
                m_Max.x = vert.x;
            }
            if (vert.y < m_Min.y)
            {
                m_Min.y = vert.y;
            }
            if (vert.y > m_Max.y)
            {
                m_Max.y = vert.y;
            }
            m_Verts[i] = vert;
        }

        m_CachedAreaDirty = true;
    }

    public void GetBBox(out Vector2 min, out Vector2 max)
    {
        min = m_Min;
        max = m_Max;
    }

    public bool IsConvex()
    {
        if (m_Verts.Count < 3)
        {
            return false;
        }

        int i, j, k;
        int flags = 0;
        int numPoints = m_Verts.Count;

        for (i = 0; i < numPoints; i++)
        {
            j = (i + 1) % numPoints;
            k = (i + 2) % numPoints;
            // The cross product of edges ij and jk; its sign gives the turn direction at j.
            double dValue = (m_Verts[j].x - m_Verts[i].x) * (m_Verts[k].y - m_Verts[j].y);
            dValue -= (m_Verts[j].y - m_Verts[i].y) * (m_Verts[k].x - m_Verts[j].x);

            if (dValue < 0)
            {
                flags |= 0x1;
            }
            else if (dValue > 0)
            {
                flags |= 0x2;
            }

            // Both turn directions have been seen, so the shape is not convex and the loop stops
            // early.
            if (flags == 0x3)
            {
                return false;
            }
        }

        // No turns at all means every vertex is collinear, which is not treated as convex.
        if (flags != 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
 
    // Answers: Does this line collide with our poly?
    public bool CollidesWith(LineSegment test_line, out Vector2 hit_loc)
    {
        hit_loc = Vector2.zero;

        // Check for trivial reject before going once through the polys edges
        if( (test_line.A.x < m_Min.x && test_line.B.x < m_Min.x) ||
            (test_line.A.x > m_Max.x && test_line.B.x > m_Max.x) ||
            (test_line.A.y < m_Min.y && test_line.B.y < m_Min.y) ||
            (test_line.A.y > m_Max.y && test_line.B.y > m_Max.y) )
            return false;

        bool hit_initialized = false; // Initial hit value will be locked in on first loop iteration
        // Overwritten by the first hit, so this start value is never compared.
        float closest_hit_mag_sq = 0.0001f; 

        // Go through each edge and keep the hit closest to the start of the test line.
        int c = NumVerts;
        for (int i = 0; i < c; i++)
        {
            Vector2 A = m_Verts[i];
            Vector2 B = m_Verts[(i+1)%c];
		    LineSegment LS2 = new LineSegment(A,B);

            Vector2 temp_hit_loc = Vector2.zero;
			if (TSMath.LineSegmentIntersect (test_line, LS2, out temp_hit_loc))
			{
                // Compare algo
                float current_hit_mag = (test_line.A - temp_hit_loc).SqrMagnitude();
                if(hit_initialized == false) // Initialize the hit
                {
                    hit_initialized = true;
                    closest_hit_mag_sq = current_hit_mag;
                    hit_loc = temp_hit_loc;
                }
                else if(current_hit_mag < closest_hit_mag_sq ) // Try to override a bad initial hit.
                {
                    closest_hit_mag_sq = current_hit_mag;
                    hit_loc = temp_hit_loc;
                }

			}
        }
        return hit_initialized;
    }

    // Finds the closest point on any edge; true when it lies within maxDist. The edge keeps the
    // vertex order, so RotateVector(B - A, 90) is its outward normal.
    public bool GetNearestPointOnPolyEdge(Vector2 point, float maxDist, out Vector2 nearestPoint, out LineSegment nearestEdge)
    {
        return GetNearestPointOnAlignedPolyEdge(point, Vector2.zero, float.NegativeInfinity, maxDist, out nearestPoint, out nearestEdge);
    }

    // Same, but only over edges whose outward normal faces dir with a dot product of at least validAngleDot.
    public bool GetNearestPointOnAlignedPolyEdge(Vector2 pos, Vector2 dir, float validAngleDot, float maxDist, out Vector2 point, out LineSegment edge)
    {
        point = pos;
        edge = new LineSegment(pos, pos);
        float closest_sq = maxDist * maxDist;
        bool found = false;
        int c = NumVerts;
        for (int i = 0; i < c; i++)
        {
            LineSegment LS = new LineSegment(m_Verts[i], m_Verts[(i + 1) % c]);
            Vector2 normal = TSMath.RotateVector((LS.B - LS.A).normalized, 90f);
            if (Vector2.Dot(normal, dir) < validAngleDot)
            {
                continue;
            }

            Vector2 closest = LS.GetClosestPoint(pos);
            float dist_sq = (closest - pos).sqrMagnitude;
            if (dist_sq <= closest_sq)
            {
                found = true;
                closest_sq = dist_sq;
                point = closest;
                edge = LS;
            }
        }
        return found;
    }
}
 
public static class TSMath
{
	// This is a constant to handle Floating point error.
    public const float SMALL_FLOAT = 0.0001f;
    public const float SMALL_FLOAT_SQ = 0.0001f * 0.0001f;
    private const float kSixtyFPSDelta = 0.016666668f;

    public static bool IsEqual(Vector3 v1, Vector3 v2, float delta = 0.0001f)
    {
        if( Mathf.Abs(v2.x - v1.x) > delta )
            return false;
        if( Mathf.Abs(v2.y - v1.y) > delta )
            return false;
        if( Mathf.Abs(v2.z - v1.z) > delta )
            return false;
        
        return true;
    }

	//	This will rotate a Vector 90 degrees right
	public static Vector2 ROTATE_RIGHT(Vector2 v)
	{
		return new Vector2(v.y, -v.x);
	}
	
	// 	This will rotate a Vector 90 degrees left
	public static Vector2 ROTATE_LEFT(Vector2 v)
	{
		return new Vector2(-v.y, v.x);
	}
	
	/// Get a randomized boolean from Unity - Cheap and easy
	public static bool CoinFlip()
	{
		return (Random.Range(0,2) == 0) ? true : false;
	}

	/// This will tell us if a Vector2 is "close enough" to zero.
    public static bool IsNearlyZero(Vector2 V)
    {
        if( Mathf.Abs(V.x) < SMALL_FLOAT 
         && Mathf.Abs(V.y) < SMALL_FLOAT )
        {
            return true;
        }
        return false;
    }
    
    /// This will tell us if a Vector3 is "close enough" to zero.
    public static bool IsNearlyZero(Vector3 V)
    {
		if( Mathf.Abs (V.x) < SMALL_FLOAT
		 && Mathf.Abs (V.y) < SMALL_FLOAT
         && Mathf.Abs (V.z) < SMALL_FLOAT)
		{
			return true;
		}
        return false;
    }
	
    // Also from http://www.codeproject.com/Tips/862988/Find-the-intersection-point-of-two-line-segments
    // This is to find a line intersection for Spaghetti plane clipping.
    public static bool LineSegmentIntersect(LineSegment L1, LineSegment L2, out Vector2 out_intersect_pt) 
    {
        Vector2 A = L1.A;
        Vector2 B = L1.B;
        Vector2 C = L2.A;
        Vector2 D = L2.B;

        out_intersect_pt = Vector2.zero;

		float abx = B.x - A.x;
		float cdx = C.x - D.x;
		float min1;
		float max1;

		//check boundaries
		if(abx < 0) {min1 = B.x; max1 = A.x;}
		else        {min1 = A.x; max1 = B.x;}
		// An x-extent overlap test; disjoint ranges return before any division.
		if(cdx > 0) {if(max1 < D.x || C.x < min1) return false;}
		else        {if(max1 < C.x || D.x < min1) return false;}

		float aby = B.y - A.y;
		float cdy = C.y - D.y;

		if(aby < 0) {min1 = B.y; max1 = A.y;}
		else        {min1 = A.y; max1 = B.y;}
		if(cdy > 0) {if(max1 < D.y || C.y < min1) return false;}
		else        {if(max1 < C.y || D.y < min1) return false;}

		float acx = A.x - C.x;
		float acy = A.y - C.y;

		// Rn is the numerator of R (the position along L1), Rd is the denominator shared by R and S
		float Rn = cdy * acx - cdx * acy;
		float Rd = aby * cdx - abx * cdy;

		//if Rd>0 then check Rn>0 and Rn<Rd
		if(Rd > 0)
		{
			if(Rn < 0 || Rn > Rd) return false;
		}
		//if Rd<0 then check Rn<0 and Rn>Rd
		else
		{
			if(Rn > 0 || Rn < Rd) return false;
		}

		float Sn = abx * acy - aby * acx;

		//remember that Rd=Sd, for that reason I use the same denominator
		if(Rd > 0)
		{
			if(Sn < 0 || Sn > Rd) return false;
		}
		else
		{
			if(Sn > 0 || Sn < Rd) return false;
		}
	
		// Parallel or collinear segments give Rd of zero. This runs after the range tests, so a
		// zero Rd has passed them with Rn and Sn also zero.
		if(Rd == 0) return false; //we cant conclude if lines are parallel,there are other functions for that.

		// Example: A=(0,0), B=(2,0), C=(1,-1), D=(1,1) gives Rn=-4 and Rd=-8, so R=0.5 and the
		// point is (1,0).
		out_intersect_pt.x = A.x + Rn * abx / Rd;
		out_intersect_pt.y = A.y + Rn * aby / Rd;

        return true;
    }
    
    /// Given two vectors, this will find the angle between them in radians.
    public static float GetSignedAngleBetween(Vector2 A, Vector2 B)
    {
        float cr = (A.x * B.y) - (A.y * B.x);
        float dot = Vector2.Dot(A,B);
        float radAngle = Mathf.Atan2(cr,dot);
		// The angular direction will be in Radians
        return radAngle;
    }
    
    /// Given two vectors, this will tell us what the angle is between them in radians, this is unsigned.
    public static float GetUnsignedAngleBetween(Vector2 A, Vector2 B)
    {
        // A and B must be unit length; otherwise the dot can leave [-1,1] and Acos returns NaN.
        float angle = Mathf.Acos( Vector2.Dot(A,B) );
        return angle;
    }

    public static float GetUnsignedAngleBetween(Vector3 A, Vector3 B)
    {
        float angle = Mathf.Acos( Vector3.Dot(A,B) );
        return angle;
    }
    
    public static Vector2 RotateVector(Vector2 vec_to_rotate, float angle_degrees)
    {
        var angle_rad = Mathf.Deg2Rad * angle_degrees;
        float cos = Mathf.Cos(angle_rad);
        float sin = Mathf.Sin(angle_rad);
        Vector2 result; 
        result.x = cos * vec_to_rotate.x - sin * vec_to_rotate.y;
        result.y = sin * vec_to_rotate.x + cos * vec_to_rotate.y;
        return result;
    }

	// This will return the unit dir Vec2 (-cos, -sin) for a rotation around the Z axis, pointing along -X at zero.
    public static Vector2 RadiansToVector(float radians)
    {
		// Both components are negated, so 0 radians gives (-1,0) and 90 degrees gives (0,-1).
		return new Vector2(-Mathf.Cos(radians), -Mathf.Sin(radians));
    }
    
	// The same function as RadiansToVector, but expecting degrees
    public static Vector2 DegreesToVector(float degrees)
    {
        return RadiansToVector (degrees * Mathf.Deg2Rad);
    }
	
	// This will return a unit dir Vec2 that is facing East at zero, rotated counter-clockwise around the Z axis.
    public static Vector2 RadiansToVector2(float radians)
    {
		return new Vector2(Mathf.Cos(radians) , Mathf.Sin(radians));
    }
    
    /// This function will take in degrees, then return a Vector2
    public static Vector2 DegreesToVector2(float degrees)
    {
        return RadiansToVector2 (degrees * Mathf.Deg2Rad);
    }
    
    /// The signed angle from Vector2.up to V, in radians.
    public static float VectorToRadians(Vector2 V)
    {
        Vector2 X = Vector2.up;
        // The angle is measured from up, not east, so it is not the inverse of RadiansToVector2:
        // (1,0) gives -90 degrees.
        return GetSignedAngleBetween( X, V );
    }
    
    /// Basically an alias to the above VectorToRadians function, but expecting the result to be in degrees.
    public static float VectorToDegrees(Vector2 V)
    {
        return (VectorToRadians(V) * Mathf.Rad2Deg);
    }

    // General function for making your rotations framerate independent.
    public static float MakeFrameRateIndependent( float alpha, bool useTk2DUITime = false )
    {
		float deltaTime = useTk2DUITime ? tk2dUITime.deltaTime : Time.deltaTime;  
        // Alpha is scaled to the fraction of a 60 fps frame: at 30 fps, 0.2 becomes 0.4. It is
        // clamped to [0,1] so a long frame cannot overshoot.
        return Mathf.Max(0.0f, Mathf.Min(1.0f, alpha * ( deltaTime / kSixtyFPSDelta )));
    }

    // General function for making your framerate independent
    public static float MakeFrameRateIndependent_Unbounded( float speed, bool useTk2DUITime = false )
    {
        float dt = useTk2DUITime ? tk2dUITime.deltaTime : Time.deltaTime;
        float alpha = dt / kSixtyFPSDelta;
        // Not clamped: a stalled frame can give a large step.
        return speed * alpha;
    }

    // This is a framerate independent lerp
    public static float DT_LERP(float current, float target, float alpha, float delta_time)
    {
        float progress = Mathf.Max(0.0f, Mathf.Min(1.0f, alpha * ( delta_time / kSixtyFPSDelta )));
        return Mathf.Lerp(current,target,progress);
    }

    // Wrap an angle into the range -180 to 180 degrees
    public static float DEGREE_NORMALIZE(float angle)
    {
        // Wraps by whole turns, so a single call handles any magnitude, at the cost of one loop
        // pass per turn. Example: 540 becomes 180 and -190 becomes 170.
        while( angle > 180f )
        {
            angle -= 360f; 
        }
        while( angle < -180f )
        {
            angle += 360f;
        }
        return angle;
    }

    // This is a degree lerp that accepts a delta time and alpha for "smoothing" the motion
    public static float DEGREE_LERP(float a, float b, float alpha, float delta_time)
    {
        float delta = Mathf.Abs(a-b);// Test for greater than 180

        // Raising the smaller angle by 360 makes the lerp take the short way. Example: a=170 and
        // b=-170 lerp from 170 toward 190 and wrap back into range.
        if(delta >= 180)
        {
            // Wrap the smaller angle so the lerp takes the shortest path
            if(a < b)
            {
                a += 360f;
                float interp_value = DT_LERP(a,b,alpha,delta_time);
                float normalized_value = DEGREE_NORMALIZE(interp_value);
                return normalized_value;
            }
            else
            {
                b += 360f;
                float interp_value = DT_LERP(a,b,alpha,delta_time);
                float normalized_value = DEGREE_NORMALIZE(interp_value);
                return normalized_value;
            }
        }
        else
        {
            return DT_LERP(a,b,alpha,delta_time);
        }
    }

    // This is an interp style point to point mover for the case where ... interp isn't liking to not overshoot!
    public static float DEGREE_INTERP(float a, float b, float degrees)
    {
        if(degrees < 0)
        {
            Debug.LogError ("DEGREE_INTERP can not accept negative degrees as input.");
        }

        float delta = Mathf.Abs(a-b);// Test for greater than 180
        // Expects both inputs already in -180..180; a gap of more than 540 is not unwrapped.
        if(delta >= 180)
        {
            // Wrap the smaller angle so the move takes the shortest path
            if(a < b)
            {
                a += 360f;
            }
            else
            {
                b += 360f;
            }
        }

        if(a > b) // Found Shortest Path
        {
            // Clamping at b lets the step stop on the target rather than pass it.
            float output = Mathf.Max(a - degrees, b);
            float normalized_output = DEGREE_NORMALIZE(output);
            return normalized_output;
        }
        else
        {
            float output = Mathf.Min(a + degrees, b);
            float normalized_output = DEGREE_NORMALIZE(output);
            return normalized_output;
        }
    }

    /// This is a for clockwise degree values only.
    public static float GET_DEGREE_DELTA(float a, float b)
    {
        // This is the way I shook out the DegreeDeltas to be, add 360 if smaller than B, then return the angle delta.
        a = DEGREE_NORMALIZE(a);
        b = DEGREE_NORMALIZE(b);

        float delta = Mathf.Abs(a-b);// Test for greater than 180

        if(delta >= 180)
        {
            // Wrap the smaller angle so the delta is the shortest path
            if(a < b)
            {
                a += 360f;
            }
            else
            {
                b += 360f;
            }
        }

        delta = Mathf.Abs(a-b);

        return delta;
    }

    /// Casting a Vector3 down into a vector2.
    public static Vector2 Vector3_To_Vector2(Vector3 vec)
    {
       // Drops z.
       return (Vector2) vec; 
    }

    /// Creating a Vector3 out of a Vector2, the calling code is assumed to set the z value after this is called.
    public static Vector3 Vector2_To_Vector3(Vector2 vec)
    {
       // Sets z to 0.
       return (Vector3) vec; 
    }

    /// This will normalize a value, such as taking a bezier curve coordinate -1 to 1, to a world space -.5 to .5
    public static float LinearNormalize(float input_value, float input_range_min, float input_range_max, float target_range_min, float target_range_max)
    {
        if(input_range_min > input_range_max)
        {
            Debug.LogWarning("  LinearNormalize has invalid args" + (input_range_min) + " / " + (input_range_max) );
        }

        // Clamped at the ends. This also keeps an equal min and max from reaching the divide
        // below.
        if(input_value <= input_range_min)
        {
            return target_range_min;
        }else if(input_value >= input_range_max)
        {
            return target_range_max;
        }

        float input_progression = ( input_value - input_range_min ) / ( input_range_max - input_range_min );

        float output_value = target_range_min + input_progression * (target_range_max - target_range_min);

        return output_value;
    }

    /// This will normalize a value, in a nonlinear way
    public static float ExponentialNormalize(float exponent, float input_value, float input_range_min, float input_range_max, float target_range_min, float target_range_max)
    {
        /* This normalizer function does 3 steps
        1. Clamps values to input range
        2. Uses hill slider method "for exponential growth" from simple computer games, see links below
        3. Adds final normalization offset " target_range_min " -- Done at the very end.

            http://www.gamedev.net/topic/636232-modifying-a-value-sigmoid-function-exponential-growth/
            http://www.gamedev.net/page/resources/_/technical/game-programming/how-to-write-an-exponential-equation-solver-r2761
         */

        if(input_range_min > input_range_max)
        {
            Debug.LogWarning("  ExponentialNormalize has invalid args" + (input_range_min) + " / " + (input_range_max) );
        }
        /* Begin Step 1 */
        if(input_value <= input_range_min)
        {
            return target_range_min;
        }else if(input_value >= input_range_max)
        {
            return target_range_max;
        } 
        /* Begin Step 2 */
        /* First Normalize the input value, 0 - 1 before passing it off to the Pow because it's a Sigmoid function */
        float input_progression = ( input_value - input_range_min ) / ( input_range_max - input_range_min );
        /* Setup Interavls */
        float interval_range = target_range_max - target_range_min;
        // Example: exponent 2 and range 0..100 give a root of 10; an input halfway through maps to
        // (0.5*10)^2 = 25, and the full range maps to 100.
        float inv_exponent = 1f/exponent;// 1/x calculates the reciprical to then raise a number by to simulate an Nth Root 
        float nth_root_value = Mathf.Pow(interval_range, inv_exponent);
        /* Apply the final conversions and Raise by our input exponent */
        float mult_and_raise = input_progression * nth_root_value;
        float raised_value = Mathf.Pow (mult_and_raise, exponent);
        float final_output = raised_value + target_range_min;

        return final_output;
    }

	// Double Dot ( v * v) has a simple name, Project. It's all that (Dot * Dot)/Dot is for. and times b! 
	// We've also got Unity doing the heavy dot lifting - zing.
	public static Vector2 Project(Vector2 a, Vector2 b)
	{
		// Returns NaN when b is zero.
		return (Vector2.Dot(a,b) / Vector2.Dot(b,b)) * b;
	}

	// The Scalar Projection of A onto B: the Dot product divided by the length of B.
	public static float ScalarProjection(Vector2 a, Vector2 b)
	{
		return (Vector2.Dot(a,b)/b.magnitude);
	}

    // Solves the two launch angles (in degrees) that reach end from start at the given jump speed and gravity.
    // Returns false when the target is out of reach for this jump speed.
    // http://forum.unity3d.com/threads/projectiles-aim-at-target-adjust-angle-to-meet-speed-requirements.272241/
    public static bool CalculateJumpAngle(ref float angle_A, 
                                   ref float angle_B, 
                                          float jump_speed, 
                                          float gravity, 
                                          Vector2 start, 
                                          Vector2 end)
    {
       float c2, b, c, sqrt;
       // The formula is angle = atan((v^2 ± sqrt(v^4 - g(g x^2 + 2 y v^2))) / (g x)). Gravity is a
       // positive magnitude.
       float v4 = jump_speed * jump_speed * jump_speed * jump_speed;
       
       float delta_x = end.x - start.x;
       float delta_y = end.y - start.y;
       
       c2 = v4 - gravity * (gravity * (delta_x * delta_x) + 2 * delta_y * (jump_speed * jump_speed));
       
       sqrt = Mathf.Sqrt(c2);

       // A negative discriminant means no launch angle can reach the target at this speed; Sqrt
       // returns NaN.
       if(float.IsNaN(sqrt))  // The target is too far away for this jump speed to work!
       {
           return false;
       }
       
       b = (jump_speed * jump_speed) + sqrt;
       c = gravity * delta_x;
       
       // Atan2 keeps the quadrant, so a target to the left (negative delta_x) gives an angle above
       // 90 degrees. angle_A is the higher arc and angle_B the flatter one.
       angle_A = Mathf.Atan2(b, c);
       
       b = (jump_speed * jump_speed) - sqrt;
       
       angle_B = Mathf.Atan2(b, c);

       angle_A *= Mathf.Rad2Deg;
       angle_B *= Mathf.Rad2Deg;

       return true;
    }
}
