// Stand-in for Unity's coroutine yield types: WaitForSeconds(Realtime), WaitUntil/While, WaitForEndOfFrame/FixedUpdate, Coroutine, AsyncOperation, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Wait, m_Frame, m_FixedStep;
        internal double m_Until;
        internal object m_WaitObj;
        internal Coroutine() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    // Counts unscaled (stepped) time; reusable like the engine's: the wait restarts once it has ended.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_End = -1;
        readonly float m_Wait;
        public WaitForSecondsRealtime(float time) { m_Wait = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0) m_End = Time.s_UnscaledTime + m_Wait;
                if (Time.s_UnscaledTime + Engine.TimeEpsilon < m_End) return true;
                m_End = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal int m_StartFrame;
        internal Func<bool> m_Poll;   // the engine calls it at the end of each later frame; true = the operation has finished
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;
        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            var c = m_Completed; m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
