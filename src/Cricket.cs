/*
 * An Insect whose web check time is the very fast value while it is falling and the fast value
 * otherwise.
 */
using UnityEngine;

public class Cricket : Insect
{
	public Cricket() : base(false)
	{
	}

	public override float GetWebCheckTime()
	{
		if(GetCurrentBehavior() && GetCurrentBehavior().GetType() == typeof(InsectBehavior_Falling))
		{
			return kWebCheckTimeVeryFast; // falling fast.
		}

		return kWebCheckTimeFast;
	}
}
