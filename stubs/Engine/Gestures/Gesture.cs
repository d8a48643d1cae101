// Stand-in for the touch-gesture asset's Gesture (outside code): the static pinch event the game subscribes to. As a
// component in a scene it watches the Input stand-in's touches each frame and raises onPinchE while the same two
// fingers are down and their distance changes. Pinch(magnitude) raises the event directly (for the player and the
// tests). EngineHost.Reset forgets the subscribers and the fingers, as a restart of the player would.
using UnityEngine;

public class Gesture : MonoBehaviour
{
    public delegate void PinchHandler(PinchInfo pinchInfo);

    public static event PinchHandler onPinchE;

    static int s_LastFrame = -1;
    static bool s_HasDistance;
    static float s_LastDistance;
    static int s_FirstFinger;
    static int s_SecondFinger;

    public static void Reset()
    {
        onPinchE = null;
        s_LastFrame = -1;
        s_HasDistance = false;
    }

    public static void Pinch(float magnitude)
    {
        Pinch(new PinchInfo(magnitude));
    }

    public static void Pinch(PinchInfo pinchInfo)
    {
        if (onPinchE != null)
        {
            onPinchE(pinchInfo);
        }
    }

    void Update()
    {
        // Several Gesture components read the touches only once a frame.
        if (s_LastFrame == Time.frameCount)
        {
            return;
        }
        s_LastFrame = Time.frameCount;

        // The first two fingers that are down; a pinch is the change of their distance since the last frame they were.
        Touch first = new Touch();
        Touch second = new Touch();
        int count = 0;
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                continue;
            }
            if (count == 0)
            {
                first = touch;
            }
            else if (count == 1)
            {
                second = touch;
            }
            count++;
        }
        if (count < 2)
        {
            s_HasDistance = false;
            return;
        }
        float distance = (first.position - second.position).magnitude;
        if (s_HasDistance && first.fingerId == s_FirstFinger && second.fingerId == s_SecondFinger && distance != s_LastDistance)
        {
            Pinch(distance - s_LastDistance);
        }
        s_LastDistance = distance;
        s_FirstFinger = first.fingerId;
        s_SecondFinger = second.fingerId;
        s_HasDistance = true;
    }
}
