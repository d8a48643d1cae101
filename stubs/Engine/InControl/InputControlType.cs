// Stand-in for the InControl asset's InputControlType (outside code): the controls a device can have.
namespace InControl
{
    public enum InputControlType
    {
        None = 0,

        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,

        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,

        Action1,
        Action2,
        Action3,
        Action4,

        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,

        Start,

        Button0,
        Button19
    }
}
