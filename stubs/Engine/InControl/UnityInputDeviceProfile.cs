// Stand-in for the InControl asset's UnityInputDeviceProfile (outside code): the base of the game's device profiles,
// their names, dead zones and button and analog mappings, and the helpers that make key sources.
using UnityEngine;

namespace InControl
{
    public class UnityInputDeviceProfile
    {
        public string Name = "";
        public string Meta = "";
        public float Sensitivity = 1f;
        public float LowerDeadZone = 0.2f;
        public float UpperDeadZone = 0.9f;
        public InputControlMapping[] ButtonMappings = new InputControlMapping[0];
        public InputControlMapping[] AnalogMappings = new InputControlMapping[0];

        protected static InputControlSource KeyCodeButton(params KeyCode[] keyCodeList)
        {
            return new KeyCodeButtonSource(keyCodeList);
        }

        protected static InputControlSource KeyCodeAxis(KeyCode negativeKeyCode, KeyCode positiveKeyCode)
        {
            return new KeyCodeAxisSource(negativeKeyCode, positiveKeyCode);
        }
    }
}
