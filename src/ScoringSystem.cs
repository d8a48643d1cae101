/// <summary>
/// Multiplier rules a GameMode scores by.
/// </summary>
public enum ScoringSystem
{
    v2_Frenzy,
    v3_Standard
}
