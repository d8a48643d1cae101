/// <summary>
/// Bits of the byte a GamePlane line check returns: bit 0 means a surface was hit.
/// </summary>
public enum HitCode : byte
{
    Solid = 1
}
