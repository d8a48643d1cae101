// Stand-in for the Spine runtime's Bone (outside code): a local pose and the world transform UpdateWorldTransform
// computes from it. The world fields are lower case and public, as the game reads them.
using System;

namespace Spine
{
    public class Bone
    {
        public float worldX, worldY, worldRotation;
        /// <summary>
        /// The world matrix is private here and no world scale is kept, while the runtime's Bone
        /// exposes M00 to M11 and WorldScaleX and WorldScaleY.
        /// </summary>
        float m00, m01, m10, m11;

        public Bone(BoneData data, Bone parent)
        {
            Data = data;
            Parent = parent;
            SetToSetupPose();
        }

        public BoneData Data { get; private set; }
        public Bone Parent { get; private set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }

        public void SetToSetupPose()
        {
            X = Data.X;
            Y = Data.Y;
            Rotation = Data.Rotation;
            ScaleX = Data.ScaleX;
            ScaleY = Data.ScaleY;
        }

        public void UpdateWorldTransform(bool flipX, bool flipY)
        {
            float radians = Rotation * (float)Math.PI / 180f;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float a = cos * ScaleX, b = -sin * ScaleY, c = sin * ScaleX, d = cos * ScaleY;
            if (Parent == null)
            {
                worldX = flipX ? -X : X;
                worldY = flipY ? -Y : Y;
                worldRotation = Rotation;
                m00 = flipX ? -a : a;
                m01 = flipX ? -b : b;
                m10 = flipY ? -c : c;
                m11 = flipY ? -d : d;
            }
            else
            {
                worldX = Parent.m00 * X + Parent.m01 * Y + Parent.worldX;
                worldY = Parent.m10 * X + Parent.m11 * Y + Parent.worldY;
                worldRotation = Parent.worldRotation + Rotation;
                m00 = Parent.m00 * a + Parent.m01 * c;
                m01 = Parent.m00 * b + Parent.m01 * d;
                m10 = Parent.m10 * a + Parent.m11 * c;
                m11 = Parent.m10 * b + Parent.m11 * d;
            }
        }
    }
}
