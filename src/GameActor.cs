/*
 * A GameObject2D subclass that adds no members of its own.
 */
using UnityEngine;

public class GameActor : GameObject2D
{

	
}
