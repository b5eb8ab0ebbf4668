/*
 * Serves as the base for platform modules. It declares the abstract contract every platform must
 * fill and holds shared state: the network room manager prefab, lobby, filter and score settings,
 * presence fields, and challenge timing. SetupChallengeTimes derives the daily and weekly windows
 * from a given time, but only once TimeManager has downloaded internet time and while the refresh
 * budget lasts. The date strings and the leaderboard names are then built from those windows.
 * Subclasses store their settings and presence values in the protected fields, and the public
 * getters here read them back.
 */
using UnityEngine;
using Mirror;
using Torrolin.Works;
using Torrolin.Works.Modules;

public abstract class SRBTAPIHandlerModuleBase : APIHandlerModuleBase
{
    [Header("Prefabs")]
    [SerializeField] protected GameObject networkRoomManager;

    [Header("Values")]
    [SerializeField] protected HostLobbyType hostLobbyType = HostLobbyType.Private;
    [SerializeField] protected DistanceFilterType distanceFilterType;
    [SerializeField] protected ScoreDisplayType scoreDisplayType;

    // Challenges
    protected const string DAILY_LEADERBOARD_HEADER = "SRBT_DAILY_";
    /// <summary>
    /// Prefixes that, with a date string and a squad size, make up the challenge leaderboard names.
    /// </summary>
    protected const string WEEKLY_LEADERBOARD_HEADER = "SRBT_WEEKLY_";
    protected const int CHALLENGE_REFRESH_TIME_MAX = 5;

    /// <summary>
    /// These keep the default DateTime of 1 January year 1 until SetupChallengeTimes succeeds. At
    /// that point GetDateAsString gives "10101", because the year prints as "1" with no padding.
    /// </summary>
    protected System.DateTime dailyTime;
    protected System.DateTime nextDailyTime;
    protected System.DateTime weeklyTime;
    protected System.DateTime nextWeeklyTime;
    /// <summary>
    /// The refresh budget starts full, so the first SetupChallengeTimes call passes even without a
    /// reset.
    /// </summary>
    protected int challengeRefreshes = CHALLENGE_REFRESH_TIME_MAX;

    protected string presenceArea = "";
    protected string presenceCharacter = "";
    protected string presenceWeapon = "";
    protected int presencePartySize = 1;

    public abstract string GetSystemLanguage();
    public abstract bool GetUseDirectConnection();
    public abstract bool GetAbleToHost();
    public abstract bool GetAbleToQueue();
    public abstract bool GetAbleToInvite();
    public abstract bool GetAbleToDisplayPublicLobbies();
    public abstract string GetHostTypeText();
    public abstract bool GetAbleToDistanceFilter();
    public abstract bool GetAbleToDaily();
    public abstract bool GetAbleToWeekly();
    public abstract bool GetDidDaily(int _squadCount);
    public abstract bool GetDidWeekly(int _squadCount);
    public abstract void SetHostLobbyType(HostLobbyType _hostLobbyType);
    public abstract void SetDistanceFilterType(DistanceFilterType _distanceFilterType);
    public abstract void SetScoreDisplayType(ScoreDisplayType _scoreDisplayType);
    public abstract void QueueManagerStart();
    public abstract void GameManagerStart();
    public abstract void HubManagerStart();
    public abstract void CallInvite();
    public abstract void CallHostLobby();
    public abstract void CallJoinLobby();
    public abstract void HubPlayerCountChange();
    public abstract void CallDisplayPublicLobbies();
    public abstract void CallGetLobbiesList();
    public abstract void CallRefreshLobbies();
    public abstract void CallRequestJoinLobbyFromList(ulong _lobbyID);
    public abstract void SearchForPublicRoom();
    public abstract void CallTurnOffHosting();
    public abstract bool CheckIfLobbyJoiningIsOnWrongVersion(ulong _lobbyID);
    public abstract bool CheckIfLobbyJoiningIsInGame(ulong _lobbyID);
    public abstract bool CheckIfLobbyJoiningIsLocal(ulong _lobbyID);
    public abstract bool CheckIfNotSameLobby(ulong _lobbyID);
    public abstract bool CheckIfLobbyCanShowUp(ulong _lobbyID);
    public abstract void RichUpdatePresenceLanguage();
    public abstract void RichUpdatePresenceArea(string _area);
    public abstract void RichUpdatePresenceCharacter(string _character);
    public abstract void RichUpdatePresenceWeapon(string _weapon);
    public abstract void RichUpdatePresencePartySize(int _size);
    public abstract void UpdateLocalState(ulong _lobbyID);
    public abstract void UpdateGameState(ulong _lobbyID);
    public abstract void UpdateHostCharacter(int _characterIndex);
    public abstract void UpdateHostSkin(int _skinIndex);
    public abstract void UpdateHostWeapon(int _weaponIndex);
    public abstract void UpdateHostBanner(int _bannerIndex);
    public abstract void UpdatePartySize(int _partySize);
    public abstract void CallDisplayChallengeLeaderboards(ChallengeType _challengeType, int _countViewing);
    public abstract void UploadChallengeScore(ChallengeLeaderboardEntry _leaderboardEntry);

