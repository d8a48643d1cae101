// Stand-in for the Unity engine's SphereCollider (outside code): a sphere centred on its object; like Unity, its
// radius grows with the largest of the Transform's scales.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape3D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return Shape3D.Sphere(transform.TransformPoint(Vector3.zero), Math.Abs(m_Radius) * scale);
        }
    }
}
