/// <summary>
/// Line check results as byte constants: LineIntersection is bit 0, set when a surface was hit.
/// </summary>
public static class IntersectionResult
{
    public const byte NoIntersection = 0;
    public const byte LineIntersection = 1;
}
