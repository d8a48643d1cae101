// Stand-in for the Unity engine's Material (outside code): a shader and the named colours set on it; nothing is
// drawn. A write replaces the table, so a copy made by Instantiate never shares later changes. `color` is "_Color",
// as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // Unity answers a property the shader lacks with zero values; so does a property never set here.
        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            m_Colors = new Dictionary<string, Color>(m_Colors) { [propertyName] = color };
        }
    }
}
