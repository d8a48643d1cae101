/// <summary>
/// Where the spider is in a jump: the first jump, the one air-steered second jump, or a fall
/// that was no jump at all.
/// </summary>
public enum JumpPhase
{
	NOT_JUMPING,
	FIRST_JUMP,
	POST_FIRST_JUMP,
	SECOND_JUMP,
	POST_SECOND_JUMP,
	FALLING_NOT_JUMPING
}
