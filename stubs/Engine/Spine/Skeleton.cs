// Stand-in for the Spine runtime's Skeleton (outside code): bones made from the data (grown as the placeholder data
// make bones on demand), flip flags, tint and a clock.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Bones = new List<Bone>();
            SyncBones();
            UpdateWorldTransform();
        }

        public SkeletonData Data { get; private set; }
        public List<Bone> Bones { get; private set; }
        public bool FlipX { get; set; }
        public float Time { get; set; }

        /// <summary>
        /// An unknown non-empty name adds a bone here, and null or empty gives -1. The runtime's
        /// Skeleton gives -1 for an unknown name and throws on null.
        /// </summary>
        public int FindBoneIndex(string boneName)
        {
            int index = Data.FindBoneIndex(boneName);
            SyncBones();
            return index;
        }

        public Bone FindBone(string boneName)
        {
            int index = FindBoneIndex(boneName);
            return index < 0 ? null : Bones[index];
        }

        public void UpdateWorldTransform()
        {
            foreach (Bone bone in Bones)
            {
                bone.UpdateWorldTransform(FlipX, false);
            }
        }

        public void Update(float delta)
        {
            Time += delta;
        }

        void SyncBones()
        {
            for (int i = Bones.Count; i < Data.Bones.Count; i++)
            {
                BoneData boneData = Data.Bones[i];
                Bone parent = boneData.Parent == null ? null : Bones[Data.Bones.IndexOf(boneData.Parent)];
                Bone bone = new Bone(boneData, parent);
                bone.UpdateWorldTransform(FlipX, false);
                Bones.Add(bone);
            }
        }
    }
}
