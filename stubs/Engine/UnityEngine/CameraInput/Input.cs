// Stand-in for the Unity engine's Input (outside code): state that the player or a test sets; the frame loop turns
// it into what the scripts read, with Unity's per-frame transitions (InputFrameBegin/InputFrameEnd in InputHost.cs).
//
// Public API of this stand-in (between frames; the change shows from the next frame on):
//   Input.TouchDown(Vector2 pixels, int fingerId = 0)  a finger touches: Began in the next frame
//   Input.TouchMove(Vector2 pixels, int fingerId = 0)  it moves: Moved in the next frame (Stationary while it rests)
//   Input.TouchRelease(int fingerId = 0)               it lifts: Ended for one frame, then the touch is gone
//   Input.SetMousePosition(Vector3 pixels)             at once
//   Input.PressKey(KeyCode) / ReleaseKey(KeyCode)      GetKeyDown/GetKeyUp hold for one frame
//   Input.SetLocationEnabled(bool), Input.SetLocation(latitude, longitude)
//   Screen.SetResolution(width, height, fullscreen)
// Screen pixels have their origin bottom-left. As in Unity (simulateMouseWithTouches on), the first touch also
// moves the mouse and holds mouse button 0. A press and release given before one frame show over two frames.
// EngineHost.Reset clears all of it (and the Screen settings).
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

        public static void PressKey(KeyCode key)
        {
            s_KeyEvents.Add(new KeyValuePair<KeyCode, bool>(key, true));
        }

        public static void ReleaseKey(KeyCode key)
        {
            s_KeyEvents.Add(new KeyValuePair<KeyCode, bool>(key, false));
        }

        public static void SetLocationEnabled(bool enabled)
        {
            s_Location.m_EnabledByUser = enabled;
            if (!enabled && s_Location.m_Status != LocationServiceStatus.Stopped)
            {
                s_Location.m_Status = LocationServiceStatus.Failed;
            }
        }

        public static void SetLocation(float latitude, float longitude)
        {
            s_Location.m_Data = new LocationInfo { m_Latitude = latitude, m_Longitude = longitude };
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
                    phase = phase
                };
                f.Reported = f.Position;
                if (touches.Count == 0)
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
            s_MousePosition = Vector3.zero;
            s_Location = new LocationService();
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
    }
}
