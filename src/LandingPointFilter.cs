/// <summary>
/// Kind of landing point an insect may use; ANY accepts every point.
/// </summary>
public enum LandingPointFilter
{
    ANY
}
