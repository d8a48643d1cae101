// Stand-in for the Unity engine's Renderer (outside code): a data holder; nothing is drawn. It keeps the enabled
// flag, the material (reading `material` gives this renderer its own copy of the shared one, as Unity does) and
// the sorting values; bounds are the world box of what the renderer shows; isVisible means enabled on an active
// object (no camera culling).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly List<string> s_SortingLayers = new List<string> { "Default" };

        bool m_Enabled = true;
        Material m_Material;
        [NonSerialized] bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public int sortingOrder { get; set; }

        public int sortingLayerID { get; set; }

        // Names get ids in the order they are first used ("Default" is 0).
        public string sortingLayerName
        {
            get { return sortingLayerID >= 0 && sortingLayerID < s_SortingLayers.Count ? s_SortingLayers[sortingLayerID] : ""; }
            set
            {
                string layer = value ?? "";
                if (!s_SortingLayers.Contains(layer))
                {
                    s_SortingLayers.Add(layer);
                }
                sortingLayerID = s_SortingLayers.IndexOf(layer);
            }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_Instanced = false;
            }
        }

        // The first read copies the shared material (or makes a new one if there is none).
        public Material material
        {
            get
            {
                if (!m_Instanced || m_Material == null)
                {
                    Material copy = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
                    copy.name = (m_Material != null ? m_Material.name : "Default-Material") + " (Instance)";
                    m_Material = copy;
                    m_Instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Instanced = true;
            }
        }

        // The world box of a box given in this object's local space.
        internal Bounds LocalToWorldBounds(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            }
            return b;
        }
    }
}
