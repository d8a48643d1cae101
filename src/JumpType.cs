/// <summary>
/// Whether a jump trails a silk thread (SpinningSilk) or not (Falling).
/// </summary>
public enum JumpType
{
	NO_THREAD,
	WITH_THREAD
}
