// Stand-in for the Unity engine's CircleCollider2D (outside code): a circle around the offset; like Unity, its
// radius grows with the larger of the Transform's x and y scales.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set
            {
                m_Radius = value;
                ShapeChanged();
            }
        }

        internal override Shape2D BuildWorldShape()
        {
            return Shape2D.Circle(ToWorld(transform.localToWorldMatrix, offset), m_Radius * WorldScale());
        }
    }
}
