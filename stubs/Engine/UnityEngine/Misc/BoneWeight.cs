// Stand-in for the Unity engine's BoneWeight (outside code): a vertex's first two bone indices and weights (the
// ones the game sets).
namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }

        public int boneIndex1 { get; set; }

        public float weight0 { get; set; }

        public float weight1 { get; set; }
    }
}
