/// <summary>
/// Which face of the room a GamePlane is (walls, ceiling or floor), shown on the HUD compass.
/// </summary>
public enum CompassDirection
{
    None,
    NORTH,
    SOUTH,
    EAST,
    WEST,
    CEILING,
    FLOOR
}