    public GameObject GetNetworkRoomManagerPrefab()
    {
        return networkRoomManager;
    }

    /// <summary>
    /// Does nothing in the base class, and it is not virtual, so subclasses cannot change it.
    /// </summary>
    public void SetLobbyDataInGame(string _lobbyID, bool _inGame)
    {
        // Nothing
    }

    public virtual int GetDateAsInt()
    {
        // An eight-digit yyyyMMdd value fits in an int, since 99991231 is far below 2,147,483,647.
        // For example, "20240305" parses to 20240305.
        return int.Parse(GetDateAsString());
    }
    public virtual string GetDateAsString()
    {
        // Month and day are padded to two digits, so each date has its own string: 5 March 2024
        // gives "20240305", and 25 December 2024 gives "20241225".
        return dailyTime.Year.ToString() + dailyTime.Month.ToString("00") + dailyTime.Day.ToString("00");
    }
    public virtual int GetWeekAsInt()
    {
        return int.Parse(GetWeekAsString());
    }
    public virtual string GetWeekAsString()
    {
        // Uses the same yyyyMMdd form, but taken from weeklyTime, which SetupChallengeTimes sets
        // from CoolFunctions.GetStartOfWeek.
        return weeklyTime.Year.ToString() + weeklyTime.Month.ToString("00") + weeklyTime.Day.ToString("00");
    }
    public virtual System.DateTime GetDailyTime()
    {
        return dailyTime;
    }
    public System.DateTime GetNextChallengeTime(ChallengeType _challengeType)
    {
        // Any challenge type other than Daily is treated as weekly.
        if (_challengeType == ChallengeType.Daily)
        {
            return GetNextDailyTime();
        }
        else
        {
            return GetNextWeeklyTime();
        }
    }
    public virtual System.DateTime GetNextDailyTime()
    {
        return nextDailyTime;
    }
    public virtual System.DateTime GetWeeklyTime()
    {
        return weeklyTime;
    }
    public virtual System.DateTime GetNextWeeklyTime()
    {
        return nextWeeklyTime;
    }
    public string GetChallengeLeaderboardName(ChallengeType _challengeType, int _leadboardSquadCountViewing)
    {
        // Any challenge type other than Daily gets the weekly board name.
        if (_challengeType == ChallengeType.Daily)
        {
            return GetDailyLeaderboardName(_leadboardSquadCountViewing);
        }
        else
        {
            return GetWeeklyLeaderboardName(_leadboardSquadCountViewing);
        }
    }
    public string GetDailyLeaderboardName(int _leadboardSquadCountViewing)
    {
        // 5 March 2024 with a squad of 2 gives "SRBT_DAILY_20240305_2". Each date and squad size
        // gets its own board name.
        return DAILY_LEADERBOARD_HEADER + GetDateAsString() + "_" + _leadboardSquadCountViewing.ToString();
    }
    public string GetWeeklyLeaderboardName(int _leadboardSquadCountViewing)
    {
        // For example, a week string of "20240304" with a squad of 4 gives
        // "SRBT_WEEKLY_20240304_4".
        return WEEKLY_LEADERBOARD_HEADER + GetWeekAsString() + "_" + _leadboardSquadCountViewing.ToString();
    }
    public HostLobbyType GetHostLobbyType()
    {
        return hostLobbyType;
    }
    public DistanceFilterType GetDistanceFilterType()
    {
        return distanceFilterType;
    }
    public ScoreDisplayType GetScoreDisplayType()
    {
        return scoreDisplayType;
    }
    public virtual void SetupChallengeTimes(System.DateTime _dateTime, bool _resetRefreshLimit = false)
    {
        // Without downloaded internet time nothing changes at all, and the refresh budget is not
        // spent.
        if (Singleton<TimeManager>.Instance.HasDownloadedInternetDateTime())
        {
            if (_resetRefreshLimit)
            {
                // A reset fills the budget again before the check, so a reset call always gets
                // through once internet time is available.
                challengeRefreshes = CHALLENGE_REFRESH_TIME_MAX;
            }

            // The budget is tested before it is reduced, so it runs from 5 down to 0 and then to
            // -1. Six calls succeed after each reset, and every later call is ignored until the
            // next reset.
            if (challengeRefreshes >= 0)
            {
                // Setup the daily time
                dailyTime = _dateTime;
                // Midnight of the given date, plus one day. For example, 5 March 2024 at 15:30
                // gives 6 March 2024 at 00:00.
                nextDailyTime = new System.DateTime(_dateTime.Year, _dateTime.Month, _dateTime.Day, 0, 0, 0, 0).AddDays(1);

                // Setup the weekly time
                weeklyTime = CoolFunctions.GetStartOfWeek(_dateTime);
                // The next weekly window opens exactly seven days after the start of the current
                // week.
                nextWeeklyTime = weeklyTime.AddDays(7);

                // Minus one refresh from the amount of refreshes after calling it
                challengeRefreshes -= 1;
            }
        }
    }
}
