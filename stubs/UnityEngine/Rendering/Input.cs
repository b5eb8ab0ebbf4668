// Stand-in for Unity's legacy Input and KeyCode: key and mouse state come from what the host or a test sets.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Backslash = 92,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        // Presses or releases a key; GetKeyDown/GetKeyUp answer true until the end of the next frame.
        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook()
        {
            Engine.EndOfFrame += () => { down.Clear(); up.Clear(); };
            Engine.Resetting += () =>
            {
                held.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero;
                Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
                Screen.Reset();
            };
        }
#pragma warning restore CA2255
    }
}
