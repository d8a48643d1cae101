using UnityEngine;

/// <summary>
/// Runs while the insect is carried by a spider's tackle. It tracks how the insect is moving so it
/// can face that way and pass the direction on when the tackle ends.
/// </summary>
public class InsectBehavior_Tackled : InsectBehavior
{
	public Spider tackler = null;
	public bool	can_slip_tackle;
	public float slip_tackle_time = 0.1f;
	public float post_slip_immunity_time = 1f;
	/// <summary>
	/// Seconds spent in this tackle, reset in Init. It is compared against slip_tackle_time to
	/// decide when a slip is allowed.
	/// </summary>
	float			tackle_time;	// how long have we been in this tackle behavior
	
	public InsectBehavior slipped_tackle_behavior;
	public InsectBehavior post_tackle_behavior;
	
	public int num_tackles_to_kill;
	/// <summary>
	/// Counts finished tackles across activations, since Init never resets it. An insect therefore
	/// dies on the Nth tackle overall.
	/// </summary>
	int tackle_count;
	
	public bool tackleable_on_ground;
	
	public AudioGroup	SFX_TackledNotKilled;

	// Mutable Vars
	
	Vector2 m_LastLocation = Vector2.zero;	// to determine how fast we're moving
	Vector2 m_TackleDirection = Vector2.zero;
	
	protected override void Awake()
	{
		base.Awake();
	}

	public override void Init()
	{
		base.Init();
		
		// Seeds the last location with the current position so the first frame's tackle direction
		// is zero rather than a jump from the origin.
		this.m_LastLocation = this.GetInsect().Position2;
		this.GetInsect().TurnOffJitter();
		this.GetInsect().ImmuneToWeb = true;
		this.GetInsect().SetFacing(true);
		
		// Clears the graph edge so the insect is no longer attached to crawl geometry while the
		// spider drags it.
		this.GetInsect().CurrentGraphEdge = null;
		
		tackle_time = 0;
	}
	
	public override void UpdateBehavior(float deltaTime)
	{
		// Set the new base location
		this.GetInsect().BaseLocation = this.GetInsect().Position2;
		
		// How long have we been in the tackle?
		tackle_time += deltaTime;
		
		// Find tackle direction and keep it updated
		this.m_TackleDirection = this.GetInsect().Position2 - this.m_LastLocation;
		this.m_LastLocation = this.GetInsect().Position2;
		
		// Face that direction
		Vector2 temp = new Vector2(-1.0f,0.0f);
		// When the insect did not move this frame the direction is zero, and the facing computed
		// from it depends on how GetSignedAngleBetween treats a zero vector.
		Vector2 chrvel = m_TackleDirection.normalized;
		float angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(temp, chrvel);
		
		// Within 90 degrees of the left-pointing reference the sprite stays unflipped. Otherwise
		// it flips and the angle is turned 180 degrees so the sprite is not drawn upside down.
		if (Mathf.Abs(angle) < 90f)
		{
			this.GetInsect().SetRotation(angle);
			this.GetInsect().SetFacing(true);
		}
		else
		{
			this.GetInsect().SetRotation(angle + 180f);
			this.GetInsect().SetFacing(false);
		}
		
		// A slip only happens after slip_tackle_time has passed and while the insect is not
		// stunned. Tackle immunity is granted first so the spider cannot re-tackle it at once.
		if (this.can_slip_tackle && tackle_time > slip_tackle_time && !GetInsect().IsStunned)
		{
			this.GetInsect().SetImmuneToTackles(post_slip_immunity_time);
			this.slipped_tackle_behavior.enabled = true;
			return;
		}
	}
	
	public override void Finish()
	{
		base.Finish();
		
		// Remove us from the spider's list of insects it's tackling.
		tackler.RemoveFromTackleList(this.GetInsect());
		this.GetInsect().ResetRotation();
		
		// Hands the final frame's displacement to the insect so whatever runs next can continue in
		// that direction.
		this.GetInsect().TackleFinishDirection = this.m_TackleDirection;
		// The spider's last move of the insect came after this behavior's last update: the insect stays where the
		// tackle left it.
		this.GetInsect().BaseLocation = this.GetInsect().Position2;
		
		this.GetInsect().ImmuneToWeb = false;
	}
	
	
	public override bool NotifyTackleFinished(Spider tackling_spider)
	{
		// Returning false means the insect dies and true means it survives. With
		// num_tackles_to_kill at 0 or below, the count never kills on its own.
		tackle_count++;
		
		// If this insect has now taken the number of tackles that kills it, die.
		if (num_tackles_to_kill > 0 && tackle_count == num_tackles_to_kill)
		{
			return false;
		}
		
		// Start post tackle behavior.
		if (this.post_tackle_behavior != null)
		{
			// SFX_TackledNotKilled must be assigned whenever post_tackle_behavior is.
			SFX_TackledNotKilled.Play(GetAudioSource());
			this.post_tackle_behavior.enabled = true;
			return true;
		}
		
		// Otherwise, don't start post tackle behavior. Die.
		return false;
	}
	
	
	public override bool NotifySpiderCollision(Spider spider)
	{	
		// If this behavior is already running, return false. We handle this case
		//	here (instead of waiting for the tackle to notify us) to make sure we're not trying
		//	to trigger the behavior multiple times simultaneously.
		if (this.enabled)
		{
			return false;
		}
		// Otherwise, this insect is stationary on the ground (waiting for spider to tackle)
		
		// If this insect is not able to be tackled on the ground, return false.
		if (!this.tackleable_on_ground)
		{
			return false;
		}
		
		// If this insect is not in its Perch behavior, return false (don't try to update the tackle twice).
		if (this.GetInsect().GetCurrentBehavior().GetType() != typeof(InsectBehavior_Perch))
		{
			return false;
		}
		
		// If we pass both tests, and the side-view tackle succeeds, this behavior is started.
		// Note the behavior is actually started inside CheckForSideViewTackle.
		if (spider.CheckForSideViewTackle(this.GetInsect()))
		{
			return true;
		}
		
		return false;
	}
	
}
