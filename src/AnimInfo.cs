using UnityEngine;

/// <summary>
/// An animation to play: the skeleton that holds it, its name, whether it loops, and its rate
/// (the base rate scaled by the modifier that StartAnim resets and SetCurrentAnimRateScalar sets).
/// </summary>
[System.Serializable]
public class AnimInfo
{
	public SkeletonAnimation Skeleton;
	public string AnimName = "";
	public bool bLooping;
	public float BaseAnimRate = 1f;
	[HideInInspector]
	public float timeScaleModifier = 1f;

	public float AnimRate
	{
		get { return BaseAnimRate * timeScaleModifier; }
	}

	public bool HasData()
	{
		return Skeleton != null && !string.IsNullOrEmpty(AnimName);
	}
}
