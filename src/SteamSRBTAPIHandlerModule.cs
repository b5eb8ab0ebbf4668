/*
 * Connects the game's platform-neutral handler base to Steamworks. It answers capability queries,
 * creates, finds and joins Steam lobbies for the Mirror room manager, publishes lobby metadata,
 * reads and writes challenge leaderboards, unlocks achievements and sets rich presence. Nearly all
 * Steam work is asynchronous: lobby callbacks registered in QueueManagerStart, and CallResult
 * handles set per request, deliver results to the On* methods, which then update QueueManager,
 * HubManager menus and the fields here. Lobby search is a chain in which CallGetLobbiesList
 * requests a list, OnGetLobbyList fills lobbyIDs and requests each lobby's data, and every data
 * update flows into OnGetLobbyData. Leaderboards must be found, which sets s_currentLeaderboard
 * and s_allLeaderboard, before scores are downloaded or uploaded.
 */
using UnityEngine;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

using Steamworks;

public class SteamSRBTAPIHandlerModule : SRBTAPIHandlerModuleBase {

    #region Variables

    #region Steam Values
    [Header("Steam Values")]

    [SerializeField] private bool richPresenceEnabled = false;

    /// <summary>
    /// Number of int detail slots stored with each leaderboard score. GenerateSteamScoreDetails
    /// writes them and OnLeaderboardDownloadResult reads them in one fixed order: player count,
    /// biome, level, wave, loop, character, skin, weapon, raft. A change here must keep both in
    /// step.
    /// </summary>
    public const int STEAM_CHALLENGE_DETAILS_AMOUNT = 9;
    /// <summary>
    /// Default row count for leaderboard downloads; in the around-user mode GetLeaderBoardData
    /// splits it into the rank range -50 to 50.
    /// </summary>
    private const int STEAM_CHALLENGE_ENTRY_DISPLAY_AMOUNT = 100;

    /// <summary>
    /// Kept as fields so the callback registrations stay referenced for this object's lifetime.
    /// They are created only in QueueManagerStart, and only when Steam is initialized.
    /// </summary>
    protected Callback<LobbyCreated_t> lobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested;
    protected Callback<GameRichPresenceJoinRequested_t> gameLobbyRichJoinRequested;
    protected Callback<LobbyEnter_t> lobbyEntered;
    protected Callback<LobbyMatchList_t> lobbyList;
    protected Callback<LobbyDataUpdate_t> lobbyDataUpdated;

    /// <summary>
    /// IDs from the latest lobby list request. CallGetLobbiesList clears it, OnGetLobbyList appends
    /// to it, and SteamSearchForPublicRoom scans it on each data update.
    /// </summary>
    protected List<CSteamID> lobbyIDs = new List<CSteamID>();

    /// <summary>
    /// Used by CallHostLobby when creating a lobby and by GetHostTypeText; only SetHostLobbyType
    /// changes it, and only on the host.
    /// </summary>
    private ELobbyType steamLobbyType = ELobbyType.k_ELobbyTypePrivate;
    /// <summary>
    /// Set by SetDistanceFilterType and reapplied by CallGetLobbiesList before every list request.
    /// </summary>
    private ELobbyDistanceFilter steamDistanceFilterType = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault;

    /// <summary>
    /// Slice of the board that GetLeaderBoardData downloads whenever the find callback or
    /// SetScoreDisplayType triggers it.
    /// </summary>
    private ELeaderboardDataRequest steamScoreDisplayType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
    /// <summary>
    /// Squad count of the board last selected by SetSelectedChallengeLeaderboard; it is also passed
    /// to the player's own entry display.
    /// </summary>
    private int leadboardSquadCountViewing = 0;

    /// <summary>
    /// Set by the per-squad find callback whether or not the find succeeded; UploadChallengeScore
    /// refuses to upload until then.
    /// </summary>
    private bool leaderboardsInitialized = false;

    /// <summary>
    /// The two find results are separate fields, so the per-squad lookup and the combined lookup
    /// (squad count 0) can be pending at the same time.
    /// </summary>
    private CallResult<LeaderboardFindResult_t> m_findResultLeaderboard = new CallResult<LeaderboardFindResult_t>();
    private CallResult<LeaderboardFindResult_t> m_allFindResultLeaderboard = new CallResult<LeaderboardFindResult_t>();
    private CallResult<LeaderboardScoreUploaded_t> m_uploadResultLeaderboard = new CallResult<LeaderboardScoreUploaded_t>();
    private CallResult<LeaderboardScoreUploaded_t> m_allUploadResultLeaderboard = new CallResult<LeaderboardScoreUploaded_t>();
    private CallResult<LeaderboardScoresDownloaded_t> m_downloadResultLeaderboard = new CallResult<LeaderboardScoresDownloaded_t>();

    /// <summary>
    /// Board for the selected challenge and squad count. Every download reads from it, and every
    /// upload writes to it.
    /// </summary>
    private SteamLeaderboard_t s_currentLeaderboard;
    /// <summary>
    /// Board built with squad count 0, which holds every squad size. It is only uploaded to and is
    /// never downloaded here.
    /// </summary>
    private SteamLeaderboard_t s_allLeaderboard;
    /// <summary>
    /// Replaced by a new list on every download, then handed to the modifier menu.
    /// </summary>
    private List<ChallengeLeaderboardEntry> challengeLeaderboardDataset = new List<ChallengeLeaderboardEntry>();
    /// <summary>
    /// Challenge type of the latest find. When a download arrives, it decides whether didTheDaily
    /// or didTheWeekly is updated.
    /// </summary>
    private ChallengeType challengeTypeViewing = ChallengeType.Daily;
    /// <summary>
    /// True when the last download made while viewing the daily board listed the local player.
    /// </summary>
    private bool didTheDaily = false;
    private bool didTheWeekly = false;

    /// <summary>
    /// Filled by TestAchievement with whether the achievement is already unlocked, so
    /// UnlockAchievement can skip a repeated set and store.
    /// </summary>
    private bool unlockTest = false;

    #endregion

    #endregion

    #region Functions

    /// <summary>
    /// Reports whether the Steam API initialized. QueueManagerStart and CallInvite do nothing with
    /// Steam when this is false.
    /// </summary>
    public override bool GetConnectedToPlatform() {
        return SteamManager.Initialized;
    }

    public override string GetPlayerIdentifier() {
        return SteamUser.GetSteamID().ToString();
    }

    public override string GetPlayerName() {
        return SteamFriends.GetPersonaName();
    }

