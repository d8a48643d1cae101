// Stand-in for the Unity engine's MeshFilter (outside code): holds the mesh a MeshRenderer shows. As in Unity,
// reading `mesh` gives this filter its own copy of the shared mesh (a new empty mesh if there is none).
using System;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Instanced = true;
                }
                else if (!m_Instanced)
                {
                    m_Mesh = new Mesh(m_Mesh);
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_Instanced = true;
            }
        }
    }
}
