// Stand-in for the Unity engine's LightmapSettings and LightmapData (outside code), pre-5.6 names: keeps the
// lightmaps the scene uses; nothing is lit.
namespace UnityEngine
{
    public static class LightmapSettings
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_Lightmaps.Clone(); }
            set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }

        public Texture2D lightmapNear { get; set; }
    }
}
