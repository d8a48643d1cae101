/// <summary>
/// Line check result bits as byte constants: RESULT_HIT_EDGE is bit 0, set when a surface was hit.
/// </summary>
public static class TSCollision
{
    public const byte RESULT_HIT_EDGE = 1;
}
