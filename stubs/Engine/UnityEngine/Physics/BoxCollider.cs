// Stand-in for the Unity engine's BoxCollider (outside code): a box of the given size centred on its object, turned
// and scaled with its Transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape3D WorldShape()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            return Shape3D.Box(m.MultiplyPoint3x4(Vector3.zero),
                m.MultiplyVector(new Vector3(m_Size.x * 0.5f, 0f, 0f)),
                m.MultiplyVector(new Vector3(0f, m_Size.y * 0.5f, 0f)),
                m.MultiplyVector(new Vector3(0f, 0f, m_Size.z * 0.5f)));
        }
    }
}
