// Stand-in for the Unity engine's EdgeCollider2D (outside code): an open chain of edges through points given in
// the Transform's local space. An edge chain has no inside.
namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set
            {
                if (value == null || value.Length < 2)
                {
                    Debug.LogWarning("EdgeCollider2D needs at least two points.");
                    return;
                }
                m_Points = (Vector2[])value.Clone();
                ShapeChanged();
            }
        }

        internal override Shape2D BuildWorldShape()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            var world = new Vector2[m_Points.Length];
            for (int i = 0; i < world.Length; i++)
            {
                world[i] = ToWorld(m, m_Points[i] + offset);
            }
            return Shape2D.Chain(world);
        }
    }
}
