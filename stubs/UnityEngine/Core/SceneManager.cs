// Stand-in for Unity's UnityEngine.SceneManagement: named scenes (empty when loaded), the active scene, async load/unload, sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal int handle, buildIndex;
        internal string name;
        internal bool loaded = true;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneData Data => SceneManager.Find(m_Handle);
        public string name => Data?.name;
        /// <summary>
        /// The path is built from the name under a fixed folder here, while Unity returns the real
        /// path of the loaded scene asset.
        /// </summary>
        public string path => Data == null ? "" : "Assets/Scenes/" + Data.name + ".unity";
        public bool IsValid() => Data != null;
        public bool isLoaded => Data?.loaded ?? false;
        public int buildIndex => Data?.buildIndex ?? -1;
        /// <summary>
        /// An invalid scene gives an empty array here, while Unity throws an ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Data?.roots.FindAll(g => !g.m_Destroyed).ToArray() ?? new GameObject[0];
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly Dictionary<int, SceneData> s_All = new Dictionary<int, SceneData>();
        static SceneData s_Active, s_DontDestroy;
        static int s_NextHandle;
        // Scene names in "build settings" order: a name gets the next index the first time it is loaded.
        static readonly List<string> s_BuildScenes = new List<string>();
        // The scene that objects go into before any scene has been loaded.
        internal const string DefaultSceneName = "Untitled";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData Find(int handle) => handle != 0 && s_All.TryGetValue(handle, out var d) && d.loaded ? d : null;
        static SceneData Make(string name, bool ddol = false)
        {
            int bi = -1;
            // Any name can be loaded here and gets the next build index the first time it is seen,
            // while Unity logs an error for a scene that is not in Build Settings.
            if (!ddol) { bi = s_BuildScenes.IndexOf(name); if (bi < 0) { s_BuildScenes.Add(name); bi = s_BuildScenes.Count - 1; } }
            var d = new SceneData { handle = ++s_NextHandle, name = name, buildIndex = bi };
            s_All[d.handle] = d;
            return d;
        }
        internal static SceneData ActiveData
        {
            get
            {
                if (s_Active == null || !s_Active.loaded)
                {
                    s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
                    if (s_Active == null) { s_Active = Make(DefaultSceneName); s_Scenes.Add(s_Active); }
                }
                return s_Active;
            }
        }
        internal static SceneData DontDestroyScene => s_DontDestroy ??= Make("DontDestroyOnLoad", true);
        // Loaded scenes plus the DontDestroyOnLoad scene.
        internal static List<SceneData> AllScenes() { var l = new List<SceneData>(s_Scenes); if (s_DontDestroy != null) l.Add(s_DontDestroy); return l; }

        internal static void MoveRoot(GameObject go, SceneData to)
        {
            if (go.m_Transform.m_Parent != null || go.m_Scene == to) return;
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = to;
            to.roots.Add(go);
        }

        internal static void ResetAll() { s_Scenes.Clear(); s_All.Clear(); s_Active = null; s_DontDestroy = null; s_BuildScenes.Clear(); }

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].handle);
        public static Scene GetActiveScene() => new Scene(ActiveData.handle);
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.Find(s => s.name == name)?.handle ?? 0);
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || d == s_DontDestroy) return false;
            s_Active = d;
            return true;
        }

        // Single unloads every loaded scene (their objects are destroyed at the end of the frame); the new scene is empty.
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, mode, false);

        // An async Single load completes on the engine's own step: the old scenes' objects are gone before the new scene's wake.
        static void Load(string sceneName, LoadSceneMode mode, bool destroyNow)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.ToArray())
                {
                    if (destroyNow) foreach (var go in s.roots.ToArray()) Engine.DestroyNow(go);
                    Unload(s);
                }
            // The scene is made and sceneLoaded is raised inside the call, so LoadScene takes
            // effect at once here, while Unity finishes LoadScene on the next frame.
            var d = Make(sceneName);
            s_Scenes.Add(d);
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Active.loaded) s_Active = d;
            sceneLoaded?.Invoke(new Scene(d.handle), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.m_Poll = () => { Load(sceneName, mode, true); return true; };
            Engine.AddOperation(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// This stub unloads the scene at once, even when it is the last loaded scene, while Unity
        /// refuses to unload the last one.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            if (d == null || d == s_DontDestroy) return null;
            Unload(d);
            if (s_Active == d) s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
            var op = new AsyncOperation { m_Poll = () => true };
            Engine.AddOperation(op);
            return op;
        }

        static void Unload(SceneData d)
        {
            foreach (var go in d.roots.ToArray()) Object.Destroy(go);
            s_Scenes.Remove(d);
            d.loaded = false;
        }
    }
}
