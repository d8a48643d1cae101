// Stand-in for the Unity engine's SystemInfo (outside code): plain values of a desktop Linux PC. The player and
// the tests may set them (Unity's are read-only) to play another device.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";

        public static string operatingSystem { get; set; } = "Linux";

        public static string processorType { get; set; } = "x86_64";

        public static int systemMemorySize { get; set; } = 8192;

        public static int graphicsMemorySize { get; set; } = 2048;

        public static string graphicsDeviceName { get; set; } = "Stand-in Graphics";

        public static string graphicsDeviceVendor { get; set; } = "Stand-in";

        public static int graphicsDeviceID { get; set; }

        public static int graphicsDeviceVendorID { get; set; }

        public static string graphicsDeviceVersion { get; set; } = "OpenGL 2.1";

        public static bool supportsLocationService { get; set; }
    }
}
