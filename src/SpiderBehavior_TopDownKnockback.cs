using UnityEngine;

/// <summary>
/// Top-down damage reaction: the spider is pushed along the damage direction (away from the
/// damaging insect when that is zero), slowing to a stop over m_KnockbackTime, then crawls again.
/// Its priority must be above the crawl and jump ones, or TakeDamageFromInsect ignores the hit.
/// </summary>
public class SpiderBehavior_TopDownKnockback : SpiderBehavior
{
	public AnimInfo KnockbackAnim;

	public float m_KnockbackSpeed = 400f;

	public float m_KnockbackTime = 0.3f;

	private Vector2 m_Direction;

	private float m_Timer;

	public override void Init()
	{
		Spider spider = GetSpider();
		m_Direction = spider.DamageDirection;
		if (TSMath.IsNearlyZero(m_Direction))
		{
			m_Direction = (spider.Position2 - spider.DamagingInsect.Position2).normalized;
		}
		m_Timer = 0f;
		spider.StartAnim(KnockbackAnim);
	}

	public override void UpdateBehavior(float deltaTime)
	{
		m_Timer += deltaTime;
		if (m_Timer >= m_KnockbackTime)
		{
			SetOwnerBehavior(typeof(SpiderBehavior_TopDownCrawl));
			return;
		}
		float speed = m_KnockbackSpeed * (1f - m_Timer / m_KnockbackTime);
		GetSpider().ApplyVerifiedMove(deltaTime, m_Direction, speed);
	}

	public override void Finish()
	{
	}
}
