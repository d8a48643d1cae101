using UnityEngine;

public class InsectBehavior_TopDownTackled : InsectBehavior
{
	public InsectBehavior post_tackle_no_edge_behavior;


	// INIT
	public override void Init()
	{
		base.Init();
	}					


	// UPDATE
	public override void UpdateBehavior(float deltaTime)
	{
		base.UpdateBehavior(deltaTime);
	}


	// NOTIFICATIONS
	public override bool NotifyTackleFinished(Spider tackling_spider)
	{
		// if I've been tackled, switch to a behavior that knows to call NotifyTackleFinished on spider
		if (post_tackle_no_edge_behavior != null && GetInsect().TackledIntoEdge == null)
		{
			post_tackle_no_edge_behavior.enabled = true;
			return true;
		}

		return false;
	}
}
