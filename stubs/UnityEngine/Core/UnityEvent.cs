// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Runtime listeners are not serialized: a copied event starts with none, as in the engine.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_Listeners;
        internal List<Delegate> Listeners => m_Listeners ??= new List<Delegate>();
        /// <summary>
        /// Only the last matching registration is removed here, while Unity's RemoveListener drops
        /// every matching one.
        /// </summary>
        internal void Remove(Delegate d) { int i = Listeners.LastIndexOf(d); if (i >= 0) Listeners.RemoveAt(i); }
        public void RemoveAllListeners() => Listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners.ToArray()) a(arg0); }
    }
}
