/*
 * Extends Mirror's room manager for this game, where one connection's room player can hold several
 * local players, each described by a properties entry. Awake publishes the static Instance only
 * for the active network singleton and starts a half-second loop that renumbers every playing
 * local player across all room slots. The server admits a connection only while a hub is up, not
 * counting down, and hosting is active. On disconnect it removes the matching room slots, may
 * reset ready states, renumbers the slots, tells GameManager, and destroys the connection's
 * objects. When a game player is created, the first local player is instantiated and returned to
 * Mirror, and the room player is asked to spawn the others. Leaving for any scene other than
 * gameplay saves stats first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class SRBTNetworkRoomManager : NetworkRoomManager
{
    /// <summary>
    /// Stays null until the singleton's Awake runs; duplicate managers never set it.
    /// </summary>
    public static SRBTNetworkRoomManager Instance;

    public override void Awake()
    {
        base.Awake();
        // Instance points at the manager kept as the network singleton. SlowUpdate belongs to this object
        // and stops when it is destroyed.
        if (NetworkManager.singleton != this)
            return;
        Instance = this;
        StartCoroutine(SlowUpdate());
    }

    public override void Update()
    {
        base.Update();
    }

    protected IEnumerator SlowUpdate()
    {
        while (true)
        {
            // Waits 0.5 seconds between passes, so index changes spread within about half a
            // second.
            yield return CoolFunctions.GetWait(0.5f);

            // The renumbering pass is skipped while the room is empty.
            if (roomSlots.Count > 0)
            {
                RefreshRoomPlayerProperties();
            }
        }
    }

    #region Server System Callbacks
    public override void OnRoomStartServer()
    {
       
    }
    public override void OnRoomStopServer()
    {
    }
    public override void OnRoomStartHost()
    {
    }
    public override void OnRoomStopHost()
    {
    }
    public override void OnRoomServerConnect(NetworkConnectionToClient conn)
    {
        
    }
    public override void OnRoomServerDisconnect(NetworkConnectionToClient _conn)
    {
        // Only connections whose identity carries a GamePlayer are handled, and only while a
        // GameManager exists. The player is removed from GameManager before its own
        // PlayerDisconnect runs.
        if (_conn != null && _conn.identity != null)
        {
            GamePlayer gamePlayer = _conn.identity.GetComponent<GamePlayer>();

            if (GameManager.Instance != null && gamePlayer != null)
            {
                // Remove the player from the GameManager
                GameManager.Instance.RemoveDisconnectedPlayer(gamePlayer);

                // Remove the player from being in the game still
                gamePlayer.PlayerDisconnect();
            }
        }
    }
    public override void OnRoomServerSceneChanged(string sceneName)
    {
    }
    public override GameObject OnRoomServerCreateRoomPlayer(NetworkConnectionToClient conn)
    {
        return base.OnRoomServerCreateRoomPlayer(conn);
    }
    public override GameObject OnRoomServerCreateGamePlayer(NetworkConnectionToClient conn, GameObject roomPlayer)
    {
        SRBTNetworkRoomPlayer srbtRoomPlayer = roomPlayer.GetComponent<SRBTNetworkRoomPlayer>();
        GameObject firstObject = null;

        // If the room player has no properties entries, the loop never runs and null is returned.
        for (int i = 0; i < srbtRoomPlayer.GetRoomPlayerPropertiesCount(); i++)
        {
            // Entry 0 is instantiated at its start position whether or not it is playing. It
            // becomes the object Mirror links to the connection.
            if (i == 0)
            {
                // Spawn the first one
                Vector3 startPosition = srbtRoomPlayer.GetStartPosition(i);
                firstObject = Instantiate(playerPrefab, startPosition, Quaternion.identity);
            }
            else
            {
                // Later entries are spawned only if they are playing, through the room player's
                // command with their entry number.
                if (srbtRoomPlayer.GetRoomPlayerProperties(i).IsPlaying)
                {
                    Debug.Log("Spawning player number: " + i);
                    srbtRoomPlayer.CmdSpawnLocalGamePlayer(i);
                }
            }
        }

        return firstObject;
    }
    public override void OnRoomServerAddPlayer(NetworkConnectionToClient conn)
    {
        base.OnRoomServerAddPlayer(conn);
    }
    public override bool OnRoomServerSceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer, GameObject gamePlayer)
    {
        return base.OnRoomServerSceneLoadedForPlayer(conn, roomPlayer, gamePlayer);
    }
    public override void OnRoomServerPlayersReady()
    {
    }
    public override void OnRoomServerPlayersNotReady()
    {
       
    }
    #endregion
    #region Client System Callbacks
    public override void OnRoomClientEnter()
    {
    }
    public override void OnRoomClientExit()
    {
    }
    public override void OnRoomClientConnect()
    {
        
    }
    public override void OnRoomClientDisconnect()
    {
        // Closes every hub screen and clears the first local lobby display's ready state before
        // the timed-out notice is raised with 1f.
        Debug.Log("Client has been disconnected!");

        Singleton<MainManager>.Instance.CloseAllHubScreens();

        if (Singleton<MainManager>.Instance.GetLocalLobbyPlayerDisplay(0) != null)
        {
            Singleton<MainManager>.Instance.GetLocalLobbyPlayerDisplay(0).ReadyUp(false);
        }

        Singleton<MainManager>.Instance.CallTimedOutConnection(1f);
    }
    public override void OnRoomStartClient()
    {
    }
    public override void OnRoomStopClient()
    {
    }
    public override void OnRoomClientSceneChanged()
    {
    }
    #endregion
    #region Optional UI
    public override void OnGUI()
    {
    }
    #endregion
    public override void OnServerConnect(NetworkConnectionToClient _conn)
    {
        // All three conditions must hold for Mirror's normal connect handling to run. A missing
        // HubManager, a running ready countdown or inactive hosting makes the server drop the
        // connection at once.
        if (HubManager.Instance != null && !HubManager.Instance.GetHubReadyCountdown()
                && Singleton<QueueManager>.Instance.GetActiveHosting())
            base.OnServerConnect(_conn);

        else
        {
            _conn.Disconnect();
        }

    }

    /// <summary>
    /// Replaces Mirror's disconnect handling. Slots are removed first, then ready states may be
    /// reset, then the remaining slots are renumbered, then OnRoomServerDisconnect tells
    /// GameManager, and only then are the connection's objects destroyed.
    /// </summary>
    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        // Check to see if the identity isn't null
        if (conn.identity != null)
        {
            // Destroy the room slot they had
            SRBTNetworkRoomPlayer srbtRoomPlayer = conn.identity.GetComponent<SRBTNetworkRoomPlayer>();
            if (srbtRoomPlayer != null)
            {
                roomSlots.Remove(srbtRoomPlayer);
            }

            // Destroy the game object if it has one
            foreach (NetworkIdentity generatedChildIdentity in conn.owned)
            {
                // This reuses srbtRoomPlayer, so after the loop it holds the component from the
                // last owned object, or null if that object has none.
                srbtRoomPlayer = generatedChildIdentity.GetComponent<SRBTNetworkRoomPlayer>();
                if (srbtRoomPlayer != null)
                {
                    roomSlots.Remove(srbtRoomPlayer);
                }
            }

            // Reset readys if it was playing
            if (srbtRoomPlayer != null && srbtRoomPlayer.GetIsPlaying(0))
            {
                ResetPlayerReadies();
            }
        }

        // Slot indices are only recalculated while the room scene is active.
        if (Utils.IsSceneActive(RoomScene))
            RecalculateRoomPlayerIndices();

        OnRoomServerDisconnect(conn);

        NetworkServer.DestroyPlayerForConnection(conn);
    }

    public override void ServerChangeScene(string newSceneName)
    {
        // Stats are saved whenever the server leaves for any scene other than gameplay, before
        // Mirror starts the change.
        if (newSceneName != GameplayScene)
        {
            Singleton<StatsManager>.Instance.TrySaveGameStats(false);
        }

        base.ServerChangeScene(newSceneName);
    }

    private void ResetPlayerReadies()
    {
        // Clears the room-wide flag and each slot's readyToBegin; null slots are skipped.
        allPlayersReady = false;

        foreach (var player in roomSlots)
        {
            if (player != null)
                player.GetComponent<NetworkRoomPlayer>().readyToBegin = false;
        }
    }

    public void SRBTStartGame()
    {
        ServerChangeScene(GameplayScene);
    }

    public void SRBTRestartGame()
    {
        // Each slot's room player object is made its connection's player again before the gameplay
        // scene reloads.
        foreach (var player in roomSlots)
        {
            NetworkServer.ReplacePlayerForConnection(player.connectionToClient, player.gameObject, true);
        }

        ServerChangeScene(GameplayScene);
    }

    #region Public Functions
    public SRBTNetworkRoomPlayer GetRoomPlayer(int _index)
    {
        // Matches on the room player's index field, not its position in roomSlots; returns null if
        // nothing matches.
        foreach (var player in roomSlots)
        {
            SRBTNetworkRoomPlayer srbtNetworkRoomPlayer = player as SRBTNetworkRoomPlayer;

            if (srbtNetworkRoomPlayer.index == _index)
            {
                return srbtNetworkRoomPlayer;
            }
        }

        return null;
    }
    public SRBTNetworkRoomPlayer TryGetRoomPlayer(int _index)
    {
        // Unlike GetRoomPlayer, this looks up by list position and returns null for any
        // out-of-range position.
        if (_index >= 0 && _index < roomSlots.Count)
        {
            return roomSlots[_index].GetComponent<SRBTNetworkRoomPlayer>();
        }
        else
        {
            return null;
        }
    }
    public SRBTNetworkRoomPlayer GetHostRoomPlayer()
    {
        // Returns the first slot whose first local player is the host; slots with no properties
        // entries are passed over.
        foreach (var player in roomSlots)
        {
            SRBTNetworkRoomPlayer srbtNetworkRoomPlayer = player as SRBTNetworkRoomPlayer;

            if (srbtNetworkRoomPlayer.GetRoomPlayerPropertiesCount() > 0)
            {
                if (srbtNetworkRoomPlayer.GetIsHost(0))
                {
                    return srbtNetworkRoomPlayer.GetComponent<SRBTNetworkRoomPlayer>();
                }
            }
        }

        return null;
    }
    public int GetPlayerAmount()
    {
        // Counts playing local players across every slot. For example, a slot with two playing
        // entries plus a slot with one gives 3.
        int amount = 0;

        for (int i = 0; i < roomSlots.Count; i++)
        {
            SRBTNetworkRoomPlayer roomPlayer = roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();

            if (roomPlayer != null)
            {
                for (int l = 0; l < roomPlayer.GetRoomPlayerPropertiesCount(); l++)
                {
                    if (roomPlayer.GetRoomPlayerProperties(l).IsPlaying)
                    {
                        amount += 1;
                    }
                }
            }
        }

        return amount;
    }
    public bool CheckIfOnlineMultiplayer()
    {
        // Both checks count slots (connections), not local players. One slot holding three local
        // players still counts as online single-player.
        return roomSlots.Count > 1;
    }
    public bool CheckIfOnlineSinglePlayer()
    {
        return roomSlots.Count <= 1;
    }
    /// <summary>
    /// index runs on across all slots, while localIndex starts again at 0 in each slot. For
    /// example, a slot playing entries 0 and 2, followed by a slot playing entry 0, gives (0,0) and
    /// (1,1) in the first slot and (2,0) in the second. Only the owned room player sends commands,
    /// and only for values that differ.
    /// </summary>
    private void RefreshRoomPlayerProperties()
    {
        int index = 0;

        for (int i = 0; i < roomSlots.Count; i++)
        {
            SRBTNetworkRoomPlayer roomPlayer = roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();

            if (roomPlayer != null)
            {
                int localIndex = 0;
                for (int l = 0; l < roomPlayer.GetRoomPlayerPropertiesCount(); l++)
                {
                    if (roomPlayer.GetRoomPlayerProperties(l).IsPlaying)
                    {
                        if (roomPlayer.isOwned)
                        {
                            if (roomPlayer.GetPlayerIndex(l) != index)
                            {
                                roomPlayer.CmdSetPlayerIndex(l, index);
                            }

                            if (roomPlayer.GetLocalIndex(l) != localIndex)
                            {
                                roomPlayer.CmdSetLocalIndex(l, localIndex);
                            }
                        }

                        // Both counters also advance for slots this peer does not own. This keeps
                        // the numbering of its own entries matched to their place in the slot
                        // order.
                        index += 1;
                        localIndex += 1;
                    }
                }
            }
        }
    }
    #endregion
}
