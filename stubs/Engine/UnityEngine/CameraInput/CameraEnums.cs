// Stand-in for the Unity engine's camera enums (outside code): TransparencySortMode, RenderingPath, with Unity's
// values.
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default = 0,
        Orthographic = 2
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2
    }
}
