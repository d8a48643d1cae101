// Stand-in for the Unity engine's ParticleSystem (outside code), old (Unity 4) API: keeps its emission rate and a
// playing flag; no particles are simulated or drawn. Like Unity, it counts as playing from the start while
// playOnAwake is set, and Play and Stop reach the particle systems below it too.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool? m_Playing;

        public float emissionRate { get; set; } = 10f;

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return m_Playing ?? playOnAwake; }
        }

        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.m_Playing = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.m_Playing = false;
            }
        }

        public void Clear()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
