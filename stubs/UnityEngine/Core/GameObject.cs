// Stand-in for Unity's UnityEngine.GameObject: components, active state, tag, layer, scene membership; prefabs live in no scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_Dying;
        internal SceneData m_Scene;
        string m_Tag = "Untagged";

        // A new object goes into the active scene.
        public GameObject(string name) : this(name, SceneManager.ActiveData, false) { }
        internal GameObject(string name, SceneData scene, bool rect)
        {
            m_Name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GO = this;
            m_Components.Add(m_Transform);
            m_Scene = scene;
            scene?.roots.Add(this);
        }

        // A GameObject that lives in no scene and gets no lifecycle calls until instantiated.
        internal static GameObject CreatePrefab(string name) => new GameObject(name, null, false);

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag, and CompareTag only compares strings. Unity
        /// reports an error for a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// This stub stores any int as the layer. Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GO.activeInHierarchy);
        public bool isStatic { get; set; }
        internal SceneData SceneOf { get { var t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GO.m_Scene; } }
        internal bool IsLive => !m_Destroyed && SceneOf != null && activeInHierarchy;
        public Scene scene => new Scene(SceneOf?.handle ?? 0);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return MakeRect();
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) { Debug.LogError("AddComponent: cannot add " + componentType); return null; }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            var c = (Component)Cloner.NewInstance(componentType);
            c.m_GO = this;
            m_Components.Add(c);
            Engine.RefreshComponent(c);
            return c;
        }
        RectTransform MakeRect()
        {
            if (m_Transform is RectTransform r) return r;
            var old = m_Transform;
            var rt = new RectTransform { m_GO = this, m_Parent = old.m_Parent, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            rt.localPosition = old.m_LocalPosition;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var t = GetComponent<T>();
            if (t != null) return t;
            foreach (var ch in m_Transform.m_Children) { var r = ch.m_GO.GetComponentInChildren<T>(includeInactive); if (r != null) return r; }
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); InChildren(includeInactive, l); return l.ToArray(); }
        void InChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) results.Add(t);
            foreach (var ch in m_Transform.m_Children) ch.m_GO.InChildren(includeInactive, results);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GO.activeInHierarchy) { var r = t.m_GO.GetComponent<T>(); if (r != null) return r; }
            return default;
        }

        // Invokes the named method (any access, 0 or 1 parameter) on every MonoBehaviour of this object, as the engine sends messages.
        internal void SendMessageInternal(string method, object arg)
        {
            foreach (var c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                var m = Engine.FindMessage(mb.GetType(), method, arg);
                if (m == null) continue;
                Engine.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }
    }
}
