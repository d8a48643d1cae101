/// <summary>
/// The device whose button glyphs the HUD shows.
/// </summary>
public enum HUDInputDeviceType
{
	TOUCH_SCREEN,
	MOUSE_KEYBOARD,
	XBOX_GAMEPAD,
	PLAYSTATION_GAMEPAD
}
