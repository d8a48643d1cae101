/// <summary>
/// Side of its room through which a teleport trigger leads out.
/// </summary>
public enum TransitionDirection
{
    NONE,
    UP,
    DOWN,
    LEFT,
    RIGHT
}
