// Stand-in for Unity's UnityEngine.Object: name, instance id, null-check of destroyed objects, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceId;
        internal string m_Name = "";
        internal bool m_Destroyed, m_DestroyPending;

        public Object() { m_InstanceId = ++s_NextId; }
        internal void EnsureId() { if (m_InstanceId == 0) m_InstanceId = ++s_NextId; }

        public string name
        {
            get => this is Component c && c.m_GO != null ? c.m_GO.m_Name : m_Name;
            set { if (this is Component c && c.m_GO != null) c.m_GO.m_Name = value; else m_Name = value; }
        }
        public int GetInstanceID() => m_InstanceId;

        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y) { bool a = IsNull(x), b = IsNull(y); return a || b ? a && b : ReferenceEquals(x, y); }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => m_Destroyed ? "null" : (name ?? "") + " (" + GetType().FullName + ")";

        // Copies the object (a GameObject with its children and components); the copy of a live object goes into the active scene or under parent.
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

        // Takes effect at the end of the frame: until then the object still compares unequal to null.
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GO;
            if (IsNull(go)) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            SceneManagement.SceneManager.MoveRoot(go, SceneManagement.SceneManager.DontDestroyScene);
        }

        // All live objects of type T in scenes (components on any GameObject, active or not); prefabs and destroyed ones excluded.
        internal static List<T> FindAll<T>()
        {
            var res = new List<T>();
            foreach (var s in SceneManagement.SceneManager.AllScenes())
                foreach (var root in s.roots.ToArray())
                    Collect(root, res);
            return res;
        }
        static void Collect<T>(GameObject go, List<T> res)
        {
            if (go.m_Destroyed || go.m_DestroyPending) return;
            if (go is T g) res.Add(g);
            foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed && !c.m_DestroyPending) res.Add(t);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GO, res);
        }
    }
}
