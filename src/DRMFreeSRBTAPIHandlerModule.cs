/*
 * Provides the platform layer for a build with no online platform service behind it. It reports
 * itself as connected and as using direct connections, and it answers false to every hosting,
 * queueing, inviting, lobby-listing, distance-filter and challenge capability query. The player id
 * is a random number drawn once and kept in the options save file, and the player name comes from
 * the options unless the game runs in Showcase mode. Hosting and joining go straight to the
 * network room manager's StartHost and StartClient. The lobby-type and presence setters only store
 * values in the base class fields, and most other calls do nothing.
 */
using UnityEngine;
using Mirror;
using Torrolin.Works;
using static Torrolin.Works.AchievementManager;

public class DRMFreeSRBTAPIHandlerModule : SRBTAPIHandlerModuleBase
{
    /// <summary>
    /// Key for the generated player id inside the options save file.
    /// </summary>
    private const string SAVE_PLAYER_ID = "game_player_id";

    /// <summary>
    /// Always true, because there is no platform connection to wait for or lose.
    /// </summary>
    public override bool GetConnectedToPlatform()
    {
        return true;
    }
    public override void UnlockAchievement(AchievementPlatformIdentifier _platformIdentifier)
    {
        // Nothing
    }
    public override string GetPlayerIdentifier()
    {
        // The default of -1 means no id has been saved yet. A stored id can never be -1, because
        // ids are only drawn from 0 up.
        int playerID = Singleton<SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PLAYER_ID, -1);

