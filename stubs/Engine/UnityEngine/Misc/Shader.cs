// Stand-in for the Unity engine's Shader (outside code): only a name; Find answers every name with the same
// shader object for that name (nothing is drawn, so no shader is ever missing).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }
}
