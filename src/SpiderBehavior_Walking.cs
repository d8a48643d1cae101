/*
 * Drives the spider while it stands on a surface graph edge, turning touch, mouse and keyboard, or
 * gamepad input into jumps, thread anchoring, steps onto webs and walking. Each frame
 * UpdateBehavior tries these in order: mouse-walk detection, jump, anchor toggling and holding,
 * web entry, and only then walking. Walking has two stages. Input sets m_DesiredMoveDir, and
 * UpdateActualMoveState moves m_ActualMoveState towards it through stopping states while
 * CalculateMoveSpeed ramps the speed. MoveAlongGraphEdge then advances the spider's fractional
 * position m_LocationOnEdge along the graph, and GetInterpolatedWalkPositionOffset blends nearby
 * edge normals for orientation. Init resets this per-crawl state on entry, and WalkToPoint lets
 * other code steer the spider to a point without player input.
 */
using System;
using UnityEngine;

public class SpiderBehavior_Walking : SpiderBehavior
{
	/// <summary>
	/// Seconds of touch walking after which a swipe no longer counts as a jump;
	/// DoesTouchCancelFreeLook also subtracts it from the hold time needed to leave free look.
	/// </summary>
	private const float kWalkTimeToBlockSwipe = 0.15f;

	public AnimInfo IdleAnim;

	public AnimInfo WalkCycleAnim;

	public AnimInfo LandingAnim;

	public AnimInfo CrouchAnim;

	public AnimInfo LookAroundAnim;

	private CameraManager m_CameraManager;

	/// <summary>
	/// Stick or key direction that last chose m_DesiredMoveDir; CalculateDesiredMoveDirection_PC
	/// re-chooses only once the input turns more than 30 degrees away from it.
	/// </summary>
	private Vector2 m_PreviousMoveInputDirection = Vector2.zero;

	/// <summary>
	/// Normalised swipe direction stored by CheckForJump_Touch and consumed by TryJump in the same
	/// frame.
	/// </summary>
	private Vector2 m_TryJumpDirection = Vector2.zero;

	/// <summary>
	/// Angle in degrees either side of the surface tangent within which GetBestDirectionToLocation
	/// walks straight towards the touch instead of searching the graph.
	/// </summary>
	public float m_MoveInDirIfTouchWithinAngle = 15f;

	private Vector2 m_CurrentMoveDirection;

	private float m_CurrentMoveSpeed;

	/// <summary>
	/// Seconds the current touch or directional input has been held while walking; it gates the
	/// start of walking and blocks swipe jumps once it passes kWalkTimeToBlockSwipe.
	/// </summary>
	private float m_TouchWalkTime;

	/// <summary>
	/// Screen point the current walk direction was last chosen from; the direction is re-chosen
	/// once the input moves more than 50 scaled screen units from it.
	/// </summary>
	private Vector2 m_PreviousTouchLocationScreen;

	private TSGraphPath m_CurrentPathObjective;

	/// <summary>
	/// Position on the current edge as a fraction of the edge's Magnitude, measured from its start
	/// node; a point 30 units along a 120-unit edge gives 0.25.
	/// </summary>
	private float m_LocationOnEdge;

	/// <summary>
	/// Accumulates how long a still touch has been held during free look; DoesTouchCancelFreeLook
	/// compares it with the unblock time.
	/// </summary>
	private float m_UnblockMovementTimer;

	/// <summary>
	/// True when a touch was already down as this behavior started; that touch cannot jump until it
	/// has been lifted.
	/// </summary>
	private bool m_bTouchActiveOnInit;

	/// <summary>
	/// True when jump or thread was held on entry, so the first release of that hold does not fire
	/// a jump.
	/// </summary>
	private bool m_bJumpButtonActiveOnInit;

	/// <summary>
	/// While set, CalculateDesiredMoveDirection walks towards m_PointToWalkTo instead of reading
	/// input, and GetMaxWalkSpeed uses m_OverrideWalkSpeedScalar.
	/// </summary>
	private bool m_OverrideWalkToPoint;

	private Vector2 m_PointToWalkTo;

	private Action m_OverrideWalkToPointCompletedCallback;

	private float m_OverrideWalkDistance;

	private float m_OverrideWalkSpeedScalar;

	/// <summary>
	/// Direction the input asks for; m_ActualMoveState is what the spider is doing, and it lags
	/// behind through LeftStopping or RightStopping while the speed drains.
	/// </summary>
	private RelativeMove m_DesiredMoveDir;

	private RelativeMove m_ActualMoveState;

	/// <summary>
	/// Set while the cancel-thread button is down; it stays set until jump and thread are both
	/// released, and while set it blocks jumps and anchoring and forces de-anchoring.
	/// </summary>
	private bool m_bJumpCancelled;

	public bool m_bCanWalkWithMouse;

	/// <summary>
	/// True while the left mouse button, pressed with the aim pointing into the surface, is
	/// steering the walk; jumps are not checked meanwhile.
	/// </summary>
	private bool m_bIsMouseWalking;

	/// <summary>
	/// Multiplier on SpiderMaxWalkSpeed while the speed power-up is active; 2 doubles the top
	/// speed.
	/// </summary>
	public float m_PowerUpWalkSpeedScalar = 2f;

	/// <summary>
	/// When set, a touch lying nearly along the surface tangent walks straight towards it, provided
	/// nothing blocks the line or m_MoveInDirIfTouchAlignedWhenObstructed is also set.
	/// </summary>
	public bool m_bBestDirectionMustRespectAlignedTouches;

	public bool m_MoveInDirIfTouchAlignedWhenObstructed;

	public bool DEBUG_MonkeyEnabled;

	/// <summary>
	/// True when the current anchor came from a tap toggle; a toggled anchor is not released just
	/// because the anchor or thread buttons are up.
	/// </summary>
	private bool m_bAnchorWasToggled;

	private float last_tap_to_anchor_time;

	/// <summary>
	/// Seconds after an accepted tap on the spider during which further taps are ignored, so a
	/// double tap does not anchor and release at once.
	/// </summary>
	private float ignore_double_tap_time = 0.2f;

	/// <summary>
	/// Unit screen direction from the spider to the current input point;
	/// CalculateDesiredMoveDirection_LocationBased writes it and GetBestDirectionToLocation reads
	/// it, so they must run in that order.
	/// </summary>
	private Vector2 dir_to_touch = Vector2.zero;

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Runs on entry into walking and clears all per-crawl state. Order matters:
	/// PlayTransitionInAnimation and SetFacingOnLanding read FallingVelocity before it is zeroed
	/// below, and UpdatePositionOnGraphEdge(true) must derive m_LocationOnEdge before any movement
	/// uses it.
	/// </summary>
	public override void Init()
	{
		PlayTransitionInAnimation();
		UpdatePositionOnGraphEdge(true);
		SetFacingOnLanding();
		GetSpider().IsSlipping = false;
		// Cleared only after the landing animation and facing have been chosen from it.
		GetSpider().FallingVelocity = Vector2.zero;
		GetSpider().ResetBugsEatenThisCrawl();
		GetSpider().SetAnchored(false, false);
		m_bAnchorWasToggled = false;
		if (GetSpider().jump_blur)
		{
			GetSpider().jump_blur.TurnOffBlur();
		}
		GetSpider().MarkNotJumping();
		if (GetSpider().SpiderInput.m_InputType == InputType.GAMEPAD)
		{
			GetSpider().SpiderInput.InitJumpInputForStick(true);
		}
		m_bJumpCancelled = false;
		m_CurrentMoveDirection = Vector2.zero;
		m_CurrentMoveSpeed = 0f;
		m_TouchWalkTime = 0f;
		m_DesiredMoveDir = RelativeMove.None;
		m_ActualMoveState = RelativeMove.None;
		m_UnblockMovementTimer = 0f;
		// Touches and buttons held at entry are latched so a gesture that began in another
		// behavior is not read as a new jump here.
		m_bTouchActiveOnInit = GetSpider().SpiderInput.m_bTouchActive;
		m_bJumpButtonActiveOnInit = GetSpider().SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed || GetSpider().SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed;
		m_CameraManager = Camera.main.GetComponent<CameraManager>();
		CameraBehavior_FollowSpider followCamera = m_CameraManager.gameObject.GetComponent<CameraBehavior_FollowSpider>();
		followCamera.NotifySpiderLanded(GetSpider());
		TSPlaneEdgeHitInfo hitInfo;
		// The floor flags are tested per bit; bit 2 set means the surface under the spider is
		// checked for sliding straight away, which may start a fall.
		byte floor = GetSpider().FindFloor(out hitInfo, GetSpider().Position2);
		if ((floor & 2) != 0)
		{
			CheckForSliding(GetSpider().CurrentGraphEdge.Normal);
		}
	}

