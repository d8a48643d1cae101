// Stand-in for the Unity engine's SphereCollider (outside code): a sphere around its center; like Unity, its radius
// grows with the largest of the Transform's scales.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape3D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return Shape3D.Sphere(this, transform.TransformPoint(m_Center), Math.Abs(m_Radius) * scale);
        }
    }
}
