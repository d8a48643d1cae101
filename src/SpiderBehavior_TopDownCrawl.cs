using UnityEngine;

/// <summary>
/// Top-down movement: crawls toward the held touch (or along the move stick), sliding along walls,
/// lays a silk thread while anchored (a tap on the spider toggles it), and jumps on a quick swipe
/// or a JUMP release.
/// </summary>
public class SpiderBehavior_TopDownCrawl : SpiderBehavior
{
	private const float kTouchTimeToBlockSwipe = 0.15f;

	public AnimInfo IdleAnim;

	public AnimInfo CrawlCycleAnim;

	public float m_PowerUpCrawlSpeedScalar = 2f;

	public float m_FootstepWaterInterval = 0.3f;

	public float m_ThreadPointSpacing = 10f;

	private float m_TouchTime;

	private bool m_bTouchActiveOnInit;

	private float m_FootstepTimer;

	private SilkThread m_Thread;

	private Vector2 m_LastThreadPoint;

	public override void Init()
	{
		GetSpider().MarkNotJumping();
		GetSpider().ClearGraphEdge();
		GetSpider().FallingVelocity = Vector2.zero;
		if (GetSpider().jump_blur)
		{
			GetSpider().jump_blur.TurnOffBlur();
		}
		GetSpider().StartAnim(IdleAnim);
		m_TouchTime = 0f;
		// A touch still down from the jump must lift before a swipe can jump again.
		m_bTouchActiveOnInit = GetSpider().SpiderInput.m_bTouchActive;
	}

	public override void UpdateBehavior(float deltaTime)
	{
		Spider spider = GetSpider();
		SpiderInput input = spider.SpiderInput;
		m_TouchTime = input.m_bTouchActive ? m_TouchTime + deltaTime : 0f;
		if (!input.m_bTouchActive)
		{
			m_bTouchActiveOnInit = false;
		}
		if (CheckForJump(input))
		{
			return;
		}
		if (input.m_bTapOnOwnerJustHappened)
		{
			ToggleAnchor();
		}
		Vector2 move_dir = GetMoveDirection(input);
		if (TSMath.IsNearlyZero(move_dir))
		{
			if (!spider.IsPlayingAnim(IdleAnim))
			{
				spider.StartAnim(IdleAnim);
			}
			return;
		}
		if (!spider.IsPlayingAnim(CrawlCycleAnim))
		{
			spider.StartAnim(CrawlCycleAnim);
		}
		float speed = GameEngine.Singleton.SpiderMaxWalkSpeed;
		if (spider.IsSpeedPowerUpActive())
		{
			speed *= m_PowerUpCrawlSpeedScalar;
		}
		spider.ApplyVerifiedMove(deltaTime, move_dir, speed);
		spider.SetOrientation(move_dir, TSMath.RotateVector(move_dir, -90f));
		m_FootstepTimer -= deltaTime;
		if (spider.InTopDownWaterPool && m_FootstepTimer <= 0f)
		{
			m_FootstepTimer = m_FootstepWaterInterval;
			spider.SFX_TopDownFootstepWater.Play(spider.m_AudioSource);
		}
		if (m_Thread != null && (spider.Position2 - m_LastThreadPoint).sqrMagnitude > m_ThreadPointSpacing * m_ThreadPointSpacing)
		{
			AddThreadPoint();
		}
	}

	public override void Finish()
	{
		if (m_Thread != null)
		{
			FinishThread(false);
		}
	}

	/// <summary>
	/// A JUMP release jumps forward at the slow air speed. A swipe longer than
	/// MinSwipeMagnitudeToJump, made within 0.15 s of touching, jumps along the swipe.
	/// </summary>
	private bool CheckForJump(SpiderInput input)
	{
		if (!GetSpider().IsJumpEnabled)
		{
			return false;
		}
		Vector2 jump_velocity;
		float min_swipe = GameEngine.Singleton.MinSwipeMagnitudeToJump * Spider.CameraScaleFactor;
		if (input.GetControlForButtonID(ButtonID.JUMP).WasReleased)
		{
			jump_velocity = GetSpider().ForwardVector * GameEngine.Singleton.DiscreteAirSpeedSlow;
		}
		else if (!m_bTouchActiveOnInit && input.m_bSwipeActive && m_TouchTime <= kTouchTimeToBlockSwipe && input.m_TotalTouchDeltaScreen.sqrMagnitude > min_swipe * min_swipe)
		{
			jump_velocity = GetSpider().CalculateInitialFallingVelocity();
		}
		else
		{
			return false;
		}
		GetSpider().InitTopDownJump(jump_velocity);
		return true;
	}

	/// <summary>
	/// A held touch steers toward the finger once held for TouchTimeBeforeWalking, unless it is
	/// within TouchTooCloseToWalk of the spider on screen.
	/// </summary>
	private Vector2 GetMoveDirection(SpiderInput input)
	{
		if (!input.m_bTouchActive || m_TouchTime < GameEngine.Singleton.TouchTimeBeforeWalking)
		{
			return input.m_MoveInputDirection;
		}
		Vector2 spider_screen_loc = GetGamePlane().GameLocationToScreen(GetSpider().Position2);
		Vector2 to_touch = input.m_CurrentTouchLocationScreen - spider_screen_loc;
		float too_close = GameEngine.Singleton.TouchTooCloseToWalk * Spider.CameraScaleFactor;
		if (to_touch.sqrMagnitude < too_close * too_close)
		{
			return Vector2.zero;
		}
		return to_touch.normalized;
	}

	private void ToggleAnchor()
	{
		Spider spider = GetSpider();
		if (m_Thread != null)
		{
			FinishThread(true);
		}
		else if (spider.IsThreadEnabled && spider.RemainingSilkThreads > 0)
		{
			spider.SetAnchored(true, true);
			m_Thread = spider.AddNewTopDownSilkThread(spider.Position2);
			AddThreadPoint();
		}
	}

	private void AddThreadPoint()
	{
		m_LastThreadPoint = GetSpider().Position2;
		m_Thread.AddThreadPoint(m_LastThreadPoint, ThreadPointType.TopDownThread);
	}

	/// <summary>
	/// The laid thread stays on the floor; it costs one silk.
	/// </summary>
	private void FinishThread(bool bFromSingleClick)
	{
		AddThreadPoint();
		m_Thread.FinishTopDownThread();
		m_Thread = null;
		GetSpider().RemoveSilkThreadResource(1, true);
		GetSpider().SetAnchored(false, bFromSingleClick);
	}
}
