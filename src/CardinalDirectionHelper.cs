using UnityEngine;

/// <summary>
/// Turns a CardinalDirection into a unit vector on the game plane (zero for NONE).
/// </summary>
public static class CardinalDirectionHelper
{
	public static Vector2 GetDir(CardinalDirection direction)
	{
		switch (direction)
		{
		case CardinalDirection.UP:		return Vector2.up;
		case CardinalDirection.DOWN:	return Vector2.down;
		case CardinalDirection.LEFT:	return Vector2.left;
		case CardinalDirection.RIGHT:	return Vector2.right;
		}

		return Vector2.zero;
	}
}
