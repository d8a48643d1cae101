/*
 * Keeps a trapped insect idle; it enables itself when a collider tagged SilkThread enters its
 * trigger and CanActivate allows.
 */
using UnityEngine;

public class InsectBehavior_TopDownTrapped : InsectBehavior
{
	// INIT
	public override void Init()
	{
		base.Init();
	}					


	// UPDATE
	public override void UpdateBehavior(float deltaTime)
	{}


	// FINISH
	public override void Finish() {}


	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.tag != "SilkThread")
			return;

		if (CanActivate())
			enabled = true;
	}


}
