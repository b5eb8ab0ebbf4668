using System.Collections;
using System.Collections.Generic;
using Mirror;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

/// <summary>
/// Runs the matchmaking queue: only one queue behavior coroutine drives hosting, joining or going
/// offline at a time, while a slow loop searches public lobbies and falls back to hosting.
/// </summary>
public class QueueManager : Singleton<QueueManager>
{
    private const float QUEUE_ATTEMPT_TIME = 1.25f;
    /// <summary>
    /// With a 1.25 second tick, eight search attempts give roughly ten seconds of searching before
    /// the player becomes a public host.
    /// </summary>
    private const float QUEUE_ATTEMPT_MAX = 8;

    [SerializeField]
    [ReadOnly]
    private QueueBehaviorType currentBehavior;
    private Coroutine currentQueueCoroutine;
    private Coroutine currentBehaviorCoroutine;

    // LOBBY
    public const string LOBBY_DATA_NAME = "name";
    public const string LOBBY_DATA_VERSION_NUMBER = "Version_Number";
    
    public const string LOBBY_CHARACTER_INDEX = "HostCharacter";
    public const string LOBBY_SKIN_INDEX = "HostSkin";
    public const string LOBBY_WEAPON_INDEX = "HostWeapon";
    public const string LOBBY_BANNER_INDEX = "HostBanner";

    public const string LOBBY_PARTY_SIZE = "Party_Size";

    public const string LOBBY_DATA_GAME_STATE = "game_state";
    public const string GAME_STATE_GAME = "GAME";
    public const string GAME_STATE_ROOM = "ROOM";

    public const string LOBBY_DATA_LOCAL_STATE = "local_state";
    public const string LOCAL_STATE_LOCAL = "LOCAL";
    public const string LOCAL_STATE_ONLINE = "ONLINE";

    public const string TERM_JOIN_WRONG_VERSION_NUMBER = "menu_lobby_join_wrong_version";
    public const string TERM_JOIN_IN_GAME = "menu_lobby_join_in_game";
    public const string TERM_JOIN_LOCAL = "menu_lobby_join_local";

    public const string TERM_CANT_ONLINE_WHEN_LOCAL = "menu_matchmaking_local_message";

    public const string TERM_MISC_WRONG = "menu_lobby_join_error";

    public const string TERM_HOSTING_LOBBY_PUBLIC = "menu_hosting_lobby_public";
    public const string TERM_HOSTING_LOBBY_PRIVATE = "menu_hosting_lobby_private";
    public const string TERM_HOSTING_LOBBY_FRIENDS = "menu_hosting_lobby_friends";

    public const string HostAddressKey = "HostAddress";

    private ulong lobbyID = 0;

    private ulong joiningLobbyID = 0;

    private ulong richFriendLobbyID = 0;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject messagePopupPrefab;

    [Header("References")]
    [SerializeField]
    private CanvasGroup searchCanvasGroup;

    [SerializeField]
    private CanvasGroup hostCanvasGroup;
    [SerializeField]
    private TMP_Text hostText;

    [SerializeField]
    private string directJoinAddress = "localhost";

    [Header("Host")]
    [SerializeField]
    private bool isHosting = false;

    [SerializeField]
    private bool isHostingLobby = false;

    [SerializeField]
    private bool isHostingMultiLobby = false;

    [SerializeField]
    private bool stoppingProcesses = false;
    [SerializeField]
    private bool stoppingHost = false;

    [Header("Queue")]
    [SerializeField]
    private bool queueHosting = false;

    [SerializeField]
    private int queueAttempts = 0;

    [SerializeField]
    private bool searchingForPublicRooms = false;

    [SerializeField]
    private bool searchingConnecting = false;

    [Header("Joining")]
    [SerializeField]
    private bool joiningLobby = false;

    [SerializeField]
    private bool joiningLobbyConnecting = false;
    
    [SerializeField]
    private bool directJoining = false;

    private bool lobbyInGameState = false;
    private bool lobbyInLocalState = false;
    private int partySize = 1;

    // rescache
    private TitleScreenController titleScreenController;
    private OfflineSceneController offlineSceneController;
    
    private SRBTAPIHandlerModuleBase srbtAPIHandler;

    // ========== UNITY METHODS ========== //

