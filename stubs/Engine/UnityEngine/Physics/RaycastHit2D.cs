// Stand-in for the Unity engine's RaycastHit2D (outside code): the result of a Physics2D cast; true when it hit a
// collider.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Vector2 m_Centroid;
        internal Vector2 m_Point;
        internal Vector2 m_Normal;
        internal float m_Distance;
        internal Collider2D m_Collider;

        public Vector2 centroid
        {
            get { return m_Centroid; }
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        public Vector2 normal
        {
            get { return m_Normal; }
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }
}
