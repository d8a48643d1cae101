// Stand-in for the Unity engine's Random (outside code): one shared System.Random behind Unity's calls.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        public static float value { get { return (float)s_Random.NextDouble(); } }

        // Max exclusive; with max below min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + s_Random.Next(max - min);
            }
            if (min > max)
            {
                return min - s_Random.Next(min - max);
            }
            return min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)s_Random.NextDouble();
        }
    }
}
