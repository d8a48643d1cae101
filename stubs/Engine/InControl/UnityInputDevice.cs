// Stand-in for the InControl asset's UnityInputDevice (outside code): a device made from a profile. On each
// InputManager.Update it reads the profile's button and analog mappings from the Input stand-in; several mappings
// to one control give the value of largest size. Analog values go through the profile's dead zones and sensitivity,
// and stick Y axes are flipped while InputManager.InvertYAxis is set. JoystickId is 0 for a keyboard device.
using UnityEngine;

namespace InControl
{
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(UnityInputDeviceProfile profile)
            : this(profile, 0)
        {
        }

        public UnityInputDevice(UnityInputDeviceProfile profile, int joystickId)
            : base(profile.Name)
        {
            Profile = profile;
            JoystickId = joystickId;
            AddControls(profile.ButtonMappings);
            AddControls(profile.AnalogMappings);
        }

        public int JoystickId { get; private set; }

        public UnityInputDeviceProfile Profile { get; private set; }

        void AddControls(InputControlMapping[] mappings)
        {
            if (mappings == null)
            {
                return;
            }
            foreach (InputControlMapping mapping in mappings)
            {
                if (mapping != null && mapping.Target != InputControlType.None)
                {
                    AddControl(mapping.Target, mapping.Handle);
                }
            }
        }

        protected override float ReadValue(InputControlType target)
        {
            float value = 0f;
            if (Profile.ButtonMappings != null)
            {
                foreach (InputControlMapping mapping in Profile.ButtonMappings)
                {
                    if (mapping != null && mapping.Target == target && mapping.Source != null)
                    {
                        value = Larger(value, MappedValue(mapping));
                    }
                }
            }
            if (Profile.AnalogMappings != null)
            {
                foreach (InputControlMapping mapping in Profile.AnalogMappings)
                {
                    if (mapping != null && mapping.Target == target && mapping.Source != null)
                    {
                        value = Larger(value, ApplyDeadZone(MappedValue(mapping)));
                    }
                }
                if (InputManager.InvertYAxis && (target == InputControlType.LeftStickY || target == InputControlType.RightStickY))
                {
                    value = -value;
                }
            }
            return value;
        }

        float MappedValue(InputControlMapping mapping)
        {
            float value = mapping.Source.GetValue(this) * mapping.Scale;
            return mapping.Invert ? -value : value;
        }

        float ApplyDeadZone(float value)
        {
            float size = Mathf.Abs(value);
            float lower = Profile.LowerDeadZone;
            float upper = Profile.UpperDeadZone;
            if (size <= lower)
            {
                return 0f;
            }
            size = upper > lower ? Mathf.Clamp01((size - lower) / (upper - lower)) : 1f;
            return Mathf.Clamp(Mathf.Sign(value) * size * Profile.Sensitivity, -1f, 1f);
        }

        static float Larger(float a, float b)
        {
            return Mathf.Abs(b) > Mathf.Abs(a) ? b : a;
        }
    }
}