        if (playerID == -1)
        {
            // Unity's integer Random.Range leaves out its upper bound, so ids run from 0 to
            // 9,999,999. The id is saved at once, so later calls read it back: a first call that
            // draws 4821 stores it and returns "4821", and every later call returns "4821" as
            // well.
            int randomID = Random.Range(0, 10000000);
            Singleton<SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PLAYER_ID, randomID);
            playerID = randomID;
        }

        return playerID.ToString();
    }
    public override string GetPlayerName()
    {
        // In Showcase mode every player gets the fixed name, whatever personal name is set in the
        // options.
        if (Singleton<ConfigManager>.Instance.GetMode() == ConfigManager.ConfigMode.Showcase)
        {
            return "Player";
        }
        else
        {
            return Singleton<OptionsManager>.Instance.GetPersonalName();
        }
    }
    public override string GetSystemLanguage()
    {
        // Returns the language currently chosen in I2 Localization, not a language read from the
        // operating system.
        return I2.Loc.LocalizationManager.CurrentLanguage;
    }

    public override bool GetUseDirectConnection()
    {
        return true;
    }
    public override bool GetAbleToHost()
    {
        return false;
    }
    public override bool GetAbleToQueue()
    {
        return false;
    }
    public override bool GetAbleToInvite()
    {
        return false;
    }
    public override bool GetAbleToDisplayPublicLobbies()
    {
        return false;
    }
    public override bool GetAbleToDistanceFilter()
    {
        return false;
    }
    public override bool GetAbleToDaily()
    {
        return false;
    }
    public override bool GetAbleToWeekly()
    {
        return false;
    }
    /// <summary>
    /// A daily or weekly challenge is never reported as done here, whatever the squad count.
    /// </summary>
    public override bool GetDidDaily(int _squadCount)
    {
        return false;
    }
    public override bool GetDidWeekly(int _squadCount)
    {
        return false;
    }
    public override string GetHostTypeText()
    {
        return "";
    }
    /// <summary>
    /// The three setters only store the value, so the base class getters return what was set last.
    /// </summary>
    public override void SetHostLobbyType(HostLobbyType _hostLobbyType)
    {
        hostLobbyType = _hostLobbyType;
    }
    public override void SetDistanceFilterType(DistanceFilterType _distanceFilterType)
    {
        distanceFilterType = _distanceFilterType;
    }
    public override void SetScoreDisplayType(ScoreDisplayType _scoreDisplayType)
    {
        scoreDisplayType = _scoreDisplayType;
    }
    public override void QueueManagerStart()
    {
        // Nothing
    }
    public override void GameManagerStart()
    {
        // Nothing
    }
    public override void HubManagerStart()
    {
        // Nothing
    }
    public override void HubPlayerCountChange()
    {
        // Nothing
    }
    public override void CallInvite()
    {
        // Nothing
    }
    /// <summary>
    /// Sets the QueueManager hosting flag first, then starts a Mirror host through the room manager
    /// singleton. SRBTNetworkRoomManager.Instance is only assigned in that manager's Awake, so the
    /// manager must already exist.
    /// </summary>
    public override void CallHostLobby()
    {
        Singleton<QueueManager>.Instance.SetIsHosting(true);
        SRBTNetworkRoomManager.Instance.StartHost();
    }
    public override void CallJoinLobby()
    {
        // Mirror's StartClient connects to the address already set on the network manager; no
        // lobby id is used here.
        SRBTNetworkRoomManager.Instance.StartClient();
    }
    public override void CallDisplayPublicLobbies()
    {
        // Nothing
    }
    public override void CallGetLobbiesList()
    {
        // Nothing
    }
    public override void CallRefreshLobbies()
    {
        // Refreshing goes to SearchForPublicRoom, which is empty in this module, so a refresh has
        // no effect.
        SearchForPublicRoom();
    }
    public override void CallRequestJoinLobbyFromList(ulong _lobbyID)
    {
        // The joining flag stops a second join coroutine from starting while one is still in
        // progress. The coroutine runs on this component, so it ends if this object is destroyed.
        if (!Singleton<QueueManager>.Instance.GetJoiningLobby())
        {
            // Attempting to join the lobby
            Singleton<QueueManager>.Instance.SetJoiningLobby(true);
            StartCoroutine(Singleton<QueueManager>.Instance.TryJoinLobby(_lobbyID));
        }
    }
    public override void SearchForPublicRoom()
    {
        // Nothing
    }
    public override void CallTurnOffHosting()
    {
        // Nothing
    }
    public override bool CheckIfLobbyJoiningIsOnWrongVersion(ulong _lobbyID)
    {
        return false;
    }
    public override bool CheckIfLobbyJoiningIsInGame(ulong _lobbyID)
    {
        return false;
    }
    public override bool CheckIfLobbyJoiningIsLocal(ulong _lobbyID)
    {
        return false;
    }
    public override bool CheckIfNotSameLobby(ulong _lobbyID)
    {
        // True for any id except the lobby QueueManager currently holds.
        return _lobbyID != Singleton<QueueManager>.Instance.GetLobbyID();
    }
    public override bool CheckIfLobbyCanShowUp(ulong _lobbyID)
    {
        // The wrong-version, local and in-game checks all return false in this module, so the
        // result depends only on CheckIfNotSameLobby. For example, id 7 while in lobby 7 gives
        // false, and id 8 gives true.
        return CheckIfNotSameLobby(_lobbyID) && !CheckIfLobbyJoiningIsOnWrongVersion(_lobbyID) && !CheckIfLobbyJoiningIsLocal(_lobbyID) && !CheckIfLobbyJoiningIsInGame(_lobbyID);
    }
    public override void RichUpdatePresenceLanguage()
    {
        // Nothing
    }
    public override void RichUpdatePresenceArea(string _area)
    {
        // Presence values are only kept in the base class fields; nothing is sent anywhere.
        presenceArea = _area;
    }
    public override void RichUpdatePresenceCharacter(string _character)
    {
        presenceCharacter = _character;
    }
    public override void RichUpdatePresenceWeapon(string _weapon)
    {
        presenceWeapon = _weapon;
    }
    public override void RichUpdatePresencePartySize(int _size)
    {
        presencePartySize = _size;
    }
    public override void UpdateLocalState(ulong _lobbyID)
    {
        // Nothing
    }
    public override void UpdateGameState(ulong _lobbyID)
    {
        // Nothing
    }
    public override void UpdateHostCharacter(int _characterIndex)
    {
        // Nothing
    }
    public override void UpdateHostSkin(int _skinIndex)
    {
        // Nothing
    }
    public override void UpdateHostWeapon(int _weaponIndex)
    {
        // Nothing
    }
    public override void UpdateHostBanner(int _bannerIndex)
    {
        // Nothing
    }
    public override void UpdatePartySize(int _partySize)
    {
        // Nothing
    }
    public override void CallDisplayChallengeLeaderboards(ChallengeType _challengeType, int _countViewing)
    {
        // Nothing
    }
    public override void UploadChallengeScore(ChallengeLeaderboardEntry _dailyLeaderboardEntry)
    {
        // Nothing
    }
}
