/// <summary>
/// Whether keyboard input is meant for the menus or for play.
/// </summary>
public enum KeyInputContext
{
	IN_METAGAME,
	IN_GAME
}
