/*
 * Keeps one networked room player per connection, holding a replicated list with one settings
 * entry per local index (character, cosmetics, ready, playing, name, host) for up to
 * MAX_PLAYER_COUNT players sharing that connection. On first local start the owning client sends
 * one setup command per slot and the server appends an entry for each. Afterwards, clients change
 * entries through commands that run on the server, and the SyncList carries each change back to
 * every client. Getters read entries behind a bounds guard that returns defaults. Readiness is
 * sent to the server, checked again on the owning client, and only then folded into Mirror's
 * single readyToBegin flag. Hub and game player objects are spawned on the server and owned by
 * this connection.
 */
using I2.Loc;
using Mirror;
using Torrolin.Works;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NetworkRoomPlayer objects are used in the lobby and game
/// </summary>
public class SRBTNetworkRoomPlayer : NetworkRoomPlayer 
{
    /// <summary>
    /// Seconds between passes of SlowUpdate's loop, which recounts playing slots and reports ping.
    /// </summary>
    private const float SLOW_UPDATE_TIME = 2;

    [Header("Players")]
    [SerializeField] private int localPlayersPlaying = 0;
    [Header("Room Player Properties")]
    public readonly SyncList<RoomPlayerProperties> roomPlayerProperties = new SyncList<RoomPlayerProperties>();
    /// <summary>
    /// Returned by GetRoomPlayerProperties for an out-of-range index, so callers get a non-playing
    /// entry carrying local index -1 rather than an exception.
    /// </summary>
    private RoomPlayerProperties blankRoomPlayerProperties = new RoomPlayerProperties(false, -1);
    [Header("Prefabs")]
    [SerializeField] private GameObject hubPlayerPrefab = default;
    /// <summary>
    /// Indexed by local index. The serialized list must already have a slot for every index used,
    /// because assigning through a List indexer does not grow it.
    /// </summary>
    [SerializeField] private List<GamePlayer> gamePlayerRefs = new List<GamePlayer>();
    /// <summary>
    /// Same slot rule as gamePlayerRefs; IndexChanged reads the first MAX_PLAYER_COUNT entries.
    /// </summary>
    [SerializeField] private List<HubPlayer> hubPlayerRefs = new List<HubPlayer>();
    [Header("Audio")]
    [SerializeField] private FMODAudio audioReady = default;
    [SerializeField] private FMODAudio audioHubEnter = default;
    [SerializeField] private FMODAudio audioHubLeave = default;
    [Header("Values")]
    [SyncVar][SerializeField] private bool enteredGameScene = false;
    [SyncVar][SerializeField] private float accountLevel = 0;
    [SyncVar][SerializeField] private int networkPing = 0;
    /// <summary>
    /// Local only: it is not a SyncVar and is changed only by ToggleMute.
    /// </summary>
    [SerializeField] private bool isMuted = false;

    #region Start & Stop Callbacks
    public override void OnStartServer()
    {
    }

    public override void OnStopServer()
    {
    }

    /// <summary>
    /// This is invoked on clients when a networked object is spawned.
    /// <para>Note: isLocalPlayer is not guaranteed to be set until OnStartLocalPlayer is called.</para>
    /// <para>OnStartClient() allows us to take action when the networked object is setup on the local player, including setting the player's color, material and name.</para>
    /// <para>Objects on the host have this function called, as there is technically an invisible client running.</para>
    /// <para>OnStartClient is invoked on all Clients (not the Host) for every networked object using that prefab</para>
    /// <para>OnStartClient can be used on all player objects to setup references through FindObjectOfType</para>
    /// </summary>
    public override void OnStartClient()
    { 
    }

    /// <summary>
    /// This is invoked on clients when the server has caused this object to be destroyed.
    /// <para>This can be used as a hook to invoke effects or do client specific cleanup.</para>
    /// </summary>
    public override void OnStopClient()
    {
    }