    /// <summary>
    /// Unity calls this on quit. Only the host explicitly leaves its lobby here; clients are not
    /// told to leave.
    /// </summary>
    protected void OnApplicationQuit() {
        if(Singleton<QueueManager>.Instance.GetIsHost()) {
            SteamMatchmaking.LeaveLobby((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID());
        }
       
    }

    /// <summary>
    /// Maps the Steam game language code to a language name string. Several Steam codes share one
    /// name; for example, "brazilian" and "portuguese" both give "Portuguese (Brazil)". Any code
    /// not listed falls through to "English".
    /// </summary>
    public override string GetSystemLanguage() {
        switch(SteamApps.GetCurrentGameLanguage()) {
            case "schinese":
                return "Chinese (Simplified)";
            case "tchinese":
                return "Chinese (Simplified)";
            case "portuguese":
                return "Portuguese (Brazil)";
            case "brazilian":
                return "Portuguese (Brazil)";
            case "spanish":
                return "Spanish";
            case "latam":
                return "Spanish";
            case "russian":
                return "Russian";
            case "turkish":
                return "Turkish";
            case "german":
                return "German";
            case "japanese":
                return "Japanese";
            default:
                return "English";
        }
    }

    /// <summary>
    /// Returns false: connections go through Steam lobbies, with the host's Steam ID as the network
    /// address (see OnLobbyEntered), rather than a direct address.
    /// </summary>
    public override bool GetUseDirectConnection() {
        return false;
    }

    /// <summary>
    /// This and the flags beside it report that Steam supports hosting, queueing, invites, public
    /// lobby lists, distance filtering and both challenge boards.
    /// </summary>
    public override bool GetAbleToHost() {
        return true;
    }

    public override bool GetAbleToQueue() {
        return true;
    }

    public override bool GetAbleToInvite() {
        return true;
    }

    public override bool GetAbleToDisplayPublicLobbies() {
        return true;
    }

    public override bool GetAbleToDistanceFilter() {
        return true;
    }

    /// <summary>
    /// Public and friends-only lobbies get their own text; private, and any other Steam type, fall
    /// to the private text.
    /// </summary>
    public override string GetHostTypeText() {
        if(steamLobbyType == ELobbyType.k_ELobbyTypePublic) {
            return LocalizationManager.GetTranslation("menu_hosting_lobby_public");
        } else if(steamLobbyType == ELobbyType.k_ELobbyTypeFriendsOnly) {
            return LocalizationManager.GetTranslation("menu_hosting_lobby_friends");
        } else {
            return LocalizationManager.GetTranslation("menu_hosting_lobby_private");
        }   
    }

    public override bool GetAbleToDaily() {
        return true;
    }

    public override bool GetAbleToWeekly() {
        return true;
    }

    /// <summary>
    /// The squad count argument is ignored. The flag reflects the last download made while the
    /// daily type was selected, whatever squad size that board had.
    /// </summary>
    public override bool GetDidDaily(int _squadCount) {
        return didTheDaily;
    }

    public override bool GetDidWeekly(int _squadCount) {
        return didTheWeekly;
    }

    /// <summary>
    /// Non-hosts are ignored, so neither hostLobbyType nor steamLobbyType changes for them. On the
    /// host the new type is pushed to the current lobby at once. An enum value missing from the
    /// switch still stores hostLobbyType but keeps the previous Steam type.
    /// </summary>
    public override void SetHostLobbyType(HostLobbyType _hostLobbyType) {
        if(Singleton<QueueManager>.Instance.GetIsHost()) {
            hostLobbyType = _hostLobbyType;

            switch(hostLobbyType) {
                case HostLobbyType.Public: {
                        steamLobbyType = ELobbyType.k_ELobbyTypePublic;
                        break;
                    }
                case HostLobbyType.Private: {
                        steamLobbyType = ELobbyType.k_ELobbyTypePrivate;
                        break;
                    }
                case HostLobbyType.Friends: {
                        steamLobbyType = ELobbyType.k_ELobbyTypeFriendsOnly;
                        break;
                    }
            }
            SteamMatchmaking.SetLobbyType((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID(), steamLobbyType);
        }
    }

    /// <summary>
    /// Stores the base value and its Steam equivalent; Close maps to Steam's default filter, not to
    /// a narrower one.
    /// </summary>
    public override void SetDistanceFilterType(DistanceFilterType _distanceFilterType) {
        distanceFilterType = _distanceFilterType;

        switch(distanceFilterType) {
            case DistanceFilterType.Close: {
                    steamDistanceFilterType = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault;
                    break;
                }
            case DistanceFilterType.Far: {
                    steamDistanceFilterType = ELobbyDistanceFilter.k_ELobbyDistanceFilterFar;
                    break;
                }
            case DistanceFilterType.Worldwide: {
                    steamDistanceFilterType = ELobbyDistanceFilter.k_ELobbyDistanceFilterWorldwide;
                    break;
                }
        }

        // Filters added with AddRequestLobbyList* apply only to the next RequestLobbyList, so
        // CallGetLobbiesList adds this one again before every request.
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(steamDistanceFilterType);
    }

    /// <summary>
    /// Changing the mode immediately downloads up to 100 rows from s_currentLeaderboard in the new
    /// mode; the result arrives in OnLeaderboardDownloadResult.
    /// </summary>
    public override void SetScoreDisplayType(ScoreDisplayType _scoreDisplayType) {
        scoreDisplayType = _scoreDisplayType;

        switch(scoreDisplayType) {
            case ScoreDisplayType.Global: {
                    steamScoreDisplayType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    break;
                }
            case ScoreDisplayType.Near: {
                    steamScoreDisplayType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                    break;
                }
            case ScoreDisplayType.Friends: {
                    steamScoreDisplayType = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                    break;
                }
        }

        GetLeaderBoardData(steamScoreDisplayType, STEAM_CHALLENGE_ENTRY_DISPLAY_AMOUNT);
    }

    #region Torrolin Functions

    /// <summary>
    /// Registers all six lobby callbacks, then starts the find for the daily board with a squad of
    /// 1 and the find for the combined daily board. Without Steam nothing is registered, so lobby
    /// results never reach this class.
    /// </summary>
    public override void QueueManagerStart() {
        if(GetConnectedToPlatform()) {
            lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
            gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
            gameLobbyRichJoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameLobbyRichJoinRequested);
            lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
            lobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
            lobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);

            SetSelectedChallengeLeaderboard(ChallengeType.Daily, 1);
            SetupMasterChallengeLeaderboad(ChallengeType.Daily);
        } else {
            Debug.LogWarning("Queue Manager wasn't able to setup!");
        }

    }

