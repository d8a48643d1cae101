// Stand-in for the Unity engine's Collision2D (outside code): what OnCollisionEnter2D/Stay2D/Exit2D receive: the
// object of the other collider of the contact.
namespace UnityEngine
{
    public class Collision2D
    {
        internal Collider2D m_Collider;

        public GameObject gameObject
        {
            get { return ReferenceEquals(m_Collider, null) ? null : m_Collider.m_GameObject; }
        }
    }
}
