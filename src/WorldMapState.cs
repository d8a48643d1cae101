/// <summary>
/// Screen the world map shows.
/// </summary>
public enum WorldMapState
{
    SETTINGS,
    ADVANCED_SETTINGS
}
