// Stand-in for the Unity engine's ParticleSystem (outside code), old (Unity 4) API: keeps its emission rate; no
// particles are simulated or drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
    }
}
