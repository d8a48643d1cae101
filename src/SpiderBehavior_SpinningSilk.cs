/*
 * Runs a spider's silk-spinning jump: Init fixes an anchor behind the spider, starts a thread
 * there and launches the spider, then UpdateBehavior moves it each frame and grows the thread
 * behind it. Each step is checked against blocking plane edges and spider webs. A landing goes to
 * TryFinishThread, which either connects the thread and switches to walking or web crawling, or
 * abandons it. When the thread reports it broke through NotifySilkThreadBroken, the spider walks
 * if it hit a wall with a known edge, and otherwise falls. m_SilkThread is set to null once the
 * thread is connected or reported broken, so Finish only abandons a thread that is still live.
 */
using UnityEngine;

public class SpiderBehavior_SpinningSilk : SpiderBehavior
{
    public AnimInfo JumpCycleAnim;

    private bool m_bHitWall;
    private Vector2_DynamicPath m_InitialSpiderLocation;
    private Vector2 m_SilkAnchor;
    private Vector2 m_SilkAnchorNormal;
    private Vector2 m_SilkFloor;
    private Vector2 m_SilkTarget;
    private Vector2 m_SilkTargetReal;
    private Vector2 m_SilkTargetNormal;
    private Vector2 m_SilkTargetOffset;
    private Vector2 m_SilkDirection;
    private float m_MaxSilkThisThread;
    private float m_CurrentTravelDistance;
    private float m_ThreadConnectMinDot;
    private SilkThread m_SilkThread;
    private TSGraphEdge m_CollidedWithEdge;

    private float behavior_start_time;

    protected override void Awake()
    {
        base.Awake();
        // The angle is turned into a dot-product limit once; for example 60 degrees gives 0.5, so
        // TryFinishThread rejects a landing whose normal has a dot above 0.5 with the anchor
        // normal, meaning the two surfaces face nearly the same way.
        m_ThreadConnectMinDot = Mathf.Cos(Mathf.Deg2Rad * GameEngine.Singleton.ThreadConnectMinAngle);
    }

    public override void Init()
    {
        CancelFreeLookCamera(false);

        behavior_start_time = Time.time;

        m_bHitWall = false;
        m_CollidedWithEdge = null;

        GetSpider().StartAnim(JumpCycleAnim);

        bool bSpiderAnchoredToWeb = GetSpider().AnchoredSpiderWeb != null;
        // The dynamic path comes from the anchored web if there is one, else from the graph that
        // owns the current edge; if neither exists it stays null and the start location is treated
        // as static.
        DynamicSpiderPath dynamicPath = null;
        if (bSpiderAnchoredToWeb)
        {
            dynamicPath = GetSpider().AnchoredSpiderWeb.DynamicSpiderPath;
        }
        else if (GetSpider().CurrentGraphEdge)
        {
            dynamicPath = GetSpider().CurrentGraphEdge.GetStartNode().Graph.GetComponent<DynamicSpiderPath>();
        }
        m_InitialSpiderLocation = new Vector2_DynamicPath(GetSpider().Position2, dynamicPath);
        Vector2 normalVec = GetSpider().NormalVector;

        // The anchor search starts one radius behind the spider, against its normal, so it probes
        // into the surface being left.
        Vector2 silkAnchorStart = m_InitialSpiderLocation.location + -normalVec * GetSpider().Radius;
        m_SilkAnchor = GetSpider().FindAnchorLocation(silkAnchorStart, -normalVec, GetGamePlane(), 0, null);
        m_SilkAnchorNormal = normalVec;
        // The anchored edge is saved before ClearGraphEdge runs below; Finish resets it to null.
        GetSpider().AnchoredGraphEdge = GetSpider().CurrentGraphEdge;

        // The silk floor sits half the spider's width behind it; it is the thread's second point
        // and the origin of the direction used to search for landing anchors.
        m_SilkFloor = m_InitialSpiderLocation.location + -normalVec * GetSpider().WorldSize.x * 0.5f;
        m_MaxSilkThisThread = GameEngine.Singleton.SilkMaxPerThread;
        // Travel is stored as a sum of negative steps, so the code reads it through Mathf.Abs.
        m_CurrentTravelDistance = 0.0f;

        Vector2 velocity = GetSpider().CalculateInitialFallingVelocity();
        GetSpider().FallingVelocity = velocity;
        GetSpider().AddDynamicPathVelocityToInitialJump();

        m_SilkThread = GetSpider().AddNewSilkThread(m_SilkAnchor, m_SilkFloor, bSpiderAnchoredToWeb, GetSpider());
        m_SilkThread.SetTarget(GetSpider().Position2);

        GetSpider().SFX_ThreadBegin.Play(GetSpider().m_AudioSource);

        m_SilkThread.AddThreadPoint(m_SilkAnchor, ThreadPointType.Anchor);
        m_SilkThread.AddThreadPoint(m_SilkFloor, ThreadPointType.NoWeb);

        if (GetSpider().jump_blur)
            GetSpider().jump_blur.TurnOnBlur();

        // The edge is cleared last so the spider is airborne; CurrentGraphEdge stays null until a
        // wall hit sets it.
        GetSpider().ClearGraphEdge();
    }