	/// <summary>
	/// Each stage runs only if the earlier stages did not leave this behavior: a jump or a web
	/// entry ends the frame's processing.
	/// </summary>
	public override void UpdateBehavior(float deltaTime)
	{
		CheckForMouseWalk();
		// A true result means a jump was started, so nothing else runs this frame.
		if (!CheckForJump())
		{
			CheckForToggleAnchor();
			CheckForAnchor();
			if (!CheckForWeb())
			{
				// The three move steps run in order: choose the desired direction, move the actual
				// state towards it, then update facing.
				CalculateDesiredMoveDirection(deltaTime);
				UpdateActualMoveState(deltaTime);
				UpdateCurrentMoveDirection(deltaTime);
				// Earlier steps can switch behavior, for example a web transition or a WalkToPoint
				// completion callback, so movement is applied only if this behavior is still
				// current.
				if (!(GetOwner().GetCurrentBehavior().GetBehaviorType() != typeof(SpiderBehavior_Walking)))
				{
					bool bAccelerate = m_ActualMoveState == RelativeMove.Left || m_ActualMoveState == RelativeMove.Right;
					// A camera that blocks movement stops acceleration, but a scripted WalkToPoint
					// still accelerates.
					if (m_CameraManager.DoesCameraBlockSpiderMovement() && !m_OverrideWalkToPoint)
					{
						bAccelerate = false;
					}
					m_CurrentMoveSpeed = CalculateMoveSpeed(deltaTime, m_CurrentMoveSpeed, m_CurrentMoveDirection, bAccelerate);
					UpdatePositionOnGraphEdge();
					// Speeds below 0.0001 count as stopped, matching the threshold
					// UpdateActualMoveState uses to finish a stopping state.
					if (m_CurrentMoveSpeed < 0.0001f)
					{
						UpdateIdleAnimations(deltaTime);
					}
					else
					{
						UpdateWalkAnimations(deltaTime);
						// Once the spider moves without sliding and both jump and thread are
						// released, the hold latched at entry is cleared, together with the
						// web-entry flag.
						if (MoveAlongGraphEdge(m_ActualMoveState, m_CurrentMoveSpeed * deltaTime) && m_bJumpButtonActiveOnInit && !GetSpider().SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed && !GetSpider().SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)
						{
							m_bJumpButtonActiveOnInit = false;
							if (GetSpider().EnteredWalkFromWeb)
							{
								GetSpider().EnteredWalkFromWeb = false;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the spider on its current edge from m_LocationOnEdge. With bFindLocationOnEdge the
	/// fraction is first rebuilt by projecting the spider's position onto the edge; otherwise the
	/// stored fraction is reused.
	/// </summary>
	private void UpdatePositionOnGraphEdge(bool bFindLocationOnEdge = false)
	{
		Spider spider = GetSpider();
		TSGraphEdge currentGraphEdge = spider.CurrentGraphEdge;
		Vector2 pointOnEdge = Vector2.zero;
		if (bFindLocationOnEdge)
		{
			pointOnEdge = currentGraphEdge.GetClosestPointAlongPlane(spider.Position2, spider.CurrentGamePlane);
			m_LocationOnEdge = (pointOnEdge - currentGraphEdge.GetStartNode().GetPosition2D()).magnitude / currentGraphEdge.Magnitude;
		}
		else
		{
			// The stored fraction is turned back into a point each frame rather than keeping a
			// world position.
			pointOnEdge = currentGraphEdge.GetPointOnEdge(m_LocationOnEdge);
		}
		TSPlaneEdgeHitInfo hitInfo = new TSPlaneEdgeHitInfo(null, currentGraphEdge, pointOnEdge, TSMath.Vector3_To_Vector2(currentGraphEdge.Normal), 0f, default(Vector2));
		bool approaching_slippery_surface = false;
		Vector2 interpolatedWalkPositionOffset = GetInterpolatedWalkPositionOffset(currentGraphEdge, m_LocationOnEdge, hitInfo, ref approaching_slippery_surface);
		spider.SetOrientationByNormal(interpolatedWalkPositionOffset);
		spider.transform.position = pointOnEdge + interpolatedWalkPositionOffset * spider.WalkOffset;
		// The last safe ground is recorded only on non-dynamic paths whose edge is not
		// slippery and when no slippery neighbour is near. This gives respawn logic a stable spot.
		if (!approaching_slippery_surface && hitInfo.edge && hitInfo.edge.Graph && hitInfo.edge.Graph.GetComponent<DynamicSpiderPath>() == null)
		{
			SpiderCollisionGraphEdge collisionEdge = hitInfo.edge.GetComponent<SpiderCollisionGraphEdge>();
			if (collisionEdge && (collisionEdge.m_CollisionType & CollisionType.Slippery) == 0)
			{
				spider.LastKnownSafeGroundPosition = spider.Position2;
				spider.LastKnownSafeNormal = currentGraphEdge.Normal;
			}
		}
	}

	/// <summary>
	/// Signed entry point for other code: positive or zero speed moves right, negative moves left,
	/// and the distance is the absolute value, for example -3 moves 3 units left.
	/// </summary>
	public void MoveAlongEdge(float speed)
	{
		MoveAlongGraphEdge((speed >= 0f) ? RelativeMove.Right : RelativeMove.Left, Mathf.Abs(speed));
	}

	/// <summary>
	/// Advances the spider along the graph by move_distance and may carry it onto another edge. It
	/// returns false only when the new edge is slippery and the spider starts sliding; in that
	/// case the position and edge are left unchanged.
	/// </summary>
	private bool MoveAlongGraphEdge(RelativeMove move_direction, float move_distance)
	{
		// No movement is requested in these states, which counts as success.
		if (move_direction == RelativeMove.None || move_direction == RelativeMove.Cancelled)
		{
			return true;
		}
		Spider spider = GetSpider();
		TSGraphEdge currentGraphEdge = spider.CurrentGraphEdge;
		TSGraph graph = currentGraphEdge.Graph;
		Vector2 point = currentGraphEdge.GetPointOnEdge(m_LocationOnEdge);
		// Stopping states keep moving in their old direction, so the spider coasts on the way it
		// was walking while it decelerates.
		bool preferRight = move_direction == RelativeMove.Right || move_direction == RelativeMove.RightStopping;
		TSPlaneEdgeHitInfo newEdgeInfo = graph.MoveInDirectionAlongPlane(currentGraphEdge, point, preferRight, move_distance, GetGamePlane());
		// Slippery edges start a slide only when the spider cannot hold on at its current normal;
		// otherwise it walks onto them.
		SpiderCollisionGraphEdge collisionEdge = newEdgeInfo.edge.GetComponent<SpiderCollisionGraphEdge>();
		if ((collisionEdge.m_CollisionType & CollisionType.Slippery) != 0 && CheckForSliding(spider.NormalVector))
		{
			return false;
		}
		// The fraction is rebuilt against the new edge, which may differ from the edge the move
		// started on.
		m_LocationOnEdge = (newEdgeInfo.point - newEdgeInfo.edge.GetStartNode().GetPosition2D()).magnitude / newEdgeInfo.edge.Magnitude;
		spider.CurrentGraphEdge = newEdgeInfo.edge;
		bool approaching_slippery_surface = false;
		Vector2 interpolatedWalkPositionOffset = GetInterpolatedWalkPositionOffset(spider.CurrentGraphEdge, m_LocationOnEdge, newEdgeInfo, ref approaching_slippery_surface);
		spider.SetOrientationByNormal(interpolatedWalkPositionOffset);
		spider.transform.position = newEdgeInfo.point + interpolatedWalkPositionOffset * spider.WalkOffset;
		return true;
	}

	/// <summary>
	/// Picks a facing from the falling velocity at landing. The signed angle between the fall
	/// direction and the floor normal sets left or right, and near head-on landings (150 degrees or
	/// more either way) keep the current facing.
	/// </summary>
	private void SetFacingOnLanding()
	{
		TSPlaneEdgeHitInfo hitInfo;
		byte floor = GetSpider().FindFloor(out hitInfo, GetSpider().Position2);
		Vector2 edgeNormal = hitInfo.edgeNormal;
		// Floor bit 1 must be set and the spider must actually have been falling.
		if ((floor & 1) != 0 && GetSpider().FallingVelocity.sqrMagnitude > 0.0001f)
		{
			Vector2 fallingVelocity = GetSpider().FallingVelocity;
			fallingVelocity.Normalize();
			float landingAngle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(fallingVelocity, edgeNormal);
			// A fall straight into the surface is near 180 degrees from its normal, so it is
			// excluded and no side is forced.
			if (Mathf.Abs(landingAngle) < 150f)
			{
				if (landingAngle < 0f)
				{
					GetSpider().SetFacing(false);
				}
				else
				{
					GetSpider().SetFacing(true);
				}
			}
		}
	}

	/// <summary>
	/// Returns the surface normal used for orientation and walk offset. It adds the normal of each
	/// neighbour within blendRadius, weighted by 1 - distSq/radiusSq, then lengthens the result by
	/// up to 10% at corners. Both callers pass hitInfo.edge as startEdge.
	/// </summary>
	public static Vector2 GetInterpolatedWalkPositionOffset(TSGraphEdge startEdge, float edgeLocation, TSPlaneEdgeHitInfo hitInfo, ref bool approaching_slippery_surface)
	{
		// The radius is capped at the edge length so short edges blend over their whole span; 12
		// world units scaled by WorldScalar otherwise.
		float blendRadius = Mathf.Min(12f * GameEngine.Singleton.WorldScalar, hitInfo.edge.Magnitude);
		float blendRadiusSq = blendRadius * blendRadius;
		bool bStartNeighbourFound = false;
		bool bEndNeighbourFound = false;
		Vector2 startNeighbourNormal = Vector2.zero;
		Vector2 endNeighbourNormal = Vector2.zero;
		float startNodeDistSq = -1f;
		float endNodeDistSq = -1f;
		// Only the first priority-sorted connection that leaves the node in a traversable
		// direction is used. If any such connection is slippery, the slippery flag is
		// raised, and the caller then leaves the safe-ground position unchanged.
		if (hitInfo.edge.Traverse(hitInfo.edge.GetStartNode(), out var startNeighbour, exclude_convex_corners: false))
		{
			// Recomputes the point on the edge from the fraction, then measures its squared
			// distance to the neighbour node Traverse returned.
			Vector2 positionOnEdge = (startEdge.GetEndNode().GetPosition2D() - startEdge.GetStartNode().GetPosition2D()) * edgeLocation + startEdge.GetStartNode().GetPosition2D();
			Vector2 fromNode = positionOnEdge - startNeighbour.GetPosition2D();
			startNodeDistSq = fromNode.sqrMagnitude;
			if (startNodeDistSq < blendRadiusSq)
			{
				foreach (TSGraphEdge connection in startNeighbour.PrioritySortedConnections)
				{
					// Only connections that begin at the neighbour node and can be walked from
					// start to end count for the start side; the end side below mirrors this.
					if (!(connection.GetStartNode() == startNeighbour) || !connection.CanTraverseFromStartToEnd())
					{
						continue;
					}
					if ((connection.GetComponent<SpiderCollisionGraphEdge>().m_CollisionType & CollisionType.Slippery) != 0)
					{
						approaching_slippery_surface = true;
					}
					startNeighbourNormal = TSMath.Vector3_To_Vector2(connection.Normal);
					bStartNeighbourFound = true;
					break;
				}
			}
		}
		if (hitInfo.edge.Traverse(hitInfo.edge.GetEndNode(), out var endNeighbour, exclude_convex_corners: false))
		{
			Vector2 positionOnEdge = (startEdge.GetEndNode().GetPosition2D() - startEdge.GetStartNode().GetPosition2D()) * edgeLocation + startEdge.GetStartNode().GetPosition2D();
			Vector2 fromNode = positionOnEdge - endNeighbour.GetPosition2D();
			endNodeDistSq = fromNode.sqrMagnitude;
			if (endNodeDistSq < blendRadiusSq)
			{
				foreach (TSGraphEdge connection in endNeighbour.PrioritySortedConnections)
				{
					if (!(connection.GetEndNode() == endNeighbour) || !connection.CanTraverseFromEndToStart())
					{
						continue;
					}
					if ((connection.GetComponent<SpiderCollisionGraphEdge>().m_CollisionType & CollisionType.Slippery) != 0)
					{
						approaching_slippery_surface = true;
					}
					endNeighbourNormal = TSMath.Vector3_To_Vector2(connection.Normal);
					bEndNeighbourFound = true;
					break;
				}
			}
		}
		Vector2 blendedNormal;
		// The weights run from 1 at the node to 0 at blendRadius. For example, with a radius of 12
		// a point 6 units from the node gets 1 - 36/144 = 0.75.
		if (bStartNeighbourFound && bEndNeighbourFound)
		{
			float startWeight = 1f - startNodeDistSq / blendRadiusSq;
			float endWeight = 1f - endNodeDistSq / blendRadiusSq;
			blendedNormal = (hitInfo.edgeNormal + startWeight * startNeighbourNormal + endWeight * endNeighbourNormal).normalized;
		}
		else if (bStartNeighbourFound)
		{
			float startWeight = 1f - startNodeDistSq / blendRadiusSq;
			blendedNormal = (hitInfo.edgeNormal + startWeight * startNeighbourNormal).normalized;
		}
		else
		{
			if (!bEndNeighbourFound)
			{
				return hitInfo.edgeNormal;
			}
			float endWeight = 1f - endNodeDistSq / blendRadiusSq;
			blendedNormal = (hitInfo.edgeNormal + endWeight * endNeighbourNormal).normalized;
		}
		// This is the 2D cross product, the sine of the angle between the edge normal and the
		// blended normal when both have unit length. A right-angle corner gives 1, so the result
		// grows to 1.1 times length and the spider stands a little further out at corners.
		float cornerSine = Mathf.Abs(hitInfo.edgeNormal.x * blendedNormal.y - hitInfo.edgeNormal.y * blendedNormal.x);
		return blendedNormal * (cornerSine * 0.1f + 1f);
	}

	/// <summary>
	/// Speeds change linearly with deltaTime. Accelerating adds SpiderWalkAccelRate per second up
	/// to GetMaxWalkSpeed; otherwise SpiderDecelRate is added and the result is clamped at zero.
	/// For example, with a rate of 200 and a frame of 0.02 seconds, speed rises by 4 per frame.
	/// </summary>
	private float CalculateMoveSpeed(float deltaTime, float current_speed, Vector2 move_dir, bool bAccelerate)
	{
		float newSpeed = 0f;
		if (bAccelerate)
		{
			float maxWalkSpeed = GetMaxWalkSpeed();
			newSpeed = current_speed + deltaTime * GameEngine.Singleton.SpiderWalkAccelRate;
			newSpeed = Mathf.Min(newSpeed, maxWalkSpeed);
		}
		else
		{
			// The clamp means speed can only fall here, towards zero, when SpiderDecelRate is
			// negative.
			newSpeed = current_speed + deltaTime * GameEngine.Singleton.SpiderDecelRate;
			newSpeed = Mathf.Max(0f, newSpeed);
		}
		return newSpeed;
	}

	/// <summary>
	/// A scripted walk's scalar takes precedence over the power-up scalar; the two are not
	/// combined.
	/// </summary>
	private float GetMaxWalkSpeed()
	{
		if (m_OverrideWalkToPoint)
		{
			return GameEngine.Singleton.SpiderMaxWalkSpeed * m_OverrideWalkSpeedScalar;
		}
		if (GetSpider().IsSpeedPowerUpActive())
		{
			return GameEngine.Singleton.SpiderMaxWalkSpeed * m_PowerUpWalkSpeedScalar;
		}
		return GameEngine.Singleton.SpiderMaxWalkSpeed;
	}

	/// <summary>
	/// Leaves no jump arc, anchor or left facing behind for the next behavior.
	/// </summary>
	public override void Finish()
	{
		GetSpider().HideJumpArc();
		GetSpider().SetAnchored(false, false);
		GetSpider().SetFacing(true);
		GetSpider().EnteredWalkFromWeb = false;
	}

	/// <summary>
	/// A fresh left click decides mouse walking. An aim pointing into the surface (dot product with
	/// the normal below zero) starts it; any other aim ends it.
	/// </summary>
	private void CheckForMouseWalk()
	{
		if (!m_bCanWalkWithMouse)
		{
			return;
		}
		SpiderInput spiderInput = GetSpider().SpiderInput;
		if (spiderInput.m_InputType == InputType.MOUSE_KEYBOARD && Input.GetMouseButtonDown(0))
		{
			if (Vector2.Dot(spiderInput.m_JumpInputDirection, GetSpider().NormalVector) < 0f)
			{
				m_bIsMouseWalking = true;
			}
			else
			{
				m_bIsMouseWalking = false;
			}
		}
	}

	/// <summary>
	/// Returns true only when a jump was started. A blocking camera or mouse walking stops any
	/// jump. Touch goes through swipe detection and TryJump; mouse and gamepad go through cancel
	/// handling and CheckForJump_PC.
	/// </summary>
	private bool CheckForJump()
	{
		if (m_CameraManager.DoesCameraBlockSpiderMovement())
		{
			return false;
		}
		if (m_bIsMouseWalking)
		{
			return false;
		}
		// Debug aid that fills the jump input with a random direction and speed and starts an
		// untethered jump.
		if (DEBUG_MonkeyEnabled)
		{
			float f = UnityEngine.Random.Range(0f, 360f);
			Vector2 jump_input_direction = TSMath.DegreesToVector(f);
			GetSpider().SpiderInput.m_JumpInputDirection = jump_input_direction;
			GetSpider().SpiderInput.m_JumpInputSpeed = UnityEngine.Random.Range(GameEngine.Singleton.DiscreteAirSpeedSlow, GameEngine.Singleton.DiscreteAirSpeedFast);
			GetSpider().InitJump(JumpType.NO_THREAD, Vector2.zero);
		}
		switch (GetSpider().SpiderInput.m_InputType)
		{
		case InputType.TOUCH:
			if (CheckForJump_Touch())
			{
				return TryJump(m_TryJumpDirection);
			}
			break;
		case InputType.MOUSE_KEYBOARD:
		case InputType.GAMEPAD:
		{
			// Holding cancel marks the jump cancelled, and the jump stays blocked until both jump
			// and thread buttons are released.
			if (GetSpider().SpiderInput.GetControlForButtonID(ButtonID.CANCEL_THREAD).IsPressed)
			{
				m_bJumpCancelled = true;
				return false;
			}
			if (m_bJumpCancelled)
			{
				if (!GetSpider().SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed && !GetSpider().SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)
				{
					m_bJumpCancelled = false;
				}
				return false;
			}
			return CheckForJump_PC();
		}
		}
		return false;
	}

	/// <summary>
	/// On non-touch HUDs any direction is valid unless anchored, where it must lie within
	/// SwipeForThreadAngle of the surface normal. On touch screens that cone test always applies.
	/// For example, with a 60 degree angle, cos gives 0.5, so a direction 45 degrees off the normal
	/// (dot about 0.707) passes.
	/// </summary>
	public static bool IsJumpDirectionValid(Vector2 jump_dir, Spider spider)
	{
		if (SpiderInputManager.Singleton.GetCurrentHUDInputDeviceType() != HUDInputDeviceType.TOUCH_SCREEN)
		{
			if (spider.IsAnchored && Vector2.Dot(jump_dir, spider.NormalVector) < Mathf.Cos(GameEngine.Singleton.SwipeForThreadAngle * Mathf.Deg2Rad))
			{
				return false;
			}
			return true;
		}
		if (Vector2.Dot(jump_dir, spider.NormalVector) > Mathf.Cos(GameEngine.Singleton.SwipeForThreadAngle * Mathf.Deg2Rad))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same cone test as the touch branch of IsJumpDirectionValid, applied to the spider's current
	/// normal.
	/// </summary>
	public bool IsThreadDirectionValid(Vector2 thread_dir)
	{
		if (Vector2.Dot(thread_dir, GetSpider().NormalVector) > Mathf.Cos(GameEngine.Singleton.SwipeForThreadAngle * Mathf.Deg2Rad))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Jump and thread buttons act on release. While held, they may instead step onto a web in the
	/// aim direction. The release latched from entering via a web is swallowed once.
	/// </summary>
	private bool CheckForJump_PC()
	{
		if (!GetSpider().IsJumpEnabled)
		{
			return false;
		}
		SpiderInput spiderInput = GetSpider().SpiderInput;
		// Held buttons aimed at a web enter it at once, unless the spider just came off a web.
		if ((spiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed || spiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed) && !GetSpider().EnteredWalkFromWeb && CheckForWebTransition(spiderInput.m_JumpInputDirection))
		{
			return true;
		}
		if (!spiderInput.GetControlForButtonID(ButtonID.JUMP).WasReleased && !spiderInput.GetControlForButtonID(ButtonID.THREAD).WasReleased)
		{
			return false;
		}
		if (m_bJumpButtonActiveOnInit && GetSpider().EnteredWalkFromWeb)
		{
			m_bJumpButtonActiveOnInit = false;
			GetSpider().EnteredWalkFromWeb = false;
			return false;
		}
		Vector2 jumpInputDirection = spiderInput.m_JumpInputDirection;
		if (!IsJumpDirectionValid(jumpInputDirection, GetSpider()))
		{
			return false;
		}
		// Releasing with the pointer over the spider itself is not treated as a jump.
		if (spiderInput.m_bMouseOverOwner)
		{
			return false;
		}
		// Unanchored jumps carry no thread; anchored ones need the aim inside the thread cone.
		if (!GetSpider().IsAnchored)
		{
			GetSpider().InitJump(JumpType.NO_THREAD, Vector2.zero);
			return true;
		}
		float normalDot = Vector2.Dot(jumpInputDirection, GetSpider().NormalVector);
		if (normalDot > Mathf.Cos(GameEngine.Singleton.SwipeForThreadAngle * Mathf.Deg2Rad))
		{
			GetSpider().InitJump(JumpType.WITH_THREAD, Vector2.zero);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A touch becomes a jump only after passing every gate below in order: jumping enabled, touch
	/// fresh since entry, an active swipe, no blocking camera, little walking, and a long enough
	/// swipe that passes near the spider.
	/// </summary>
	private bool CheckForJump_Touch()
	{
		if (!GetSpider().IsJumpEnabled)
		{
			return false;
		}
		SpiderInput spiderInput = GetSpider().SpiderInput;
		// A touch carried over from entry is ignored until it is lifted, which clears the latch.
		if (m_bTouchActiveOnInit)
		{
			if (!spiderInput.m_bTouchActive)
			{
				m_bTouchActiveOnInit = false;
			}
			return false;
		}
		if (!spiderInput.m_bTouchActive)
		{
			return false;
		}
		if (!spiderInput.m_bSwipeActive)
		{
			return false;
		}
		if (m_CameraManager.DoesCameraBlockSpiderMovement())
		{
			return false;
		}
		// Once a touch has walked the spider for more than 0.15 seconds, dragging it further is
		// walking, not a swipe.
		if (m_TouchWalkTime > kWalkTimeToBlockSwipe)
		{
			return false;
		}
		// A zero-length touch duration means the touch began this instant, too soon to judge as a
		// swipe.
		float touchDuration = GameEngine.CurrentSimTime - spiderInput.m_TouchStartTime;
		if (touchDuration < 0.0001f)
		{
			return false;
		}
		float sqrMagnitude = spiderInput.m_TotalTouchDeltaScreen.sqrMagnitude;
		// Lengths are compared squared to avoid a square root; the minimum scales with the camera.
		float minSwipeLength = GameEngine.Singleton.MinSwipeMagnitudeToJump * Spider.CameraScaleFactor;
		if (sqrMagnitude > Mathf.Pow(minSwipeLength, 2f))
		{
			Vector2 swipeStart = GetGamePlane().ScreenPointToGameLocation(spiderInput.m_FirstTouchLocationScreen);
			Vector2 swipeEnd = GetGamePlane().ScreenPointToGameLocation(spiderInput.m_CurrentTouchLocationScreen);
			Vector2 position = GetSpider().Position2;
			LineSegment lineSegment = new LineSegment(swipeStart, swipeEnd);
			Vector2 closestPoint = lineSegment.GetClosestPoint(position);
			// The swipe counts as aimed at the spider when the closest point of its segment lies
			// within SwipeForThreadNearDist of the spider's position.
			bool bSwipePassesSpider = (closestPoint - position).sqrMagnitude < Mathf.Pow(GameEngine.Singleton.SwipeForThreadNearDist, 2f);
			bool canSwipeAnywhereToJump = GetSpider().CanSwipeAnywhereToJump;
			if (canSwipeAnywhereToJump || bSwipePassesSpider)
			{
				// The jump goes along the swipe from its first to its current point.
				m_TryJumpDirection = (swipeEnd - swipeStart).normalized;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A tap on the spider toggles the anchor, ignoring taps within ignore_double_tap_time of the
	/// last accepted one.
	/// </summary>
	private void CheckForToggleAnchor()
	{
		Spider spider = GetSpider();
		if (spider.SpiderInput.m_bTapOnOwnerJustHappened && Time.time - last_tap_to_anchor_time > ignore_double_tap_time)
		{
			last_tap_to_anchor_time = Time.time;
			ToggleAnchor();
		}
	}

	/// <summary>
	/// Hold-style anchoring: holding anchor or thread anchors, and releasing both de-anchors,
	/// unless the anchor was toggled on by a tap.
	/// </summary>
	private void CheckForAnchor()
	{
		if (WantsAnchor())
		{
			Anchor();
		}
		else if (WantsDeAnchor())
		{
			DeAnchor();
		}
	}

	/// <summary>
	/// Anchoring needs jumps and threads enabled, no cancel in progress, no current anchor and at
	/// least one silk thread left.
	/// </summary>
	private bool WantsAnchor()
	{
		Spider spider = GetSpider();
		if (m_bJumpCancelled)
		{
			return false;
		}
		if (!spider.IsJumpEnabled)
		{
			return false;
		}
		if (!spider.IsThreadEnabled)
		{
			return false;
		}
		if (spider.IsAnchored)
		{
			return false;
		}
		if (spider.RemainingSilkThreads <= 0)
		{
			return false;
		}
		if (!spider.SpiderInput.GetControlForButtonID(ButtonID.ANCHOR).IsPressed)
		{
			return spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed;
		}
		return true;
	}

	/// <summary>
	/// A cancel releases a held anchor, but a tap-toggled anchor stays until toggled off.
	/// </summary>
	private bool WantsDeAnchor()
	{
		Spider spider = GetSpider();
		if (!spider.IsAnchored)
		{
			return false;
		}
		if (m_bAnchorWasToggled)
		{
			return false;
		}
		if (m_bJumpCancelled)
		{
			return true;
		}
		if (spider.SpiderInput.GetControlForButtonID(ButtonID.ANCHOR).IsPressed)
		{
			return false;
		}
		if (spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Anchors when possible, otherwise de-anchors. With no threads left, a tap therefore
	/// de-anchors even when not anchored.
	/// </summary>
	private void ToggleAnchor()
	{
		Spider spider = GetSpider();
		if (spider.IsJumpEnabled && spider.IsThreadEnabled)
		{
			if (!spider.IsAnchored && spider.RemainingSilkThreads > 0)
			{
				Anchor();
				// Anchor can return early on slippery ground or a web, so the toggle flag follows
				// the actual result.
				m_bAnchorWasToggled = spider.IsAnchored;
			}
			else
			{
				DeAnchor();
			}
		}
	}

	private void Anchor()
	{
		Spider spider = GetSpider();
		Vector2 position = spider.Position2;
		// Anchoring on a slippery surface only plays a slip sound. Anchoring while on a web does
		// nothing.
		SpiderCollisionGraphEdge collisionEdge = GetSpider().CurrentGraphEdge.GetComponent<SpiderCollisionGraphEdge>();
		CollisionType collisionType = collisionEdge.m_CollisionType;
		if ((collisionType & CollisionType.Slippery) != 0)
		{
			GetSpider().SFX_AnchorSlip.Play(GetSpider().m_AudioSource);
			return;
		}
		if (SpiderWebContainer.Singleton.CheckForSpiderWeb(position, GetGamePlane(), 0f))
		{
			return;
		}
		m_TouchWalkTime = 0f;
		spider.SetAnchored(true, true);
		GetSpider().StartAnim(CrouchAnim);
	}

	/// <summary>
	/// Also clears the toggle flag so later button releases manage the anchor again.
	/// </summary>
	private void DeAnchor()
	{
		Spider spider = GetSpider();
		m_bAnchorWasToggled = false;
		spider.SetAnchored(false, true);
		spider.StartAnim(WalkCycleAnim);
	}

	/// <summary>
	/// Sets m_DesiredMoveDir for this frame. Anchoring stops the walk outright, a scripted
	/// WalkToPoint overrides input and IsWalkEnabled, and otherwise the active input type chooses
	/// the handler.
	/// </summary>
	private void CalculateDesiredMoveDirection(float deltaTime)
	{
		// CancelMovement zeroes the speed too, so anchoring stops the spider instantly with no
		// deceleration.
		if (GetSpider().IsAnchored)
		{
			CancelMovement();
			return;
		}
		// The target is converted to a screen point so it goes through the same code as a touch.
		if (m_OverrideWalkToPoint)
		{
			Vector2 input_location = GetGamePlane().GameLocationToScreen(m_PointToWalkTo);
			CalculateDesiredMoveDirection_LocationBased(deltaTime, input_location, bVerifyInputLocation: true);
			float distanceToPoint = (GetSpider().Position2 - m_PointToWalkTo).magnitude;
			// Distance is measured to the spider's edge, not its centre. For example, 25 units
			// away with a radius of 8 gives 17, still above the default completion distance of 10.
			distanceToPoint = Mathf.Max(0f, distanceToPoint - GetSpider().Radius);
			if (distanceToPoint < m_OverrideWalkDistance)
			{
				m_OverrideWalkToPoint = false;
				// The flag is cleared before the callback runs, so the callback may start another
				// WalkToPoint.
				if (m_OverrideWalkToPointCompletedCallback != null)
				{
					m_OverrideWalkToPointCompletedCallback();
				}
			}
			return;
		}
		if (!GetSpider().IsWalkEnabled)
		{
			m_DesiredMoveDir = RelativeMove.None;
			return;
		}
		SpiderInput spiderInput = GetSpider().SpiderInput;
		switch (spiderInput.m_InputType)
		{
		case InputType.TOUCH:
			CalculateDesiredMoveDirection_Touch(deltaTime);
			break;
		case InputType.MOUSE_KEYBOARD:
		case InputType.GAMEPAD:
			CalculateDesiredMoveDirection_PC(deltaTime);
			break;
		}
	}

	/// <summary>
	/// Adjusts hitInfo to the graph edge to walk towards. When the blocking hit faces away from the
	/// spider (its normal points against the direction from the touch to the spider), the hit is
	/// kept; otherwise hitInfo ends up as the closest edge of the given graph to the touch
	/// location.
	/// </summary>
	private void GetAdjustedTouchLocationForPath(ref TSPlaneEdgeHitInfo hitInfo, TSGraph graph, Vector2 touchLocation)
	{
		if (hitInfo.WasHit)
		{
			Vector2 position = GetSpider().Position2;
			Vector2 touchToSpider = (position - touchLocation).normalized;
			float normalDot = Vector2.Dot(touchToSpider, hitInfo.edgeNormal);
			if (normalDot < 0f)
			{
				return;
			}
			hitInfo = hitInfo.graph.FindClosestEdgeAlongPlane(touchLocation, GetGamePlane());
		}
		hitInfo = graph.FindClosestEdgeAlongPlane(touchLocation, GetGamePlane());
	}

	/// <summary>
	/// Chooses left or right along the graph to reach a touched location. It tries a simple tangent
	/// test, then an aligned-touch shortcut, then a route to the touched edge, and finally compares
	/// the closest path points in both directions.
	/// </summary>
	private RelativeMove GetBestDirectionToLocation(Vector2 touchLocation)
	{
		TSGraphEdge currentGraphEdge = GetSpider().CurrentGraphEdge;
		TSGraph graph = currentGraphEdge.Graph;
		GamePlane gamePlane = GetGamePlane();
		// Rotating the normal by -90 degrees gives the tangent for walking right, so touchAngle is
		// 0 for a touch straight to the right and 180 for straight to the left.
		Vector2 rightTangent = TSMath.RotateVector(GetSpider().NormalVector, -90f);
		rightTangent.Normalize();
		float tangentDot = Vector2.Dot(rightTangent, dir_to_touch);
		float touchAngle = Mathf.Acos(tangentDot) * Mathf.Rad2Deg;
		// Simplified movement only asks which half of the tangent the touch lies in.
		if (GetSpider().SimplifyMovement)
		{
			if (touchAngle < 90f)
			{
				return RelativeMove.Right;
			}
			return RelativeMove.Left;
		}
		Vector2 position = GetSpider().Position2;
		GetGamePlane().LineCheck(out var hit, touchLocation, position, 0f, CollisionType.Blocking);
		// With a 15 degree window, a touch at 10 degrees walks right and one at 172 degrees walks
		// left, since 180 - 172 = 8.
		if (m_bBestDirectionMustRespectAlignedTouches && (!hit.WasHit || m_MoveInDirIfTouchAlignedWhenObstructed) && ((180f - touchAngle < m_MoveInDirIfTouchWithinAngle) || (touchAngle < m_MoveInDirIfTouchWithinAngle)))
		{
			if (touchAngle < 90f)
			{
				return RelativeMove.Right;
			}
			return RelativeMove.Left;
		}
		GetAdjustedTouchLocationForPath(ref hit, graph, touchLocation);
		// Target point 10 units off the surface along the hit edge's normal, used for the path
		// searches below.
		Vector2 point = hit.point + hit.edgeNormal * 10f;
		// A route search is tried only for a different edge on the same graph; None from it falls
		// through to the distance comparison.
		if (hit.edge != null && hit.edge != currentGraphEdge && hit.edge.Graph == currentGraphEdge.Graph)
		{
			float best_score = 2500f;
			RelativeMove bestDirectionToTargetEdge = graph.GetBestDirectionToTargetEdge(GetSpider().Position2, currentGraphEdge, hit.point, hit.edge, best_score, gamePlane);
			if (bestDirectionToTargetEdge != RelativeMove.None)
			{
				return bestDirectionToTargetEdge;
			}
		}
		float range = 100f;
		float max_distance = 2500f;
		ClosestPointOnPathInfo pathInfo;
		graph.GetClosestPointToPointInDirection(out pathInfo, currentGraphEdge, GetSpider().Position2, point, dirStartToEnd: false, max_distance, gamePlane, range);
		// The right-hand search is limited to the left-hand result's path distance plus range, so
		// it only wins if it gets closer within that span. Ties choose Right.
		graph.GetClosestPointToPointInDirection(out var pathInfo2, currentGraphEdge, GetSpider().Position2, point, dirStartToEnd: true, pathInfo.pathDistance + range, gamePlane, range);
		if (pathInfo.distance < pathInfo2.distance)
		{
			return RelativeMove.Left;
		}
		return RelativeMove.Right;
	}

	/// <summary>
	/// Touch walking stops when the touch lifts or the camera blocks movement. In free look, a
	/// touch walks only once DoesTouchCancelFreeLook accepts it, which also ends free look.
	/// </summary>
	private void CalculateDesiredMoveDirection_Touch(float deltaTime)
	{
		SpiderInput spiderInput = GetSpider().SpiderInput;
		if (!spiderInput.m_bTouchActive)
		{
			m_DesiredMoveDir = RelativeMove.None;
			return;
		}
		if (m_CameraManager.DoesCameraBlockSpiderMovement())
		{
			m_DesiredMoveDir = RelativeMove.None;
			return;
		}
		if (m_CameraManager.IsInFreeLook())
		{
			if (DoesTouchCancelFreeLook(deltaTime))
			{
				m_CameraManager.CancelFreeLook(bImmediate: false);
			}
			else
			{
				m_DesiredMoveDir = RelativeMove.None;
				return;
			}
		}
		CalculateDesiredMoveDirection_LocationBased(deltaTime, spiderInput.m_CurrentTouchLocationScreen);
	}

	/// <summary>
	/// Shared by touch, mouse, directional and scripted walks. A direction is chosen only when none
	/// is set, then held. It is re-chosen if the input point moves more than 50 scaled screen units
	/// from where it was last chosen.
	/// </summary>
	private void CalculateDesiredMoveDirection_LocationBased(float deltaTime, Vector2 input_location, bool bVerifyInputLocation = true)
	{
		Vector2 ownerPosition = GetOwner().Position2;
		Vector2 ownerScreenPosition = GetGamePlane().GameLocationToScreen(ownerPosition);
		dir_to_touch = input_location - ownerScreenPosition;
		float sqrMagnitude = dir_to_touch.sqrMagnitude;
		dir_to_touch.Normalize();
		Vector2 rightTangent = TSMath.RotateVector(GetSpider().NormalVector, -90f);
		float tangentDot = Vector2.Dot(rightTangent, dir_to_touch);
		// Verification rejects input too close to the spider on screen, or lying too near the
		// surface normal (small tangent dot), so such touches do not start a walk.
		if (m_DesiredMoveDir == RelativeMove.None)
		{
			m_PreviousTouchLocationScreen = input_location;
			if (bVerifyInputLocation)
			{
				float tooCloseToWalk = GameEngine.Singleton.TouchTooCloseToWalk * Spider.CameraScaleFactor;
				if (sqrMagnitude < Mathf.Pow(tooCloseToWalk, 2f))
				{
					m_DesiredMoveDir = RelativeMove.None;
					return;
				}
				if (Mathf.Abs(tangentDot) < GameEngine.Singleton.TouchDotThresh)
				{
					m_DesiredMoveDir = RelativeMove.None;
					return;
				}
			}
			Vector2 touchLocation = GetGamePlane().ScreenPointToGameLocation(m_PreviousTouchLocationScreen);
			m_DesiredMoveDir = GetBestDirectionToLocation(touchLocation);
		}
		// Until the hold reaches TouchTimeBeforeWalking, the direction is reset each frame, so it
		// is re-chosen from fresh input until walking actually starts.
		m_TouchWalkTime += deltaTime;
		if (m_TouchWalkTime < GameEngine.Singleton.TouchTimeBeforeWalking)
		{
			m_DesiredMoveDir = RelativeMove.None;
			return;
		}
		if (m_DesiredMoveDir != RelativeMove.None)
		{
			float inputMovedSqr = (input_location - m_PreviousTouchLocationScreen).sqrMagnitude;
			float retargetDistance = 50f * Spider.CameraScaleFactor;
			// Comparisons use squared lengths; the threshold scales with the camera.
			if (inputMovedSqr > Mathf.Pow(retargetDistance, 2f))
			{
				m_PreviousTouchLocationScreen = input_location;
				Vector2 touchLocation = GetGamePlane().ScreenPointToGameLocation(m_PreviousTouchLocationScreen);
				m_DesiredMoveDir = GetBestDirectionToLocation(touchLocation);
			}
		}
		// Walking input restarts the free-look unblock countdown.
		m_UnblockMovementTimer = 0f;
	}

	/// <summary>
	/// Mouse walking follows the cursor while the button is held. Otherwise the stick or keys drive
	/// a virtual touch. A blocking camera or gamepad free look leaves the previous choice in place
	/// rather than clearing it.
	/// </summary>
	private void CalculateDesiredMoveDirection_PC(float deltaTime)
	{
		SpiderInput spiderInput = GetSpider().SpiderInput;
		if (m_bIsMouseWalking)
		{
			if (Input.GetMouseButton(0))
			{
				CalculateDesiredMoveDirection_LocationBased(deltaTime, Input.mousePosition);
			}
			else
			{
				m_bIsMouseWalking = false;
			}
			return;
		}
		if (TSMath.IsNearlyZero(spiderInput.m_MoveInputDirection))
		{
			m_DesiredMoveDir = RelativeMove.None;
			return;
		}
		if (m_CameraManager.DoesCameraBlockSpiderMovement())
		{
			return;
		}
		if (spiderInput.m_InputType == InputType.GAMEPAD && m_CameraManager.IsInFreeLook())
		{
			return;
		}
		Vector2 move_direction = spiderInput.m_MoveInputDirection;
		// A web ahead is checked only when starting a walk; once moving, pushing towards a web
		// keeps walking.
		if (m_DesiredMoveDir != RelativeMove.None || !CheckForWebTransition(move_direction))
		{
			if (m_DesiredMoveDir == RelativeMove.None)
			{
				CalculateDesiredMoveDirection_Directional(deltaTime, spiderInput.m_MoveInputDirection);
				m_PreviousMoveInputDirection = spiderInput.m_MoveInputDirection;
			}
			if (m_DesiredMoveDir != RelativeMove.None)
			{
				bool bTurnedEnough = false;
				// Re-choosing happens once the input turns more than 30 degrees, where the dot
				// falls below cos 30 (about 0.866).
				float retargetAngle = 30f;
				float turnDot = Vector2.Dot(m_PreviousMoveInputDirection, spiderInput.m_MoveInputDirection);
				float retargetDot = Mathf.Cos(retargetAngle * Mathf.Deg2Rad);
				bTurnedEnough = turnDot < retargetDot;
				if (bTurnedEnough)
				{
					CalculateDesiredMoveDirection_Directional(deltaTime, spiderInput.m_MoveInputDirection);
					m_PreviousMoveInputDirection = spiderInput.m_MoveInputDirection;
				}
			}
		}
	}

	/// <summary>
	/// Turns a direction into a point 100 screen units from the spider, skipping the too-close and
	/// too-vertical checks that apply to real touches.
	/// </summary>
	private void CalculateDesiredMoveDirection_Directional(float deltaTime, Vector2 move_direction)
	{
		Vector2 position = GetSpider().Position2;
		Vector2 screenPosition = GetGamePlane().GameLocationToScreen(position);
		float virtualTouchDistance = 100f;
		Vector2 input_location = screenPosition + move_direction * virtualTouchDistance;
		CalculateDesiredMoveDirection_LocationBased(deltaTime, input_location, bVerifyInputLocation: false);
	}

	/// <summary>
	/// With a touch held and no walk chosen, touching roughly along the surface normal can move the
	/// spider onto a web.
	/// </summary>
	private bool CheckForWeb()
	{
		SpiderInput spiderInput = GetSpider().SpiderInput;
		if (spiderInput.m_bTouchActive)
		{
			Vector2 position = GetSpider().Position2;
			Vector2 screenPosition = GetGamePlane().GameLocationToScreen(position);
			Vector2 dirToTouch = (spiderInput.m_CurrentTouchLocationScreen - screenPosition).normalized;
			if (m_DesiredMoveDir == RelativeMove.None && !TSMath.IsNearlyZero(dirToTouch) && CheckForWebTransition(dirToTouch))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Aims within about 45 degrees of the normal (dot above 0.707) probe along the normal for a
	/// web within CloseEnoughToWalkOntoWeb. The hit point is pushed 2 units further along the probe
	/// and must still lie on a web before the spider is moved there and handed to web crawling.
	/// </summary>
	private bool CheckForWebTransition(Vector2 desired_move_dir)
	{
		if (Vector2.Dot(GetSpider().NormalVector, desired_move_dir) > 0.707f)
		{
			float closeEnoughToWalkOntoWeb = GameEngine.Singleton.CloseEnoughToWalkOntoWeb;
			Vector2 position = GetSpider().Position2;
			Vector2 webProbeEnd = position + GetSpider().NormalVector * closeEnoughToWalkOntoWeb;
			Vector2 hit_location;
			SpiderWeb spiderWeb = SpiderWebContainer.Singleton.CheckForSpiderWeb(position, webProbeEnd, GetGamePlane(), out hit_location);
			if (spiderWeb != null)
			{
				Vector2 probeDir = (webProbeEnd - position).normalized;
				hit_location += probeDir * 2f;
				if (SpiderWebContainer.Singleton.CheckForSpiderWeb(hit_location, GetGamePlane(), 0f) == null)
				{
					return false;
				}
				GetSpider().transform.position = hit_location;
				EnterWebCrawlBehavior(spiderWeb);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false when the spider can cling at this normal. Otherwise it plays the slide sound
	/// and starts a slipping fall pushed away along the normal by SlipperySurfaceBounceScalar.
	/// </summary>
	private bool CheckForSliding(Vector2 normal_vector)
	{
		if (GetSpider().CanWalkOnSlipperySurface(normal_vector))
		{
			return false;
		}
		GetSpider().SFX_SlipperySlide.Play(GetSpider().m_AudioSource);
		float slipperySurfaceBounceScalar = GameEngine.Singleton.SlipperySurfaceBounceScalar;
		Vector2 fallingVelocity = normal_vector * slipperySurfaceBounceScalar;
		GetSpider().InitFall(bIsSlipping: true, fallingVelocity);
		return true;
	}

	/// <summary>
	/// Public wrapper that stops walking at once, speed included.
	/// </summary>
	public void ResetMoveDirection()
	{
		CancelMovement();
	}

	private void CancelMovement()
	{
		m_DesiredMoveDir = RelativeMove.None;
		m_ActualMoveState = RelativeMove.None;
		m_CurrentMoveSpeed = 0f;
	}

	/// <summary>
	/// Moves between idle, walk, landing and look-around animations while stopped. Free look shows
	/// the look-around animation, a finished landing becomes idle, and leaving free look returns to
	/// idle.
	/// </summary>
	private void UpdateIdleAnimations(float DeltaTime)
	{
		if (GetSpider().IsPlayingAnim(IdleAnim))
		{
			if (m_CameraManager.IsInFreeLook())
			{
				GetSpider().StartAnim(LookAroundAnim);
			}
		}
		else if (GetSpider().IsPlayingAnim(WalkCycleAnim))
		{
			if (m_CameraManager.IsInFreeLook())
			{
				GetSpider().StartAnim(LookAroundAnim);
			}
			else
			{
				GetSpider().StartAnim(IdleAnim);
			}
		}
		else if (GetSpider().IsPlayingAnim(LandingAnim))
		{
			if (GetSpider().IsCurrentAnimFinished())
			{
				GetSpider().StartAnim(IdleAnim);
			}
		}
		else if (GetSpider().IsPlayingAnim(LookAroundAnim) && !m_CameraManager.IsInFreeLook())
		{
			GetSpider().StartAnim(IdleAnim);
		}
	}

	private void UpdateWalkAnimations(float DeltaTime)
	{
		GetSpider().StartAnim(WalkCycleAnim);
		// Animation rate follows speed as a share of the top speed with a floor of 0.5; speed 30
		// against a top of 120 gives 0.25, raised to 0.5.
		float r = Mathf.Max(0.5f, m_CurrentMoveSpeed / GetMaxWalkSpeed());
		GetSpider().SetCurrentAnimRateScalar(r);
	}

	/// <summary>
	/// A spider that arrives without falling velocity goes straight to idle; otherwise the landing
	/// animation plays with forced rotation.
	/// </summary>
	private void PlayTransitionInAnimation()
	{
		if (GetSpider().FallingVelocity.sqrMagnitude < 0.0001f)
		{
			GetSpider().StartAnim(IdleAnim);
			GetSpider().SetCurrentAnimRateScalar(1f);
			return;
		}
		GetSpider().ForceRotation = true;
		GetSpider().StartAnim(LandingAnim);
	}

	/// <summary>
	/// Sets the PC cursor state and jump arc from the same conditions that gate jumps, so the UI
	/// matches what a release would do. Nothing changes while paused, without a PCUI, or while the
	/// camera blocks movement.
	/// </summary>
	public override void UpdatePCUI()
	{
		Spider spider = GetSpider();
		if (spider.PCUI == null || GameEngine.Singleton.IsGamePaused() || m_CameraManager.DoesCameraBlockSpiderMovement())
		{
			return;
		}
		switch (spider.SpiderInput.m_InputType)
		{
		case InputType.MOUSE_KEYBOARD:
		{
			if (spider.SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed || spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed)
			{
				// While a button is held, the cases are checked in priority order: mouse walking,
				// cancel, a touch held since entry, pointer over the spider, a hold carried from a
				// web, and finally direction validity.
				if (m_bIsMouseWalking)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_MOUSE_POINTER;
					spider.HideJumpArc();
					break;
				}
				if (m_bJumpCancelled)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_CANCEL_INDICATOR;
					spider.HideJumpArc();
					break;
				}
				if (m_bTouchActiveOnInit)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_JUMP_INDICATOR;
					spider.HideJumpArc();
					break;
				}
				if (spider.SpiderInput.m_bMouseOverOwner)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_MOUSE_POINTER;
					spider.HideJumpArc();
					break;
				}
				if (m_bJumpButtonActiveOnInit && GetSpider().EnteredWalkFromWeb)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_MOUSE_POINTER;
					spider.HideJumpArc();
					break;
				}
				if (IsJumpDirectionValid(spider.SpiderInput.m_JumpInputDirection, spider))
				{
					spider.PCUI.UIState = MouseUIState.SHOW_NOTHING;
					spider.ShowJumpArc();
					break;
				}
				spider.PCUI.UIState = MouseUIState.SHOW_CANCEL_INDICATOR;
				spider.HideJumpArc();
			}
			else
			{
				spider.HideJumpArc();
				if (spider.SpiderInput.m_bMouseOverOwner)
				{
					spider.PCUI.UIState = MouseUIState.SHOW_MOUSE_POINTER;
				}
				else
				{
					spider.PCUI.UIState = MouseUIState.SHOW_JUMP_INDICATOR;
				}
			}
			break;
		}
		// On gamepad the cursor is hidden and the arc shows only while jump or thread is held, not
		// cancelled, and aimed validly.
		case InputType.GAMEPAD:
			if (m_bJumpCancelled || !(spider.SpiderInput.GetControlForButtonID(ButtonID.JUMP).IsPressed || spider.SpiderInput.GetControlForButtonID(ButtonID.THREAD).IsPressed) || !IsJumpDirectionValid(spider.SpiderInput.m_JumpInputDirection, spider))
			{
				spider.HideJumpArc();
			}
			else
			{
				spider.ShowJumpArc();
			}
			spider.PCUI.UIState = MouseUIState.SHOW_NOTHING;
			break;
		}
	}

	/// <summary>
	/// Moves m_ActualMoveState towards m_DesiredMoveDir. Reversing passes through a stopping state
	/// that decelerates until speed is below 0.0001. For example, walking Right when Left is wanted
	/// becomes RightStopping and keeps coasting right, and it turns Left only once stopped.
	/// </summary>
	private void UpdateActualMoveState(float deltaTime)
	{
		// This early return also lets m_TouchWalkTime keep accumulating while both states are
		// None, since the resets below then do not run.
		if (m_DesiredMoveDir == m_ActualMoveState)
		{
			return;
		}
		switch (m_DesiredMoveDir)
		{
		case RelativeMove.Left:
			switch (m_ActualMoveState)
			{
			case RelativeMove.None:
			case RelativeMove.LeftStopping:
			case RelativeMove.Cancelled:
				m_ActualMoveState = RelativeMove.Left;
				break;
			case RelativeMove.Right:
				m_ActualMoveState = RelativeMove.RightStopping;
				break;
			// A reverse request during the opposite stop waits until the speed has drained.
			case RelativeMove.RightStopping:
				if (m_CurrentMoveSpeed < 0.0001f)
				{
					m_ActualMoveState = RelativeMove.Left;
				}
				break;
			}
			break;
		case RelativeMove.Right:
			switch (m_ActualMoveState)
			{
			case RelativeMove.None:
			case RelativeMove.RightStopping:
			case RelativeMove.Cancelled:
				m_ActualMoveState = RelativeMove.Right;
				break;
			case RelativeMove.Left:
				m_ActualMoveState = RelativeMove.LeftStopping;
				break;
			case RelativeMove.LeftStopping:
				if (m_CurrentMoveSpeed < 0.0001f)
				{
					m_ActualMoveState = RelativeMove.Right;
				}
				break;
			}
			break;
		// Releasing input restarts the walk timer and lets a moving spider decelerate before it
		// reaches None.
		case RelativeMove.None:
			m_TouchWalkTime = 0f;
			switch (m_ActualMoveState)
			{
			case RelativeMove.Left:
				m_ActualMoveState = RelativeMove.LeftStopping;
				break;
			case RelativeMove.RightStopping:
			case RelativeMove.LeftStopping:
				if (m_CurrentMoveSpeed < 0.0001f)
				{
					m_ActualMoveState = RelativeMove.None;
				}
				break;
			case RelativeMove.Right:
				m_ActualMoveState = RelativeMove.RightStopping;
				break;
			case RelativeMove.Cancelled:
				m_ActualMoveState = RelativeMove.None;
				break;
			}
			break;
		case RelativeMove.Cancelled:
			m_TouchWalkTime = 0f;
			m_ActualMoveState = RelativeMove.None;
			break;
		}
	}

	/// <summary>
	/// A touch that has moved more than 10 screen units (100 squared) is treated as a free-look
	/// drag and never cancels. A still touch must be held for TouchHoldUnblockTime minus 0.15
	/// seconds, and the walk timer is held at zero until then.
	/// </summary>
	private bool DoesTouchCancelFreeLook(float deltaTime)
	{
		SpiderInput spiderInput = GetSpider().SpiderInput;
		if (spiderInput.m_TotalTouchDeltaScreen.sqrMagnitude > 100f)
		{
			m_TouchWalkTime = 0f;
			m_UnblockMovementTimer = 0f;
			return false;
		}
		m_UnblockMovementTimer += deltaTime;
		if (m_UnblockMovementTimer < GameEngine.Singleton.TouchHoldUnblockTime - kWalkTimeToBlockSwipe)
		{
			m_TouchWalkTime = 0f;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Both walking and stopping states set the facing, so the spider faces the way it is still
	/// coasting.
	/// </summary>
	private void UpdateCurrentMoveDirection(float deltaTime)
	{
		if (m_ActualMoveState == RelativeMove.Left || m_ActualMoveState == RelativeMove.LeftStopping)
		{
			GetSpider().SetFacing(false);
		}
		else if (m_ActualMoveState == RelativeMove.Right || m_ActualMoveState == RelativeMove.RightStopping)
		{
			GetSpider().SetFacing(true);
		}
		Vector2 forwardVector = GetSpider().ForwardVector;
		m_CurrentMoveDirection = forwardVector;
	}

	/// <summary>
	/// Starts a scripted walk, consumed by CalculateDesiredMoveDirection each frame. It releases
	/// any anchor first, and onCompleted runs once the spider's edge is within distanceToComplete
	/// of the point.
	/// </summary>
	public void WalkToPoint(Vector2 point, Action onCompleted = null, float distanceToComplete = 10f, float overrideWalkSpeedScalar = 1f)
	{
		GetSpider().SetAnchored(false, false);
		m_bAnchorWasToggled = false;
		m_PointToWalkTo = point;
		m_OverrideWalkToPoint = true;
		m_OverrideWalkDistance = distanceToComplete;
		m_OverrideWalkToPointCompletedCallback = onCompleted;
		m_OverrideWalkSpeedScalar = overrideWalkSpeedScalar;
	}

	/// <summary>
	/// Returns true when a jump starts. An unanchored spider jumps without thread once the
	/// direction is valid; an anchored one needs the direction inside the thread cone and jumps
	/// with thread.
	/// </summary>
	private bool TryJump(Vector2 try_jump_dir)
	{
		if (!IsJumpDirectionValid(try_jump_dir, GetSpider()))
		{
			return false;
		}
		if (!GetSpider().IsAnchored)
		{
			GetSpider().InitJump(JumpType.NO_THREAD, Vector2.zero);
			return true;
		}
		if (!IsThreadDirectionValid(try_jump_dir))
		{
			return false;
		}
		GetSpider().InitJump(JumpType.WITH_THREAD, Vector2.zero);
		return true;
	}

	/// <summary>
	/// Tap-to-jump: aims from the spider's screen position to the tap. It reports the tap as
	/// handled once a jump is attempted, even if TryJump rejects the direction.
	/// </summary>
	public override bool NotifySingleTap(Vector2 screen_location)
	{
		if (!GetSpider().IsJumpEnabled)
		{
			return false;
		}
		if (GetSpider().SpiderInput.m_bFirstTouchOnOwner)
		{
			return false;
		}
		// A setting of 0 turns tap-to-jump off.
		if (Settings.Singleton.TouchTapToJump == 0)
		{
			return false;
		}
		Vector2 position = GetSpider().Position2;
		Vector2 screenPosition = GetSpider().CurrentGamePlane.GameLocationToScreen(position);
		Vector2 jumpDir = (screen_location - screenPosition).normalized;
		TryJump(jumpDir);
		return true;
	}
}
