// Stand-in for the Unity engine's legacy Animation component (outside code): no clip is sampled; Play sets a
// playing flag (with the name of the clip asked for, "" for the default clip), Stop clears it. There is no
// UnityEngine.AnimationState, so no indexer: the game's Spine code uses that name for Spine's.
using System;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] string m_ClipName = "";

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public bool Play()
        {
            return Play("");
        }

        public bool Play(string animation)
        {
            m_Playing = true;
            m_ClipName = animation ?? "";
            return true;
        }

        public bool IsPlaying(string name)
        {
            return m_Playing && m_ClipName == name;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Stop(string name)
        {
            if (m_ClipName == name)
            {
                m_Playing = false;
            }
        }
    }
}
