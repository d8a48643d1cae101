/// <summary>
/// Time of day a level is played in.
/// </summary>
public enum Condition_Time
{
    DAY,
    NIGHT
}
