// Stand-in for Mirror's NetworkServer, NetworkClient, connections, NetworkTime, Utils, LatencySimulation and SyncVar hooks (host mode).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        static int nextConnectionId;
        internal readonly int connectionId = nextConnectionId++;
        internal bool isReady;
        public NetworkIdentity identity { get; internal set; }
        public readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();
        public abstract void Disconnect();
        internal static void ResetIds() => nextConnectionId = 0;
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        // A client's connection closed: the server forgets it and the manager's OnServerDisconnect runs.
        public override void Disconnect()
        {
            if (!NetworkServer.connections.Remove(connectionId)) return;
            isReady = false;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerDisconnect(this);
            else NetworkServer.DestroyPlayerForConnection(this);
        }
    }

    // The host's own client: the server dropping it only marks it not ready; the client stays connected
    // (its Ready message readies it again). StopClient/StopHost end the host's client.
    internal class LocalConnectionToClient : NetworkConnectionToClient
    {
        public override void Disconnect() => isReady = false;
    }

    public static class NetworkServer
    {
        static uint nextNetId = 1;
        public static bool active { get; internal set; }
        public static bool isLoadingScene;
        internal static LocalConnectionToClient localConnection;
        internal static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        static NetworkServer()
        {
            Engine.EndOfFrame += SyncVarHooks.Check;
            Engine.Resetting += Reset;
        }

        // Forgets all network state (Engine.Reset calls this once Mirror has been used; tests may call it too).
        internal static void Reset()
        {
            spawned.Clear(); connections.Clear();
            localConnection = null; active = false; isLoadingScene = false; nextNetId = 1;
            NetworkConnection.ResetIds();
            NetworkWriter.assets.Clear();
            NetworkClient.Reset();
            NetworkManager.ResetStatics();
        }

        internal static T Add<T>(T conn) where T : NetworkConnectionToClient
        {
            connections[conn.connectionId] = conn;
            if (conn is LocalConnectionToClient local) localConnection = local;
            return conn;
        }
        internal static void RemoveLocalConnection()
        {
            if (localConnection == null) return;
            connections.Remove(localConnection.connectionId);
            localConnection = null;
        }

        static NetworkIdentity Identity(GameObject obj)
        {
            var id = obj.GetComponent<NetworkIdentity>();
            if (id == null) id = obj.AddComponent<NetworkIdentity>();
            return id;
        }

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active) { Debug.LogError($"SpawnObject for {obj}, NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            if (obj == null) { Debug.LogError("SpawnObject: obj is null"); return; }
            var id = Identity(obj);
            if (id.netId != 0) { Debug.LogWarning($"{id} with netId={id.netId} was already spawned."); return; }
            if (ownerConnection != null) { id.connectionToClient = ownerConnection; ownerConnection.owned.Add(id); }
            id.isServer = true;
            id.destroyCalled = false;
            id.netId = nextNetId++;
            spawned[id.netId] = id;
            SyncVarHooks.Snapshot(id);
            id.Each(b => b.OnStartServer());
            // Only the host's own client is told of the new object. Mirror sends a spawn message
            // to each ready observing connection, but no message goes to any other connection
            // here.
            ShowToHostClient(id);
        }

        // The host's client sees every spawned object once it is ready: authority, OnStartClient, OnStartLocalPlayer.
        static void ShowToHostClient(NetworkIdentity id)
        {
            if (!NetworkClient.active || localConnection == null || !localConnection.isReady || id == null || id.netId == 0) return;
            id.isOwned = ReferenceEquals(id.connectionToClient, localConnection);
            id.StartClient();
        }

        internal static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn == localConnection)
                foreach (var id in new List<NetworkIdentity>(spawned.Values)) ShowToHostClient(id);
        }
        internal static void SetAllClientsNotReady() { foreach (var c in connections.Values) c.isReady = false; }

        public static void Destroy(GameObject obj)
        {
            if (!active) { Debug.LogWarning("NetworkServer.Destroy() called without an active server. Servers can only destroy while active, clients can only ask the server to destroy (for example, with a [Command]), after which the server may decide to destroy the object and broadcast the change to all clients."); return; }
            if (obj == null) return;
            var id = obj.GetComponent<NetworkIdentity>();
            if (id != null) DestroyObject(id, true);
            else Debug.LogError($"GameObject {obj.name} doesn't have NetworkIdentity.");
        }

        public static void UnSpawn(GameObject obj)
        {
            if (!active || obj == null) return;
            var id = obj.GetComponent<NetworkIdentity>();
            if (id != null && id.netId != 0) DestroyObject(id, false);
        }

        // destroy = Destroy the GameObject, else reset the identity so it can be spawned again (UnSpawn).
        internal static void DestroyObject(NetworkIdentity id, bool destroy)
        {
            if (id.netId != 0) spawned.Remove(id.netId);
            id.connectionToClient?.owned.Remove(id);
            id.StopClient();
            if (id.isServer) id.Each(b => b.OnStopServer());
            if (destroy)
            {
                id.destroyCalled = true;
                UnityEngine.Object.Destroy(id.gameObject);
            }
            else id.ResetState();
        }

        internal static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            var id = Identity(player);
            if (conn.identity != null) { Debug.Log("AddPlayer: player object already exists"); return false; }
            SetPlayer(conn, id);
            SetClientReady(conn);
            Respawn(id);
            return true;
        }

        public static bool ReplacePlayerForConnection(NetworkConnectionToClient conn, GameObject player, bool keepAuthority = false)
        {
            var id = Identity(player);
            if (id.connectionToClient != null && id.connectionToClient != conn)
            {
                Debug.LogError($"Cannot replace player for connection. New player is already owned by a different connection{player}");
                return false;
            }
            var previous = conn.identity;
            SetPlayer(conn, id);
            Respawn(id);
            if (previous != null && previous != id && !keepAuthority)
            {
                conn.owned.Remove(previous);
                previous.connectionToClient = null;
                previous.isOwned = false;
                previous.NotifyAuthority();
            }
            return true;
        }

        static void SetPlayer(NetworkConnectionToClient conn, NetworkIdentity id)
        {
            conn.identity = id;
            id.connectionToClient = conn;
            conn.owned.Add(id);
            if (conn == localConnection) NetworkClient.localPlayer = id;
        }

        static void Respawn(NetworkIdentity id)
        {
            if (id.netId == 0) Spawn(id.gameObject, id.connectionToClient);
            else ShowToHostClient(id);
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (var id in new List<NetworkIdentity>(conn.owned))
                if (id != null)
                {
                    if (id.sceneId != 0) UnSpawn(id.gameObject);
                    else Destroy(id.gameObject);
                }
            conn.owned.Clear();
            conn.identity = null;
        }

        // Scene objects (sceneId != 0) of the loaded scenes are activated and spawned.
        internal static void SpawnObjects()
        {
            if (!active) return;
            var ids = UnityEngine.Object.FindAll<NetworkIdentity>().FindAll(id => id.sceneId != 0 && id.netId == 0 &&
                (id.transform.parent == null || id.transform.parent.gameObject.activeInHierarchy));
            foreach (var id in ids) id.gameObject.SetActive(true);
            foreach (var id in ids) if (id != null && id.netId == 0) Spawn(id.gameObject, null);
        }

        internal static void Shutdown()
        {
            foreach (var id in new List<NetworkIdentity>(spawned.Values))
            {
                if (id == null) continue;
                if (id.sceneId != 0) { DestroyObject(id, false); id.gameObject.SetActive(false); }
                else DestroyObject(id, true);
            }
            spawned.Clear();
            connections.Clear();
            localConnection = null;
            active = false;
            isLoadingScene = false;
        }
    }

    internal delegate GameObject SpawnHandlerDelegate(SpawnMessage msg);
    internal delegate void UnSpawnDelegate(GameObject spawned);

    public static class NetworkClient
    {
        static uint nextAssetId = 1;
        public static bool active { get; internal set; }
        internal static NetworkIdentity localPlayer, previousLocalPlayer;
        internal static readonly Dictionary<uint, (SpawnHandlerDelegate spawn, UnSpawnDelegate unspawn)> handlers = new Dictionary<uint, (SpawnHandlerDelegate, UnSpawnDelegate)>();

        // Custom spawn/unspawn for a prefab (JamesFrowen.Spawning's MirrorPrefabPool); used for objects that a server sends to this client.
        internal static void RegisterPrefab(GameObject prefab, SpawnHandlerDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            uint assetId = AssetId(prefab);
            if (assetId == 0) { Debug.LogError($"Could not register handler for '{prefab}' since it contains no NetworkIdentity component"); return; }
            handlers[assetId] = (spawnHandler, unspawnHandler);
        }
        internal static uint AssetId(GameObject prefab)
        {
            var id = prefab != null ? prefab.GetComponent<NetworkIdentity>() : null;
            if (id == null) return 0;
            // Ids are handed out 1, 2, 3… in the order prefabs are first seen, so they can differ
            // between runs. In Mirror the assetId comes from the prefab's asset GUID.
            if (id.assetId == 0) id.assetId = nextAssetId++;
            return id.assetId;
        }
        internal static void UnregisterPrefab(GameObject prefab)
        {
            var id = prefab != null ? prefab.GetComponent<NetworkIdentity>() : null;
            if (id != null) handlers.Remove(id.assetId);
        }
        internal static GameObject InvokeSpawnHandler(SpawnMessage msg) =>
            handlers.TryGetValue(msg.assetId, out var h) && h.spawn != null ? h.spawn(msg) : null;
        internal static bool InvokeUnSpawnHandler(uint assetId, GameObject obj)
        {
            if (!handlers.TryGetValue(assetId, out var h) || h.unspawn == null) return false;
            h.unspawn(obj);
            return true;
        }

        // The client side stops: every spawned object gets its client stop callbacks.
        internal static void Shutdown()
        {
            foreach (var id in new List<NetworkIdentity>(NetworkServer.spawned.Values)) if (id != null) id.StopClient();
            localPlayer = previousLocalPlayer = null;
            active = false;
        }
        internal static void Reset() { handlers.Clear(); localPlayer = previousLocalPlayer = null; active = false; }
    }

    public static class NetworkTime
    {
        /// <summary>
        /// This is only a stored value, 0 until something assigns it. Mirror measures it from ping
        /// and pong messages.
        /// </summary>
        public static double rtt { get; internal set; }
    }

    public static class Utils
    {
        public static bool IsSceneActive(string scene)
        {
            var active = SceneManager.GetActiveScene();
            return active.name == scene || active.path == scene;
        }
    }

    public class LatencySimulation : MonoBehaviour
    {
        /// <summary>
        /// These fields only hold the settings, and no message is delayed, dropped or scrambled.
        /// Mirror's LatencySimulation is a transport that applies them.
        /// </summary>
        public float reliableLatency, unreliableLoss, unreliableLatency, unreliableScramble, jitter, jitterSpeed;
    }

    // [SyncVar] fields are plain fields; at the end of each frame a change seen on a spawned object calls its hook(old, new).
    internal static class SyncVarHooks
    {
        sealed class Var { public FieldInfo field; public MethodInfo hook; }
        static readonly Dictionary<Type, Var[]> cache = new Dictionary<Type, Var[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static Var[] Of(Type type)
        {
            if (cache.TryGetValue(type, out var vars)) return vars;
            var list = new List<Var>();
            for (var t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    var a = f.GetCustomAttribute<SyncVarAttribute>();
                    if (a != null) list.Add(new Var { field = f, hook = string.IsNullOrEmpty(a.hook) ? null : Hook(type, a.hook) });
                }
            return cache[type] = list.ToArray();
        }

        static MethodInfo Hook(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == name && m.GetParameters().Length == 2) return m;
            Debug.LogError($"SyncVar hook {name}(old, new) not found in {type}");
            return null;
        }

        internal static void Snapshot(NetworkIdentity id)
        {
            foreach (var b in id.NetworkBehaviours)
            {
                var vars = Of(b.GetType());
                b.syncVarValues = new object[vars.Length];
                for (int i = 0; i < vars.Length; i++) b.syncVarValues[i] = vars[i].field.GetValue(b);
            }
        }

        internal static void Check()
        {
            if (NetworkServer.spawned.Count == 0) return;
            foreach (var id in new List<NetworkIdentity>(NetworkServer.spawned.Values))
            {
                if (id == null || id.netId == 0) continue;
                foreach (var b in id.NetworkBehaviours)
                {
                    if (b == null || b.syncVarValues == null) continue;
                    var vars = Of(b.GetType());
                    for (int i = 0; i < vars.Length; i++)
                    {
                        object now = vars[i].field.GetValue(b), old = b.syncVarValues[i];
                        // Only the value at the end of the frame is compared with the one last
                        // seen. Several assignments in one frame give a single hook call with the
                        // first old and the last new value, and a change undone within the frame
                        // gives none. In host mode, Mirror's generated setter calls the hook at
                        // the assignment itself.
                        if (Equals(old, now)) continue;
                        b.syncVarValues[i] = now;
                        if (vars[i].hook == null) continue;
                        try { vars[i].hook.Invoke(b, new[] { old, now }); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
                    }
                }
            }
        }
    }
}
