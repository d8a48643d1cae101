/// <summary>
/// Easing curves for SmoothInterpolator1D and SmoothInterpolator2D.
/// </summary>
public enum INTERP
{
	Linear,
	SmoothStep,
	Cosine,
	Deceleration,
}
