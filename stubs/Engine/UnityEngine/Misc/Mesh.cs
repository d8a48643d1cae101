// Stand-in for the Unity engine's Mesh (outside code): keeps its vertex data and triangles (nothing is drawn).
// Like Unity, the array properties hand out and take copies. RecalculateBounds and RecalculateNormals are real.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector2[] m_Uv2 = new Vector2[0];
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
            m_Normals = source.m_Normals;
            m_Uv = source.m_Uv;
            m_Uv2 = source.m_Uv2;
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

        public Vector3[] normals
        {
            get { return Copy(m_Normals); }
            set { m_Normals = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(m_Uv); }
            set { m_Uv = Copy(value); }
        }

        public Vector2[] uv2
        {
            get { return Copy(m_Uv2); }
            set { m_Uv2 = Copy(value); }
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
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_BoneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        public void MarkDynamic()
        {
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

        // Each vertex gets the normalised sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= normals.Length || b >= normals.Length || c >= normals.Length)
                {
                    continue;
                }
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
            m_Normals = normals;
        }
    }
}
