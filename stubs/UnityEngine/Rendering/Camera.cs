// Stand-in for Unity's Camera (orthographic screen/world math), Screen, Resolution, Display, QualitySettings, SystemInfo, Cursor, SplashScreen, PixelPerfectCamera, VideoPlayer.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect => Screen.width / (float)Screen.height;

        // The first enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var c in FindAll<Camera>())
                    if (c.isActiveAndEnabled) { if (c.CompareTag("MainCamera")) return c; any ??= c; }
                return any;
            }
        }

        /// <summary>
        /// Every camera is treated as orthographic, and the view ignores the camera's rotation and
        /// viewport rect, while Unity projects through the full camera transform and projection.
        /// </summary>
        internal Rect ViewRect()
        {
            Vector3 p = transform.position; float h = orthographicSize, w = h * aspect;
            return new Rect(p.x - w, p.y - h, 2f * w, 2f * h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Rect r = ViewRect();
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, transform.position.z + position.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Rect r = ViewRect();
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z - transform.position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get; internal set; }
        public static Resolution[] resolutions { get; internal set; }
        /// <summary>
        /// The new size takes effect at once here; Unity applies a resolution change only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }

        static Screen() => Reset();
        internal static void Reset()
        {
            width = 1920; height = 1080; fullScreen = true;
            currentResolution = new Resolution { width = 1920, height = 1080 };
            resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
        }
    }

    public class Display
    {
        Display() { }
        public static Display main { get; } = new Display();
        public int systemWidth => Screen.currentResolution.width;
        public int systemHeight => Screen.currentResolution.height;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        /// <summary>
        /// These are fixed values, while Unity reports the actual graphics device name and its
        /// memory size.
        /// </summary>
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static string processorType => RuntimeInformation.ProcessArchitecture + " x" + Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        // No splash is shown, so it has always finished.
        public static bool isFinished { get; internal set; } = true;
    }
}

namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : MonoBehaviour { }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour { }
}
