/*
 * Maps keyboard keys onto the same InControl virtual controls for the menu screens, so menu code
 * reading Action1, Action2 or the bumpers works from a keyboard. Several keys drive other controls
 * than they do in the in-game profile. Space drives Start here rather than Action1, and Escape
 * drives Action2 rather than Action4.
 */
using UnityEngine;
using InControl;

namespace InControl
{
	// Keyboard controls for the menus: Return confirms, Escape or Backspace goes back, Tab is the
	// alternate button, M the menu, Space start, Q and E (or Page Up and Page Down) page left and
	// right, arrows and WASD navigate.
	public class MetaGameKeyInputProfile : UnityInputDeviceProfile
	{
		public MetaGameKeyInputProfile()
		{
			Name = "Menu Keyboard Input";
			Meta = "A keyboard profile for the menus.";

			// Key sources are either fully on or off, so these settings pass a press straight
			// through without scaling or dropping it.
			Sensitivity = 1.0f;
			LowerDeadZone = 0.0f;

			// Where two keys are listed, either one presses the control: Escape or Backspace gives
			// Action2, Q or Page Up the left bumper, and E or Page Down the right bumper.
			ButtonMappings = new[]
			{
				new InputControlMapping
				{
					Handle = "OkButton",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( KeyCode.Return )
				},
				new InputControlMapping
				{
					Handle = "BackButton",
					Target = InputControlType.Action2,
					Source = KeyCodeButton( KeyCode.Escape, KeyCode.Backspace )
				},
				new InputControlMapping
				{
					Handle = "AltButton",
					Target = InputControlType.Action3,
					Source = KeyCodeButton( KeyCode.Tab )
				},
				new InputControlMapping
				{
					Handle = "MenuButton",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.M )
				},
				new InputControlMapping
				{
					Handle = "StartButton",
					Target = InputControlType.Start,
					Source = KeyCodeButton( KeyCode.Space )
				},
				new InputControlMapping
				{
					Handle = "NavigateLeft",
					Target = InputControlType.LeftBumper,
					Source = KeyCodeButton( KeyCode.Q, KeyCode.PageUp )
				},
				new InputControlMapping
				{
					Handle = "NavigateRight",
					Target = InputControlType.RightBumper,
					Source = KeyCodeButton( KeyCode.E, KeyCode.PageDown )
				},
				new InputControlMapping
				{
					Handle = "DPadUp",
					Target = InputControlType.DPadUp,
					Source = KeyCodeButton( KeyCode.UpArrow )
				},
				new InputControlMapping
				{
					Handle = "DPadDown",
					Target = InputControlType.DPadDown,
					Source = KeyCodeButton( KeyCode.DownArrow )
				},
				new InputControlMapping
				{
					Handle = "DPadLeft",
					Target = InputControlType.DPadLeft,
					Source = KeyCodeButton( KeyCode.LeftArrow )
				},
				new InputControlMapping
				{
					Handle = "DPadRight",
					Target = InputControlType.DPadRight,
					Source = KeyCodeButton( KeyCode.RightArrow )
				}
			};

			// The arrows drive the D-pad while WASD drives the left stick, so menu code reading
			// either one sees navigation from its own keys.
			AnalogMappings = new[]
			{
				new InputControlMapping {
					// The negative key comes first: A gives -1 and D gives +1 on X, and on Y S
					// gives -1 and W gives +1.
					Handle = "Move X",
					Target = InputControlType.LeftStickX,
					Source = KeyCodeAxis( KeyCode.A, KeyCode.D )
				},
				new InputControlMapping {
					Handle = "Move Y",
					Target = InputControlType.LeftStickY,
					Source = KeyCodeAxis( KeyCode.S, KeyCode.W )
				}
			};
		}
	}
}
