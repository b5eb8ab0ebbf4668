// Stand-in for Mirror's NetworkIdentity, NetworkBehaviour, SyncList and attributes (host mode: one process is server and client).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal ulong sceneId;    // non-zero marks a scene object, spawned by the server when its scene has loaded
        internal uint assetId;
        // Runtime state: not copied by Instantiate.
        [NonSerialized] internal uint netId;
        [NonSerialized] internal bool isServer, isClient, isOwned, clientStarted, destroyCalled;
        [NonSerialized] internal NetworkConnectionToClient connectionToClient;
        internal bool isLocalPlayer => ReferenceEquals(NetworkClient.localPlayer, this);

        [NonSerialized] NetworkBehaviour[] behaviours;
        internal NetworkBehaviour[] NetworkBehaviours
        {
            get
            {
                // Built on first use and then kept, so a NetworkBehaviour added to the object or a
                // child later gets no index. Mirror fills this array in Awake and logs an error
                // past 64 components, a limit that is not checked here.
                if (behaviours == null)
                {
                    behaviours = GetComponentsInChildren<NetworkBehaviour>(true);
                    for (int i = 0; i < behaviours.Length; i++) behaviours[i].ComponentIndex = (byte)i;
                }
                return behaviours;
            }
        }

        internal void Each(Action<NetworkBehaviour> call)
        {
            foreach (var b in NetworkBehaviours)
            {
                try { call(b); }
                catch (Exception e) { Debug.LogException(e, b); }
            }
        }

        [NonSerialized] bool hadAuthority;
        internal void NotifyAuthority()
        {
            if (!hadAuthority && isOwned) Each(b => b.OnStartAuthority());
            if (hadAuthority && !isOwned) Each(b => b.OnStopAuthority());
            hadAuthority = isOwned;
        }

        // Host client side of a spawn: authority, OnStartClient once, OnStartLocalPlayer when it becomes the local player.
        internal void StartClient()
        {
            isClient = true;
            NotifyAuthority();
            if (!clientStarted) { clientStarted = true; Each(b => b.OnStartClient()); }
            if (isLocalPlayer && !ReferenceEquals(NetworkClient.previousLocalPlayer, this))
            {
                NetworkClient.previousLocalPlayer = this;
                Each(b => b.OnStartLocalPlayer());
            }
        }

        internal void StopClient()
        {
            if (!isClient) return;
            if (clientStarted) Each(b => b.OnStopClient());
            isOwned = false;
            NotifyAuthority();
            clientStarted = isClient = false;
            if (ReferenceEquals(NetworkClient.previousLocalPlayer, this)) NetworkClient.previousLocalPlayer = null;
        }

        internal void ResetState()
        {
            netId = 0;
            isServer = isClient = isOwned = hadAuthority = clientStarted = false;
            connectionToClient = null;
            if (isLocalPlayer) NetworkClient.localPlayer = null;
        }

        void OnDestroy()
        {
            if (isServer && !destroyCalled) NetworkServer.DestroyObject(this, false);
            if (isLocalPlayer) NetworkClient.localPlayer = null;
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] NetworkIdentity identity;
        [NonSerialized] internal byte ComponentIndex;
        [NonSerialized] internal object[] syncVarValues;

        internal NetworkIdentity netIdentity
        {
            get
            {
                if (identity == null) identity = GetComponentInParent<NetworkIdentity>(true);
                return identity;
            }
        }
        internal uint netId => netIdentity != null ? netIdentity.netId : 0;
        public bool isServer => netIdentity != null && netIdentity.isServer;
        internal bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool isOwned => netIdentity != null && netIdentity.isOwned;
        public NetworkConnectionToClient connectionToClient => netIdentity != null ? netIdentity.connectionToClient : null;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }

    /// <summary>
    /// A plain list that raises OnDirty on each change. Mirror's SyncList also records each change
    /// as an operation to send to clients and raises per-change callbacks; none of that happens
    /// here.
    /// </summary>
    public class SyncList<T> : IList<T>, IReadOnlyList<T>
    {
        public Action OnDirty;
        readonly List<T> objects = new List<T>();
        readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        void Changed() => OnDirty?.Invoke();

        public int Count => objects.Count;
        public bool IsReadOnly => false;
        public T this[int i]
        {
            get => objects[i];
            set
            {
                if (comparer.Equals(objects[i], value)) return;
                objects[i] = value;
                Changed();
            }
        }
        public void Add(T item) { objects.Add(item); Changed(); }
        public void Insert(int index, T item) { objects.Insert(index, item); Changed(); }
        public void RemoveAt(int index) { objects.RemoveAt(index); Changed(); }
        public bool Remove(T item)
        {
            int i = IndexOf(item);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }
        public void Clear() { objects.Clear(); Changed(); }
        public bool Contains(T item) => IndexOf(item) >= 0;
        public int IndexOf(T item)
        {
            for (int i = 0; i < objects.Count; i++) if (comparer.Equals(item, objects[i])) return i;
            return -1;
        }
        public void CopyTo(T[] array, int index) => objects.CopyTo(array, index);
        public List<T>.Enumerator GetEnumerator() => objects.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }
}
