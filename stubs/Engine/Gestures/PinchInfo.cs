// Stand-in for the touch-gesture asset's PinchInfo (outside code): one step of a two-finger pinch; magnitude is the
// change of the distance between the fingers in screen pixels since the last step, positive when they spread apart.
public class PinchInfo
{
    public float magnitude;

    public PinchInfo(float magnitude)
    {
        this.magnitude = magnitude;
    }
}