    private void Start()
    {
        // The API handler module is cast to the game-specific base; every later call in this class
        // goes through it, so Start must run before any other member is used.
        srbtAPIHandler = (SRBTAPIHandlerModuleBase) APIManager.Instance.GetAPIHandlerModule();

        srbtAPIHandler.QueueManagerStart();

        StartCoroutine(SlowUpdate());
    }

    private void Update()
    {
        // If we are hosting, we need to make sure nothing goes wrong
        if (isHosting)
        {
            // Quit if network server isn't active for some reason
            if(!NetworkServer.active)
            {
                // Hosting is dropped when the server stops by any path, so isHosting never
                // outlives the server.
                SetIsHosting(false);
            }

            // Quit if we are in multiplayer
            isHostingMultiLobby = MainManager.Instance.CheckIfOnlineMultiplayer();
        }

        // Make sure queue hosting doesn't bother if we are in multiplayer
        if(queueHosting && isHostingMultiLobby)
        {
            // Queue hosting is dropped once an online multiplayer session exists, which also hides
            // the search text below.
            SetQueueHosting(false);
        }

        // Show the search text if we are searching for matches or if we are currently queue hosting
        searchCanvasGroup.alpha = searchingForPublicRooms || queueHosting ? 1 : 0;

        // Show the host text if we aren't queuehosting and we have a lobby, and if players are allowed to join AND if the room isn't full
        hostCanvasGroup.alpha = !queueHosting && GetActiveHosting() && !MainManager.Instance.GetGameRoomStateIsGame() && !MainManager.Instance.GetConnectingScreen().GetActive() && SRBTNetworkRoomManager.Instance.roomSlots.Count < SRBTNetworkRoomManager.Instance.maxConnections ? 1 : 0;

        hostText.text = srbtAPIHandler.GetHostTypeText();
    }

    /// <summary>
    /// Periodically updates the API and runs the public search attempts of the queue
    /// </summary>
    /// <returns></returns>
    private IEnumerator SlowUpdate()
    {
        // Infinite loop yeah
        while(true)
        {
            // Time of update
            yield return CoolFunctions.GetWait(QUEUE_ATTEMPT_TIME);

            // The API is refreshed every tick, even when no search is running.
            UpdateAPI();

            // Only do attempt things if we can attempt
            if (GetAbleToSearch())
            {

                // Continue looping through public searchs
                if (queueAttempts < QUEUE_ATTEMPT_MAX)
                {
                    srbtAPIHandler.CallRefreshLobbies();
                    queueAttempts++;
                }

                // Send to false state to become host
                else
                {
                    // Runs every tick once the limit is reached, until ChangeQueueToPublicHost
                    // turns searching off.
                    ChangeQueueToPublicHost();
                }
            }
        }
    }

    /// <summary>
    /// Continue updating new information
    /// </summary>
    private void UpdateAPI()
    {
        // Send a lobby update to the api what the lobby is in
        if(SRBTNetworkRoomManager.Instance != null)
        {
            // Update local state
            bool newLocalState = !MainManager.Instance.CheckIfOnlineJoinable();
            // Local and game state are only sent when they change, so the lobby data is not
            // rewritten each tick.
            if(lobbyInLocalState != newLocalState)
            {
                lobbyInLocalState = newLocalState;
                srbtAPIHandler.UpdateLocalState(GetLobbyID());
            }

            // Update game state
            bool newGameState = MainManager.Instance.GetGameRoomStateIsGame();
            if(lobbyInGameState != newGameState)
            {
                lobbyInGameState = newGameState;
                srbtAPIHandler.UpdateGameState(GetLobbyID());
            }

            // Post new party size to the API if we are host and we aren't in a full on online server
            if(GetIsHost() && MainManager.Instance.GetGameRoomStateIsRoom() && !MainManager.Instance.CheckIfLocalMultiplayer())
            {
                partySize = SRBTNetworkRoomManager.Instance.roomSlots.Count;
                srbtAPIHandler.UpdatePartySize(partySize);

                // New line of code to validate a fix for when players join in-game and still get broken stuff
                int currentHostCharacter = ContentManager.Instance.GetCurrentCharacter(0).CharacterOrder;
                srbtAPIHandler.UpdateHostCharacter(currentHostCharacter);
                srbtAPIHandler.UpdateHostSkin(ContentManager.Instance.GetSkinIndexEquippedForCharacter(0, currentHostCharacter));
                srbtAPIHandler.UpdateHostWeapon(ContentManager.Instance.GetCurrentWeapon(0).WeaponOrder);
                srbtAPIHandler.UpdateHostBanner(MainManager.Instance.GetBannerIndex(0));
            }
        }
    }

