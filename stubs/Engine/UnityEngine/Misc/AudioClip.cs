// Stand-in for the Unity engine's AudioClip (outside code): a name and a length; no samples are kept or heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public int samples { get; private set; }

        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
