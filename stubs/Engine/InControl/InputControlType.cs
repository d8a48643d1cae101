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
        Button1,
        Button2,
        Button3,
        Button4,
        Button5,
        Button6,
        Button7,
        Button8,
        Button9,
        Button10,
        Button11,
        Button12,
        Button13,
        Button14,
        Button15,
        Button16,
        Button17,
        Button18,
        Button19
    }
}