    public override void UpdateBehavior(float deltaTime)
    {
        // add velocity/gravity to XY, and location to XY
        GetSpider().FallingVelocity = CalculateAirVelocity(deltaTime, GetSpider().FallingVelocity);

        Vector2 spiderLocation = GetSpider().Position2;
        Vector2 spiderNewLocation = spiderLocation + GetSpider().FallingVelocity * deltaTime;

        // reach a point where you can tackle
        if (GetSpider().UpdateTackle(spiderLocation, spiderNewLocation))
            return;

        float worldRadius = GetSpider().WorldSize.x * 0.5f;
        // The check starts a fixed distance behind the spider, opposite its motion, so moving
        // edges that passed over its previous spot are still caught.
        Vector2 lineBackUp = (spiderLocation - spiderNewLocation).normalized * GameEngine.Singleton.DistanceToCheckBehindSpiderForMovingObjects;

        // does silk line intersect with the plane?
        // using a double check, we ensure the whole spider path is checked against the plane
        TSPlaneEdgeHitInfo hitInfo;
        byte collisionFlags = GetGamePlane().DoubleLineCheck(out hitInfo, spiderLocation + lineBackUp, spiderNewLocation, 0,
            CollisionType.Blocking, 0.02f);

        if ((collisionFlags & (byte)EGraphCollisionFlags.ECF_EdgeCollided) != 0)
        {
            m_bHitWall = true;

            // The landing sound plays unless the edge is slippery and the spider can't walk on it.
            if ((collisionFlags & (byte)EGraphCollisionFlags.ECF_SlipperyEdge) == 0
                || GetSpider().CanWalkOnSlipperySurface(hitInfo.edgeNormal))
            {
                GetSpider().SFX_LandingWithThread.Play(GetSpider().m_AudioSource);
            }

            // Steps are added as negatives; a 3-unit move to the hit point adds -3.
            float immediateTravel = -(spiderLocation - hitInfo.point).magnitude;
            m_CurrentTravelDistance += immediateTravel;

            // calculate silk anchor
            Vector2 silkAnchorEnd = hitInfo.point;
            Vector2 silkTarget = silkAnchorEnd;

            // The anchor is searched along the direction from the silk floor to the hit point; the
            // real target keeps the raw hit point, and the offset target is pulled back toward the
            // floor by half a width for the line check in TryFinishThread.
            m_SilkTarget = GetSpider().FindAnchorLocation(silkTarget, (silkTarget - m_SilkFloor).normalized, GetGamePlane(), 0, null);
            m_SilkTargetReal = silkTarget;
            m_SilkTargetOffset = silkTarget + -(silkTarget - m_SilkFloor).normalized * worldRadius;
            m_SilkTargetNormal = hitInfo.edgeNormal;

            // update spider rotation and orientation
            Vector2 normal = m_SilkTargetNormal;
            Vector2 forward = GetSpider().CalculateForwardVectorFromNormal(normal);

            GetSpider().transform.position = hitInfo.point;
            GetSpider().CurrentGraphEdge = hitInfo.edge;
            GetSpider().SetOrientation(forward, normal);

            if ((collisionFlags & (byte)EGraphCollisionFlags.ECF_SlipperyEdge) != 0)
            {
                // The slippery edge is remembered so NotifySilkThreadBroken can put the spider
                // back on it when choosing walking.
                m_CollidedWithEdge = hitInfo.edge;
                AbandonThread();
            }
            else
            {
                m_SilkThread.AddThreadPoint(m_SilkTargetReal, ThreadPointType.Anchor);

                TryFinishThread();
            }
        }
        else
        {
            // no dynamic obstacles in the path, so just show this as the target
            m_SilkTargetOffset = spiderNewLocation;
            m_SilkTarget = spiderNewLocation;
            m_SilkTargetNormal = (spiderNewLocation - spiderLocation).normalized;

            if (m_SilkThread == null)
            {
                Debug.Log("  this shouldn't happen!");
            }
            m_SilkThread.SetTarget(m_SilkTarget);

            GetSpider().SetActorLocation(spiderNewLocation);

            // update spider rotation and orientation
            Vector2 normal = m_SilkTargetNormal;
            GetSpider().AlignWithFallDirection(normal);

            // add tail point
            Vector2 threadPoint = spiderNewLocation;

            // modify silk thread point to allow for jump blur on tail
            SpiderJumpBlur blur = GetComponentInChildren<SpiderJumpBlur>();
            if (blur)
            {
                Vector2 tail = (Vector2)(blur.transform.position - transform.position);
                threadPoint = new Vector2(threadPoint.x + tail.x, threadPoint.y + tail.y);
            }

            m_SilkThread.AddThreadPoint(threadPoint, ThreadPointType.NoWeb);

            // work out how much silk we've lost
            float immediateTravel = -(spiderLocation - spiderNewLocation).magnitude;
            float originalTravelDistance = Mathf.Abs(m_CurrentTravelDistance);
            m_CurrentTravelDistance += immediateTravel;
            // The pre-snap threshold is 150 scaled units short of the maximum; with a maximum of
            // 1000 and a WorldScalar of 1 it is 850, and the sound plays only on the frame where
            // the absolute distance first reaches 850 from below.
            float threshold_pre_line_snap = m_MaxSilkThisThread - 150.0f * GameEngine.Singleton.WorldScalar;

            float dynamicDistance = Mathf.Abs(m_CurrentTravelDistance);
            if (dynamicDistance >= threshold_pre_line_snap && originalTravelDistance < threshold_pre_line_snap)
            {
                GetSpider().SFX_ThreadPreSnap.Play(GetSpider().m_AudioSource);
            }

            // Going past the maximum abandons the thread and returns, so the web check below is
            // skipped for this frame.
            if (dynamicDistance > m_MaxSilkThisThread)
            {
                AbandonThread();
                return;
            }

            // This passes the fraction of silk used, e.g. 425 / 1000 = 0.425.
            m_SilkThread.SetPercentageToMaxSilkThreadLength(dynamicDistance / m_MaxSilkThisThread);

            Vector2 hitLocation;
            // Webs are checked only along this frame's segment; a hit moves the spider to the hit
            // location.
            SpiderWeb web = SpiderWebContainer.Singleton.CheckForSpiderWeb(spiderLocation, spiderNewLocation, GetGamePlane(), out hitLocation);
            if (web)
            {
                GetSpider().SetActorLocation(hitLocation);

            	// find surface normal and recalculate end point to be location above web
                float length = (spiderLocation - spiderNewLocation).magnitude;
            	Vector2 surfaceTarget;
                LineSegment surface;
            	if (web.Poly.GetNearestPointOnPolyEdge(hitLocation, length, out surfaceTarget, out surface))
            	{
            		m_SilkTargetReal = surfaceTarget;
            		// The target normal is the edge direction rotated 90 degrees, and the
            		// connection target is pushed ThreadWebEmbedOffset against that normal from
            		// the point on the edge.
            		m_SilkTargetNormal = surface.B - surface.A;
            		m_SilkTargetNormal.Normalize();
            		m_SilkTargetNormal = TSMath.RotateVector(m_SilkTargetNormal, 90.0f);
            		m_SilkTarget = m_SilkTargetReal + -m_SilkTargetNormal * GameEngine.Singleton.ThreadWebEmbedOffset;
            	}

                GetSpider().CurrentSpiderWeb = web;
                if (web == GetSpider().AnchoredSpiderWeb)
                {
                    // Trying to link back to the web the thread was initiated from; instead, just abandon 
                    // the thread so that a new could be fired straight away:
                    AbandonThread();
                    return;
                }

                // Because no wall was hit, TryFinishThread takes its end path from
                // CurrentSpiderWeb.
                TryFinishThread();
            }
        }
    }

