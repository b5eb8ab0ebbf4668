// Stand-in for Mirror's NetworkManager, NetworkRoomManager and NetworkRoomPlayer: host-mode start/stop, scene changes and their callbacks in Mirror's order.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        internal enum Mode { Offline, ServerOnly, ClientOnly, Host }
        public static NetworkManager singleton { get; internal set; }
        internal static string networkSceneName = "";
        internal static AsyncOperation loadingSceneAsync;
        static readonly List<Transform> startPositions = new List<Transform>();

        // Inspector values of Mirror's NetworkManager that src does not name; the host sets them on the prefab.
        internal bool dontDestroyOnLoad = true, autoCreatePlayer = true;
        internal string offlineScene = "", onlineScene = "";
        internal Mode mode;
        bool finishStartHostPending;

        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;
        public int numPlayers
        {
            get { int n = 0; foreach (var c in NetworkServer.connections.Values) if (c.identity != null) n++; return n; }
        }

        internal static void ResetStatics()
        {
            singleton = null; networkSceneName = ""; loadingSceneAsync = null;
            startPositions.Clear();
        }

        public virtual void Awake() => InitializeSingleton();
        public virtual void Update() { }
        void OnDestroy() { if (singleton == (object)this) singleton = null; }

        bool InitializeSingleton()
        {
            if (singleton == (object)this) return true;
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Debug.LogWarning("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will be destroyed.");
                    Destroy(gameObject);
                    return false;
                }
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else singleton = this;
            return true;
        }

        // ---------- start / stop ----------
        internal void StartServer()
        {
            if (NetworkServer.active) { Debug.LogWarning("Server already started."); return; }
            mode = Mode.ServerOnly;
            InitializeSingleton();
            NetworkServer.active = true;
            OnStartServer();
            if (OnlineSceneChangeNeeded()) ServerChangeScene(onlineScene);
            else NetworkServer.SpawnObjects();
        }

        // Connecting to another machine: nothing answers, so the client stays connecting until StopClient.
        public void StartClient()
        {
            if (NetworkClient.active) { Debug.LogWarning("Client already started."); return; }
            if (string.IsNullOrWhiteSpace(networkAddress)) { Debug.LogError("Must set the Network Address field in the manager"); return; }
            mode = Mode.ClientOnly;
            InitializeSingleton();
            NetworkClient.active = true;
            OnStartClient();
        }

        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active) { Debug.LogWarning("Server or Client already started."); return; }
            mode = Mode.Host;
            InitializeSingleton();
            NetworkServer.active = true;
            OnStartServer();
            OnStartHost();
            if (OnlineSceneChangeNeeded())
            {
                finishStartHostPending = true;
                ServerChangeScene(onlineScene);
            }
            else
            {
                FinishStartHost();
                HostClientConnect();
            }
        }

        bool OnlineSceneChangeNeeded() => !string.IsNullOrWhiteSpace(onlineScene) && !Utils.IsSceneActive(onlineScene) && onlineScene != offlineScene;

        void FinishStartHost()
        {
            NetworkServer.SpawnObjects();
            NetworkClient.active = true;
            var conn = NetworkServer.Add(new LocalConnectionToClient());
            networkAddress = "localhost";
            OnServerConnect(conn);
            if (NetworkClient.active) OnStartClient();
        }

        // The host's client connected: Ready and AddPlayer, as its messages would ask the server.
        void HostClientConnect()
        {
            if (NetworkClient.active && NetworkServer.localConnection != null) OnClientConnect();
        }
        void ClientReady()
        {
            var conn = NetworkServer.localConnection;
            if (conn != null && !conn.isReady) OnServerReady(conn);
        }
        void ClientAddPlayer()
        {
            var conn = NetworkServer.localConnection;
            if (conn == null || conn.identity != null) return;
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            OnServerAddPlayer(conn);
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        internal void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            mode = Mode.Offline;
            if (!string.IsNullOrWhiteSpace(offlineScene)) ServerChangeScene(offlineScene);
            networkSceneName = "";
        }

        public void StopClient()
        {
            if (mode == Mode.Offline || mode == Mode.ServerOnly) return;
            if (mode == Mode.Host && NetworkServer.localConnection != null) OnServerDisconnect(NetworkServer.localConnection);
            ClientDisconnected();
        }

        internal void ClientDisconnected()
        {
            if (mode == Mode.Offline || mode == Mode.ServerOnly) return;
            bool host = mode == Mode.Host;
            OnClientDisconnect();
            OnStopClient();
            NetworkClient.Shutdown();
            NetworkServer.RemoveLocalConnection();
            mode = host ? Mode.ServerOnly : Mode.Offline;
            if (host) return;
            if (!string.IsNullOrWhiteSpace(offlineScene) && !Utils.IsSceneActive(offlineScene) && loadingSceneAsync == null && !NetworkServer.active)
                SceneManager.LoadSceneAsync(offlineScene);
            networkSceneName = "";
        }

        // A client on another machine joins (for tests): connect, Ready, AddPlayer on the server side.
        internal NetworkConnectionToClient ConnectRemoteClient()
        {
            if (!NetworkServer.active) return null;
            var conn = NetworkServer.Add(new NetworkConnectionToClient());
            OnServerConnect(conn);
            if (!NetworkServer.connections.ContainsKey(conn.connectionId)) return conn;
            OnServerReady(conn);
            if (autoCreatePlayer && conn.identity == null && playerPrefab != null) OnServerAddPlayer(conn);
            return conn;
        }

        // ---------- scenes ----------
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrWhiteSpace(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
            if (NetworkServer.isLoadingScene && newSceneName == networkSceneName) { Debug.LogError($"Scene change is already in progress for {newSceneName}"); return; }
            // Sends no scene message to connected clients, unlike Mirror, where the server tells
            // every client to load the new scene.
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            NetworkServer.isLoadingScene = true;
            var op = SceneManager.LoadSceneAsync(newSceneName);
            loadingSceneAsync = op;
            // Finishes once the scene is loaded and its sceneLoaded handlers have run (before its objects' Start).
            op.completed += done => { if (loadingSceneAsync == done && this != null) FinishLoadScene(); };
            startPositions.Clear();
        }

        void FinishLoadScene()
        {
            loadingSceneAsync = null;
            NetworkServer.isLoadingScene = false;
            if (mode == Mode.Host)
            {
                if (finishStartHostPending)
                {
                    finishStartHostPending = false;
                    FinishStartHost();
                    OnServerSceneChanged(networkSceneName);
                    HostClientConnect();
                }
                else
                {
                    NetworkServer.SpawnObjects();
                    OnServerSceneChanged(networkSceneName);
                    if (NetworkClient.active && NetworkServer.localConnection != null) OnClientSceneChanged();
                }
            }
            else if (mode == Mode.ServerOnly)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
            }
        }

        // ---------- start positions ----------
        public static void RegisterStartPosition(Transform start) => startPositions.Add(start);

        public Transform GetStartPosition()
        {
            startPositions.RemoveAll(t => t == null);
            // Always picks a random registered position, unlike Mirror, which uses round-robin
            // order when playerSpawnMethod is set to RoundRobin.
            return startPositions.Count == 0 ? null : startPositions[Random.Range(0, startPositions.Count)];
        }

        // ---------- callbacks ----------
        internal virtual void OnStartServer() { }
        internal virtual void OnStartHost() { }
        internal virtual void OnStartClient() { }
        internal virtual void OnStopServer() { }
        internal virtual void OnStopHost() { }
        internal virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        internal virtual void OnServerReady(NetworkConnectionToClient conn) => NetworkServer.SetClientReady(conn);
        internal virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            Transform start = GetStartPosition();
            GameObject player = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }
        internal virtual void OnServerSceneChanged(string sceneName) { }
        internal virtual void OnClientConnect()
        {
            ClientReady();
            if (autoCreatePlayer) ClientAddPlayer();
        }
        internal virtual void OnClientDisconnect() { }
        internal virtual void OnClientSceneChanged()
        {
            ClientReady();
            if (autoCreatePlayer && NetworkClient.localPlayer == null) ClientAddPlayer();
        }
    }

    public class NetworkRoomManager : NetworkManager
    {
        struct PendingPlayer { public NetworkConnectionToClient conn; public GameObject roomPlayer; }
        readonly List<PendingPlayer> pendingPlayers = new List<PendingPlayer>();
        internal int minPlayers = 1;
        internal NetworkRoomPlayer roomPlayerPrefab;
        bool _allPlayersReady;

        public string RoomScene;
        public string GameplayScene;
        public List<NetworkRoomPlayer> roomSlots = new List<NetworkRoomPlayer>();

        public bool allPlayersReady
        {
            get => _allPlayersReady;
            set
            {
                if (_allPlayersReady == value) return;
                _allPlayersReady = value;
                if (value) OnRoomServerPlayersReady();
                else OnRoomServerPlayersNotReady();
            }
        }

        internal void ReadyStatusChanged()
        {
            int current = 0, ready = 0;
            foreach (var p in roomSlots)
                if (p != null) { current++; if (p.readyToBegin) ready++; }
            if (current == ready) CheckReadyToBegin();
            else allPlayersReady = false;
        }

        void CheckReadyToBegin()
        {
            if (!Utils.IsSceneActive(RoomScene)) return;
            int ready = 0;
            foreach (var c in NetworkServer.connections.Values)
                if (c.identity != null && c.identity.TryGetComponent(out NetworkRoomPlayer p) && p.readyToBegin) ready++;
            if (minPlayers <= 0 || ready >= minPlayers) { pendingPlayers.Clear(); allPlayersReady = true; }
            else allPlayersReady = false;
        }

        public void RecalculateRoomPlayerIndices()
        {
            for (int i = 0; i < roomSlots.Count; i++) roomSlots[i].index = i;
        }

        internal void CallOnClientEnterRoom()
        {
            OnRoomClientEnter();
            foreach (var p in roomSlots) if (p != null) p.OnClientEnterRoom();
        }
        void CallOnClientExitRoom()
        {
            OnRoomClientExit();
            foreach (var p in roomSlots) if (p != null) p.OnClientExitRoom();
        }

        void SceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer)
        {
            if (Utils.IsSceneActive(RoomScene))
            {
                pendingPlayers.Add(new PendingPlayer { conn = conn, roomPlayer = roomPlayer });
                return;
            }
            GameObject gamePlayer = OnRoomServerCreateGamePlayer(conn, roomPlayer);
            if (gamePlayer == null)
            {
                Transform start = GetStartPosition();
                gamePlayer = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            }
            if (!OnRoomServerSceneLoadedForPlayer(conn, roomPlayer, gamePlayer)) return;
            NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, true);
        }

        public override void ServerChangeScene(string newSceneName)
        {
            if (newSceneName == RoomScene)
            {
                foreach (var roomPlayer in roomSlots)
                {
                    if (roomPlayer == null) continue;
                    var identity = roomPlayer.GetComponent<NetworkIdentity>();
                    if (NetworkServer.active && identity.connectionToClient != null)
                    {
                        roomPlayer.readyToBegin = false;
                        NetworkServer.ReplacePlayerForConnection(identity.connectionToClient, roomPlayer.gameObject);
                    }
                }
                allPlayersReady = false;
            }
            base.ServerChangeScene(newSceneName);
        }

        internal override void OnServerSceneChanged(string sceneName)
        {
            if (sceneName != RoomScene)
            {
                foreach (var p in pendingPlayers.ToArray()) SceneLoadedForPlayer(p.conn, p.roomPlayer);
                pendingPlayers.Clear();
            }
            OnRoomServerSceneChanged(sceneName);
        }

        public override void OnServerConnect(NetworkConnectionToClient conn)
        {
            if (numPlayers >= maxConnections) { conn.Disconnect(); return; }
            if (!Utils.IsSceneActive(RoomScene)) { Debug.Log($"Not in Room scene...Disconnecting {conn}"); conn.Disconnect(); return; }
            base.OnServerConnect(conn);
            OnRoomServerConnect(conn);
        }

        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity != null)
            {
                var roomPlayer = conn.identity.GetComponent<NetworkRoomPlayer>();
                if (roomPlayer != null) roomSlots.Remove(roomPlayer);
                foreach (var owned in conn.owned)
                {
                    roomPlayer = owned.GetComponent<NetworkRoomPlayer>();
                    if (roomPlayer != null) roomSlots.Remove(roomPlayer);
                }
            }
            allPlayersReady = false;
            foreach (var p in roomSlots) if (p != null) p.readyToBegin = false;
            if (Utils.IsSceneActive(RoomScene)) RecalculateRoomPlayerIndices();
            OnRoomServerDisconnect(conn);
            base.OnServerDisconnect(conn);
        }

        internal override void OnServerReady(NetworkConnectionToClient conn)
        {
            base.OnServerReady(conn);
            if (conn != null && conn.identity != null)
            {
                GameObject roomPlayer = conn.identity.gameObject;
                if (roomPlayer.GetComponent<NetworkRoomPlayer>() != null) SceneLoadedForPlayer(conn, roomPlayer);
            }
        }

        internal override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            if (Utils.IsSceneActive(RoomScene))
            {
                allPlayersReady = false;
                GameObject roomPlayer = OnRoomServerCreateRoomPlayer(conn);
                if (roomPlayer == null) roomPlayer = Instantiate(roomPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
                NetworkServer.AddPlayerForConnection(conn, roomPlayer);
            }
            else OnRoomServerAddPlayer(conn);
        }

        internal override void OnStartServer()
        {
            if (string.IsNullOrWhiteSpace(RoomScene)) { Debug.LogError("NetworkRoomManager RoomScene is empty. Set the RoomScene in the inspector for the NetworkRoomManager"); return; }
            if (string.IsNullOrWhiteSpace(GameplayScene)) { Debug.LogError("NetworkRoomManager PlayScene is empty. Set the PlayScene in the inspector for the NetworkRoomManager"); return; }
            OnRoomStartServer();
        }
        internal override void OnStartHost() => OnRoomStartHost();
        internal override void OnStopServer() { roomSlots.Clear(); OnRoomStopServer(); }
        internal override void OnStopHost() => OnRoomStopHost();
        internal override void OnStartClient() => OnRoomStartClient();
        internal override void OnStopClient() { OnRoomStopClient(); CallOnClientExitRoom(); roomSlots.Clear(); }
        internal override void OnClientConnect() { OnRoomClientConnect(); base.OnClientConnect(); }
        internal override void OnClientDisconnect() { OnRoomClientDisconnect(); base.OnClientDisconnect(); }
        internal override void OnClientSceneChanged()
        {
            if (Utils.IsSceneActive(RoomScene)) { if (NetworkClient.active) CallOnClientEnterRoom(); }
            else CallOnClientExitRoom();
            base.OnClientSceneChanged();
            OnRoomClientSceneChanged();
        }

        public virtual void OnRoomStartHost() { }
        public virtual void OnRoomStopHost() { }
        public virtual void OnRoomStartServer() { }
        public virtual void OnRoomStopServer() { }
        public virtual void OnRoomServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnRoomServerDisconnect(NetworkConnectionToClient conn) { }
        public virtual void OnRoomServerSceneChanged(string sceneName) { }
        public virtual GameObject OnRoomServerCreateRoomPlayer(NetworkConnectionToClient conn) => null;
        public virtual GameObject OnRoomServerCreateGamePlayer(NetworkConnectionToClient conn, GameObject roomPlayer) => null;
        public virtual void OnRoomServerAddPlayer(NetworkConnectionToClient conn) => base.OnServerAddPlayer(conn);
        public virtual bool OnRoomServerSceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer, GameObject gamePlayer) => true;
        public virtual void OnRoomServerPlayersReady() => ServerChangeScene(GameplayScene);
        public virtual void OnRoomServerPlayersNotReady() { }
        public virtual void OnRoomClientEnter() { }
        public virtual void OnRoomClientExit() { }
        public virtual void OnRoomClientConnect() { }
        public virtual void OnRoomClientDisconnect() { }
        public virtual void OnRoomStartClient() { }
        public virtual void OnRoomStopClient() { }
        public virtual void OnRoomClientSceneChanged() { }
        /// <summary>
        /// Draws nothing in this stub, unlike Mirror, where with showRoomGUI set it shows a "Return
        /// to Room" button in the gameplay scene and a players box in the room scene.
        /// </summary>
        public virtual void OnGUI() { }
    }

    public class NetworkRoomPlayer : NetworkBehaviour
    {
        [SyncVar(hook = nameof(ReadyStateChanged))] public bool readyToBegin;
        [SyncVar(hook = nameof(IndexChanged))] public int index;

        public virtual void Start()
        {
            if (NetworkManager.singleton is NetworkRoomManager room)
            {
                if (room.dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
                room.roomSlots.Add(this);
                if (NetworkServer.active) room.RecalculateRoomPlayerIndices();
                if (NetworkClient.active) room.CallOnClientEnterRoom();
            }
            else Debug.LogError("RoomPlayer could not find a NetworkRoomManager. The RoomPlayer requires a NetworkRoomManager object to function. Make sure that there is one in the scene.");
        }

        void OnDisable()
        {
            if (NetworkClient.active && NetworkManager.singleton is NetworkRoomManager room)
            {
                room.roomSlots.Remove(this);
                foreach (var p in room.roomSlots) if (p != null) p.OnClientExitRoom();
            }
        }

        [Command]
        public void CmdChangeReadyState(bool readyState)
        {
            readyToBegin = readyState;
            if (NetworkManager.singleton is NetworkRoomManager room) room.ReadyStatusChanged();
        }

        public virtual void IndexChanged(int oldIndex, int newIndex) { }
        public virtual void ReadyStateChanged(bool oldReadyState, bool newReadyState) { }
        public virtual void OnClientEnterRoom() { }
        public virtual void OnClientExitRoom() { }
        /// <summary>
        /// Draws nothing in this stub, unlike Mirror, where with showRoomGUI set each room player
        /// draws its ready state and a ready button.
        /// </summary>
        public virtual void OnGUI() { }
    }
}
