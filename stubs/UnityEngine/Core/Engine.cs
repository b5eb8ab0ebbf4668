// Stand-in for the Unity engine's player loop (not a Unity type): frame stepping, lifecycle calls, coroutines, invokes, destruction, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static event Action FixedStepped, Updated, EndOfFrame, Resetting;
        internal const double TimeEpsilon = 1e-6;
        internal enum Stage { Idle, Start, Fixed, Update, Coroutines, Late, EndOfFrame, Cleanup }
        internal static Stage s_Stage;
        static int s_FixedSteps;
        static bool s_QuitSent;
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_Pending = new List<Object>();
        static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
        const int WaitNext = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitFixed = 3, WaitCoroutine = 4, WaitAsync = 5, Running = 6;

        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double due; public float rate; public bool dead; }

        // ---------- frame ----------
        internal static void Step(float deltaTime)
        {
            if (deltaTime < 0 || float.IsNaN(deltaTime)) deltaTime = 0;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = deltaTime;
            // Unlike Unity, which clamps deltaTime to Time.maximumDeltaTime, this stub applies no
            // cap. For example, starting from time 0 with a 0.25 fixed step, Step(1) gives
            // deltaTime 1 and runs four FixedUpdate passes in the loop below.
            Time.s_DeltaTime = deltaTime * Time.s_TimeScale;
            Time.s_UnscaledTime += deltaTime;
            Time.s_Time += Time.s_DeltaTime;
            try
            {
                RunStarts();
                s_Stage = Stage.Fixed;
                while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + TimeEpsilon)
                {
                    Time.s_FixedTime += Time.s_FixedDeltaTime;
                    Time.s_InFixed = true;
                    try
                    {
                        foreach (var mb in s_Behaviours.ToArray())
                            if (mb.m_FixedUpdate != null && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Run(mb.m_FixedUpdate, mb);
                        Raise(FixedStepped);
                        s_FixedSteps++;
                        Resume(Stage.Fixed);
                    }
                    finally { Time.s_InFixed = false; }
                }
                RunStarts();
                s_Stage = Stage.Update;
                foreach (var mb in s_Behaviours.ToArray())
                    if (mb.m_Update != null && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Run(mb.m_Update, mb);
                s_Stage = Stage.Coroutines;
                RunInvokes();
                Resume(Stage.Coroutines);
                Raise(Updated);
                s_Stage = Stage.Late;
                foreach (var mb in s_Behaviours.ToArray())
                    if (mb.m_LateUpdate != null && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Run(mb.m_LateUpdate, mb);
                s_Stage = Stage.EndOfFrame;
                Resume(Stage.EndOfFrame);
                Raise(EndOfFrame);
                s_Stage = Stage.Cleanup;
                if (Application.QuitRequested && !s_QuitSent)
                {
                    s_QuitSent = true;
                    foreach (var mb in s_Behaviours.ToArray())
                        if (!mb.m_Destroyed && mb.m_GO.IsLive) { var m = FindMethod(mb.GetType(), "OnApplicationQuit"); if (m != null) Call(mb, m, null); }
                }
                ProcessDestroys();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Coroutines.RemoveAll(c => c.m_Done);
                s_Invokes.RemoveAll(i => i.dead);
                foreach (var op in s_Ops.ToArray())
                {
                    bool done;
                    if (Time.s_FrameCount <= op.m_StartFrame) continue;
                    try { done = op.m_Poll == null || op.m_Poll(); } catch (Exception e) { Debug.LogException(e); done = true; }
                    if (done) { s_Ops.Remove(op); op.Complete(); }
                }
            }
            finally { s_Stage = Stage.Idle; }
        }

        // The operation is polled at the end of each frame after the current one until it reports finished.
        internal static void AddOperation(AsyncOperation op) { op.m_StartFrame = Time.s_FrameCount; if (!s_Ops.Contains(op)) s_Ops.Add(op); }

        static void Raise(Action ev)
        {
            if (ev == null) return;
            foreach (Action a in ev.GetInvocationList())
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
        static void Run(Action a, Object ctx) { try { a(); } catch (Exception e) { Debug.LogException(e, ctx); } }

        static void RunStarts()
        {
            var prev = s_Stage;
            s_Stage = Stage.Start;
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    CallByName(mb, "Start");
                }
            s_Stage = prev;
        }

        // ---------- reset ----------
        internal static void Reset()
        {
            s_Stage = Stage.Idle;
            foreach (var s in SceneManager.AllScenes())
                foreach (var root in s.roots.ToArray()) if (!root.m_Destroyed) DestroyNow(root);
            foreach (var o in s_Pending.ToArray()) DestroyNow(o);
            foreach (var s in SceneManager.AllScenes())
                foreach (var root in s.roots.ToArray()) MarkDestroyed(root);
            foreach (var c in s_Coroutines) c.m_Done = true;
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Pending.Clear(); s_Ops.Clear();
            s_FixedSteps = 0; s_QuitSent = false;
            SceneManager.ResetAll();
            Time.Reset();
            Random.InitState(0);
            Resources.Reset();
            PlayerPrefs.ResetCache();
            Application.ResetState();
            Raise(Resetting);
        }
        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (var ch in go.m_Transform.m_Children) MarkDestroyed(ch.m_GO);
            go.m_Destroyed = true;
        }

        // ---------- lifecycle ----------
        internal static List<GameObject> Subtree(GameObject go, List<GameObject> list = null)
        {
            list ??= new List<GameObject>();
            list.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Subtree(ch.m_GO, list);
            return list;
        }

        // Brings every component under go in line with its object's state: Awake when first live, OnEnable/OnDisable on changes.
        internal static void Refresh(GameObject go)
        {
            foreach (var g in Subtree(go))
                foreach (var c in g.m_Components.ToArray()) RefreshComponent(c);
        }

        internal static void RefreshComponent(Component c)
        {
            var g = c.m_GO;
            if (c.m_Destroyed || g == null || g.m_Dying) return;
            bool live = g.IsLive;
            if (live && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb)
                {
                    // Start, FixedUpdate, Update and LateUpdate run in the order behaviours were
                    // appended here as they woke. No script execution order is read, whereas Unity
                    // orders these calls by each script's execution order.
                    s_Behaviours.Add(mb);
                    mb.m_Update = MakeAction(mb, "Update");
                    mb.m_LateUpdate = MakeAction(mb, "LateUpdate");
                    mb.m_FixedUpdate = MakeAction(mb, "FixedUpdate");
                    CallByName(mb, "Awake");
                }
                if (c.m_Destroyed || g.m_Dying) return;
                live = g.IsLive;
            }
            bool want = live && c.EngineEnabled;
            if (want && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                try { c.OnEngineEnable(); } catch (Exception e) { Debug.LogException(e, c); }
                if (c is MonoBehaviour) CallByName(c, "OnEnable");
            }
            else if (!want && c.m_EnabledState)
            {
                c.m_EnabledState = false;
                DisableCalls(c);
            }
            if (!g.IsLive && c is MonoBehaviour m2) StopCoroutines(m2, null);
        }

        static void DisableCalls(Component c)
        {
            if (c is MonoBehaviour) CallByName(c, "OnDisable");
            try { c.OnEngineDisable(); } catch (Exception e) { Debug.LogException(e, c); }
        }
        // OnDestroy (if it ever woke) and the engine hook; the caller marks the component destroyed afterwards.
        static void DestroyCalls(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (c.m_Awoken) CallByName(c, "OnDestroy");
                StopCoroutines(mb, null);
                CancelInvokes(mb, null);
            }
            try { c.OnEngineDestroy(); } catch (Exception e) { Debug.LogException(e, c); }
        }

        // ---------- destruction ----------
        internal static void ScheduleDestroy(Object obj)
        {
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_Pending.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                if (s_Pending.Count == 0) return;
                var arr = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var o in arr) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t when t.m_GO != null && !t.m_GO.m_Destroyed && t.m_GO.m_Transform == t:
                    obj.m_DestroyPending = false;
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.m_GO != null && c.m_GO.m_Dying) return;
                    if (c.m_EnabledState) { c.m_EnabledState = false; DisableCalls(c); }
                    DestroyCalls(c);
                    c.m_Destroyed = true;
                    c.m_GO?.m_Components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) { CallByName(obj, "OnDisable"); CallByName(obj, "OnDestroy"); }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Dying) return;
            var list = Subtree(go);
            foreach (var g in list) g.m_Dying = true;
            foreach (var g in list)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_EnabledState) { c.m_EnabledState = false; DisableCalls(c); }
            foreach (var g in list)
                foreach (var c in g.m_Components.ToArray()) DestroyCalls(c);
            var tr = go.m_Transform;
            if (tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr);
            else go.m_Scene?.roots.Remove(go);
            foreach (var g in Subtree(go))
            {
                foreach (var c in g.m_Components)
                    if (!c.m_Destroyed) { if (c is MonoBehaviour mb) StopCoroutines(mb, null); c.m_Destroyed = true; }
                g.m_Dying = true;
                g.m_Destroyed = true;
            }
        }

        // ---------- reflection calls ----------
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Messages = new Dictionary<(Type, string, Type), MethodInfo>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static bool IsCoreBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && !IsCoreBase(t) && m == null; t = t.BaseType)
                m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = m;
        }

        // A method named name with no parameter, or one parameter that takes arg.
        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            var at = arg?.GetType();
            if (s_Messages.TryGetValue((type, name, at), out var m)) return m;
            MethodInfo zero = null;
            for (var t = type; t != null && !IsCoreBase(t) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(Declared))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0) zero ??= mi;
                    else if (ps.Length == 1 && (at == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(at))) { m = mi; break; }
                }
            return s_Messages[(type, name, at)] = m ?? zero;
        }

        static Action MakeAction(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), mb);
            return () => Call(mb, m, null);
        }

        internal static void CallByName(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m != null) Call(target, m, null);
        }

        internal static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target); }
            catch (Exception ex) { Debug.LogException(ex, target); }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_GO == null || !mb.m_GO.IsLive || mb.m_GO.m_Dying)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_Routine = routine, m_Method = method };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            if (s_Coroutines.Count == 0) return;
            foreach (var c in s_Coroutines)
                if (c.m_Owner == (object)mb && !c.m_Done && (match == null || match(c))) c.m_Done = true;
        }

        static void Resume(Stage stage)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                bool ready;
                switch (co.m_Wait)
                {
                    case WaitNext: ready = stage == Stage.Coroutines && Time.s_FrameCount > co.m_Frame; break;
                    case WaitSeconds: ready = stage == Stage.Coroutines && Time.s_FrameCount > co.m_Frame && Time.s_Time + TimeEpsilon >= co.m_Until; break;
                    case WaitEndOfFrame: ready = stage == Stage.EndOfFrame && Time.s_FrameCount >= co.m_Frame; break;
                    case WaitFixed: ready = stage == Stage.Fixed && s_FixedSteps > co.m_FixedStep; break;
                    case WaitCoroutine: ready = stage == Stage.Coroutines && ((Coroutine)co.m_WaitObj).m_Done; break;
                    case WaitAsync: ready = stage == Stage.Coroutines && Time.s_FrameCount > co.m_Frame && ((AsyncOperation)co.m_WaitObj).isDone; break;
                    default: ready = false; break;
                }
                if (ready) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.m_Wait = Running;
            while (!co.m_Done)
            {
                var e = co.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.m_Owner); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; ResumeWaiters(co); return; }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Frame = Time.s_FrameCount;
                co.m_WaitObj = y;
                switch (y)
                {
                    case WaitForSeconds w: co.m_Wait = WaitSeconds; co.m_Until = Time.s_Time + w.m_Seconds; break;
                    case WaitForEndOfFrame _:
                        co.m_Wait = WaitEndOfFrame;
                        if (s_Stage == Stage.Idle || s_Stage >= Stage.EndOfFrame) co.m_Frame++;
                        break;
                    case WaitForFixedUpdate _: co.m_Wait = WaitFixed; co.m_FixedStep = s_FixedSteps; break;
                    case Coroutine c: co.m_Wait = WaitCoroutine; break;
                    case AsyncOperation a: co.m_Wait = WaitAsync; break;
                    default: co.m_Wait = WaitNext; break;
                }
                return;
            }
        }

        // A coroutine waiting on one that has just finished goes on at once, as in the engine.
        static void ResumeWaiters(Coroutine done)
        {
            if (s_Stage == Stage.Idle) return;
            foreach (var w in s_Coroutines.ToArray())
                if (!w.m_Done && w.m_Wait == WaitCoroutine && w.m_WaitObj == done && Time.s_FrameCount > w.m_Frame) Advance(w);
        }

        // ---------- invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (mb.m_Destroyed) return;
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.s_Time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            foreach (var i in s_Invokes) if (i.mb == (object)mb && (name == null || i.name == name)) i.dead = true;
        }

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                for (int n = 0; n < 1000 && !i.dead && i.due <= Time.s_Time + TimeEpsilon; n++)
                {
                    if (i.mb.m_Destroyed) { i.dead = true; break; }
                    if (i.rate > 0) i.due += i.rate; else i.dead = true;
                    var m = FindMethod(i.mb.GetType(), i.name);
                    if (m == null) { Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called."); i.dead = true; break; }
                    Call(i.mb, m, null);
                }
            }
        }
    }
}