    // ========== HOSTING STUFF ========== //

    /// <summary>
    /// Called from terminal, single-player, or join. Takes a single start game type for a bunch of different stuff
    /// </summary>
    /// <param name="_startGameType"></param>
    public void EnterGame(GameObject _gameObject, StartGameType _startGameType)
    {
        Singleton<OptionsManager>.Instance.SetIsOnline(_startGameType == StartGameType.Offline ? false : true);
        AchievementManager.Instance.ValidateAchievementsOnPlatform(APIManager.Instance.GetPlayerIdentifier());

        LoadingManager.Instance.LoadScene("Offline", _gameObject.scene);

        // A join does not queue a host here, because RealJoinLobby queues the Join behavior
        // itself.
        if (_startGameType != StartGameType.Join)
        {
            AttemptToHostLobby(_startGameType == StartGameType.Offline ? QueueBehaviorType.Offline : QueueBehaviorType.Host);
        }
    }

    /// <summary>
    /// Called from the terminal when the offline info gets to the terminal
    /// Pushes lobby to public but if can't find match within timeframe, hard host
    /// </summary>
    public void AttemptToHostLobby(QueueBehaviorType _queueType = QueueBehaviorType.Host)
    {
        // Try to host the lobby if nothing is running
        if (currentBehavior == QueueBehaviorType.Idle)
        {
            Debug.Log("Queueing up hosting!");
            EnterQueue(_queueType);
        }

        // Quit because we got shot down
        else
        {
            Debug.Log("Stopping hosting since something else is running!");
        }
    }

    /// <summary>
    /// If we get the green light, host the lobby!
    /// </summary>
    private void HostLobby()
    {
        srbtAPIHandler.CallHostLobby();
    }

    /// <summary>
    /// Sets host lobby type, used to know the state for when we are matchmaking. We can full close back to offline, reopen as a new host, or just unmerge as client
    /// </summary>
    /// <param name="_lobbyType"></param>
    public void SetHostLobbyType(HostLobbyType _lobbyType)
    {
        srbtAPIHandler.SetHostLobbyType(_lobbyType);
    }

    // ========== QUEUE BEHAVIORS ========== //

    /// <summary>
    /// Enter a new queue with a new behavior.
    /// The first function called by all external functions
    /// </summary>
    /// <param name="_behavior"></param>
    private void EnterQueue(QueueBehaviorType _behavior)
    {
        // Stop the current coroutine operation
        if(currentQueueCoroutine != null)
        {
            StopCoroutine(currentQueueCoroutine);
        }
        if(currentBehaviorCoroutine != null)
        {
            StopCoroutine(currentBehaviorCoroutine);
        }

        // Switch to new behavior
        SetCurrentBehavior(_behavior);
        currentQueueCoroutine = StartCoroutine(Queue());
    }

    /// <summary>
    /// Starts the routine that belongs to the current behavior
    /// </summary>
    /// <returns></returns>
    private IEnumerator Queue()
    {
        switch (currentBehavior)
        {
            case QueueBehaviorType.Idle:
                break;
            case QueueBehaviorType.Offline:
                currentBehaviorCoroutine = StartCoroutine(QueueLogicOffline());
                break;
            case QueueBehaviorType.Host:
                currentBehaviorCoroutine = StartCoroutine(QueueLogicHost());
                break;
            case QueueBehaviorType.Join:
                currentBehaviorCoroutine = StartCoroutine(QueueLogicJoin());
                break;
        }

        // Queue only starts the behavior coroutine and ends at once; the started coroutine keeps
        // running on its own.
        yield break;
    }

