// Stand-in for Unity's SystemInfo: fixed values of a plain mid-range device.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int graphicsPixelFillrate { get { return 2000; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int maxTextureSize { get { return 4096; } }
        public static int processorCount { get { return 4; } }
        public static string processorType { get { return "ARMv7"; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsShadows { get { return true; } }
        public static int supportsStencil { get { return 8; } }
        public static bool supportsVertexPrograms { get { return true; } }
        public static int systemMemorySize { get { return 1024; } }
    }
}
