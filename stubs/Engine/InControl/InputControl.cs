// Stand-in for the InControl asset's InputControl (outside code): one button or axis of a device. Its device sets its
// value once per InputManager.Update; IsPressed, WasPressed and WasReleased compare with the previous update.
// SpoofWasReleased is the project's own addition: it makes WasReleased answer true as if the button had just been let
// go, through the rest of the frame and, if the control has not been updated since, the next frame.
using UnityEngine;

namespace InControl
{
    public class InputControl
    {
        float m_ThisValue;
        float m_LastValue;
        bool m_ThisState;
        bool m_LastState;
        int m_UpdateFrame = -1;
        int m_SpoofFrame = -2;

        public InputControl(string handle, InputControlType target)
        {
            Handle = handle;
            Target = target;
        }

        public string Handle { get; private set; }

        public InputControlType Target { get; private set; }

        public ulong UpdateTick { get; private set; }

        public float Value
        {
            get { return m_ThisValue; }
        }

        public bool IsPressed
        {
            get { return m_ThisState; }
        }

        public bool WasPressed
        {
            get { return m_ThisState && !m_LastState; }
        }

        public bool WasReleased
        {
            get { return (!m_ThisState && m_LastState) || IsReleaseSpoofed; }
        }

        bool IsReleaseSpoofed
        {
            get
            {
                int frame = Time.frameCount;
                return m_SpoofFrame >= 0
                    && (frame == m_SpoofFrame || (frame == m_SpoofFrame + 1 && m_UpdateFrame <= m_SpoofFrame));
            }
        }

        public void UpdateWithValue(float value, ulong updateTick)
        {
            m_LastValue = m_ThisValue;
            m_LastState = m_ThisState;
            m_ThisValue = value;
            m_ThisState = value != 0f;
            m_UpdateFrame = Time.frameCount;
            if (m_ThisValue != m_LastValue)
            {
                UpdateTick = updateTick;
            }
        }

        public void SpoofWasReleased()
        {
            m_SpoofFrame = Time.frameCount;
        }

        public static implicit operator bool(InputControl control)
        {
            return control != null && control.IsPressed;
        }

        public override string ToString()
        {
            return string.Format("[InputControl: Handle={0}, Value={1}]", Handle, m_ThisValue);
        }
    }
}
