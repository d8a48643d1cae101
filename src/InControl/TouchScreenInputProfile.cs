/*
 * Defines an InControl device profile that reads keyboard keys: J maps to Action1, both Menu and
 * Escape map to Action4, A/D drive a Move X axis and S/W drive LeftStickY.
 */
using UnityEngine;
using InControl;

namespace InControl
{
	[AutoDiscover]
	public class TouchScreenInputProfile : UnityInputDeviceProfile
	{
		public TouchScreenInputProfile()
		{
			Name = "Touch Screen Input";
			Meta = "A touch screen input profile for Spider.";
			
			Sensitivity = 1.0f;
			LowerDeadZone = 0.0f;


			ButtonMappings = null;
			AnalogMappings = null;

			ButtonMappings = new[]
			{
				new InputControlMapping
				{
					Handle = "JumpButton",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( KeyCode.J )
				},
				new InputControlMapping
				{
					Handle = "MenuButton",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.Menu )
				},
				new InputControlMapping
				{
					Handle = "BackButton",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.Escape )
				}
			};

			// KeyCodeAxis takes the negative key first, so A and S give -1 and D and W give +1.
			AnalogMappings = new[]
			{
				new InputControlMapping {
					Handle = "Move X",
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
