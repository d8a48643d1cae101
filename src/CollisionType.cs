/// <summary>
/// Surface type of a collision edge. Any type other than Normal blocks, and a line check ORs the
/// type's bits into its result, whose bit 0 means blocked.
/// </summary>
[System.Flags]
public enum CollisionType : byte
{
    Normal = 0,
    Blocking = 1,
    Slippery = 2,
    TopDownJumpable = 4,
    LevelSpecificA = 8,
    LevelSpecificB = 16,
    Unknown = 128
}
