using UnityEngine;
using System.Collections.Generic;

//! CrushingRegionTrigger
// This is a collider volume that attempts to crush the spider when the spider is in this volume
// much like getting crushed in the gap of two large rolling boulders.
[AddComponentMenu("TaldeTec/Environment/SpiderCrushingRegionTrigger")]
public class SpiderCrushingRegionTrigger : MonoBehaviour
{
    // Crushing regions will not crush if the angle between the two edges it intersects is less than this
    const float CRUSH_ANGLE = 90;
    // The BIG collider consists of this width around the small two crushing surfaces
    const float CRUSH_COLLIDER_WIDTH = 16;
    /// <summary>
    /// Set only by SetupEdge; the Stay logic needs it before any spider enters.
    /// </summary>
    TSGraphEdge tsEdge;
    DynamicSpiderPath dynamicPath;

    private const float CATCH_DISTANCE = 4; // if the spider is this close to an edge after being shot towards it, catch it onto that edge.
    
    private const float TRANSFER_DISTANCE = 8; // If the spider is this close to another edge he moves onto, teleport him into that edge
    private const float TRY_DISTANCE_TO_NOT_CRUSH = 12; // If the spider can move along an edge this distance and he doesn't overlap with the other surface, don't crush
    private const float IMMEDIATE_CRUSH_DISTANCE = 12; // if the spider is hit with edge detection this close to an edge in this CrushingRegion, instant-crush him

	private const float TIME_BETWEEN_TRANSFERING_PATHS = 0.15f;

    /// <summary>
    /// Static so the transfer cooldown is shared by every crushing region in the scene; spiders are
    /// never removed.
    /// </summary>
    static Dictionary<Spider, float> lastSpiderTransferTimes = new Dictionary<Spider, float>();