    /// <summary>
    /// Inside a run, selects the board for the active challenge and the real player count. Daily
    /// wins when both options report active; when neither is active, nothing is requested.
    /// </summary>
    public override void GameManagerStart() {
        if(Singleton<OptionsManager>.Instance.GetDailyActive()) {
            SetSelectedChallengeLeaderboard(ChallengeType.Daily, GameManager.Instance.GetRealGamePlayersCount());
            SetupMasterChallengeLeaderboad(ChallengeType.Daily);
        } else if(Singleton<OptionsManager>.Instance.GetWeeklyActive()) {
            SetSelectedChallengeLeaderboard(ChallengeType.Weekly, GameManager.Instance.GetRealGamePlayersCount());
            SetupMasterChallengeLeaderboad(ChallengeType.Weekly);
        }
    }

    public override void HubManagerStart() {
        // Passes the internet time from TimeManager to SetupChallengeTimes along with true.
        SetupChallengeTimes(Singleton<Torrolin.Works.TimeManager>.Instance.GetInternetDateTime(), true);
    }

    /// <summary>
    /// Reselects the daily board for the hub's current player count, so joining or leaving players
    /// switch boards. An empty hub (count 0) changes nothing. An active challenge run type is reset
    /// to Default, because the party size changed.
    /// </summary>
    public override void HubPlayerCountChange() {
        if(HubManager.Instance != null && HubManager.Instance.GetHubPlayersCount() > 0) {
            SetSelectedChallengeLeaderboard(ChallengeType.Daily, HubManager.Instance.GetHubPlayersCount());

            if(Singleton<OptionsManager>.Instance.GetIsChallengeActive()) {
                Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
            }
        }
    }

    #endregion

