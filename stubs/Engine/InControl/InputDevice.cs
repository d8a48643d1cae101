// Stand-in for the InControl asset's InputDevice (outside code): a set of controls read once per InputManager.Update,
// with the sticks and d-pad as vectors. A control that the device has no source for is created on first use and never
// pressed. InputDevice.Null is the device that stands for none.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("NullInputDevice");

        readonly List<InputControl> m_Controls = new List<InputControl>();
        readonly Dictionary<InputControlType, InputControl> m_ControlsByType = new Dictionary<InputControlType, InputControl>();

        public InputDevice(string name)
        {
            Name = name;
            LeftStick = new TwoAxisInputControl();
            RightStick = new TwoAxisInputControl();
            DPad = new TwoAxisInputControl();
        }

        public string Name { get; protected set; }

        public ulong LastChangeTick { get; private set; }

        public TwoAxisInputControl LeftStick { get; private set; }

        public TwoAxisInputControl RightStick { get; private set; }

        public TwoAxisInputControl DPad { get; private set; }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl StartButton { get { return GetControl(InputControlType.Start); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl DPadUp { get { return GetControl(InputControlType.DPadUp); } }
        public InputControl DPadDown { get { return GetControl(InputControlType.DPadDown); } }
        public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
        public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }

        // The d-pad when it changed more recently than the left stick, else the left stick.
        public Vector2 Direction
        {
            get { return DPad.UpdateTick > LeftStick.UpdateTick ? DPad.Vector : LeftStick.Vector; }
        }

        /// <summary>
        /// A control the device has no source for is added here and reads 0 from then on.
        /// InControl's own InputDevice instead returns its shared InputControl.Null for such a
        /// control and adds nothing.
        /// </summary>
        public InputControl GetControl(InputControlType target)
        {
            InputControl control;
            if (!m_ControlsByType.TryGetValue(target, out control))
            {
                control = AddControl(target, target.ToString());
            }
            return control;
        }

        protected InputControl AddControl(InputControlType target, string handle)
        {
            InputControl control;
            if (!m_ControlsByType.TryGetValue(target, out control))
            {
                control = new InputControl(handle, target);
                m_ControlsByType[target] = control;
                m_Controls.Add(control);
            }
            return control;
        }

        // What the device reads for a control at this update; subclasses read their sources.
        protected virtual float ReadValue(InputControlType target)
        {
            return 0f;
        }

        public void Update(ulong updateTick, float deltaTime)
        {
            for (int i = 0; i < m_Controls.Count; i++)
            {
                InputControl control = m_Controls[i];
                control.UpdateWithValue(ReadValue(control.Target), updateTick);
                if (control.UpdateTick > LastChangeTick)
                {
                    LastChangeTick = control.UpdateTick;
                }
            }
            LeftStick.UpdateWithAxes(ValueOf(InputControlType.LeftStickX), ValueOf(InputControlType.LeftStickY), updateTick);
            RightStick.UpdateWithAxes(ValueOf(InputControlType.RightStickX), ValueOf(InputControlType.RightStickY), updateTick);
            DPad.UpdateWithAxes(ValueOf(InputControlType.DPadRight) - ValueOf(InputControlType.DPadLeft),
                ValueOf(InputControlType.DPadUp) - ValueOf(InputControlType.DPadDown), updateTick);
        }

        float ValueOf(InputControlType target)
        {
            InputControl control;
            return m_ControlsByType.TryGetValue(target, out control) ? control.Value : 0f;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
