// Stand-in for Unity's SystemInfo: the values of a plain mid-range device, any of which the environment variable
// GAME_DEVICE gives otherwise, as "name=value" pairs split by ';' (e.g. "systemMemorySize=512;graphicsDeviceName=Mali-400 MP").
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return Text("Stand-in Device"); } }
        public static string deviceName { get { return Text("stand-in"); } }
        public static int graphicsDeviceID { get { return Number(0); } }
        public static string graphicsDeviceName { get { return Text("Stand-in GPU"); } }
        public static string graphicsDeviceVendor { get { return Text("Stand-in"); } }
        public static int graphicsDeviceVendorID { get { return Number(0); } }
        public static string graphicsDeviceVersion { get { return Text("OpenGL ES 2.0"); } }
        public static int graphicsMemorySize { get { return Number(512); } }
        public static int graphicsPixelFillrate { get { return Number(2000); } }
        public static int graphicsShaderLevel { get { return Number(30); } }
        public static int maxTextureSize { get { return Number(4096); } }
        public static int processorCount { get { return Number(4); } }
        public static string processorType { get { return Text("ARMv7"); } }
        public static int supportedRenderTargetCount { get { return Number(1); } }
        public static bool supportsAccelerometer { get { return Flag(true); } }
        public static bool supportsComputeShaders { get { return Flag(false); } }
        public static bool supportsGyroscope { get { return Flag(false); } }
        public static bool supportsInstancing { get { return Flag(false); } }
        public static bool supportsRenderTextures { get { return Flag(true); } }
        public static bool supportsShadows { get { return Flag(true); } }
        public static int supportsStencil { get { return Number(8); } }
        public static bool supportsVertexPrograms { get { return Flag(true); } }
        public static int systemMemorySize { get { return Number(1024); } }

        /// <summary>The device's value of that name in GAME_DEVICE, else the stand-in's.</summary>
        static string Text(string standard, [CallerMemberName] string name = null)
        {
            string device = Environment.GetEnvironmentVariable("GAME_DEVICE");
            if (string.IsNullOrEmpty(device)) return standard;
            foreach (string pair in device.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Trim() == name) return pair.Substring(eq + 1).Trim();
            }
            return standard;
        }

        /// <summary>
        /// A GAME_DEVICE value that is not a whole number makes int.Parse throw FormatException
        /// from the property, which Unity's SystemInfo does not do.
        /// </summary>
        static int Number(int standard, [CallerMemberName] string name = null)
        {
            return int.Parse(Text(standard.ToString(CultureInfo.InvariantCulture), name), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// bool.Parse accepts only "true" or "false" in any case, so any other GAME_DEVICE value
        /// makes the property throw.
        /// </summary>
        static bool Flag(bool standard, [CallerMemberName] string name = null)
        {
            return bool.Parse(Text(standard.ToString(), name));
        }
    }
}