    /// <summary>
    /// Does the same landing as the wall-hit branch of UpdateBehavior, but the collision comes from
    /// the caller; slipperiness is read from the edge's CollisionType flags and the normal from the
    /// TSGraphEdge on the same game object.
    /// </summary>
    public void ForceLandAndTryFinishThread(SpiderCollisionGraphEdge edge, Vector2 hitPoint)
    {
        float worldRadius = GetSpider().WorldSize.x * 0.5f;

        Vector2 spiderLocation = GetSpider().Position2;

        m_bHitWall = true;

        TSGraphEdge graphEdge = edge.gameObject.GetComponent<TSGraphEdge>();

        if ((edge.m_CollisionType & CollisionType.Slippery) == 0
            || GetSpider().CanWalkOnSlipperySurface(graphEdge.Normal))
        {
            GetSpider().SFX_LandingWithThread.Play(GetSpider().m_AudioSource);
        }

        float immediateTravel = -(spiderLocation - hitPoint).magnitude;
        m_CurrentTravelDistance += immediateTravel;

        // calculate silk anchor
        Vector2 silkAnchorEnd = hitPoint;
        Vector2 silkTarget = silkAnchorEnd;

        m_SilkTarget = GetSpider().FindAnchorLocation(silkTarget, (silkTarget - m_SilkFloor).normalized, GetGamePlane(), 0, null);
        m_SilkTargetReal = silkTarget;
        m_SilkTargetOffset = silkTarget + -(silkTarget - m_SilkFloor).normalized * worldRadius;
        m_SilkTargetNormal = graphEdge.Normal;

        // update spider rotation and orientation
        Vector2 normal = m_SilkTargetNormal;
        Vector2 forward = GetSpider().CalculateForwardVectorFromNormal(normal);

        GetSpider().transform.position = hitPoint;
        GetSpider().CurrentGraphEdge = graphEdge;
        GetSpider().SetOrientation(forward, normal);

        if ((edge.m_CollisionType & CollisionType.Slippery) != 0)
        {
            m_CollidedWithEdge = graphEdge;
            AbandonThread();
        }
        else
        {
            m_SilkThread.AddThreadPoint(m_SilkTargetReal, ThreadPointType.Anchor);

            TryFinishThread();
        }
    }

