/*
 * An Insect that picks a random facing on Init and uses the sorta-fast web check time.
 */
using UnityEngine;

public class Hornet : Insect
{
	public bool avoid_spider = true;

	public Hornet() : base(false)
	{
	}

	protected override void Init()
	{
		base.Init();

		SetFacing(Random.Range(0, 2) == 0? true:false);
	}

	public override float GetWebCheckTime()
	{
		return kWebCheckTimeSortaFast;
	}
}
