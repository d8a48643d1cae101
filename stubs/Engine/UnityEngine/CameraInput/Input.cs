// Stand-in for the Unity engine's Input (outside code): state that the player or a test sets; the frame loop turns
// it into what the scripts read, with Unity's per-frame transitions (InputFrameBegin/InputFrameEnd in InputHost.cs).
//
// Public API of this stand-in (between frames; the change shows from the next frame on):
//   Input.TouchDown(Vector2 pixels, int fingerId = 0)  a finger touches: Began in the next frame
//   Input.TouchMove(Vector2 pixels, int fingerId = 0)  it moves: Moved in the next frame (Stationary while it rests)
//   Input.TouchRelease(int fingerId = 0)               it lifts: Ended for one frame, then the touch is gone
//   Input.SetMousePosition(Vector3 pixels)             at once
//   Input.PressMouseButton(int) / ReleaseMouseButton(int)
//   Input.PressKey(KeyCode) / ReleaseKey(KeyCode)      GetKeyDown/GetKeyUp hold for one frame
//   Input.SetAxis(string, float)                       what GetAxis/GetAxisRaw answer for that name
//   Input.SetLocationEnabled(bool), Input.SetLocation(latitude, longitude[, altitude])
//   Screen.SetResolution(width, height, fullscreen), Screen.SetDpi(dpi)
// Screen pixels have their origin bottom-left. With simulateMouseWithTouches (on, as in Unity) the first touch also
// moves the mouse and holds mouse button 0. A press and release given before one frame show over two frames.
// EngineHost.Reset clears all of it (and the Screen settings).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        sealed class Finger
        {
            public int Id;
            public Vector2 Position;
            public Vector2 Reported;
            public bool Begun;
            public bool Released;
            public bool EndedShown;
        }

        static readonly List<Finger> s_Fingers = new List<Finger>();
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_KeyEvents = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly Dictionary<string, KeyCode> s_KeyNames = BuildKeyNames();
        static Vector3 s_MousePosition;
        static LocationService s_Location = new LocationService();

        // ---- what the scripts read ----

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return s_Held.Contains(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down.Contains(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_Up.Contains(MouseKey(button));
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return s_Held.Contains(KeyNamed(name));
        }

        public static bool GetKeyDown(string name)
        {
            return s_Down.Contains(KeyNamed(name));
        }

        public static bool GetKeyUp(string name)
        {
            return s_Up.Contains(KeyNamed(name));
        }

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Down.Count > 0; }
        }

        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        // No joystick is connected.
        public static string[] GetJoystickNames()
        {
            return new string[0];
        }

        public static LocationService location
        {
            get { return s_Location; }
        }

        // ---- what the player and the tests set ----

        public static void TouchDown(Vector2 position, int fingerId = 0)
        {
            Finger f = ActiveFinger(fingerId);
            if (f != null)
            {
                f.Position = position;
                return;
            }
            s_Fingers.Add(new Finger { Id = fingerId, Position = position, Reported = position });
        }

        public static void TouchMove(Vector2 position, int fingerId = 0)
        {
            Finger f = ActiveFinger(fingerId);
            if (f != null)
            {
                f.Position = position;
            }
        }

        public static void TouchRelease(int fingerId = 0)
        {
            Finger f = ActiveFinger(fingerId);
            if (f != null)
            {
                f.Released = true;
            }
        }

        public static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = new Vector3(position.x, position.y, 0f);
        }

        public static void PressMouseButton(int button)
        {
            PressKey(MouseKey(button));
        }

        public static void ReleaseMouseButton(int button)
        {
            ReleaseKey(MouseKey(button));
        }

        public static void PressKey(KeyCode key)
        {
            s_KeyEvents.Add(new KeyValuePair<KeyCode, bool>(key, true));
        }

        public static void ReleaseKey(KeyCode key)
        {
            s_KeyEvents.Add(new KeyValuePair<KeyCode, bool>(key, false));
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        public static void SetLocationEnabled(bool enabled)
        {
            s_Location.m_EnabledByUser = enabled;
            if (!enabled && s_Location.m_Status != LocationServiceStatus.Stopped)
            {
                s_Location.m_Status = LocationServiceStatus.Failed;
            }
        }

        public static void SetLocation(float latitude, float longitude, float altitude = 0f)
        {
            s_Location.m_Data = new LocationInfo
            {
                m_Latitude = latitude,
                m_Longitude = longitude,
                m_Altitude = altitude,
                m_HorizontalAccuracy = 10f,
                m_VerticalAccuracy = 10f,
                m_Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0
            };
        }

        // ---- the frame loop ----

        internal static void FrameBegin()
        {
            s_Fingers.RemoveAll(f => f.EndedShown);
            var touches = new List<Touch>();
            var seen = new HashSet<int>();
            foreach (Finger f in s_Fingers)
            {
                // A new touch of a finger whose last touch is still ending waits a frame.
                if (!seen.Add(f.Id))
                {
                    continue;
                }
                TouchPhase phase;
                if (!f.Begun)
                {
                    phase = TouchPhase.Began;
                    f.Begun = true;
                    f.Reported = f.Position;
                }
                else if (f.Released)
                {
                    phase = TouchPhase.Ended;
                    f.EndedShown = true;
                }
                else
                {
                    phase = f.Position != f.Reported ? TouchPhase.Moved : TouchPhase.Stationary;
                }
                var touch = new Touch
                {
                    fingerId = f.Id,
                    position = f.Position,
                    deltaPosition = f.Position - f.Reported,
                    deltaTime = Time.unscaledDeltaTime,
                    tapCount = 1,
                    phase = phase
                };
                f.Reported = f.Position;
                if (touches.Count == 0 && simulateMouseWithTouches)
                {
                    s_MousePosition = f.Position;
                    if (phase == TouchPhase.Began || phase == TouchPhase.Ended)
                    {
                        s_KeyEvents.Insert(0, new KeyValuePair<KeyCode, bool>(KeyCode.Mouse0, phase == TouchPhase.Began));
                    }
                }
                touches.Add(touch);
            }
            s_Touches = touches.ToArray();

            // One transition per key a frame; later ones wait for the next frame.
            var changed = new HashSet<KeyCode>();
            var waiting = new List<KeyValuePair<KeyCode, bool>>();
            foreach (KeyValuePair<KeyCode, bool> e in s_KeyEvents)
            {
                if (!changed.Add(e.Key))
                {
                    waiting.Add(e);
                    continue;
                }
                if (e.Value && s_Held.Add(e.Key))
                {
                    s_Down.Add(e.Key);
                }
                else if (!e.Value && s_Held.Remove(e.Key))
                {
                    s_Up.Add(e.Key);
                }
            }
            s_KeyEvents.Clear();
            s_KeyEvents.AddRange(waiting);

            s_Location.FrameBegin();
        }

        internal static void FrameEnd()
        {
            s_Down.Clear();
            s_Up.Clear();
        }

        internal static void Reset()
        {
            s_Fingers.Clear();
            s_Touches = new Touch[0];
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_KeyEvents.Clear();
            s_Axes.Clear();
            s_MousePosition = Vector3.zero;
            s_Location = new LocationService();
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
        }

        // ---- helpers ----

        static Finger ActiveFinger(int fingerId)
        {
            return s_Fingers.FindLast(f => f.Id == fingerId && !f.Released);
        }

        static KeyCode MouseKey(int button)
        {
            return KeyCode.Mouse0 + button;
        }

        // Unity's key names, e.g. "a", "1", "space", "left shift", "up", "f1", "mouse 0", "joystick 1 button 3".
        static KeyCode KeyNamed(string name)
        {
            if (name != null && s_KeyNames.TryGetValue(name, out KeyCode key))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static Dictionary<string, KeyCode> BuildKeyNames()
        {
            var names = new Dictionary<string, KeyCode>
            {
                { "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "return", KeyCode.Return },
                { "escape", KeyCode.Escape }, { "space", KeyCode.Space }, { "delete", KeyCode.Delete },
                { "enter", KeyCode.KeypadEnter }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
                { "right", KeyCode.RightArrow }, { "left", KeyCode.LeftArrow }, { "insert", KeyCode.Insert },
                { "home", KeyCode.Home }, { "end", KeyCode.End }, { "page up", KeyCode.PageUp },
                { "page down", KeyCode.PageDown }, { "right shift", KeyCode.RightShift },
                { "left shift", KeyCode.LeftShift }, { "right ctrl", KeyCode.RightControl },
                { "left ctrl", KeyCode.LeftControl }, { "right alt", KeyCode.RightAlt },
                { "left alt", KeyCode.LeftAlt }, { "menu", KeyCode.Menu }
            };
            for (int i = 0; i < 26; i++)
            {
                names[((char)('a' + i)).ToString()] = KeyCode.A + i;
            }
            for (int i = 0; i < 10; i++)
            {
                names[i.ToString()] = KeyCode.Alpha0 + i;
                names["[" + i + "]"] = KeyCode.Keypad0 + i;
            }
            for (int i = 0; i < 15; i++)
            {
                names["f" + (i + 1)] = KeyCode.F1 + i;
            }
            for (int i = 0; i < 7; i++)
            {
                names["mouse " + i] = KeyCode.Mouse0 + i;
            }
            for (int i = 0; i < 20; i++)
            {
                names["joystick button " + i] = KeyCode.JoystickButton0 + i;
                for (int j = 1; j <= 4; j++)
                {
                    names["joystick " + j + " button " + i] = KeyCode.JoystickButton0 + 20 * j + i;
                }
            }
            return names;
        }
    }
}
