/// <summary>
/// Rendering quality tiers a platform can run at.
/// </summary>
public enum PlatformQuality
{
	Low,
	Medium,
	High
}