    /// <summary>
    /// Runs on the owning client only. The list count check stops a restart from appending a second
    /// set of entries after the first, which would break the entry-i-is-slot-i mapping.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        if (isOwned)
        {
            if (roomPlayerProperties.Count < 1)
            {
                for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
                {
                    // The flag records whether the input handler has a setup for slot i, so
                    // entries exist for every slot whether or not it is playing.
                    bool isPlaying = InputHandlerManager.Instance.GetInputPlayerSetup(i);

                    CmdSetupRoomPlayerProperties(isPlaying, i);
                }
            }

            if(MainManager.Instance != null)
            {
                // MainManager finishes local setup later using this instance. The step is skipped
                // when no MainManager exists.
                StartCoroutine(MainManager.Instance.DelaySetupLocalRoomPlayer(this));
            }
        }
    }
    #endregion

    #region Authority

    public override void OnStartAuthority()
    {
    }

    /// <summary>
    /// This is invoked on the client that owns the object when it loses the authority for the object locally.
    /// </summary>
    public override void OnStopAuthority()
    {
    }
    #endregion

    #region Room
    public override void OnClientEnterRoom()
    {
    }

    public override void OnClientExitRoom()
    {
    }
    #endregion

    #region SyncVar Hooks
    /// <summary>
    /// Mirror hook run when the room index changes. It re-points every hub player in a playing slot
    /// at this room player and slot. A set hub ref at slot j also requires the list to hold more
    /// than j entries, since the count check only ensures the list is non-empty.
    /// </summary>
    public override void IndexChanged(int oldIndex, int newIndex)
    {
        for (int j = 0; j < MainManager.MAX_PLAYER_COUNT; j++)
        {
            if (hubPlayerRefs[j] != null && GetRoomPlayerPropertiesCount() > 0 && roomPlayerProperties[j].IsPlaying)
            {
                hubPlayerRefs[j].SetRoomPlayerReference(this, j);

                if (isLocalPlayer)
                {
                    // Registration is repeated once per matching slot; every call passes the same
                    // instance.
                    MainManager.Instance.SetLocalRoomPlayerRef(this);
                }
            }
        }
    }

    /// <summary>
    /// Mirror hook for readyToBegin. Outside the room state nothing happens. Traced: false→true
    /// plays the sound, true→true passes the outer test but not the inner one, and true→false fails
    /// the outer test.
    /// </summary>
    public override void ReadyStateChanged(bool oldReadyState, bool newReadyState)
    {
        if (MainManager.Instance.GetGameRoomStateIsRoom())
        {
            if (!oldReadyState || newReadyState)
            {
                // Non-short-circuit & on two bools gives the same result as &&.
                if (!oldReadyState & newReadyState)
                {
                    audioReady.PlayOneShot();
                }
            }
        }
    }
    #endregion

    public override void OnGUI() {
    }

    #region Commands

    /// <summary>
    /// Every entry setter copies the entry, changes one field and assigns it back through the
    /// indexer. That assignment is the write the SyncList replicates.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetIsHost(int _localIndex, bool _isHost)
    {
        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.IsHost = _isHost;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetPlayerName(int _localIndex, string _name)
    {
        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.PlayerName = _name;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    /// <summary>
    /// Uses the default authority requirement, so only the owning client can send it. Destroying on
    /// the server removes the object on all clients.
    /// </summary>
    [Command]
    public void CmdDestroyRoomPlayer()
    {
        NetworkServer.Destroy(this.gameObject);
    }

    /// <summary>
    /// Receives milliseconds from SlowUpdate; the SyncVar passes the value to every client.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetNetworkPing(int _ping)
    {
        networkPing = _ping;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetCharacterLevel(int _localIndex, int _characterLevel)
    {
        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.CharacterLevel = _characterLevel;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetAccountLevel(float _accountLevel)
    {
        accountLevel = _accountLevel;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetEnteredGameScene(bool _enteredGameScene)
    {
        enteredGameScene = _enteredGameScene;
    }

    /// <summary>
    /// Sets character and skin in one write, so clients receive them together in a single list
    /// update.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetCharacterIndex(int _localIndex, int _characterIndex, int _skinIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.CharacterIndex = _characterIndex;
        _roomPlayerProperties.SkinIndex = _skinIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetSkinIndex(int _localIndex, int _skinIndex)
    {
        if (!CheckLocalIndexExists(_localIndex))
        {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.SkinIndex = _skinIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetWeaponIndex(int _localIndex, int _weaponIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.WeaponIndex = _weaponIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetHammerIndex(int _localIndex, int _hammerIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.HammerIndex = _hammerIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetBannerIndex(int _localIndex, int _bannerIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.BannerIndex = _bannerIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    /// <summary>
    /// Only the local index is checked; _emoteSpot must be within the bounds of EmoteIndexes.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetEmoteIndex(int _localIndex, int _emoteSpot, int _emoteIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex]; ;
        _roomPlayerProperties.EmoteIndexes[_emoteSpot] = _emoteIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }
    #endregion

    #region Getters

    /// <summary>
    /// Returns 0 for a missing slot and whenever the tutorial option is on, so a tutorial always
    /// uses character 0 whatever was chosen. GetPlayerName and GetStartPosition inherit this.
    /// </summary>
    public int GetCharacterIndex(int _localIndex)
    {
        if(!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        if (OptionsManager.Instance.GetTutorialRun()) {
            return 0;
        }
        else {
            return roomPlayerProperties[_localIndex].CharacterIndex;
        }
    }

    public int GetSkinIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        if (OptionsManager.Instance.GetTutorialRun()) {
            return 0;
        }
        else {
            return roomPlayerProperties[_localIndex].SkinIndex;
        }
    }

    /// <summary>
    /// Weapon, hammer, banner and emote getters return 0 for a missing slot and ignore the tutorial
    /// option.
    /// </summary>
    public int GetWeaponIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].WeaponIndex;
    }

    public int GetHammerIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].HammerIndex;
    }

    public int GetBannerIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].BannerIndex;
    }

    public int GetEmoteIndex(int _localIndex, int _emoteSpot)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].EmoteIndexes[_emoteSpot];
    }

    /// <summary>
    /// GameManager is checked first, so the game player wins if both managers exist. Returns null
    /// when neither manager exists.
    /// </summary>
    public PlayerBase GetPlayerRef(int _localIndex)
    {
        if (GameManager.Instance != null) {
            return GetGamePlayerRef(_localIndex);
        }
        else if (HubManager.Instance != null) {
            return GetHubPlayerRef(_localIndex);
        }

        return null;
    }

    /// <summary>
    /// No bounds guard here: the index must be within gamePlayerRefs.
    /// </summary>
    public GamePlayer GetGamePlayerRef(int _localIndex)
    {
        return gamePlayerRefs[_localIndex];
    }

    /// <summary>
    /// No bounds guard: the index must be within hubPlayerRefs.
    /// </summary>
    public HubPlayer GetHubPlayerRef(int _localIndex)
    {
        return hubPlayerRefs[_localIndex];
    }

    public RoomPlayerProperties GetRoomPlayerProperties(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex))
        {
            return blankRoomPlayerProperties;
        }

        int _index = Mathf.Clamp(_localIndex, 0, roomPlayerProperties.Count - 1);

        return roomPlayerProperties[_index];
    }

    public int GetRoomPlayerPropertiesCount()
    {
        return roomPlayerProperties.Count;
    }

    public int GetLocalPlayersPlaying()
    {
        return localPlayersPlaying;
    }

    /// <summary>
    /// Returns 0 for a missing slot; the text log messages use this value to identify players.
    /// </summary>
    public int GetPlayerIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].PlayerIndex;
    }

    public int GetLocalIndex(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].LocalIndex;
    }

    /// <summary>
    /// A missing slot yields the localized "game_player" term plus a 1-based number, e.g. index 2
    /// gives "&lt;term&gt; 3". With usernames hidden, the chosen character's name is used. With
    /// usernames shown, slot 0 keeps its stored name. Other slots show slot 0's name plus a number
    /// in Showcase mode or on instances this client does not own, and the localized term plus a
    /// number on the owner's own instance.
    /// </summary>
    public string GetPlayerName(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex))
        {
            return LocalizationManager.GetTermTranslation("game_player") + " " + System.Convert.ToString(_localIndex + 1);
        }

        string _text = roomPlayerProperties[_localIndex].PlayerName;
        // Passing the guard proves the list has at least one entry, so reading entry 0 cannot go
        // out of range.
        string _hostPlayerName = roomPlayerProperties[0].PlayerName;

        if (!OptionsManager.Instance.GetShowPlayerUsernames())
        {
            _text = ContentManager.Instance.GetCharacter(GetCharacterIndex(_localIndex)).GetCharacterName();
        }
        else
        {
            if (_localIndex > 0)
            {
                if (ConfigManager.Instance.GetMode() == ConfigManager.ConfigMode.Showcase || !isOwned)
                {
                    _text = _hostPlayerName + " " + System.Convert.ToString(_localIndex + 1);
                }
                else if (isOwned)
                {
                    _text = LocalizationManager.GetTermTranslation("game_player") + " " + System.Convert.ToString(_localIndex + 1);
                }
            }
        }
        
        return _text;
    }

    /// <summary>
    /// Defaults to slot 0, the first local player on this connection.
    /// </summary>
    public bool GetIsHost(int _localIndex = 0)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return false;
        }

        return roomPlayerProperties[_localIndex].IsHost;
    }

    public bool GetIsMuted()
    {
        return isMuted;
    }

    public bool GetIsPlaying(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return false;
        }

        return roomPlayerProperties[_localIndex].IsPlaying;
    }

    public bool GetIsReady(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return false;
        }

        return roomPlayerProperties[_localIndex].IsReady;
    }

    /// <summary>
    /// CmdSpawnHubPlayer and AddNewLocalPlayer use this flag to avoid spawning a second hub player
    /// for the same slot.
    /// </summary>
    public bool GetCreatingHubPlayer(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return false;
        }

        return roomPlayerProperties[_localIndex].CreatingHubPlayer;
    }

    public int GetNetworkPing()
    {
        return networkPing;
    }

    public float GetAccountLevel()
    {
        return accountLevel;
    }

    public int GetCharacterLevel(int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return 0;
        }

        return roomPlayerProperties[_localIndex].CharacterLevel;
    }

    public bool GetEnteredGameScene()
    {
        return enteredGameScene;
    }

    #endregion

    #region Setters

    public void SetHubPlayerRef(int _localIndex, HubPlayer _hubPlayer)
    {
        hubPlayerRefs[_localIndex] = _hubPlayer;
    }

    /// <summary>
    /// Also clears Mirror's readyToBegin on this instance, so the ready flow starts again for the
    /// match.
    /// </summary>
    public void SetGamePlayerRef(int _localIndex, GamePlayer _gamePlayer)
    {
        gamePlayerRefs[_localIndex] = _gamePlayer;

        //try and force the Mirror game room player's readyToBegin state to reset and wait for the beginning of the game!

        readyToBegin = false;
    }

    /// <summary>
    /// These setters change the list on whichever instance calls them. The Cmd wrappers below run
    /// them on the server, where SyncList changes replicate.
    /// </summary>
    public void SetIsPlaying(int _localIndex, bool _playing)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.IsPlaying = _playing;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    /// <summary>
    /// Waits half a second using CoolFunctions.GetWait, then applies SetIsPlaying.
    /// </summary>
    IEnumerator DelaySetIsPlaying(int _localIndex, bool _playing)
    {
        yield return CoolFunctions.GetWait(0.5f);

        SetIsPlaying(_localIndex, _playing);
    }

    public void SetCreatingHubPlayer(int _localIndex, bool _creatingHubPlayer)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.CreatingHubPlayer = _creatingHubPlayer;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    public void SetPlayerIndex(int _localIndex, int _playerIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.PlayerIndex = _playerIndex;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }

    /// <summary>
    /// _localSpot selects the entry and _localIndex is the value stored. Both must be valid list
    /// indices, but the guard tests only _localIndex.
    /// </summary>
    public void SetLocalIndex(int _localSpot, int _localIndex)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localSpot];
        _roomPlayerProperties.LocalIndex = _localIndex;
        roomPlayerProperties[_localSpot] = _roomPlayerProperties;
    }

    public void SetIsReady(int _localIndex, bool _isReady)
    {
        if (!CheckLocalIndexExists(_localIndex)) {
            return;
        }

        RoomPlayerProperties _roomPlayerProperties = roomPlayerProperties[_localIndex];
        _roomPlayerProperties.IsReady = _isReady;
        roomPlayerProperties[_localIndex] = _roomPlayerProperties;
    }
    #endregion

    /// <summary>
    /// Appends without checking for duplicates, so sending it twice for a slot adds a second entry
    /// and shifts later positions.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetupRoomPlayerProperties(bool _isPlaying, int _localIndex)
    {
        roomPlayerProperties.Add(new RoomPlayerProperties(_isPlaying, _localIndex));
    }

    [Command(requiresAuthority = false)]
    public void CmdSetIsPlaying(int _localIndex, bool _playing)
    {
        SetIsPlaying(_localIndex, _playing);
    }

    [Command(requiresAuthority = false)]
    public void CmdSetCreatingHubPlayer(int _localIndex, bool _creatingHubPlayer)
    {
        SetCreatingHubPlayer(_localIndex, _creatingHubPlayer);
    }

    [Command(requiresAuthority = false)]
    public void CmdSetPlayerIndex(int _localIndex, int _playerIndex)
    {
        SetPlayerIndex(_localIndex, _playerIndex);
    }

    [Command(requiresAuthority = false)]
    public void CmdSetLocalIndex(int _localSpot, int _localIndex)
    {
        SetLocalIndex(_localSpot, _localIndex);
    }

    /// <summary>
    /// Stores the flag on the server, then asks the owning client to re-evaluate readiness, then
    /// tells everyone if a player readied. The readied slot's state is passed explicitly, because
    /// the owner's copy of the list may not have received this write yet.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetIsReady(int _localIndex, bool _isReady)
    {
        SetIsReady(_localIndex, _isReady);

        TRpcCheckIfAllLocalPlayersAreReady(_localIndex, _isReady);

        if (_isReady) {
            RpcAnnouncePlayerReady(_localIndex);
        }
    }

    /// <summary>
    /// Runs only on the owning client. The connection counts as all-ready unless another playing
    /// slot is not ready, or the slot just changed is being unreadied; non-playing slots are
    /// ignored. Example: slots 0 and 1 playing, slot 1 ready, slot 0 readies gives true. If slot 1
    /// then unreadies, the result is false.
    /// </summary>
    [TargetRpc]
    public void TRpcCheckIfAllLocalPlayersAreReady(int _readiedLocalIndex, bool _ready)
    {
        bool _isAllReady = true;

        for (int i = 0; i < roomPlayerProperties.Count; i++)
        {
            if (_readiedLocalIndex != i && roomPlayerProperties[i].IsPlaying && !roomPlayerProperties[i].IsReady)
            {
                _isAllReady = false;
            }
            else if(_readiedLocalIndex == i && !_ready)
            {
                _isAllReady = false;
            }
        }

        // Mirror's ready command is sent only on a real change, avoiding repeated commands.
        if (readyToBegin != _isAllReady)
        {
            base.CmdChangeReadyState(_isAllReady);
        }

        // The lobby display for the changed slot is updated whether or not the aggregate changed.
        MainManager.Instance.GetLocalLobbyPlayerDisplay(_readiedLocalIndex).ReadyUp(_ready);
    }

    /// <summary>
    /// Server-side clear of every slot's ready flag. Indices beyond the list are skipped by
    /// SetIsReady's guard.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdResetReady()
    {
        for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
        {
            SetIsReady(i, false);
        }
    }

    /// <summary>
    /// Runs on the server. The creating flag is set before spawning, so a repeat request for the
    /// same slot does nothing. The hub player is spawned with this room player's connection as
    /// owner.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSpawnHubPlayer(int _localIndex, Vector3 _pos)
    {
        if (!GetCreatingHubPlayer(_localIndex)) {

            SetCreatingHubPlayer(_localIndex, true);
            SetLocalIndex(_localIndex, _localIndex);
            SetIsPlaying(_localIndex, true);

            HubPlayer _hubPlayer = Instantiate(hubPlayerPrefab, _pos, Quaternion.identity).GetComponent<HubPlayer>();
            NetworkServer.Spawn(_hubPlayer.gameObject, connectionToClient);

            // On the server, isOwned is true only when the owning client is the host in the same
            // process. There the index is set directly; otherwise the RPC sends it to clients.
            if (isOwned) {
                _hubPlayer.SetLocalIndex(_localIndex, true);
            }
            else {
                _hubPlayer.RpcSetLocalIndex(_localIndex);
            }

            // Links the hub player to this room player's Mirror room index, then plays the spawn
            // effect at the same position.
            _hubPlayer.SetRoomIndex(index);

            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Default, _pos, 3, false);
        }
    }

    /// <summary>
    /// Runs on every client, but the log entry appears only in online multiplayer.
    /// </summary>
    [ClientRpc]
    private void RpcAnnouncePlayerReady(int _localIndex)
    {
        if (MainManager.Instance.CheckIfOnlineMultiplayer()) {
            MainManager.Instance.GetTextLogController().CreateTextLogMessage(TextLogMessageType.PlayerReady, GetPlayerIndex(_localIndex));
        }
    }

    private bool CheckIfHubPlayerExists()
    {
        // Checks the count first, so indexing the hub player list with the room index cannot go
        // out of range.
        return HubManager.Instance.GetHubPlayersCount() > index && HubManager.Instance.GetHubPlayers()[index] != null;
    }

    /// <summary>
    /// Runs on the server, so the input-player check uses the server's InputHandlerManager. Local
    /// and room indices are set before Spawn so they exist when the object first goes out; the
    /// connection owns the result.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSpawnLocalGamePlayer(int _localIndex)
    {
        if(InputHandlerManager.Instance.GetInputPlayer(_localIndex) != null)
        {
            SetIsPlaying(_localIndex, true);

            GameObject _playerPrefab = SRBTNetworkRoomManager.Instance.playerPrefab;

            Vector3 _startPosition = GetStartPosition(_localIndex);

            GamePlayer _gamePlayer = Instantiate(_playerPrefab, _startPosition, Quaternion.identity).GetComponent<GamePlayer>();
            _gamePlayer.SetLocalIndex(_localIndex, false);
            _gamePlayer.SetRoomIndex(index);

            NetworkServer.Spawn(_gamePlayer.gameObject, connectionToClient);
        }
    }

    /// <summary>
    /// Takes the next start transform from the room manager. If that transform has a spawn point
    /// controller and the character is a Shark, the controller's water spawn is used; otherwise the
    /// transform's own position. A tutorial always resolves character 0.
    /// </summary>
    public Vector3 GetStartPosition(int _localIndex)
    {
        CharacterType _characterType = ContentManager.Instance.GetCharacter(GetCharacterIndex(_localIndex)).Character;

        Transform _startPosition = SRBTNetworkRoomManager.Instance.GetStartPosition();

        Vector3 _startPos = _startPosition.position;

        if (_startPosition.GetComponent<GamePlayerSpawnPointController>() != null)
        {
            if (_characterType == CharacterType.Shark)
            {
                _startPos = _startPosition.GetComponent<GamePlayerSpawnPointController>().GetWaterSpawnTrans().position;
            }
        }

        return _startPos;
    }

    /// <summary>
    /// Runs on every client and adds a spawn log entry when a MainManager exists.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnTextlog(int _localIndex)
    {
        if(MainManager.Instance != null)
        {
            MainManager.Instance.GetTextLogController().CreateTextLogMessage(TextLogMessageType.PlayerSpawn, GetPlayerIndex(_localIndex));
        }
    }

    public void ToggleMute()
    {
        isMuted = !isMuted;
    }

    /// <summary>
    /// Runs on the server and closes this room player's own client connection.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdDisconnectPlayer()
    {
        connectionToClient.Disconnect();
    }

    /// <summary>
    /// In the room state, an owner returning from a game clears the returned flag after 0.75 s; in
    /// every other room-state case each instance plays the enter sound. Only the owner starts
    /// SlowUpdate.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (MainManager.Instance.GetGameRoomStateIsRoom())
        {
            if (MainManager.Instance.GetReturnedToLobbyFromGame())
            {
                if (isOwned)
                {
                    StartCoroutine(ResetReturnedToLobbyFromGame());
                }
            }
            else {
                audioHubEnter.PlayOneShot();
            }
        }

        if (isOwned) 
        {
            StartCoroutine(SlowUpdate());
        }
    }

    private void OnDestroy()
    {
        // The leave sound is suppressed outside the room state and while joining a lobby or direct
        // joining.
        if (MainManager.Instance.GetGameRoomStateIsRoom() && !QueueManager.Instance.GetJoiningLobby() && !QueueManager.Instance.GetDirectJoining()) {
            audioHubLeave.PlayOneShot();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Loops until Unity stops the coroutine when this object is destroyed. Each pass counts
    /// playing entries among the first MAX_PLAYER_COUNT, skipping positions beyond the list.
    /// </summary>
    IEnumerator SlowUpdate()
    {
        while (true) 
        {
            yield return CoolFunctions.GetWait(SLOW_UPDATE_TIME);

            int _localPlayersPlaying = 0;

            for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
            {
                if(GetRoomPlayerPropertiesCount() > i && roomPlayerProperties[i].IsPlaying)
                {
                    _localPlayersPlaying++;
                }
            }

            localPlayersPlaying = _localPlayersPlaying;

            if (NetworkClient.active)
            {
                // NetworkTime.rtt is in seconds; it is scaled and truncated to whole milliseconds,
                // e.g. 0.0427 s gives 42.
                CmdSetNetworkPing((int)(NetworkTime.rtt * 1000));
            }
        }
    }

    IEnumerator ResetReturnedToLobbyFromGame()
    {
        yield return CoolFunctions.GetWait(0.75f);

        MainManager.Instance.SetReturnedToLobbyFromGame(false);
    }

    /// <summary>
    /// Picks the next local index as the number of playing entries, which assumes playing slots are
    /// filled from 0 upward. Example: slots 0 and 1 playing gives index 2, spawned at the spawn
    /// well's point.
    /// </summary>
    public void AddNewLocalPlayer()
    {
        int _localIndex = 0;

        for (int i = 0; i < roomPlayerProperties.Count; i++)
        {
            if (roomPlayerProperties[i].IsPlaying)
            {
                _localIndex += 1;
            }
        }

        if (!GetCreatingHubPlayer(_localIndex)) {
            CmdSpawnHubPlayer(_localIndex, HubManager.Instance.GetSpawnWellController().GetSpawnPoint());
        }
    }

    /// <summary>
    /// True only for 0 ≤ index &lt; list count. Example: a count of 4 accepts 0 to 3 and rejects -1
    /// and 4. All guarded getters and setters rely on this check.
    /// </summary>
    public bool CheckLocalIndexExists(int _localIndex)
    {
        if (GetRoomPlayerPropertiesCount() > _localIndex && _localIndex >= 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends CmdResetReady once per list entry; each of those commands clears every slot on its
    /// own.
    /// </summary>
    public void ResetLocalReadies()
    {
        for (int i = 0; i < roomPlayerProperties.Count; i++)
        {
            CmdResetReady();
        }
    }
}
