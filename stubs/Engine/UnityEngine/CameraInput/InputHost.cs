// Stand-in for the Unity engine's input update (outside code): the frame loop's hooks for this area. Input changes
// given between frames take effect at the start of the next frame; one-frame flags clear at its end.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void InputFrameBegin()
        {
            Input.FrameBegin();
        }

        static partial void InputFrameEnd()
        {
            Input.FrameEnd();
        }

        static partial void ResetInput()
        {
            Input.Reset();
            global::Gesture.Reset();
            Screen.Reset();
            Camera.s_Current = null;
            Gizmos.color = Color.white;
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
}
