// Stand-in for Steamworks.NET's SteamAPI, Callback<T> and CallResult<T>: results are queued and delivered by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly Queue<Action> s_Queue = new Queue<Action>();
        static ulong s_LastCall;
        internal static readonly List<Action> s_Clears = new List<Action>();

        static SteamAPI() { UnityEngine.Engine.Resetting += Reset; }

        // Delivers what was queued before this call; anything queued while delivering waits for the next call.
        public static void RunCallbacks()
        {
            for (int n = s_Queue.Count; n > 0 && s_Queue.Count > 0; n--) s_Queue.Dequeue()();
        }

        // Queues data for the Callback<T> handlers and for the CallResult<T> set to the returned call.
        internal static SteamAPICall_t Post<T>(T data)
        {
            var call = new SteamAPICall_t { m_SteamAPICall = ++s_LastCall };
            s_Queue.Enqueue(() => { Callback<T>.Dispatch(data); CallResult<T>.Dispatch(call, data); });
            return call;
        }

        internal static int PendingCount => s_Queue.Count;

        // Engine.Reset also resets SteamUser, SteamFriends, SteamApps, SteamMatchmaking and SteamUserStats (each hooks Resetting).
        internal static void Reset()
        {
            s_Queue.Clear();
            foreach (var clear in s_Clears.ToArray()) clear();
        }

        internal static bool Alive(Delegate d) => !(d.Target is UnityEngine.Object o) || o != null;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();
        DispatchDelegate m_Func;

        static Callback() { SteamAPI.s_Clears.Add(() => s_Registered.Clear()); }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T> { m_Func = func };
            s_Registered.Add(cb);
            return cb;
        }

        // A handler whose object was destroyed is dropped, as the real one goes with its owner.
        internal static void Dispatch(T data)
        {
            foreach (var cb in s_Registered.ToArray())
                if (!SteamAPI.Alive(cb.m_Func)) s_Registered.Remove(cb);
                else cb.m_Func(data);
        }
    }

    public class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        static readonly List<CallResult<T>> s_Waiting = new List<CallResult<T>>();
        SteamAPICall_t m_Call;
        APIDispatchDelegate m_Func;

        static CallResult() { SteamAPI.s_Clears.Add(() => s_Waiting.Clear()); }

        // Waits for the result of one call; setting another call replaces the previous one.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            m_Call = hAPICall;
            if (!s_Waiting.Contains(this)) s_Waiting.Add(this);
        }

        internal static void Dispatch(SteamAPICall_t call, T data)
        {
            foreach (var cr in s_Waiting.ToArray())
            {
                if (cr.m_Call.m_SteamAPICall != call.m_SteamAPICall) continue;
                s_Waiting.Remove(cr);
                cr.m_Call = default;
                if (cr.m_Func != null && SteamAPI.Alive(cr.m_Func)) cr.m_Func(data, false);
            }
        }
    }
}
