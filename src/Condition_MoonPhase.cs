/// <summary>
/// Phase of the moon on a date.
/// </summary>
public enum Condition_MoonPhase
{
    NEW,
    WAXING_CRESCENT,
    FIRST_QUARTER,
    WAXING_GIBBOUS,
    FULL,
    WANING_GIBBOUS,
    LAST_QUARTER,
    WANING_CRESCENT
}