    public void AbandonThread(bool breakThreadImmediate = false)
    {
        // The immediate flag is passed straight through to the thread.
        m_SilkThread.BreakThread(breakThreadImmediate);
    }

    public override void NotifySilkThreadBroken(SilkThread silk_thread)
    {
        // Notices for other threads are ignored; the reference is cleared first so Finish does not
        // break the same thread again.
        if (m_SilkThread != silk_thread)
            return;

        m_SilkThread = null;

        // While the behavior is finishing, no follow-up behavior is chosen here.
        if (isFinishing == true)
            return;

        // Walking needs both a wall hit and an edge; after a web landing is rejected, the stored
        // edge may be null, so the spider falls with its current velocity.
        if (m_bHitWall && (m_CollidedWithEdge != null || GetSpider().CurrentGraphEdge != null))
        {
            if (m_CollidedWithEdge != null)
            {
                GetSpider().CurrentGraphEdge = m_CollidedWithEdge;
            }
            GetSpider().EnterWalkingBehavior(false, false);
        }
        else
        {
            GetSpider().InitFall(false, GetSpider().FallingVelocity);
        }
    }

    void TryFinishThread()
    {
        // Checked first: surfaces that face nearly the same way as the anchor surface make the
        // thread be abandoned.
        float normalDot = Vector2.Dot(m_SilkTargetNormal, m_SilkAnchorNormal);

        if (normalDot > m_ThreadConnectMinDot)
        {
            m_CollidedWithEdge = GetSpider().CurrentGraphEdge;
            AbandonThread();
            return;
        }

        // spawn a thread if the game plane will allow it
        Vector2 firstPoint = m_InitialSpiderLocation.location;
        Vector2 target = m_SilkTargetOffset;
        TSPlaneEdgeHitInfo hitInfo;
        // Any blocking edge between the start location and the offset target prevents the
        // connection; ThreadIgnoreCollisionDistance is passed to the check.
        if (GetGamePlane().LineCheck(out hitInfo, firstPoint, target, GameEngine.Singleton.ThreadIgnoreCollisionDistance, CollisionType.Blocking) != 0)
        {
            m_CollidedWithEdge = GetSpider().CurrentGraphEdge;
            AbandonThread();
            return;
        }

        // The end path comes from the web when the landing was on a web, else from the graph of
        // the landed edge; it is compared with the thread's start path.
        DynamicSpiderPath dynamicPath = null;
        if (!m_bHitWall)
        {
            dynamicPath = GetSpider().CurrentSpiderWeb.DynamicSpiderPath;
        }
        else
        {
            dynamicPath = GetSpider().CurrentGraphEdge.GetStartNode().Graph.GetComponent<DynamicSpiderPath>();
        }
        if (SilkThread.WillThreadImmediatelySnap(m_SilkThread.StartDynamicPath, dynamicPath))
        {
            m_CollidedWithEdge = GetSpider().CurrentGraphEdge;
            AbandonThread();
            return;
        }

        // One unit of silk is spent only when the thread really connects.
        GetSpider().RemoveSilkThreadResource(1, false);

        m_SilkThread.ConnectThreadToTarget(m_SilkTarget, m_SilkTargetReal, !m_bHitWall, GetSpider().CurrentGraphEdge, GetSpider().CurrentSpiderWeb);
        // Cleared after connecting so Finish and NotifySilkThreadBroken no longer treat it as this
        // behavior's live thread.
        m_SilkThread = null;

        SpiderWeb currentWeb = GetSpider().CurrentSpiderWeb;
        if (currentWeb)
        {
            EnterWebCrawlBehavior(currentWeb);
        }
        else
        {
            GetSpider().EnterWalkingBehavior(false, false);
        }
    }

