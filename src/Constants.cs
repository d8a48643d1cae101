/// <summary>
/// Build-wide settings fixed at compile time.
/// </summary>
public static class Constants
{
	// this is a release build: the debug menu stays closed even when GameEngine.DEBUG_MENU_ACTIVE is on
	public const bool IS_DEBUG_BUILD = false;
}
