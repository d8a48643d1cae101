// Stand-in for the Spine runtime's SkeletonData and BoneData (outside code). Skeleton data are art, so this is a
// blank placeholder: it answers every animation and bone name asked for, making each on demand (an animation of
// PlaceholderDuration seconds with no timelines; a bone under "root" at the origin) and keeping it.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public const float PlaceholderDuration = 1f;

        readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();

        public SkeletonData()
        {
            Bones = new List<BoneData>();
            Bones.Add(new BoneData("root", null));
        }

        public List<BoneData> Bones { get; private set; }

        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return null;
            }
            Animation animation;
            if (!m_Animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, new List<Timeline>(), PlaceholderDuration);
                m_Animations[animationName] = animation;
            }
            return animation;
        }

        public int FindBoneIndex(string boneName)
        {
            if (string.IsNullOrEmpty(boneName))
            {
                return -1;
            }
            for (int i = 0; i < Bones.Count; i++)
            {
                if (Bones[i].Name == boneName)
                {
                    return i;
                }
            }
            Bones.Add(new BoneData(boneName, Bones[0]));
            return Bones.Count - 1;
        }
    }

    public class BoneData
    {
        public BoneData(string name, BoneData parent)
        {
            Name = name;
            Parent = parent;
        }

        public string Name { get; private set; }
        public BoneData Parent { get; private set; }
        public float X, Y, Rotation;
        public float ScaleX = 1f, ScaleY = 1f;
    }
}