    /// <summary>
    /// Builds a trigger box along the edge, CRUSH_COLLIDER_WIDTH longer than the edge, parented
    /// onto it with zero offset.
    /// </summary>
    public void SetupEdge(SpiderCollisionGraphEdge edge)
    {
        var col = gameObject.AddComponent<BoxCollider>();
        col.isTrigger = true;
        tsEdge = edge.GetComponent<TSGraphEdge>();
        dynamicPath = tsEdge.Graph.GetComponent<DynamicSpiderPath>();

        var magnitude = tsEdge.Magnitude;

        // Length runs on local y; the x width of 1 and the z depth of 32 assume the edge points
        // along its local y axis.
        transform.localScale = new Vector3(1, magnitude + CRUSH_COLLIDER_WIDTH, 32);
        transform.parent = edge.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    // Check to see if a spider is crushed by travelling from startEdge to endEdge
    // Checks the distance from spider to the two edges and if they're too far away from spider we don't consider him crushed
    bool IsSpiderCrushedByEdges(Spider spider, TSGraphEdge startEdge, TSGraphEdge endEdge)
    {
        var startLineSegment = new LineSegment(startEdge.GetStartNode().GetPosition2D(), startEdge.GetEndNode().GetPosition2D());
        var startClosestPoint = startLineSegment.GetClosestPoint(spider.Position2);

        var endLineSegment = new LineSegment(endEdge.GetStartNode().GetPosition2D(), endEdge.GetEndNode().GetPosition2D());
        var endClosestPoint = endLineSegment.GetClosestPoint(spider.Position2);

        // Squared distance between the closest points on both edges, compared with the squared
        // threshold to avoid a square root.
        var distance = (startClosestPoint - endClosestPoint).sqrMagnitude;
		if (distance < TRY_DISTANCE_TO_NOT_CRUSH * TRY_DISTANCE_TO_NOT_CRUSH
            && Mathf.Abs(Vector2.Angle(startEdge.Normal, endEdge.Normal)) > CRUSH_ANGLE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the spider onto the first blocking edge along the path to the target, or onto the
    /// target itself if nothing is hit.
    /// </summary>
    TSGraphEdge TryPlaceSpiderOnEdge(Spider spider, TSGraphEdge desiredEdge, Vector2 desiredLocation)
    {
        var offset = (desiredLocation - spider.Position2).normalized;
        TSPlaneEdgeHitInfo hit;
        // The line starts behind the spider and overshoots by CATCH_DISTANCE, so a surface just
        // beyond the target still catches it.
        spider.CurrentGamePlane.LineCheck(out hit, spider.Position2 - offset * GameEngine.Singleton.DistanceToCheckBehindSpiderForMovingObjects, desiredLocation + offset * CATCH_DISTANCE, 0, CollisionType.Blocking);

        var final_edge = desiredEdge;
        var final_position = desiredLocation;

        if (hit != null && hit.edge != null)
        {
            final_edge = hit.edge;
            final_position = hit.point;
        }

        // A silk shot has to finish through its own behaviour rather than by a direct position
        // set.
        var silk_behavior = spider.GetCurrentBehavior() as SpiderBehavior_SpinningSilk;
        if (silk_behavior != null)
        {
            silk_behavior.ForceLandAndTryFinishThread(final_edge.GetComponent<SpiderCollisionGraphEdge>(), final_position);
        }
        else
        {
            spider.transform.position = final_position;
            spider.SetOrientationByNormal(final_edge.Normal);
            spider.CurrentGraphEdge = final_edge;
            spider.SetCurrentBehavior(typeof(SpiderBehavior_Walking));
        }

        return final_edge;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.transform.parent != null && other.transform.parent.tag == "Spider")
        {
            Spider spider = other.transform.parent.gameObject.GetComponent<Spider>();

            if (spider.IsTeleporting)
            {
                return;
            }

            if (spider.GetCurrentBehavior().GetType() == typeof(SpiderBehavior_Death))
            {
                return;
            }

            // A jump begun or silk shot within the last 0.05 s bypasses edge placement.
            if (spider.IsJumping())
            {
				bool immediateCrash = false;

				// CASE: Jumping straight into this - no "crush" since there's nothing to get caught on
				var jumpBehaviour = spider.GetCurrentBehavior() as SpiderBehavior_Falling;
				if (jumpBehaviour && jumpBehaviour.GetBehaviorExecutionTime() < 0.05f)
				{
					immediateCrash = true;
				}
				else
				{
					// CASE: shot with spinning silk thread
					var silkBehaviour = spider.GetCurrentBehavior() as SpiderBehavior_SpinningSilk;
					if (silkBehaviour && silkBehaviour.GetBehaviorExecutionTime() < 0.05f)
					{
						immediateCrash = true;
					}
				}
                
                if(!immediateCrash)
                {
                    var lineSegment = new LineSegment (tsEdge.GetStartNode ().GetPosition2D (), tsEdge.GetEndNode ().GetPosition2D ());
                    var closestPoint = lineSegment.GetClosestPoint (spider.transform.position);

                    // Compared against CRUSH_COLLIDER_WIDTH unsquared, so the placement radius is
                    // 4 units.
                    if ((spider.Position2 - closestPoint).sqrMagnitude < CRUSH_COLLIDER_WIDTH)
                    {
						// Direction is taken before placement, because placing the spider changes
						// its behaviour.
						Vector2 desiredFallVelocity = spider.FallingVelocity.normalized;
                        var placedEdge = TryPlaceSpiderOnEdge(spider, tsEdge, closestPoint);
                        
                        var walkingBehaviour = spider.GetCurrentBehavior() as SpiderBehavior_Walking;
                        if (walkingBehaviour)
                        {
							// Pushes the spider along the edge away from its incoming fall
							// direction, by IMMEDIATE_CRUSH_DISTANCE.
							float flipScale = (Vector2.Dot(desiredFallVelocity, placedEdge.Direction) > 0) ? -1 : 1;
                            walkingBehaviour.MoveAlongEdge(flipScale * IMMEDIATE_CRUSH_DISTANCE);

                            // Negative infinity lets a transfer happen on the very next frame.
                            lastSpiderTransferTimes[spider] = float.NegativeInfinity;
                        }
                    }
                }

            }
            else if (spider.GetCurrentBehavior().GetType() == typeof(SpiderBehavior_Walking) && spider.CurrentGraphEdge != tsEdge && spider.CurrentGraphEdge.Graph != tsEdge.Graph)
            {
                var otherEdge = spider.CurrentGraphEdge;
                // Sum of both normals points out of the gap, so the spider is nudged along its
                // edge toward the opening at 50 units per scaled second.
                Vector2 currentWalkingDirection = (tsEdge.Normal + spider.CurrentGraphEdge.Normal).normalized;

                var walkingBehaviour = spider.GetCurrentBehavior() as SpiderBehavior_Walking;
                float flipScale = (Vector2.Dot(currentWalkingDirection, otherEdge.Direction) > 0) ? 1 : -1;
                walkingBehaviour.MoveAlongEdge(flipScale * 50 * Time.deltaTime * Time.timeScale);

                // The cooldown stops the spider being swapped between the two surfaces every
                // frame.
                if (!lastSpiderTransferTimes.ContainsKey(spider) || Time.time > lastSpiderTransferTimes[spider] + TIME_BETWEEN_TRANSFERING_PATHS)
                {
                    var lineSegment = new LineSegment(tsEdge.GetStartNode().GetPosition2D(), tsEdge.GetEndNode().GetPosition2D());
                    var closestPoint = lineSegment.GetClosestPoint(spider.transform.position);
                    if ((spider.Position2 - closestPoint).sqrMagnitude < TRANSFER_DISTANCE * TRANSFER_DISTANCE)
                    {
						lastSpiderTransferTimes[spider] = Time.time;
                        var placedEdge = TryPlaceSpiderOnEdge(spider, tsEdge, closestPoint);
                        spider.SetOrientationByNormal(placedEdge.Normal);
                        // Switching to Falling before setting the edge and back to Walking forces
                        // Walking to restart on the new edge.
                        spider.SetCurrentBehavior(typeof(SpiderBehavior_Falling));
                        spider.CurrentGraphEdge = placedEdge;
                        spider.SetCurrentBehavior(typeof(SpiderBehavior_Walking));
                    }
                }

                if (IsSpiderCrushedByEdges(spider, tsEdge, otherEdge) && IsSpiderCrushedByEdges(spider, tsEdge, otherEdge))
                {
                    var teleporter = dynamicPath.m_TeleportSpiderWhenNotDead;
                    var two_way_crush_teleport = tsEdge.GetComponent<OverrideTeleporterOnCrushTrigger>();
                    var other_edge_teleport = otherEdge.GetComponent<OverrideTeleporterOnCrushTrigger>();

                    // Override priority: this edge's override, then the other edge's, then the
                    // other graph's teleporter if it has a lower priority value.
                    if (two_way_crush_teleport && two_way_crush_teleport.m_TeleportSpiderWhenNotDeadOverride != null)
                    {
                        teleporter = two_way_crush_teleport.m_TeleportSpiderWhenNotDeadOverride;
                    }
                    else if (other_edge_teleport && other_edge_teleport.m_TeleportSpiderWhenNotDeadOverride != null)
                    {
                        teleporter = other_edge_teleport.m_TeleportSpiderWhenNotDeadOverride;
                    }
                    else
                    {
                        var otherGraph = otherEdge.Graph.GetComponent<DynamicSpiderPath>();
                        if (otherGraph && otherGraph.m_TeleportSpiderWhenNotDead)
                        {
                            if (teleporter == null || otherGraph.m_TeleporterPriority < dynamicPath.m_TeleporterPriority)
                            {
                                teleporter = otherGraph.m_TeleportSpiderWhenNotDead;
                            }
                        }
                    }

                    var threadsToLose = dynamicPath.m_LoseSilkThreadOnCrush;
                    if (teleporter == null)
                    {
                        // Without any teleporter, the loss is 20 threads.
                        threadsToLose = 20;
                    }

                    // Falling is set before damage so the spider is off the edge when the damage
                    // is handled.
                    spider.SetCurrentBehavior(typeof(SpiderBehavior_Falling));
                    spider.TakeDamageFromEnvironment(Spider.DamageType.CRUSHED, threadsToLose, teleporter, true);
                }
            }
        }
    }
}
