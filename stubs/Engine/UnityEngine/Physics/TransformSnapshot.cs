// Part of the stand-in for the Unity engine's physics (outside code): the local placement of a Transform and its
// parents, so that a 2D collider's world shape is rebuilt only when one of them moved; and a quick active check.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class TransformSnapshot
    {
        struct Entry
        {
            public Transform transform;
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
        }

        readonly List<Entry> m_Entries = new List<Entry>();

        public void Take(Transform t)
        {
            m_Entries.Clear();
            for (; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                m_Entries.Add(new Entry { transform = t, position = t.localPosition, rotation = t.localRotation, scale = t.localScale });
            }
        }

        public bool Matches(Transform t)
        {
            int i = 0;
            for (; !ReferenceEquals(t, null); t = t.m_Parent, i++)
            {
                if (i >= m_Entries.Count)
                {
                    return false;
                }
                Entry e = m_Entries[i];
                if (!ReferenceEquals(e.transform, t) || !Same(e.position, t.localPosition) || !Same(e.scale, t.localScale))
                {
                    return false;
                }
                Quaternion r = t.localRotation;
                if (e.rotation.x != r.x || e.rotation.y != r.y || e.rotation.z != r.z || e.rotation.w != r.w)
                {
                    return false;
                }
            }
            return i == m_Entries.Count;
        }

        static bool Same(Vector3 a, Vector3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        // The object and all its parents are active (the object's own activeInHierarchy, without Object's null
        // checks, as the queries ask it of every collider).
        public static bool ActiveInHierarchy(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset)
            {
                return false;
            }
            for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (!t.m_GameObject.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
