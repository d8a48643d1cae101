using UnityEngine;

/// <summary>
/// Top-down jump: flies along FallingVelocity, sliding along walls and slowing down, and pushes the
/// insects it tackles ahead of it. It lands when it slows below m_LandingSpeed, hits a wall head
/// on, or drives its tackled insects into a wall; landing ends the tackle.
/// </summary>
public class SpiderBehavior_TopDownJump : SpiderBehavior
{
	public AnimInfo JumpAnim;

	public float m_Deceleration = 1200f;

	public float m_LandingSpeed = 100f;

	private bool m_bTackleFinished;

	public override void Init()
	{
		Spider spider = GetSpider();
		m_bTackleFinished = false;
		spider.StartAnim(JumpAnim);
		if (spider.jump_blur)
		{
			spider.jump_blur.TurnOnBlur();
		}
		// Same light/strong split as the side-view jump.
		float discrete_max_speed = GameEngine.Singleton.DiscreteAirSpeedSlow + 5f;
		if (spider.FallingVelocity.sqrMagnitude <= discrete_max_speed * discrete_max_speed)
		{
			spider.SFX_TopDownJumpLight.Play(spider.m_AudioSource);
		}
		else
		{
			spider.SFX_TopDownJumpStrong.Play(spider.m_AudioSource);
		}
	}

	public override void UpdateBehavior(float deltaTime)
	{
		Spider spider = GetSpider();
		float speed = spider.FallingVelocity.magnitude - m_Deceleration * deltaTime;
		if (speed <= m_LandingSpeed)
		{
			Land();
			return;
		}
		Vector2 direction = spider.FallingVelocity.normalized;
		spider.FallingVelocity = direction * speed;
		spider.SetOrientation(direction, TSMath.RotateVector(direction, -90f));
		bool bMoved = spider.ApplyVerifiedMove(deltaTime, direction, speed);
		spider.UpdateTopDownTackleTargets(deltaTime, spider.Position2);
		if (!bMoved || m_bTackleFinished)
		{
			Land();
		}
	}

	public override void Finish()
	{
		// Insects still carried when the jump ends are let go without an edge.
		GetSpider().FinishTopDownTackle(null);
		if (GetSpider().jump_blur)
		{
			GetSpider().jump_blur.TurnOffBlur();
		}
	}

	/// <summary>
	/// Called by the spider for each tackled insect it lets go; the jump then lands on its next
	/// step rather than switching behaviour inside the spider's loop.
	/// </summary>
	public override void NotifyTackleFinished()
	{
		m_bTackleFinished = true;
	}

	private void Land()
	{
		SetOwnerBehavior(typeof(SpiderBehavior_TopDownCrawl));
	}
}
