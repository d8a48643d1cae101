/// <summary>
/// Which of GameStatistic's fields a statistic holds and how it is saved.
/// </summary>
public enum StatDataType
{
    Integer,
    IntMax,
    Float,
    Boolean
}
