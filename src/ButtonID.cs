/// <summary>
/// The game's buttons; SpiderInput and SpiderInputManager map each one to a device control.
/// </summary>
public enum ButtonID
{
	OK,
	CANCEL,
	BACK,
	ALT,
	MENU,
	START,
	NAVIGATE_LEFT,
	NAVIGATE_RIGHT,
	TIME_MACHINE,
	WEATHER_DEVICE,
	JUMP,
	THREAD,
	TOGGLE_ZOOM,
	ANCHOR,
	CANCEL_THREAD,
	LEFT_TRIGGER,
	RIGHT_TRIGGER,
	DPAD_UP,
	DPAD_DOWN,
	DPAD_RIGHT,
	DPAD_LEFT
}
