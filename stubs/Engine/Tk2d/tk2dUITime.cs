// Stand-in for 2D Toolkit's tk2dUITime (outside code): the UI clock, which runs while the game is paused.
using UnityEngine;

public static class tk2dUITime
{
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
