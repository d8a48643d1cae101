/// <summary>
/// Weather a level is played in.
/// </summary>
public enum Condition_Weather
{
    CLEAR,
    RAINY
}
