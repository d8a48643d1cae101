/*
 * Maps keyboard keys onto InControl's virtual gamepad controls, so gameplay code that reads
 * controls such as Action1 or LeftStickX works the same from a keyboard. It targets the same
 * controls as MetaGameKeyInputProfile but with different keys. For example, Action1 is Space here
 * but Return there, and Escape drives Action4 here but Action2 there.
 */
using UnityEngine;
using InControl;

namespace InControl
{
	// Keyboard controls for playing: WASD moves, Space jumps, Left Shift spins thread, Left
	// Control anchors, Z zooms, Q and E are the bumpers, arrows the D-pad, Escape the menu.
	public class InGameKeyInputProfile : UnityInputDeviceProfile
	{
		public InGameKeyInputProfile()
		{
			Name = "In-Game Keyboard Input";
			Meta = "A keyboard profile for play.";

			// Key sources are either fully on or off, so a sensitivity of 1 and no lower dead zone
			// pass a press straight through as 1.
			Sensitivity = 1.0f;
			LowerDeadZone = 0.0f;

			// A key can drive an analog target as well as a button: Left Control sets RightTrigger
			// fully on while it is held.
			ButtonMappings = new[]
			{
				new InputControlMapping
				{
					// Target is the control the game reads; Handle only names the mapping.
					Handle = "JumpButton",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( KeyCode.Space )
				},
				new InputControlMapping
				{
					Handle = "ThreadButton",
					Target = InputControlType.Action2,
					Source = KeyCodeButton( KeyCode.LeftShift )
				},
				new InputControlMapping
				{
					Handle = "ZoomButton",
					Target = InputControlType.Action3,
					Source = KeyCodeButton( KeyCode.Z )
				},
				new InputControlMapping
				{
					Handle = "MenuButton",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.Escape )
				},
				new InputControlMapping
				{
					Handle = "StartButton",
					Target = InputControlType.Start,
					Source = KeyCodeButton( KeyCode.Return )
				},
				new InputControlMapping
				{
					Handle = "AnchorButton",
					Target = InputControlType.RightTrigger,
					Source = KeyCodeButton( KeyCode.LeftControl )
				},
				new InputControlMapping
				{
					Handle = "LeftBumper",
					Target = InputControlType.LeftBumper,
					Source = KeyCodeButton( KeyCode.Q )
				},
				new InputControlMapping
				{
					Handle = "RightBumper",
					Target = InputControlType.RightBumper,
					Source = KeyCodeButton( KeyCode.E )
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

			AnalogMappings = new[]
			{
				new InputControlMapping {
					// KeyCodeAxis takes the negative key first. On X, A gives -1 and D gives +1;
					// on Y, S gives -1 and W gives +1, so W moves up.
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
