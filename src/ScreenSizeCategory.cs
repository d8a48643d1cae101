/// <summary>
/// Physical screen size class that picks camera distances and clamp edges.
/// </summary>
public enum ScreenSizeCategory
{
    SMALL,
    MEDIUM,
    BIG
}
