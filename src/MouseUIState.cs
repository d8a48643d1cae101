/// <summary>
/// What the PC mouse UI shows; SHOW_NOTHING also means "no override".
/// </summary>
public enum MouseUIState
{
	SHOW_NOTHING,
	SHOW_JUMP_ARC,
	SHOW_JUMP_INDICATOR,
	SHOW_CANCEL_INDICATOR,
	SHOW_MOUSE_POINTER,
	SHOW_WALK_ARROW_FIXED,
	SHOW_WALK_ARROW_ALIGNED_WITH_GROUND
}
