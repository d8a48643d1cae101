// Stand-in for the InControl asset's InputControlSource and the key sources that UnityInputDeviceProfile's helpers
// return (outside code): they read the keyboard state of the Input stand-in.
using UnityEngine;

namespace InControl
{
    public interface InputControlSource
    {
        float GetValue(InputDevice inputDevice);
    }

    // 1 while any of the keys is held.
    public class KeyCodeButtonSource : InputControlSource
    {
        public KeyCode[] KeyCodeList;

        public KeyCodeButtonSource(params KeyCode[] keyCodeList)
        {
            KeyCodeList = keyCodeList;
        }

        public float GetValue(InputDevice inputDevice)
        {
            for (int i = 0; i < KeyCodeList.Length; i++)
            {
                if (Input.GetKey(KeyCodeList[i]))
                {
                    return 1f;
                }
            }
            return 0f;
        }
    }

    // -1 while the negative key is held, 1 while the positive one is, 0 with neither or both.
    public class KeyCodeAxisSource : InputControlSource
    {
        public KeyCode NegativeKeyCode;
        public KeyCode PositiveKeyCode;

        public KeyCodeAxisSource(KeyCode negativeKeyCode, KeyCode positiveKeyCode)
        {
            NegativeKeyCode = negativeKeyCode;
            PositiveKeyCode = positiveKeyCode;
        }

        public float GetValue(InputDevice inputDevice)
        {
            float value = 0f;
            if (Input.GetKey(NegativeKeyCode))
            {
                value -= 1f;
            }
            if (Input.GetKey(PositiveKeyCode))
            {
                value += 1f;
            }
            return value;
        }
    }
}