    /// <summary>
    /// Waits until the active scene is the given offline scene or Room and no load is running,
    /// starting the offline scene from the title screen if needed.
    /// </summary>
    private IEnumerator QueueLogicStopProcesses(string _offlineRoom)
    {
        stoppingProcesses = true;

        // If we have started the game since then, stop operation
        if (SceneManager.GetActiveScene().name == "Game")
        {
            Debug.Log("Stopped the queue operation since the player is in a game!");
            yield break;
        }

        // Load offline if we arent already in offline, and wait until loading is done
        while((SceneManager.GetActiveScene().name != _offlineRoom  && SceneManager.GetActiveScene().name != "Room") || LoadingManager.Instance.GetLoading())
        {
            // Wait until loading is done
            if (LoadingManager.Instance.GetLoading())
            {
                // Wait a frame while the load runs.
                yield return null;
            }

            // Try to connect
            else if (titleScreenController != null)
            {
                if (titleScreenController.GoToOfflineScene(StartGameType.Join))
                {
                    // The controller is cleared after one successful call, so the offline scene is
                    // requested only once.
                    titleScreenController = null;
                }

                // Quit if we hit null in any pace, meaning theres an error
                else
                {
                    Debug.Log("Stopping the queue due to an error starting the game!");
                    yield break;
                }
            }

            // Wait a frame until the scene changes
            else
            {
                yield return null;
            }
        }
        stoppingProcesses = false;
    }

    private IEnumerator QueueLogicStopHost()
    {
        stoppingHost = true;

        bool triggerStop = false;

        // Wait until server is closed
        while (NetworkServer.active)
        {
            // Trigger a stop host
            if (!triggerStop)
            {
                SRBTNetworkRoomManager.Instance.StopHost();
                triggerStop = true;
            }

            yield return null;
        }

        // Wait until the offlinescene has loaded
        while(offlineSceneController == null)
        {
            yield return null;
        }

        // Wait until the offline scene is ready
        while(!offlineSceneController.GetReady())
        {
            yield return null;
        }

        stoppingHost = false;
    }

    /// <summary>
    /// Waits for existing processes to close, then hosts the lobby
    /// </summary>
    private IEnumerator QueueLogicOffline()
    {
        // Ensure everything is done closing for sure
        StartCoroutine(QueueLogicStopProcesses("Offline"));

        while(stoppingProcesses)
        {
            yield return CoolFunctions.GetWait(0.025f);
        }

        // Start host lobby after everything is closed
        HostLobby();
    }

    /// <summary>
    /// Start hosting based on the above logic
    /// </summary>
    /// <returns></returns>
    private IEnumerator QueueLogicHost()
    {
        StartCoroutine(QueueLogicStopProcesses("Offline"));

        while (stoppingProcesses)
        {
            yield return CoolFunctions.GetWait(0.025f);
        }

        StartCoroutine(QueueLogicStopHost());

        while (stoppingHost)
        {
            yield return CoolFunctions.GetWait(0.025f);
        }

        // Call the host lobby function after all conditions are corrected
        HostLobby();
    }

    /// <summary>
    /// The ugliest part about the queue cause we have to manage stopping a bunch of differenet systems
    /// 
    /// Ensure we are not in game
    /// 
    /// Switch to offline scene correctly
    /// 
    /// Wait for it to load
    /// 
    /// Join lobby because we finally got here
    /// </summary>
    /// <returns></returns>
    private IEnumerator QueueLogicJoin()
    {
        StartCoroutine(QueueLogicStopProcesses("Offline"));

        while (stoppingProcesses)
        {
            yield return CoolFunctions.GetWait(0.025f);
        }

        StartCoroutine(QueueLogicStopHost());

        while (stoppingHost)
        {
            yield return CoolFunctions.GetWait(0.025f);
        }

        // The loadout screen and popup are closed before the join call so they do not block the
        // joined session.
        CloseStuffWhenJoining();
        srbtAPIHandler.CallJoinLobby();
    }

    /// <summary>
    /// Get the current behavior type
    /// </summary>
    /// <returns></returns>
    public QueueBehaviorType GetCurrentBehavior()
    {
        return currentBehavior;
    }

    /// <summary>
    /// From private to public host! 
    /// We want to change the settings for player to become a public lobby
    /// </summary>
    private void ChangeQueueToPublicHost()
    {
        SetSearchForMatch(false);
        SetIsHostingLobby(true);
        SetHostLobbyType(HostLobbyType.Public);

        // Host full time
        SetQueueHosting(true);
    }

    public void EndQueueHosting()
    {
        // Resets the attempts so the next search gets the full attempt limit again.
        queueAttempts = 0;
        SetIsHostingLobby(false);
        SetQueueHosting(false);
    }

    // ========== EXTERNAL CALLS ========== //

    public void ConnectTitleScreenController(TitleScreenController _controller)
    {
        titleScreenController = _controller;
    }

