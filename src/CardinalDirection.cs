/// <summary>
/// A screen-aligned direction; NONE means no direction (no facing override, no ground search).
/// </summary>
public enum CardinalDirection
{
	NONE,
	UP,
	DOWN,
	LEFT,
	RIGHT
}
