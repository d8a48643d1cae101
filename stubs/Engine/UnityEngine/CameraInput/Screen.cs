// Stand-in for the Unity engine's Screen, Resolution and SleepTimeout (outside code): plain values, 1280x720 at
// 96 dpi unless the player or a test sets the resolution (SetResolution takes effect at once).
namespace UnityEngine
{
    /// <summary>
    /// Width and height live in two static fields that SetResolution overwrites and Reset restores;
    /// Camera reads them to turn its viewport rect into pixels.
    /// </summary>
    public static class Screen
    {
        const int DefaultWidth = 1280;
        const int DefaultHeight = 720;
        const float DefaultDpi = 96f;

        static int s_Width = DefaultWidth;
        static int s_Height = DefaultHeight;

        static readonly Resolution[] s_Resolutions =
        {
            new Resolution(800, 600, 60),
            new Resolution(1024, 768, 60),
            new Resolution(1280, 720, 60),
            new Resolution(1366, 768, 60),
            new Resolution(1600, 900, 60),
            new Resolution(1920, 1080, 60)
        };

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static float dpi
        {
            get { return DefaultDpi; }
        }

        // The modes of the display, lowest first.
        public static Resolution[] resolutions
        {
            get { return (Resolution[])s_Resolutions.Clone(); }
        }

        public static bool fullScreen { get; set; }

        public static bool showCursor { get; set; } = true;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        /// <summary>
        /// preferredRefreshRate is ignored in this stub, while Unity uses it to pick the display's
        /// refresh rate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            s_Width = DefaultWidth;
            s_Height = DefaultHeight;
            fullScreen = false;
            showCursor = true;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public struct Resolution
    {
        public Resolution(int width, int height, int refreshRate)
        {
            this.width = width;
            this.height = height;
            this.refreshRate = refreshRate;
        }

        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
