// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines, Invoke/InvokeRepeating/CancelInvoke; lifecycle methods are found by reflection (see Engine).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal Action m_Update, m_LateUpdate, m_FixedUpdate;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        // Calls the named method (any access, no parameter) and runs the IEnumerator it returns.
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e;
            try { e = (IEnumerator)m.Invoke(this, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, this); return null; }
            return Engine.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_Routine == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_Method == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
    }

    public class ScriptableObject : Object
    {
        // Awake and OnEnable run at once, as in the engine.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Cloner.NewInstance(typeof(T));
            Engine.CallByName(so, "Awake");
            Engine.CallByName(so, "OnEnable");
            return so;
        }
    }
}