    public void ConnectOfflineSceneController(OfflineSceneController _controller)
    {
        offlineSceneController = _controller;
    }

    /// <summary>
    /// Called from the UI List button, sends request to the API
    /// </summary>
    /// <param name="_lobbyID"></param>
    public void RequestJoinLobbyFromList(ulong _lobbyID)
    {
        srbtAPIHandler.CallRequestJoinLobbyFromList(_lobbyID);
    }

    /// <summary>
    /// Init the try connect with a temporary wait time for possible failsafes
    /// </summary>
    /// <param name="_lobbyID"></param>
    /// <returns></returns>
    public IEnumerator TryJoinLobby(ulong _lobbyID)
    {
        // The short wait runs before the joining flag clears and the join begins.
        yield return CoolFunctions.GetWait(0.1f);
        UnityEngine.Debug.Log("HEYYYYY");

        SetJoiningLobby(false);
        RealJoinLobby(_lobbyID);
    }

    /// <summary>
    /// Final hook to joining a game, second to last
    /// </summary>
    /// <param name="_joiningLobbyID"></param>
    public void RealJoinLobby(ulong _joiningLobbyID)
    {
        // IDs below 5 are treated as invalid lobbies and rejected with the generic error.
        if (_joiningLobbyID < 5)
        {
            PopupManager.Instance.CreatePopup(messagePopupPrefab);
            PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_MISC_WRONG));
            return;
        }

        // Check if we can join based on version number
        if (srbtAPIHandler.CheckIfLobbyJoiningIsOnWrongVersion(_joiningLobbyID))
        {
            PopupManager.Instance.CreatePopup(messagePopupPrefab);
            PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_JOIN_WRONG_VERSION_NUMBER));
            return;
        }

        // Check if the lobby is in game or terminal
        if (srbtAPIHandler.CheckIfLobbyJoiningIsInGame(_joiningLobbyID))
        {
            PopupManager.Instance.CreatePopup(messagePopupPrefab);
            PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_JOIN_IN_GAME));
            return;
        }

        // Check if the lobby is set to local lobby
        if (srbtAPIHandler.CheckIfLobbyJoiningIsLocal(_joiningLobbyID))
        {
            PopupManager.Instance.CreatePopup(messagePopupPrefab);
            PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_JOIN_LOCAL));
            return;
        }

        // Check if we can join because we are on a local server
        if (MainManager.Instance.CheckIfLocalMultiplayer())
        {
            PopupManager.Instance.CreatePopup(messagePopupPrefab);
            PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_CANT_ONLINE_WHEN_LOCAL));
            return;
        }

        // A valid join ends any public search first, so the search loop cannot turn the player
        // into a host mid-join.
        SetSearchForMatch(false);
        SetJoiningLobbyID(_joiningLobbyID);
        EnterQueue(QueueBehaviorType.Join);
    }

    public void DisconnectAllNonHosts()
    {
        // Walks backwards because disconnecting a player may remove its slot from the list.
        for(int i = SRBTNetworkRoomManager.Instance.roomSlots.Count - 1; i >= 0; i--)
        {
            SRBTNetworkRoomPlayer roomPlayer = SRBTNetworkRoomManager.Instance.roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();

            // If the player isnt host, disconnect them
            if (!roomPlayer.GetIsHost(0))
            {
                CallLeaveLobby(roomPlayer);
            }
        }
    }

    public void CallLeaveLobby(SRBTNetworkRoomPlayer _roomPlayer)
    {
        _roomPlayer.CmdDisconnectPlayer();
    }

    /// <summary>
    /// Close things when we are joining so we are free to roam
    /// </summary>
    private void CloseStuffWhenJoining()
    {
        Debug.Log("Closing loadout screen!");
        MainManager.Instance.ToggleLoadoutScreen(false);

        if(PopupManager.Instance.GetCurrentPopup() != null)
        {
            PopupManager.Instance.GetCurrentPopup().Nuke();
        }
    }

    // ========== SETS ========== //

    #region Sets
    /// <summary>
    /// Is the player hosting a lobby?
    /// </summary>
    /// <returns></returns>
    public bool GetIsHost()
    {
        return isHosting;
    }

    public bool GetSearchingForPublicRooms()
    {
        return searchingForPublicRooms;
    }

    public bool GetAbleToSearch()
    {
        // Searching pauses while a connection attempt is running.
        return searchingForPublicRooms && !searchingConnecting;
    }

    public bool GetJoiningLobby()
    {
        return joiningLobby;
    }

    public bool GetAbleToJoin()
    {
        return joiningLobby && !joiningLobbyConnecting;
    }

    public bool GetActiveHosting()
    {
        return isHosting && GetHostingLobby();
    }

    public bool GetHostingLobby()
    {
        return isHostingLobby || isHostingMultiLobby;
    }

    public ulong GetLobbyID()
    {
        return lobbyID;
    }

    public ulong GetJoiningLobbyID()
    {
        return joiningLobbyID;
    }

    public ulong GetRichFriendID()
    {
        return richFriendLobbyID;
    }

    public string GetDirectJoinAddress()
    {
        return directJoinAddress;
    }

    public bool GetDirectJoining()
    {
        return directJoining;
    }

    public bool GetQueueHosting()
    {
        return queueHosting;
    }

    /// <summary>
    /// Sets the queue behavior
    /// </summary>
    /// <param name="_behavior"></param>
    public void SetCurrentBehavior(QueueBehaviorType _behavior)
    {
        currentBehavior = _behavior;
    }

    /// <summary>
    /// Called from the terminal objects when the player clicks new room
    /// </summary>
    /// <param name="_on"></param>
    public void SetSearchForMatch(bool _on)
    {
        // Any change to searching restarts the attempt count.
        queueAttempts = 0;

        searchingForPublicRooms = _on;

        if (_on)
        {
            srbtAPIHandler.CallRefreshLobbies();
        }
        else
        {
            // Turning the search off also ends any queue hosting and clears the connecting flag.
            EndQueueHosting();
            SetSearchingConnecting(false);
        }
    }

    /// <summary>
    /// When we are trying to join lobbies in queue loops
    /// </summary>
    /// <param name="_on"></param>
    public void SetJoiningLobby(bool _on)
    {
        joiningLobby = _on;

        // Leaving the join state also clears the connecting flag so GetAbleToJoin is false
        // afterwards.
        if(!_on)
        {
            joiningLobbyConnecting = false;
        }
    }

    public void SetJoiningLobbyID(ulong _lobbyID)
    {
        joiningLobbyID = _lobbyID;
    }

    public void SetRichFriendID(ulong _friendID)
    {
        richFriendLobbyID = _friendID;
    }

    public void SetIsHosting(bool _on)
    {
        isHosting = _on;
    }

    /// <summary>
    /// This function is really confusing.
    /// This controls all the networking stuff but ALSO made it so you can play a multiplayer game offline.
    /// </summary>
    /// <param name="_on"></param>
    public void SetIsHostingLobby(bool _on)
    {
        // Clearing the lobby while still hosting keeps local hosting running, turns off online
        // hosting, and kicks the player out of a game or drops remote players.
        isHostingLobby = _on;

        // If we are hosting still, make sure everything is going swell
        if (isHosting)
        {
            // If lobby is closed, send to offline scene
            // "False" means we are unhosting the lobby but continuing hosting offline
            if(!_on)
            {
                srbtAPIHandler.CallTurnOffHosting();
            }

            // If we're in game
            // Kick the player back to terminal
            if (MainManager.Instance.GetGameRoomStateIsGame() && GameManager.Instance != null)
            {
                GameManager.Instance.GetGameCanvas().QuitGame();
            }

            // If we're joining online
            // Kick any players that might have connected to my network
            else if (MainManager.Instance.CheckIfOnlineMultiplayer())
            {
                DisconnectAllNonHosts();
            }
        }
    }

    public void SetLobbyGameState(bool _inGame)
    {
        // Always sends the lobby ID "0", not the stored lobbyID field.
        srbtAPIHandler.SetLobbyDataInGame("0", _inGame);
    }

    public void SetLobbyID(ulong _lobbyID)
    {
        lobbyID = _lobbyID;
    }

    public void SetSearchingConnecting(bool _on)
    {
        searchingConnecting = _on;
    }

    public void SetDirectJoinAddress(string _address)
    {
        directJoinAddress = _address;
    }

    public void SetDirectJoining(bool _on)
    {
        directJoining = _on;
    }

    public void SetQueueHosting(bool _on)
    {
        queueHosting = _on;
    }
    #endregion
}
