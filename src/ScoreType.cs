/// <summary>
/// How points were earned, which decides the multiplier GameMode applies.
/// </summary>
public enum ScoreType
{
    WEB_SCORE,
    WEB_INSECT_EATEN,
    NON_WEB_INSECT_EATEN
}
