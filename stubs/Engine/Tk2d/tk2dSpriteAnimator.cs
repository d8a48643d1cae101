// Stand-in for 2D Toolkit's tk2dSpriteAnimator (outside code): it takes the clip to play; no frames are drawn.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    public void Play(string name)
    {
    }
}
