// Stand-in for Unity's UnityEngine.Component and Behaviour: attachment to a GameObject, component queries, enabled state, engine hooks.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GO;
        internal bool m_Awoken, m_EnabledState, m_Started;

        public GameObject gameObject => m_GO;
        public Transform transform => m_GO?.m_Transform;
        public bool CompareTag(string tag) => m_GO.CompareTag(tag);
        public Component GetComponent(Type type) => m_GO.GetComponent(type);
        public T GetComponent<T>() => m_GO.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GO.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GO.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GO.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GO.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GO.GetComponentInParent<T>(includeInactive);

        // Whether the engine counts this component as enabled (Behaviour: its enabled flag).
        internal virtual bool EngineEnabled => true;
        // Hooks for built-in stand-in components: called when the component becomes enabled on a live object, stops being so, is destroyed.
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
        internal virtual void OnEngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (m_GO != null) Engine.RefreshComponent(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GO != null && m_GO.IsLive;
        internal override bool EngineEnabled => m_Enabled;
    }
}
