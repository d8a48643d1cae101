// Stand-in for 2D Toolkit's tk2dSpriteAnimator (outside code): which clip it plays, kept as data (no frames).
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    [NonSerialized] string m_Playing;

    public bool Playing
    {
        get { return m_Playing != null; }
    }

    public void Play(string name)
    {
        m_Playing = name;
    }

    public bool IsPlaying(string name)
    {
        return m_Playing == name;
    }

    public void Stop()
    {
        m_Playing = null;
    }
}
