// Stand-in for the Unity engine's BoxCollider2D (outside code): a box of the given size around the offset, turned
// and scaled with its Transform.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set
            {
                m_Size = value;
                ShapeChanged();
            }
        }

        internal override Shape2D BuildWorldShape()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector2 h = m_Size * 0.5f;
            Vector2 c = offset;
            return Shape2D.Polygon(new[]
            {
                ToWorld(m, c + new Vector2(-h.x, -h.y)),
                ToWorld(m, c + new Vector2(h.x, -h.y)),
                ToWorld(m, c + new Vector2(h.x, h.y)),
                ToWorld(m, c + new Vector2(-h.x, h.y))
            });
        }
    }
}
