/// <summary>
/// Walking direction along a surface graph relative to the walker: Right walks from an edge's start
/// node to its end node, Left the other way. The Stopping values finish the current move.
/// </summary>
public enum RelativeMove
{
    None,
    Left,
    Right,
    LeftStopping,
    RightStopping,
    Cancelled
}
