// Stand-in for the Unity engine's LineRenderer (outside code), Unity 4 API: keeps its points; widths and colours are
// taken, and nothing is drawn. Its bounds are the box of its points.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Bounds box only the points, mapped to world space unless useWorldSpace; points (0,0,0) and
    /// (2,0,0) give size (2,0,0), where Unity also adds the line's width.
    /// </summary>
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return m_Positions.Length; }
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetWidth(float start, float end)
        {
        }

        public void SetColors(Color start, Color end)
        {
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Length == 0)
                {
                    return base.bounds;
                }
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (Vector3 p in m_Positions)
                {
                    b.Encapsulate(p);
                }
                return useWorldSpace ? b : LocalToWorldBounds(b);
            }
        }
    }
}
