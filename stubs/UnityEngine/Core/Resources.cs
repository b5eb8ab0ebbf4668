// Stand-in for Unity's UnityEngine.Resources: answers Load with the assets the host or a test registered under a path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void Register(string path, Object asset) => s_Assets[Norm(path)] = asset;
        internal static void Reset() => s_Assets.Clear();

        // A prefab answers a component type with its component, as in the engine.
        static Object Load(string path, Type t)
        {
            if (!s_Assets.TryGetValue(Norm(path), out var o) || o == null) return null;
            if (t.IsInstanceOfType(o)) return o;
            return o is GameObject go && typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : null;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation { m_Poll = () => true };
            Engine.AddOperation(op);
            return op;
        }
    }
}