    #region Lobby Functions
    /// <summary>
    /// Opens the Steam overlay invite dialog for the lobby QueueManager holds; it does nothing
    /// without Steam.
    /// </summary>
    public override void CallInvite() {
        if(GetConnectedToPlatform()) {
            SteamFriends.ActivateGameOverlayInviteDialog((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID());
        }
    }

    /// <summary>
    /// Offline behavior starts a Mirror host with no Steam lobby. Otherwise a pending join target
    /// is left and cleared first, then a lobby is created with the room manager's maxConnections as
    /// the member limit. The Mirror host is started later, in OnLobbyCreated, once Steam confirms.
    /// </summary>
    public override void CallHostLobby() {
        Debug.Log("Hosting a lobby!");

        if(Singleton<QueueManager>.Instance.GetCurrentBehavior() == QueueBehaviorType.Offline) {
            SRBTNetworkRoomManager.Instance.StartHost();
        } else {
            if(Singleton<QueueManager>.Instance.GetJoiningLobbyID() != 0) {
                SteamMatchmaking.LeaveLobby((CSteamID)Singleton<QueueManager>.Instance.GetJoiningLobbyID());
                Singleton<QueueManager>.Instance.SetJoiningLobbyID(0);
            }

            SteamMatchmaking.CreateLobby(steamLobbyType, SRBTNetworkRoomManager.Instance.maxConnections);
        }
    }

    public override void CallJoinLobby() {
        // Result arrives in OnLobbyEntered, which starts the Mirror client.
        SteamMatchmaking.JoinLobby((CSteamID)Singleton<QueueManager>.Instance.GetJoiningLobbyID());
    }

    /// <summary>
    /// Empty on Steam: searching is driven by lobby data updates through OnGetLobbyData into
    /// SteamSearchForPublicRoom.
    /// </summary>
    public override void SearchForPublicRoom() {
       
    }

    /// <summary>
    /// Runs once for each lobby data update while QueueManager allows searching. If the room
    /// already has online players, the search stops. Otherwise only the list entry whose ID equals
    /// the updated lobby is checked. It passes when it is not our lobby, has the same version, and
    /// is neither in game nor local. For example, with list [A, B] and an update for B, A only logs
    /// a mismatch and B is tested. If the ID appears more than once, the last match wins.
    /// </summary>
    public void SteamSearchForPublicRoom(LobbyDataUpdate_t _result) {
        if(SRBTNetworkRoomManager.Instance.CheckIfOnlineMultiplayer()) {
            Debug.Log("Matchmaking: has stopped, you have more than 1 person in your lobby!");
            Singleton<QueueManager>.Instance.SetSearchForMatch(false);
        } else {
            Debug.Log("There are this many lobbies to look through: " + lobbyIDs.Count);


            // An empty list means nothing is checked. Instead a fresh list is requested, and its
            // data updates retry the search.
            if(lobbyIDs.Count > 0) {
                Singleton<QueueManager>.Instance.SetSearchingConnecting(true);

                // Stays the default ID unless a lobby passes; it is read only when foundLobby is
                // true.
                CSteamID steamID = new CSteamID();
                bool foundLobby = false;

                for(int i = 0; i < lobbyIDs.Count; i++) {
                    if(lobbyIDs[i].m_SteamID != _result.m_ulSteamIDLobby) {
                        Debug.Log("Matchmaking: steam ID does not exist. Current ID: " + _result.m_ulSteamIDLobby.ToString() + " Lobby ID: " + lobbyIDs[i].m_SteamID.ToString());
                    } else if(!CheckIfNotSameLobby(lobbyIDs[i].m_SteamID)) {
                        Debug.Log("Matchmaking: same ID as self.");
                    } else if(CheckIfLobbyJoiningIsOnWrongVersion(lobbyIDs[i].m_SteamID)) {
                        Debug.Log("Matchmaking: version number is not the same!");
                    } else if(CheckIfLobbyJoiningIsInGame(lobbyIDs[i].m_SteamID)) {
                        Debug.Log("Matchmaking: that lobby is in game!");
                    } else if(CheckIfLobbyJoiningIsLocal(lobbyIDs[i].m_SteamID)) {
                        Debug.Log("Matchmaking: that lobby is local multiplayer!");
                    } else { 
                        Debug.Log("Matchmaking: lobby found!");

                        steamID = (CSteamID)lobbyIDs[i].m_SteamID;
                        foundLobby = true;
                    }
                }

                if(foundLobby) {
                    Debug.Log("Matchmaking: trying to join lobby!");

                    // Searching is switched off before the join request is made through
                    // QueueManager.
                    Singleton<QueueManager>.Instance.SetSearchForMatch(false);
                    Singleton<QueueManager>.Instance.RequestJoinLobbyFromList((ulong)steamID);
                } else {
                    Debug.Log("Matchmaking: did not find lobby. :(");

                    Singleton<QueueManager>.Instance.SetSearchingConnecting(false);
                }
            } else {
                Debug.Log("Matchmaking: grabbing a new lobby list, nothing was in the previous lobby list.");

                Singleton<QueueManager>.Instance.SetSearchingConnecting(false);
                CallGetLobbiesList();
            }
        }
    }

    /// <summary>
    /// Requests data for our own lobby, then a fresh public list; the list arrives in
    /// OnGetLobbyList, which rebuilds the menu and the ghosts.
    /// </summary>
    public override void CallDisplayPublicLobbies() {
        SteamMatchmaking.RequestLobbyData((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID());

        CallGetLobbiesList();
    }

    public override void CallGetLobbiesList() {
        if(lobbyIDs.Count > 0) {
            // Cleared so OnGetLobbyList appends only the new results rather than mixing two lists.
            lobbyIDs.Clear();
        }

        // Caps the reply at 60 lobbies.
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(60);
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(steamDistanceFilterType);
        SteamMatchmaking.RequestLobbyList();
    }

    public override void CallRefreshLobbies() {
        CallGetLobbiesList();
        SteamMatchmaking.RequestLobbyData((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID());
    }

    /// <summary>
    /// The joining flag allows one join attempt at a time; later calls are dropped while it is set.
    /// The lobby ID is stored and its data requested. The actual join starts in OnGetLobbyData when
    /// that lobby's data arrives with success.
    /// </summary>
    public override void CallRequestJoinLobbyFromList(ulong _lobbyID) {
        if(!Singleton<QueueManager>.Instance.GetJoiningLobby()) {
            Debug.Log("Trying to join " + _lobbyID);
            Singleton<QueueManager>.Instance.SetJoiningLobby(true);
            Singleton<QueueManager>.Instance.SetJoiningLobbyID(_lobbyID);
            SteamMatchmaking.RequestLobbyData((CSteamID)_lobbyID);
        }
    }

    /// <summary>
    /// Only marks joining and records the friend ID in QueueManager. The friend's "connect" rich
    /// presence value is logged, not used here.
    /// </summary>
    public void CallRichJoin(ulong _friendID) {
        if(!Singleton<QueueManager>.Instance.GetJoiningLobby()) {
            Debug.Log("Trying to join " + _friendID);
            Debug.Log(SteamFriends.GetFriendRichPresence((CSteamID)_friendID, "connect"));
            Singleton<QueueManager>.Instance.SetJoiningLobby(true);
            Singleton<QueueManager>.Instance.SetRichFriendID(_friendID);
        }
    }

    /// <summary>
    /// Turning hosting off makes the lobby private rather than leaving it; non-hosts are ignored by
    /// SetHostLobbyType.
    /// </summary>
    public override void CallTurnOffHosting() {
        SetHostLobbyType(HostLobbyType.Private);
    }

    /// <summary>
    /// Exact string comparison against the "Version_Number" data that OnLobbyCreated writes. Any
    /// textual difference rejects the lobby.
    /// </summary>
    public override bool CheckIfLobbyJoiningIsOnWrongVersion(ulong _lobbyID) {
        string joinerVersionNumber = SteamMatchmaking.GetLobbyData((CSteamID)_lobbyID, "Version_Number");
        string currentVersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        Debug.Log("Comparing lobby joining (" + joinerVersionNumber + ") to your version number (" + currentVersionNumber + ")");
        return joinerVersionNumber != currentVersionNumber;
    }

    public override bool CheckIfLobbyJoiningIsInGame(ulong _lobbyID) {
        // "GAME" is written by UpdateGameState on the host; "ROOM", or any other value, counts as
        // not in game.
        return SteamMatchmaking.GetLobbyData((CSteamID)_lobbyID, "game_state") == "GAME";
    }

    public override bool CheckIfLobbyJoiningIsLocal(ulong _lobbyID) {
        // Reads the value UpdateLocalState writes; only "LOCAL" excludes the lobby.
        return SteamMatchmaking.GetLobbyData((CSteamID)_lobbyID, "local_state") == "LOCAL";
    }

    public override bool CheckIfNotSameLobby(ulong _lobbyID) {
        // True when the ID differs from the lobby we are in, so our own lobby never lists itself.
        return (CSteamID)_lobbyID != (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
    }

    public override bool CheckIfLobbyCanShowUp(ulong _lobbyID) {
        // A lobby shows in the menu and as a ghost only when all four checks pass. The search in
        // SteamSearchForPublicRoom runs the same checks one by one, so it can log the reason.
        return CheckIfNotSameLobby(_lobbyID) && !CheckIfLobbyJoiningIsOnWrongVersion(_lobbyID) && !CheckIfLobbyJoiningIsLocal(_lobbyID) && !CheckIfLobbyJoiningIsInGame(_lobbyID);
    }

    /// <summary>
    /// Both views are rebuilt from the same list each time a lobby list arrives.
    /// </summary>
    private void SteamDisplayLobbies(List<CSteamID> _lobbyIDs) {
        SteamLobbyListGeneration(_lobbyIDs);
        SteamLobbyGhostGeneration(_lobbyIDs);
    }

    /// <summary>
    /// Ghosts appear only when a hub exists, the option allows them and no menu is open. When the
    /// option is off, every ghost is hidden. For example, with 5 lobbies, 2 of them hidden and a
    /// maximum of 2 ghosts, the first two visible lobbies take slots 0 and 1, spawnIndex ends at 2,
    /// and no other slot is filled.
    /// </summary>
    private void SteamLobbyGhostGeneration(List<CSteamID> _lobbyIDs) {
        LobbyGhostHandlerController lobbyGhostHandler = null;

        if(HubManager.Instance != null) {
            lobbyGhostHandler = HubManager.Instance.GetLobbyGhostHandler();
        }

        if(lobbyGhostHandler != null) {
            if(!Singleton<OptionsManager>.Instance.GetCanShowLobbyGhosts()) {
                lobbyGhostHandler.DeactivateAllLobbyGhosts();
            } else {
                if(!Singleton<MainManager>.Instance.GetInMenu()) {
                    int spawnIndex = 0;

                    for(int i = 0; i < _lobbyIDs.Count; i++) {
                        // spawnIndex picks the ghost slot, so visible lobbies fill the first
                        // spawnIndex slots, which DeactivateLobbyGhosts keeps active.
                        if(CheckIfLobbyCanShowUp(_lobbyIDs[i].m_SteamID) && spawnIndex < lobbyGhostHandler.GetLobbyGhostMax()) {
                            CSteamID thisLobby = (CSteamID)_lobbyIDs[i].m_SteamID;

                            LobbyGhostController lobbyGhostController = lobbyGhostHandler.GetLobbyGhostController(spawnIndex);

                            lobbyGhostController.gameObject.SetActive(true);

                            if(lobbyGhostController.GetLobbyID() != (ulong)thisLobby) {
                                lobbyGhostController.SetLobbyID((ulong)thisLobby);
                            }

                            // Each field is read from the lobby data the host published in
                            // OnLobbyCreated and the Update* methods; Setup runs only after all of
                            // them are set.
                            lobbyGhostController.SetLobbyName(SteamMatchmaking.GetLobbyData(thisLobby, "name"));
                            lobbyGhostController.SetCharacter(SteamMatchmaking.GetLobbyData(thisLobby, "HostCharacter"));
                            lobbyGhostController.SetSkin(SteamMatchmaking.GetLobbyData(thisLobby, "HostSkin"));
                            lobbyGhostController.SetWeapon(SteamMatchmaking.GetLobbyData(thisLobby, "HostWeapon"));
                            lobbyGhostController.SetBanner(SteamMatchmaking.GetLobbyData(thisLobby, "HostBanner"));
                            lobbyGhostController.SetPartySize(SteamMatchmaking.GetLobbyData(thisLobby, "Party_Size"));

                            lobbyGhostController.Setup();

                            spawnIndex += 1;
                        }
                    }

                    lobbyGhostHandler.DeactivateLobbyGhosts(spawnIndex);
                }
            }
        }
    }

    /// <summary>
    /// Runs only while the hub's matchmaker screen is enabled. The list is rebuilt from scratch:
    /// old entries are destroyed, then one prefab instance is made for each lobby that
    /// CheckIfLobbyCanShowUp allows.
    /// </summary>
    private void SteamLobbyListGeneration(List<CSteamID> _lobbyIDs) {
        MatchmakerMenuController matchmakerMenuController = null;

        if(HubManager.Instance != null) {
            matchmakerMenuController = HubManager.Instance.GetMatchmakerMenuController();
        }

        if(matchmakerMenuController != null && HubManager.Instance.GetMatchmakerScreenEnabled()) {
            matchmakerMenuController.DestroyLobbies();

            for(int i = 0; i < _lobbyIDs.Count; i++) {
                if(CheckIfLobbyCanShowUp(_lobbyIDs[i].m_SteamID)) {
                    GameObject lobbyObj = GameObject.Instantiate(matchmakerMenuController.GetLobbyDataEntryPrefab());
                    LobbyDataEntryController lobbyController = lobbyObj.GetComponent<LobbyDataEntryController>();

                    CSteamID steamID = (CSteamID)_lobbyIDs[i].m_SteamID;
                    lobbyController.SetLobbyID((ulong)steamID);
                    lobbyController.SetLobbyName(SteamMatchmaking.GetLobbyData(steamID, "name"));
                    lobbyController.SetCharacter(SteamMatchmaking.GetLobbyData(steamID, "HostCharacter"));
                    lobbyController.SetSkin(SteamMatchmaking.GetLobbyData(steamID, "HostSkin"));
                    lobbyController.SetPartySize(SteamMatchmaking.GetLobbyData(steamID, "Party_Size"));

                    lobbyController.Setup();

                    lobbyObj.transform.SetParent(matchmakerMenuController.GetLobbyListContentTrans());
                    // SetParent keeps the world transform by default, which can change local scale
                    // under a scaled parent, so the scale is reset to 1.
                    lobbyObj.transform.localScale = Vector3.one;

                    matchmakerMenuController.GetListOfLobbies().Add(lobbyObj);

                    Debug.Log("Found a public lobby to join!");
                } else {
                    Debug.Log("Lobby denied from showing up for some reason.");
                }

            }

            matchmakerMenuController.ToggleLobbyLoadingIcon(false);

            // The "none found" text is cleared when any entry exists; with an empty list it shows
            // the localized message.
            if(matchmakerMenuController.GetListOfLobbies().Count > 0) {
                matchmakerMenuController.SetNoLobbiesFoundText("");
            } else {
                matchmakerMenuController.SetNoLobbiesFoundText(LocalizationManager.GetTermTranslation("menu_lobby_none_found"));
            }

            Debug.Log("Displaying all public steam lobbies. Found " + matchmakerMenuController.GetListOfLobbies().Count.ToString());
        }
    }

    #endregion

    #region Steamworks Networking Functions

    /// <summary>
    /// A failed creation changes nothing here. On success the lobby ID is stored before the Update*
    /// calls, because those read it back from QueueManager. The metadata written is what joiners
    /// read: HostAddress (our Steam ID, used as their network address), name, version, game and
    /// local state, player 0's cosmetics, and party size.
    /// </summary>
    private void OnLobbyCreated(LobbyCreated_t _callback) {
        if(_callback.m_eResult == EResult.k_EResultOK) {
            Singleton<QueueManager>.Instance.SetLobbyID(_callback.m_ulSteamIDLobby);

            SRBTNetworkRoomManager.Instance.StartHost();

            Singleton<QueueManager>.Instance.SetIsHosting(true);

            if(richPresenceEnabled) {
                SteamFriends.SetRichPresence("steam_player_group", "LOBBY_" + Singleton<QueueManager>.Instance.GetLobbyID());
            }

            CSteamID lobbyID = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();

            SteamMatchmaking.SetLobbyData(lobbyID, "HostAddress", SteamUser.GetSteamID().ToString());
            SteamMatchmaking.SetLobbyData(lobbyID, "name", SteamFriends.GetPersonaName());
            SteamMatchmaking.SetLobbyData(lobbyID, "Version_Number", Torrolin.Works.Telrifen.GetCompiledVersion());
            UpdateGameState(Singleton<QueueManager>.Instance.GetLobbyID());
            UpdateLocalState(Singleton<QueueManager>.Instance.GetLobbyID());
            UpdateHostCharacter(Singleton<MainManager>.Instance.GetCharacterIndex(0));
            UpdateHostSkin(Singleton<MainManager>.Instance.GetSkinIndex(0));
            UpdateHostWeapon(Singleton<MainManager>.Instance.GetWeaponIndex(0));
            UpdateHostBanner(Singleton<MainManager>.Instance.GetBannerIndex(0));
            UpdatePartySize(SRBTNetworkRoomManager.Instance.roomSlots.Count);

            // The same keys are also stored as member data for the local user.
            SteamMatchmaking.SetLobbyMemberData(lobbyID, "HostAddress", SteamUser.GetSteamID().ToString());
            SteamMatchmaking.SetLobbyMemberData(lobbyID, "name", SteamFriends.GetPersonaName());
            SteamMatchmaking.SetLobbyMemberData(lobbyID, "Version_Number", Torrolin.Works.Telrifen.GetCompiledVersion());
            
            // Returns the queue to idle only after the metadata is published.
            Singleton<QueueManager>.Instance.SetCurrentBehavior(QueueBehaviorType.Idle);
        }
    }

    /// <summary>
    /// An invite accepted from the Steam overlay takes the same QueueManager join path as a lobby
    /// picked from the list.
    /// </summary>
    private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t _callback) {
        Debug.Log("STEAM JOIN CALLED");
        Singleton<QueueManager>.Instance.RequestJoinLobbyFromList((ulong)_callback.m_steamIDLobby);
    }

    /// <summary>
    /// A join from a friend's rich presence goes to CallRichJoin with that friend's Steam ID.
    /// </summary>
    private void OnGameLobbyRichJoinRequested(GameRichPresenceJoinRequested_t _callback) {
        Debug.Log("STEAM RICH JOIN CALLED");
        CallRichJoin((ulong)_callback.m_steamIDFriend.m_SteamID);
    }

    private void OnLobbyEntered(LobbyEnter_t _callback) {
        // Steam also reports entry to the lobby's creator. With a Mirror server already running,
        // this returns so the host does not start a client to itself.
        if(NetworkServer.active) { return; }

        // A refused join (full or gone) starts no client; the queue goes back to idle so it can host again.
        if(_callback.m_EChatRoomEnterResponse != (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) {
            Singleton<QueueManager>.Instance.SetCurrentBehavior(QueueBehaviorType.Idle);
            return;
        }

        // Client path: record the lobby, use the host's "HostAddress" (a Steam ID) as Mirror's
        // network address, then start the client.
        Singleton<QueueManager>.Instance.SetLobbyID(_callback.m_ulSteamIDLobby);

        if(richPresenceEnabled) {
            SteamFriends.SetRichPresence("steam_player_group", "LOBBY_" + Singleton<QueueManager>.Instance.GetLobbyID());
        }

        string hostAddress = SteamMatchmaking.GetLobbyData((CSteamID)Singleton<QueueManager>.Instance.GetLobbyID(), "HostAddress");
        SRBTNetworkRoomManager.Instance.networkAddress = hostAddress;
        SRBTNetworkRoomManager.Instance.StartClient();

        Singleton<QueueManager>.Instance.SetCurrentBehavior(QueueBehaviorType.Idle);
    }

    /// <summary>
    /// Appends every matching lobby and requests its data; each reply comes back through
    /// OnGetLobbyData. The menu list and ghosts are built right away from lobbyIDs when a hub
    /// exists.
    /// </summary>
    private void OnGetLobbyList(LobbyMatchList_t _result) {
        Debug.Log("Steam match data has updated.");

        for(int i = 0; i < (long)_result.m_nLobbiesMatching; i++) {
            CSteamID thisLobby = SteamMatchmaking.GetLobbyByIndex(i);
            lobbyIDs.Add(thisLobby);
            SteamMatchmaking.RequestLobbyData(thisLobby);
        }

        if(HubManager.Instance != null) {
            SteamDisplayLobbies(lobbyIDs);
        }
    }

    /// <summary>
    /// Receives every lobby data update, for any lobby or member. An update naming our own Steam ID
    /// as the member makes that lobby our lobby ID. The matchmaking search may run next. Then a
    /// pending join starts only when the update is for the joining lobby, succeeded, and is not the
    /// lobby we are already in.
    /// </summary>
    private void OnGetLobbyData(LobbyDataUpdate_t _result) {
        Debug.Log("Steam Lobby data has updated.");

        if((ulong)SteamUser.GetSteamID() == _result.m_ulSteamIDMember) {
            Singleton<QueueManager>.Instance.SetLobbyID(_result.m_ulSteamIDLobby);
        }

        if(Singleton<QueueManager>.Instance.GetAbleToSearch()) {
            SteamSearchForPublicRoom(_result);
        }

        if(_result.m_ulSteamIDLobby == Singleton<QueueManager>.Instance.GetJoiningLobbyID() && Singleton<QueueManager>.Instance.GetAbleToJoin()) {
            if(_result.m_bSuccess != 0) {
                if((CSteamID)_result.m_ulSteamIDLobby != (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID()) {
                    StartCoroutine(Singleton<QueueManager>.Instance.TryJoinLobby(Singleton<QueueManager>.Instance.GetJoiningLobbyID()));
                }
            }
        }
    }

    #endregion

    #region Live Feed Scoreboard

    /// <summary>
    /// Skipped while offline or before the internet time is downloaded, which leaves the previous
    /// board selected. Otherwise it finds or creates a descending numeric board named for the
    /// challenge and squad count; the handle arrives in OnLeaderboardFindResult.
    /// </summary>
    public void SetSelectedChallengeLeaderboard(ChallengeType _challengeType, int _squadCount) {
        if(!Singleton<Torrolin.Works.RemoteConfigManager>.Instance.IsOffline() && Singleton<Torrolin.Works.TimeManager>.Instance.HasDownloadedInternetDateTime()) {
            leadboardSquadCountViewing = _squadCount;
            challengeTypeViewing = _challengeType;

            // Get the leaderboard for this challenge
            SteamAPICall_t hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(GetChallengeLeaderboardName(challengeTypeViewing, leadboardSquadCountViewing), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
            m_findResultLeaderboard.Set(hSteamAPICall, OnLeaderboardFindResult);
        }
    }

    /// <summary>
    /// Same lookup with squad count 0 for the combined board. It leaves leadboardSquadCountViewing
    /// unchanged but does overwrite challengeTypeViewing.
    /// </summary>
    private void SetupMasterChallengeLeaderboad(ChallengeType _challengeType) {
        if(!Singleton<Torrolin.Works.RemoteConfigManager>.Instance.IsOffline() && Singleton<Torrolin.Works.TimeManager>.Instance.HasDownloadedInternetDateTime()) {
            challengeTypeViewing = _challengeType;

            // Get the leaderboard for this challenge
            SteamAPICall_t hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(GetChallengeLeaderboardName(challengeTypeViewing, 0), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
            m_allFindResultLeaderboard.Set(hSteamAPICall, OnLeaderboardFindResult_All);
        }
    }

    /// <summary>
    /// Stores the handle and marks leaderboards initialized even when the find failed or nothing
    /// was found. In the hub it immediately downloads rows in the current display mode.
    /// </summary>
    private void OnLeaderboardFindResult(LeaderboardFindResult_t _pCallback, bool _failure) {
        Debug.Log(string.Format("Steam Leaderboard Find: Success? {0}, Found: {1}, leaderboardID: {2}", !_failure, _pCallback.m_bLeaderboardFound, _pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));

        s_currentLeaderboard = _pCallback.m_hSteamLeaderboard;

        leaderboardsInitialized = true;

        if(HubManager.Instance != null) {
            GetLeaderBoardData(steamScoreDisplayType, STEAM_CHALLENGE_ENTRY_DISPLAY_AMOUNT);
        }
    }

    /// <summary>
    /// Only stores the combined board handle, which UploadChallengeScore later uses.
    /// </summary>
    private void OnLeaderboardFindResult_All(LeaderboardFindResult_t _pCallback, bool _failure) {
        Debug.Log(string.Format("Steam Leaderboard Find: Success? {0}, Found: {1}, leaderboardID: {2}", !_failure, _pCallback.m_bLeaderboardFound, _pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));

        s_allLeaderboard = _pCallback.m_hSteamLeaderboard;
    }

    private void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t _pCallback, bool _failure) {
        Debug.Log(string.Format("Steam Leaderboard Upload: Success? {0}, Score: {1}, HasChanged: {2}", !_failure, _pCallback.m_nScore, _pCallback.m_bScoreChanged));
    }

    /// <summary>
    /// Global and friends modes request ranks 1 to _entries. Around-user mode requests _entries / 2
    /// on each side of the player, with integer division: 100 gives -50 to 50, and 9 gives -4 to 4.
    /// Any other enum value requests nothing.
    /// </summary>
    public void GetLeaderBoardData(ELeaderboardDataRequest _type = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, int _entries = STEAM_CHALLENGE_ENTRY_DISPLAY_AMOUNT) {
        switch(_type) {
            case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal: {
                    SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard, _type, 1, _entries);
                    m_downloadResultLeaderboard.Set(hSteamAPICall, OnLeaderboardDownloadResult);
                    break;
                }
            case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser: {
                    SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard, _type, -(_entries / 2), _entries / 2);
                    m_downloadResultLeaderboard.Set(hSteamAPICall, OnLeaderboardDownloadResult);
                    break;
                }
            case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends: {
                    SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard, _type, 1, _entries);
                    m_downloadResultLeaderboard.Set(hSteamAPICall, OnLeaderboardDownloadResult);
                    break;
                }
        }

    }

    /// <summary>
    /// Rebuilds the dataset from the downloaded rows, unpacking the nine detail ints in the order
    /// GenerateSteamScoreDetails packs them. A row with our Steam ID sets youInList and fills our
    /// own entry display. The result sets the daily or weekly flag for the challenge type being
    /// viewed, then fills the hub menu.
    /// </summary>
    private void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t _pCallback, bool _failure) {
        Debug.Log(string.Format("Steam Leaderboard Download: Success? {0}, Result - {1}", !_failure, _pCallback.m_hSteamLeaderboardEntries.ToString()));
        
        challengeLeaderboardDataset = new List<ChallengeLeaderboardEntry>();
        bool youInList = false;

        for(int i = 0; i < _pCallback.m_cEntryCount; i++) {
            // A fresh array for each row, since each entry keeps its own values.
            int[] scoreDetails = new int[STEAM_CHALLENGE_DETAILS_AMOUNT];
            SteamUserStats.GetDownloadedLeaderboardEntry(_pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t pLeaderboardEntry, scoreDetails, STEAM_CHALLENGE_DETAILS_AMOUNT);

            ChallengeLeaderboardEntry newEntry = new ChallengeLeaderboardEntry();
            newEntry.PlayerName = SteamFriends.GetFriendPersonaName(pLeaderboardEntry.m_steamIDUser);
            newEntry.Rank = pLeaderboardEntry.m_nGlobalRank;
            newEntry.Score = pLeaderboardEntry.m_nScore;
            newEntry.PlayerCount = scoreDetails[0];
            newEntry.Biome = scoreDetails[1];
            newEntry.LevelIndex = scoreDetails[2];
            newEntry.WaveIndex = scoreDetails[3];
            newEntry.LoopIndex = scoreDetails[4];
            newEntry.CharacterIndex = scoreDetails[5];
            newEntry.SkinIndex = scoreDetails[6];
            newEntry.WeaponIndex = scoreDetails[7];
            newEntry.RaftIndex = scoreDetails[8];

            challengeLeaderboardDataset.Add(newEntry);

            if(pLeaderboardEntry.m_steamIDUser == SteamUser.GetSteamID()) {
                youInList = true;

                if(HubManager.Instance != null) {
                    HubManager.Instance.GetModfierMenuController().GetYourChallengeEntry().Setup(newEntry, leadboardSquadCountViewing, true);
                }
            }
        }

        if(challengeTypeViewing == ChallengeType.Daily) {
            didTheDaily = youInList;
        } else if(challengeTypeViewing == ChallengeType.Weekly) {
            didTheWeekly = youInList;
        }

        if(HubManager.Instance != null) {
            HubManager.Instance.GetModfierMenuController().FillLeaderboard(challengeLeaderboardDataset);
            HubManager.Instance.GetModfierMenuController().DidTheChallengeCallback(youInList);
        }

    }

    #endregion

    #region Leaderboard Score Uploading

    public override void CallDisplayChallengeLeaderboards(ChallengeType _challengeType, int _countViewing) {
        SetSelectedChallengeLeaderboard(_challengeType, _countViewing);
    }

    /// <summary>
    /// Needs the per-squad find to have returned first. The same score and details go to the
    /// selected board and to the combined board, both with KeepBest, so Steam keeps a new score
    /// only when it beats the stored one.
    /// </summary>
    public override void UploadChallengeScore(ChallengeLeaderboardEntry _leaderboardEntry) {
        if(!leaderboardsInitialized) {
            Debug.LogError("Leaderboard not initialized");
            return;
        }

        int[] scoreDetails = GenerateSteamScoreDetails(_leaderboardEntry);

        SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(s_currentLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, _leaderboardEntry.Score, scoreDetails, STEAM_CHALLENGE_DETAILS_AMOUNT);
        m_uploadResultLeaderboard.Set(hSteamAPICall, OnLeaderboardUploadResult);

        SteamAPICall_t hSteamAPICall_All = SteamUserStats.UploadLeaderboardScore(s_allLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, _leaderboardEntry.Score, scoreDetails, STEAM_CHALLENGE_DETAILS_AMOUNT);
        m_allUploadResultLeaderboard.Set(hSteamAPICall_All, OnLeaderboardUploadResult);
    }

    /// <summary>
    /// Packs the entry into the nine-slot layout that OnLeaderboardDownloadResult unpacks in the
    /// same order.
    /// </summary>
    private int[] GenerateSteamScoreDetails(ChallengeLeaderboardEntry _leaderboardEntry) {
        int[] returnData = new int[STEAM_CHALLENGE_DETAILS_AMOUNT];

        returnData[0] = _leaderboardEntry.PlayerCount;
        returnData[1] = _leaderboardEntry.Biome;
        returnData[2] = _leaderboardEntry.LevelIndex;
        returnData[3] = _leaderboardEntry.WaveIndex;
        returnData[4] = _leaderboardEntry.LoopIndex;
        returnData[5] = _leaderboardEntry.CharacterIndex;
        returnData[6] = _leaderboardEntry.SkinIndex;
        returnData[7] = _leaderboardEntry.WeaponIndex;
        returnData[8] = _leaderboardEntry.RaftIndex;

        return returnData;
    }

    #endregion

    #region Achievement Techniques

    /// <summary>
    /// Skipped in Beta config mode, for an empty identifier, or without Steam. The achievement's
    /// current state is read first, and it is set and stored only when not already unlocked.
    /// </summary>
    public override void UnlockAchievement(Torrolin.Works.AchievementManager.AchievementPlatformIdentifier _platformIdentifier) {
        if(Singleton<Torrolin.Works.ConfigManager>.Instance.GetMode() != Torrolin.Works.ConfigManager.ConfigMode.Beta) {
            string achievementIndex = _platformIdentifier.GetIdentifierAsString();

            if(achievementIndex != "") {
                if(SteamManager.Initialized) {
                    TestAchievement(achievementIndex);

                    if(!unlockTest) {
                        SteamUserStats.SetAchievement(achievementIndex);
                        SteamUserStats.StoreStats();
                    }
                }
            }
        }
    }

    private void TestAchievement(string _index) {
        // Writes the achievement's unlocked state into unlockTest, which UnlockAchievement reads
        // right after.
        SteamUserStats.GetAchievement(_index, out unlockTest);
    }

    /// <summary>
    /// Writes "ONLINE" or "LOCAL" as both lobby data and member data; CheckIfLobbyJoiningIsLocal
    /// hides lobbies marked "LOCAL".
    /// </summary>
    public override void UpdateLocalState(ulong _lobbyID) {
        CSteamID _thisLobby = (CSteamID)_lobbyID;
        string localState = Singleton<MainManager>.Instance.CheckIfOnlineJoinable() ? "ONLINE" : "LOCAL";
        SteamMatchmaking.SetLobbyData(_thisLobby, "local_state", localState);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "local_state", localState);
    }

    /// <summary>
    /// Writes "GAME" or "ROOM"; lobbies in "GAME" are skipped by the search, the list and the
    /// ghosts.
    /// </summary>
    public override void UpdateGameState(ulong _lobbyID) {
        CSteamID _thisLobby = (CSteamID)_lobbyID;
        string gameState = Singleton<MainManager>.Instance.GetGameRoomStateIsGame() ? "GAME" : "ROOM";
        SteamMatchmaking.SetLobbyData(_thisLobby, "game_state", gameState);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "game_state", gameState);
    }

