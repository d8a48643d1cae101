// Stand-in for the Unity engine's AudioSource (outside code): nothing is heard. It keeps its settings; Play sets
// isPlaying, Stop clears it, and a clip that does not loop stops by itself once its length has passed (in real
// time, as audio ignores the time scale; scaled by pitch).
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        // What is playing now; a copy made by Instantiate starts silent.
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartedAt;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        // The clip's position in seconds.
        public float time
        {
            get
            {
                if (clip == null || !isPlaying)
                {
                    return 0f;
                }
                float elapsed = (Time.realtimeSinceStartup - m_StartedAt) * Math.Abs(pitch);
                return loop && clip.length > 0f ? elapsed % clip.length : Math.Min(elapsed, clip.length);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null)
                {
                    return false;
                }
                if (!loop && (Time.realtimeSinceStartup - m_StartedAt) * Math.Abs(pitch) > clip.length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_StartedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
