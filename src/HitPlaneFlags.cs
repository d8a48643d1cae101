/// <summary>
/// The line-check result bits as the falling spider reads them: HIT_CURRENT for a hit on a
/// blocking edge of the plane, HIT_CROSSED when that edge is slippery.
/// </summary>
[System.Flags]
public enum HitPlaneFlags : byte
{
	HIT_CURRENT = 1,
	HIT_CROSSED = 2
}
