// Stand-in for Unity's Screen: a fixed-size screen (1024x768 until SetResolution changes it) and the sleep setting.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; } = true;

        /// <summary>Seconds of no input before the device dims; SleepTimeout.NeverSleep or SystemSetting.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) Screen.width = width;
            if (height > 0) Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}
