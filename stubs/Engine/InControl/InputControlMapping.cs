// Stand-in for the InControl asset's InputControlMapping (outside code): which source feeds which control of a
// profile's device.
namespace InControl
{
    public class InputControlMapping
    {
        public string Handle = "";
        public InputControlType Target;
        public InputControlSource Source;
        public bool Invert;
        public float Scale = 1f;
    }
}
