// Stand-in for the Unity engine's KeyCode (outside code): Unity's values of the keys, the mouse button and the
// joystick buttons that the game reads and that the player's examples and the tests press.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha7 = 55,
        A = 97,
        D = 100,
        E = 101,
        J = 106,
        M = 109,
        Q = 113,
        S = 115,
        W = 119,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        PageUp = 280,
        PageDown = 281,
        LeftShift = 304,
        LeftControl = 306,
        Menu = 319,
        Mouse0 = 323,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334
    }
}
