// Stand-in for the Unity engine's Mesh (outside code): keeps its vertex data and triangles (nothing is drawn).
// Like Unity, the array properties hand out and take copies. RecalculateBounds is real.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            m_Vertices = source.m_Vertices;
            m_Uv = source.m_Uv;
            m_Colors = source.m_Colors;
            m_Triangles = source.m_Triangles;
            m_BoneWeights = source.m_BoneWeights;
            m_Bindposes = source.m_Bindposes;
            bounds = source.bounds;
        }

        static T[] Copy<T>(T[] array)
        {
            return array == null ? new T[0] : (T[])array.Clone();
        }

        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set { m_Vertices = Copy(value); }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Vector2[] uv
        {
            get { return Copy(m_Uv); }
            // Any length is kept here, while Unity logs an error when the uv array's length
            // differs from vertexCount.
            set { m_Uv = Copy(value); }
        }

        public Color[] colors
        {
            get { return Copy(m_Colors); }
            set { m_Colors = Copy(value); }
        }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        public int[] triangles
        {
            get { return Copy(m_Triangles); }
            // Bounds stay as they were here, while Unity recalculates them whenever triangles are
            // assigned; nor is there Unity's check, which logs an error for an index at or past
            // vertexCount.
            set { m_Triangles = Copy(value); }
        }

        public BoneWeight[] boneWeights
        {
            get { return Copy(m_BoneWeights); }
            set { m_BoneWeights = Copy(value); }
        }

        public Matrix4x4[] bindposes
        {
            get { return Copy(m_Bindposes); }
            set { m_Bindposes = Copy(value); }
        }

        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_BoneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // No normals are kept, so there is nothing to compute.
        public void RecalculateNormals()
        {
        }
    }
}
