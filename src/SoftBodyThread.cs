/*
 * Builds and simulates a rope as a chain of child point-mass objects joined by link components,
 * either along a straight segment or from the points of a SilkThread. Each generator clears any
 * earlier points, creates the masses in order, and puts on every mass after the first a link back
 * to the mass before it, recording that link in m_Links. Update pins the first mass to a followed
 * object, shrinks link resting lengths as the line renderer nears destruction, and fades out a cut
 * piece. Cutting splits the chain at the link nearest a 2D point into this object and a clone.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoftBodyThread : MonoBehaviour {

    public TSSoftBodyPointMass[] m_SoftBodyPoints;
    public GameObject m_StartObjectToFollow = null;
    List<TSSoftBodyLink> m_Links;

    [HideInInspector]
    public bool IsFadingAway = false;

    [HideInInspector]
    public bool IsCut = false; 

    /// <summary>
    /// Resting-length scale reached as the line renderer's destroy percentage goes to 1; at the
    /// default of 1 no scaling is done.
    /// </summary>
    float m_FinalRestingDistanceScale = 1f;

    SmoothInterpolator1D FadeInterpolator = new SmoothInterpolator1D();

    public void GenerateThread( Vector3 start, Vector3 end, int numIntermediatePoints, GamePlane collidingPlane, bool checkCollisions, 
                               float restingDistanceScale=1f, float linkStiffness=1f, float dampingFactor=1f, 
                               bool fixStart=true, bool fixEnd=false ) {

        // clear out any existing points
        if (m_SoftBodyPoints != null) {
            ClearThread();
        }

        m_FinalRestingDistanceScale = restingDistanceScale;

        // The two endpoints plus the intermediates: 4 intermediate points give 6 masses.
        m_SoftBodyPoints = new TSSoftBodyPointMass[ numIntermediatePoints + 2 ];

        m_Links = new List<TSSoftBodyLink>();

        Vector3 EndMinusStart = (end - start);
        Vector3 dir = EndMinusStart.normalized;

        // The span is split into one more segment than there are intermediates, so a length of 10
        // with 4 intermediates gives a spacing of 2 and masses at 0, 2, 4, 6, 8 and 10, the last
        // landing on end.
        float lengthPerNode = EndMinusStart.magnitude / (numIntermediatePoints+1);

        for ( int ctr=0; ctr < numIntermediatePoints + 2; ctr++ ) {

            Vector3 p = start + ctr * (lengthPerNode * dir);

            GameObject tempObj = new GameObject("ThreadSoftBody");
            tempObj.transform.parent = transform;

            TSSoftBodyPointMass link = tempObj.AddComponent<TSSoftBodyPointMass>();
            link.Position = p;

            link.Mass = 1f;
            link.GravityScalar = 1f;
            link.CurrentGamePlane = collidingPlane;
            link.CheckCollisions = checkCollisions;
            link.Damping = dampingFactor;

            // Only the endpoints can be pinned; interior masses always move freely.
            if (ctr == 0) {
                link.FixedPosition = fixStart;                
            }
            else if (ctr == (numIntermediatePoints + 1)) {
                link.FixedPosition = fixEnd;
            }
            else {
                link.FixedPosition = false;
            }
            
            link.Reset();

            // Each link sits on the later mass and points back to the earlier one, so mass 0
            // carries no link and a chain of n masses has n-1 links.
            if ( ctr > 0 ) {

                TSSoftBodyPointMass otherLink = m_SoftBodyPoints[ctr-1];

                TSSoftBodyLink lk = tempObj.gameObject.AddComponent<TSSoftBodyLink>();
                lk.otherPointMass = otherLink;
                lk.Stiffness = linkStiffness;
                lk.Reset();
                m_Links.Add(lk);
            }

            m_SoftBodyPoints[ctr] = link;
        }
    }

    /// <summary>
    /// Takes the mass out of the array and its own links out of m_Links, then destroys its object;
    /// the array shrinks, so every later index moves down by one.
    /// </summary>
    void RemovePoint( int index ) {

        TSSoftBodyPointMass pointToRemove = m_SoftBodyPoints[index];

        List<TSSoftBodyPointMass> bodies = new List<TSSoftBodyPointMass>();
        bodies.AddRange( m_SoftBodyPoints );

        // remove any links from and to this point
        TSSoftBodyLink[] links = pointToRemove.GetComponents<TSSoftBodyLink>();
        foreach ( TSSoftBodyLink link in links ) {
            m_Links.Remove( link );
        }

        bodies.RemoveAt(index);

        m_SoftBodyPoints = bodies.ToArray();

        GameObject.Destroy( pointToRemove.gameObject );
    }

    void Update() {

        // Moves the first mass to the followed object's position every frame.
        if (m_StartObjectToFollow != null && m_SoftBodyPoints.Length > 0) {
            m_SoftBodyPoints[0].transform.position = m_StartObjectToFollow.transform.position;
        }

        SoftBodyThreadLineRenderer line = GetComponent<SoftBodyThreadLineRenderer>();

        // update the resting length scale to be all smooshed
        if ( m_Links != null && line && m_FinalRestingDistanceScale != 1f ) {
            // With a final scale of 0.5 and 40% progress toward destruction, this gives 1 + (0.5 -
            // 1) * 0.4 = 0.8.
            float val = Mathf.Lerp( 1f, m_FinalRestingDistanceScale, line.GetPercentageToDestroy() );

            foreach ( TSSoftBodyLink link in m_Links ) {
                link.ScaleInitialRestingDistance(val);
            }
        }

        // update any fading
        if ( IsFadingAway ) {

            // Only the alpha of both end colours changes, and the object is destroyed on the frame
            // the interpolator reports that it has finished.
            bool finished = FadeInterpolator.Interpolate( Time.deltaTime );
            float nextAlpha = FadeInterpolator.GetValue();

            line.m_StartColor = new Color( line.m_StartColor.r, line.m_StartColor.g,
                                          line.m_StartColor.b, nextAlpha );
            line.m_EndColor = new Color( line.m_EndColor.r, line.m_EndColor.g,
                                        line.m_EndColor.b, nextAlpha );
            line.UpdateColors();

            if (finished) {
                GameObject.Destroy( this.gameObject );
            }
        }
    }

    public void ClearThread() {

        // clear out any prior bodies
        foreach ( TSSoftBodyPointMass bod in m_SoftBodyPoints ) {
            GameObject.Destroy( bod.gameObject );
        }
        m_SoftBodyPoints = null;
    }

    public void CutThread( GamePlane alongPlane, Vector2 point ) {

        // Distances are compared squared, and bestBodyIndex names the mass that owns the closest
        // link, which is the later end of that segment.
        float bestDist = float.PositiveInfinity;
        int bestBodyIndex = -1;

        // don't bother with two point threads - just get rid of the whole thing.
        if ( m_SoftBodyPoints.Length <= 2 ) {
            bestBodyIndex = 0;
        }
        else {
            for ( int ctr=0; ctr < m_SoftBodyPoints.Length; ctr++ ) {

                TSSoftBodyPointMass bod = m_SoftBodyPoints[ctr];
                TSSoftBodyLink[] links = bod.GetComponents<TSSoftBodyLink>();

                foreach ( TSSoftBodyLink link in links ) {

                    Vector2 p0 = TSMath.Vector3_To_Vector2( link.PointMassA.Position );
                    Vector2 p1 = TSMath.Vector3_To_Vector2( link.PointMassB.Position );

                    LineSegment seg = new LineSegment( p0, p1 );

                    Vector2 cp = seg.GetClosestPoint( point );

                    float sqDist = (cp - point).sqrMagnitude;

                    if (sqDist < bestDist) {
                        bestDist = sqDist;
                        bestBodyIndex = ctr;
                    }
                }
            }
        }

        // cut at this body (the one before the best)
        if ( bestBodyIndex != -1 ) {

            // Removes the cut link from this thread; the clone's copy of the same link is removed
            // next.
            GameObject.Destroy( m_SoftBodyPoints[bestBodyIndex].GetComponent<TSSoftBodyLink>() );

            // we'll destroy one of the threads along this line
            SoftBodyThread otherThread = (SoftBodyThread) GameObject.Instantiate( this, transform.position, transform.rotation );
            otherThread.transform.parent = transform.parent;

            GameObject.Destroy( otherThread.m_SoftBodyPoints[bestBodyIndex].GetComponent<TSSoftBodyLink>() );

            // remove all bodies after it in this thread
            for ( int ctr = otherThread.m_SoftBodyPoints.Length - 1; ctr >= bestBodyIndex; ctr-- ) {
                RemovePoint( ctr );
            }

            // m_Links is private and not serialized, so the clone does not get a copy of it; the
            // list is rebuilt from the remaining masses below.
            otherThread.m_Links = new List<TSSoftBodyLink>();

            // remove all bodies BEFORE it in the other thread
            for ( int ctr = bestBodyIndex - 1; ctr >= 0; ctr-- ) {
                otherThread.RemovePoint( ctr );
            }

            foreach ( TSSoftBodyPointMass body in otherThread.m_SoftBodyPoints ) {
                otherThread.m_Links.AddRange( body.GetComponents<TSSoftBodyLink>() );
            }

            // Only this piece, the start side, fades; the clone was made before the flag was set,
            // so it stays.
            StartFadingAway();
        }

        IsCut = true;
    }

    void StartFadingAway() {
        IsFadingAway = true;
        // Alpha runs linearly from 1 down to 0.
        FadeInterpolator.Setup( 1f, 0f, 2f, INTERP.Linear, 0f);
    }

    public void GenerateTopDownThread(SilkThread thread, GamePlane collidingPlane, bool checkCollisions, float restingDistanceScale=1f, 
                                      float linkStiffness=1f, float dampingFactor=1f, bool fixStart=true, bool fixEnd=false) {

        // clear out any existing points
        if (m_SoftBodyPoints != null) {
            ClearThread();
        }

        // convert from silk points to soft body points
        List<ThreadPoint> points = thread.GetThreadPoints();
        int numPoints = points.Count;

        m_FinalRestingDistanceScale = restingDistanceScale;

        m_SoftBodyPoints = new TSSoftBodyPointMass[ numPoints ];

        m_Links = new List<TSSoftBodyLink>();

        for ( int ctr=0; ctr < numPoints; ctr++ ) {

            Vector3 p = (Vector3) points[ctr].loc;

            GameObject tempObj = new GameObject("ThreadSoftBody");
            tempObj.transform.parent = transform;

            TSSoftBodyPointMass link = tempObj.AddComponent<TSSoftBodyPointMass>();
            link.Position = p;

            link.Mass = 1f;
            // Top-down threads use a tenth of normal gravity and pin no mass, so fixStart and
            // fixEnd have no effect here.
            link.GravityScalar = 0.1f;
            link.CurrentGamePlane = collidingPlane;
            link.CheckCollisions = checkCollisions;
            link.Damping = dampingFactor;


            link.FixedPosition = false;

            link.Reset();

            if ( ctr > 0 ) {

                TSSoftBodyPointMass otherLink = m_SoftBodyPoints[ctr-1];

                TSSoftBodyLink lk = tempObj.gameObject.AddComponent<TSSoftBodyLink>();
                lk.otherPointMass = otherLink;
                lk.Stiffness = linkStiffness;
                lk.Reset();
                m_Links.Add(lk);
            }

            m_SoftBodyPoints[ctr] = link;
        }

    }
}
