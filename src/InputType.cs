/// <summary>
/// The kind of input a SpiderInput is reading.
/// </summary>
public enum InputType
{
	TOUCH,
	MOUSE_KEYBOARD,
	GAMEPAD
}
