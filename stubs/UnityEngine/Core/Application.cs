// Stand-in for Unity's UnityEngine.Application and RuntimePlatform: paths, version, platform, OpenURL (recorded only), Quit (ends the host loop).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32
    }

    public static class Application
    {
        internal static bool QuitRequested;
        internal static string LastOpenedUrl;
        internal static string Version = "1.0";
        internal static bool Focused = true;

        // Env PERSISTENT_DATA_PATH, else "PersistentData" under the working folder; created on use.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Environment.CurrentDirectory, "PersistentData") : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath => Path.Combine(Environment.CurrentDirectory, "Data");
        public static string version => Version;
        public static bool isEditor => false;
        public static bool isFocused => Focused;
        /// <summary>
        /// This is always false here; in a Unity player it is true unless the build was altered
        /// after it was made.
        /// </summary>
        public static bool genuine => false;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static void OpenURL(string url) { LastOpenedUrl = url; }
        public static void Quit() { QuitRequested = true; }

        internal static void ResetState() { QuitRequested = false; LastOpenedUrl = null; targetFrameRate = -1; Focused = true; }
    }
}
