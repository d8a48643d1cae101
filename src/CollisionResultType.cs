/// <summary>
/// Bits of the byte that GamePlane's line checks return: BLOCKED is set for any hit on an edge
/// that is not Normal.
/// </summary>
[System.Flags]
public enum CollisionResultType : byte
{
	BLOCKED = 1
}
