// Stand-in for the Unity engine's Shader (outside code): only the type; nothing is drawn, and the game's materials
// are made without one.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
    }
}