    /// <summary>
    /// Stores the index as a decimal string on the lobby QueueManager currently holds, so the lobby
    /// ID must be set first, as OnLobbyCreated does.
    /// </summary>
    public override void UpdateHostCharacter(int _characterIndex) {
        CSteamID _thisLobby = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
        string characterIndex = _characterIndex.ToString();
        SteamMatchmaking.SetLobbyData(_thisLobby, "HostCharacter", characterIndex);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "HostCharacter", characterIndex);
    }

    public override void UpdateHostSkin(int _skinIndex) {
        CSteamID _thisLobby = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
        string skinIndex = _skinIndex.ToString();
        SteamMatchmaking.SetLobbyData(_thisLobby, "HostSkin", skinIndex);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "HostSkin", skinIndex);
    }

    public override void UpdateHostWeapon(int _weaponIndex) {
        CSteamID _thisLobby = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
        string weaponIndex = _weaponIndex.ToString();
        SteamMatchmaking.SetLobbyData(_thisLobby, "HostWeapon", weaponIndex);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "HostWeapon", weaponIndex);
    }

    public override void UpdateHostBanner(int _bannerIndex) {
        CSteamID _thisLobby = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
        string bannerIndex = _bannerIndex.ToString();
        SteamMatchmaking.SetLobbyData(_thisLobby, "HostBanner", bannerIndex);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "HostBanner", bannerIndex);
    }

    /// <summary>
    /// OnLobbyCreated passes the room manager's slot count here; list entries and ghosts read the
    /// value back as a string.
    /// </summary>
    public override void UpdatePartySize(int _partySize) {
        CSteamID _thisLobby = (CSteamID)Singleton<QueueManager>.Instance.GetLobbyID();
        string partySize = _partySize.ToString();
        SteamMatchmaking.SetLobbyData(_thisLobby, "Party_Size", partySize);
        SteamMatchmaking.SetLobbyMemberData(_thisLobby, "Party_Size", partySize);
    }

    #endregion

    #region Rich Presence
    public override void RichUpdatePresenceLanguage() {
    }

    /// <summary>
    /// Stores the area in the base field, then sets the display token "#Area_" plus the area. While
    /// in a game, "connect" is cleared, so friends get no join target; otherwise it is set to the
    /// launch command line.
    /// </summary>
    public override void RichUpdatePresenceArea(string _area) {
        if(richPresenceEnabled) {
            presenceArea = _area;
            SteamFriends.SetRichPresence("steam_display", "#Area_" + _area);
            SteamFriends.SetRichPresence("status", _area);

            if(Singleton<MainManager>.Instance.GetGameRoomStateIsGame()) {
                SteamFriends.SetRichPresence("connect", null);
            } else {
                SetupRichConnection();
            }
        }
    }

    public override void RichUpdatePresenceCharacter(string _character) {
        if(richPresenceEnabled) {
            presenceCharacter = _character;
            SteamFriends.SetRichPresence("character", "#Character_" + _character);
        }
    }

    public override void RichUpdatePresenceWeapon(string _weapon) {
        if(richPresenceEnabled) {
            presenceWeapon = _weapon;
            SteamFriends.SetRichPresence("weapon", "#Weapon_" + _weapon);
        }
    }

    /// <summary>
    /// Sets the size for the "steam_player_group" that lobby creation and entry assign.
    /// </summary>
    public override void RichUpdatePresencePartySize(int _size) {
        if(richPresenceEnabled) {
            presencePartySize = _size;
            SteamFriends.SetRichPresence("steam_player_group_size", presencePartySize.ToString());
        }
    }

    /// <summary>
    /// Reads at most 260 characters of the launch command line and publishes it as the "connect"
    /// value.
    /// </summary>
    private void SetupRichConnection() {
        SteamApps.GetLaunchCommandLine(out string commandLine, 260);

        SteamFriends.SetRichPresence("connect", commandLine);
    }



    #endregion

    #endregion
}
