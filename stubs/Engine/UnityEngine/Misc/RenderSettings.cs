// Stand-in for the Unity engine's RenderSettings (outside code): keeps the scene's ambient light; nothing is lit.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