    public override void Finish()
    {
        // Only a thread still held at finish time is abandoned.
        if (m_SilkThread)
        {
            AbandonThread();
        }

        // Anchors set in Init are cleared so the next behavior starts without them.
        GetSpider().AnchoredGraphEdge = null;
        GetSpider().AnchoredSpiderWeb = null;

        GetSpider().CancelRebounceTimer();

        // The tackle is finished on the current edge unless the next behavior is falling.
        if (GetSpider().PendingBehavior.GetBehaviorType() != typeof(SpiderBehavior_Falling))
        {
            GetSpider().FinishTackle(true, GetSpider().CurrentGraphEdge);
        }
    }

    public override void NotifyTackleFinished()
    {
        // Restarts the jump cycle once a tackle's animation has ended.
        GetSpider().StartAnim(JumpCycleAnim);
    }

    public override void UpdatePCUI()
    {
        Spider spider = GetSpider();

        if (spider.PCUI == null)
            return;

        if (GameEngine.Singleton.IsGamePaused())
            return;

        // The jump indicator is shown only when a PC UI exists and the game is not paused.
        spider.PCUI.UIState = MouseUIState.SHOW_JUMP_INDICATOR;
    }

    public float GetBehaviorExecutionTime()
    {
        // Seconds since Init stored the start time.
        return Time.time - behavior_start_time;
    }

}
