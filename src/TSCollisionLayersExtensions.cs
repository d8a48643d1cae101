/// <summary>
/// Extension check of whether a TSCollisionLayers mask shares any bit with a flag.
/// </summary>
public static class TSCollisionLayersExtensions
{
    public static bool IsSet(this TSCollisionLayers value, TSCollisionLayers flag)
    {
        // True when any bit overlaps: LevelGeometry|Spider (3) & Spider (2) gives 2, so true,
        // while a zero flag always gives false.
        return (value & flag) != 0;
    }
}
