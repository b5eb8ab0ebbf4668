/*
 * Runs the modifiers menu, which holds a tutorial toggle and daily or weekly challenge screens,
 * each with its own leaderboard. Four canvas groups (modifier, challenge, offline and
 * leaderboards) sit inside a master group and are swapped in and out by the Toggle methods.
 * Closing steps back one level (leaderboards to challenge, challenge or offline to modifiers)
 * before it hides the whole menu. Leaderboard data is requested through the cached API handler
 * with loading icons shown; FillLeaderboard and DidTheChallengeCallback are the public entry
 * points that put results on screen. While the master group is interactable, Update redraws the
 * timer and score-view labels each frame, polls cancel input and checks whether the daily has
 * rolled over.
 */
using System.Collections.Generic;
using I2.Loc;
using Torrolin.Works;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModifierMenuController : MonoBehaviour
{
    const string TERM_DAILY = "menu_daily";
    const string TERM_DAILY_LEADERBOARDS = "menu_daily_leaderboards_all";
    const string TERM_DAILY_LEADERBOARDS_1 = "menu_daily_leaderboards_1";
    const string TERM_DAILY_LEADERBOARDS_2 = "menu_daily_leaderboards_2";
    const string TERM_DAILY_LEADERBOARDS_3 = "menu_daily_leaderboards_3";
    const string TERM_DAILY_LEADERBOARDS_4 = "menu_daily_leaderboards_4";
    const string TERM_DAILY_NO_ENTRIES = "menu_daily_leaderboards_no_entries";
    const string TERM_DAILY_TRY = "menu_message_try_daily";

    const string TERM_WEEKLY = "menu_weekly";
    const string TERM_WEEKLY_LEADERBOARDS = "menu_weekly_leaderboards_all";
    const string TERM_WEEKLY_LEADERBOARDS_1 = "menu_weekly_leaderboards_1";
    const string TERM_WEEKLY_LEADERBOARDS_2 = "menu_weekly_leaderboards_2";
    const string TERM_WEEKLY_LEADERBOARDS_3 = "menu_weekly_leaderboards_3";
    const string TERM_WEEKLY_LEADERBOARDS_4 = "menu_weekly_leaderboards_4";
    const string TERM_WEEKLY_NO_ENTRIES = "menu_weekly_leaderboards_no_entries";
    const string TERM_WEEKLY_TRY = "menu_message_try_weekly";

    const string TERM_MODIFIERS = "menu_modifiers";
    const string TERM_RESET_TIMER = "menu_reset_timer";

    const string TERM_TUTORIAL = "tutorial_tutorial";

    const string TERM_SCORES_TOP = "menu_scores_top";
    const string TERM_SCORES_NEAR = "menu_scores_near_you";
    const string TERM_SCORES_FRIENDS = "menu_scores_friends";
    const string TERM_ON = "menu_on";
    const string TERM_OFF = "menu_off";

    [Header("References")]
    [SerializeField]
    ChallengeType currentChallengeType = ChallengeType.Daily;

    [Header("Canvas Group References")]
    [SerializeField]
    CanvasGroup masterCanvasGroup;
    [SerializeField]
    CanvasGroup modifierCanvasGroup;
    [SerializeField]
    CanvasGroup challengeCanvasGroup;
    [SerializeField]
    CanvasGroup leaderboardsCanvasGroup;
    [SerializeField]
    CanvasGroup offlineCanvasGroup;
    [SerializeField]
    TMP_Text headerText;
    [SerializeField]
    GameObject tutorialButton;
    [SerializeField]
    TMP_Text tutorialButtonText;
    [SerializeField]
    Image portraitImage;

    [Header("Challenge References")]
    [SerializeField]
    GameObject dailyButton;
    [SerializeField]
    GameObject weeklyButton;
    [SerializeField]
    OptionButtonController challengeToggleButton;
    [SerializeField]
    GameObject showLeaderboardButton;
    [SerializeField]
    ChallengeLeaderboardEntryController yourChallengeEntry;
    [SerializeField]
    WeeklyBuildDisplayController weeklyBuildDisplay;
    [SerializeField]
    Image yourChallengeEntryLoadIcon;
    [SerializeField]
    TMP_Text challengeTryText;
    [SerializeField]
    TMP_Text challengeToggleText;
    [SerializeField]
    TMP_Text challengeResetTimerText;
    [SerializeField]
    TMP_Text challengeOnlyHostMessageText;

    [SerializeField]
    Transform leaderboardEntryParent;
    [SerializeField]
    Image leaderboardsLoadIcon;
    [SerializeField]
    TMP_Text leaderboardNoEntriesText;
    [SerializeField]
    TMP_Text leaderboardScoreViewText;
    [Header("Leaderboard References")]
    [SerializeField]
    int leaderboardCountView = 1;
    [SerializeField]
    List<GameObject> leaderboardList = new List<GameObject>();

    [Header("Prefabs")]
    [SerializeField]
    GameObject leaderboardEntryPrefab;

    /// <summary>
    /// Filled lazily by GetAPIHandler; use that method instead of this field.
    /// </summary>
    SRBTAPIHandlerModuleBase srbtAPIHandler;

    void Awake()
    {
        // Challenges are offered only outside demo or showcase builds and outside the Beta config
        // mode. When apisReady is false, the && short-circuits, so the API handler is not looked
        // up at all.
        bool apisReady = !Singleton<MainManager>.Instance.GetDemoOrShowcase() && Singleton<ConfigManager>.Instance.GetMode() != ConfigManager.ConfigMode.Beta;
        dailyButton.SetActive(apisReady && GetAPIHandler().GetAbleToDaily());
        weeklyButton.SetActive(apisReady && GetAPIHandler().GetAbleToWeekly());
    }

    void Start()
    {
        TutorialTextUpdate();
    }

    void Update()
    {
        // All per-frame work, including cancel input, depends on the master group being
        // interactable.
        if (GetMenuEnabled())
        {
            DisplayLogic();
            CheckForCancel();
            CheckIfNextDayLogic();
        }
    }

    void CheckForCancel()
    {
        if (Singleton<InputHandlerManager>.Instance.GetInputPressed_MenuCancel())
        {
            ToggleMasterMenu(false);
        }
    }

    /// <summary>
    /// Challenge times are rebuilt only after internet time has been downloaded. The deadline is
    /// compared with local DateTime.Now, and the reset is fed the deadline, so the times move on
    /// by one day.
    /// </summary>
    void CheckIfNextDayLogic()
    {
        if (Singleton<TimeManager>.Instance.HasDownloadedInternetDateTime())
        {
            if (GetAPIHandler().GetNextDailyTime() < System.DateTime.Now)
            {
                Debug.Log("It's a new day for a new daily at Raftport!");
                GetAPIHandler().SetupChallengeTimes(GetAPIHandler().GetNextDailyTime());
            }
        }
    }

    public void ToggleMasterMenu(bool _on)
    {
        if (!_on)
        {
            // Closing from a challenge or offline screen goes back to the modifier screen and
            // keeps the menu open.
            if (challengeCanvasGroup.interactable || offlineCanvasGroup.interactable)
            {
                ToggleModifierScreen(true);
                ToggleChallengeScreen(currentChallengeType, false);
                CoolFunctions.DisplayCanvasGroup(offlineCanvasGroup, false, true);
                return;
            }
        }

        // Closing from the leaderboards reopens the challenge screen first, which regenerates its
        // own leaderboard, and then hides the leaderboards.
        if (!_on && leaderboardsCanvasGroup.interactable)
        {
            ToggleChallengeScreen(currentChallengeType, true);
            ToggleLeaderboardsScreen(false);

            return;
        }

        // The lines below run only for a real open or close of the whole menu, which also switches
        // the fade and blur effects and the in-menu flag.
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, _on, true);

        Singleton<UIEffectManager>.Instance.ToggleFade((_on ? UIEffectActivate.On : UIEffectActivate.Off));
        Singleton<UIEffectManager>.Instance.ToggleBlur((_on ? UIEffectActivate.On : UIEffectActivate.Off));

        Singleton<MainManager>.Instance.SetInMenu(_on);

        if (_on)
        {
            ToggleModifierScreen(true);
        }
        else
        {
            DisableAllScreens();
        }

        // The tutorial button appears only with at most one player, the same condition
        // ToggleTutorialActive checks before changing the mode.
        tutorialButton.SetActive(Singleton<MainManager>.Instance.GetPlayerCount() <= 1);

        TutorialTextUpdate();
    }

    public void ToggleModifierScreen(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(modifierCanvasGroup, _on, true);

        if (_on)
        {
            headerText.text = LocalizationManager.GetTermTranslation(TERM_MODIFIERS);

            // Focus goes to the daily button even when Awake deactivated it.
            Singleton<MainManager>.Instance.SetEventSystemButton(dailyButton.gameObject);

            // Turning the modifier screen on also hides the challenge screen. Because that call
            // passes false, it does not call back into this method, so the two never recurse.
            ToggleChallengeScreen(currentChallengeType, false);
            
            TutorialTextUpdate();
        }
    }

    public void ToggleDailyScreen(bool _on)
    {
        ToggleChallengeScreen(ChallengeType.Daily, _on);
    }

    public void ToggleWeeklyScreen(bool _on)
    {
        ToggleChallengeScreen(ChallengeType.Weekly, _on); 
    }

    public void ToggleChallengeScreen(ChallengeType _challengeType, bool _on)
    {
        // When RemoteConfigManager reports offline, the offline group stands in for the challenge
        // screen and currentChallengeType is left unchanged.
        if (Singleton<RemoteConfigManager>.Instance.IsOffline()) {
            CoolFunctions.DisplayCanvasGroup(challengeCanvasGroup, false, true);
            CoolFunctions.DisplayCanvasGroup(offlineCanvasGroup, _on, true);
            return;
        }

        CoolFunctions.DisplayCanvasGroup(challengeCanvasGroup, _on, true);

        if (_on)
        {
            currentChallengeType = _challengeType;

            headerText.text = GetChallengeHeaderText(currentChallengeType);

            Singleton<MainManager>.Instance.SetEventSystemButton(showLeaderboardButton.gameObject);

            ToggleModifierScreen(false);
            ToggleLeaderboardsScreen(false);
            
            // Opening a challenge screen filters its leaderboard to the current hub party size,
            // whereas the leaderboards screen starts at 0 (all counts).
            leaderboardCountView = HubManager.Instance.GetHubPlayersCount();
            GenerateLeaderboard(leaderboardCountView);
        }
    }

    public void ToggleLeaderboardsScreen(bool _on)
    {
        // Does nothing at all, opening or closing, unless the API handler reports the current
        // challenge type as available.
        if ((currentChallengeType == ChallengeType.Daily && GetAPIHandler().GetAbleToDaily())
            || (currentChallengeType == ChallengeType.Weekly && GetAPIHandler().GetAbleToWeekly()))
        {
            CoolFunctions.DisplayCanvasGroup(leaderboardsCanvasGroup, _on, true);

            if (_on) {
                leaderboardCountView = 0;
                headerText.text = GetLeaderboardHeaderText(leaderboardCountView);

                GenerateLeaderboard(leaderboardCountView);

                // The challenge screen is hidden after the leaderboard request has been made, and
                // the header has already been set to the all-players term.
                ToggleChallengeScreen(currentChallengeType, false);
            }
            else {
                DestroyLeaderboard();
            }
        }
    }

    void DisableAllScreens()
    {
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, false, true);
        CoolFunctions.DisplayCanvasGroup(modifierCanvasGroup, false, true);
        CoolFunctions.DisplayCanvasGroup(challengeCanvasGroup, false, true);
        CoolFunctions.DisplayCanvasGroup(leaderboardsCanvasGroup, false, true);
        CoolFunctions.DisplayCanvasGroup(offlineCanvasGroup, false, true);

        // Deactivating the GameObject also stops Update, so nothing in this class reactivates it.
        gameObject.SetActive(false);
    }

    void DisplayLogic()
    {
        // The portrait is hidden for as long as the leaderboards screen is interactable.
        portraitImage.enabled = !leaderboardsCanvasGroup.interactable;

        if (challengeCanvasGroup.interactable) {
            if (!Singleton<RemoteConfigManager>.Instance.IsOffline()) {
                // The countdown is the handler's next reset time for the current challenge minus
                // the local clock. Example: a reset at 18:00 read at 15:30 gives a span of 2 h 30
                // min, which then goes to GetTimeSpanFormated.
                System.TimeSpan timeUntil = GetAPIHandler().GetNextChallengeTime(currentChallengeType) - System.DateTime.Now;
                string formatedTime = CoolFunctions.GetTimeSpanFormated(timeUntil);
                string timerText = CoolFunctions.GetFormatedLocalizedText(TERM_RESET_TIMER, formatedTime);
                challengeResetTimerText.text = timerText;
            }
            else {
                challengeResetTimerText.text = "";
            }
        }
        else if (leaderboardsCanvasGroup.interactable) {
            // Redrawn each frame, so a change made by LeaderboardCycleScoreView shows up on the
            // next frame without a regenerate.
            leaderboardScoreViewText.text = GetLeaderboardScoreViewText(GetAPIHandler().GetScoreDisplayType());
        }
    }

    public bool GetMenuEnabled()
    {
        return masterCanvasGroup.interactable;
    }

    public List<GameObject> GetLeaderboardList()
    {
        return leaderboardList;
    }

    string GetChallengeHeaderText(ChallengeType _challengeType)
    {
        if (_challengeType == ChallengeType.Daily)
        {
            return LocalizationManager.GetTermTranslation(TERM_DAILY);
        }
        return LocalizationManager.GetTermTranslation(TERM_WEEKLY);
    }

    string GetChallengeTryText(ChallengeType _challengeType) {
        if (_challengeType == ChallengeType.Daily) {
            return LocalizationManager.GetTermTranslation(TERM_DAILY_TRY);
        }
        return LocalizationManager.GetTermTranslation(TERM_WEEKLY_TRY);
    }

    /// <summary>
    /// Counts 1 to 4 pick a party-size term; 0 and any other value fall back to the all-players
    /// term. Any type other than Daily uses the weekly terms.
    /// </summary>
    string GetLeaderboardHeaderText(int _countViewing)
    {
        if(currentChallengeType == ChallengeType.Daily)
        {
            switch (_countViewing)
            {
                case 4:
                    return LocalizationManager.GetTermTranslation(TERM_DAILY_LEADERBOARDS_4);
                case 3:
                    return LocalizationManager.GetTermTranslation(TERM_DAILY_LEADERBOARDS_3);
                case 2:
                    return LocalizationManager.GetTermTranslation(TERM_DAILY_LEADERBOARDS_2);
                case 1:
                    return LocalizationManager.GetTermTranslation(TERM_DAILY_LEADERBOARDS_1);
                default:
                    return LocalizationManager.GetTermTranslation(TERM_DAILY_LEADERBOARDS);
            }
        } else
        {
            switch (_countViewing)
            {
                case 4:
                    return LocalizationManager.GetTermTranslation(TERM_WEEKLY_LEADERBOARDS_4);
                case 3:
                    return LocalizationManager.GetTermTranslation(TERM_WEEKLY_LEADERBOARDS_3);
                case 2:
                    return LocalizationManager.GetTermTranslation(TERM_WEEKLY_LEADERBOARDS_2);
                case 1:
                    return LocalizationManager.GetTermTranslation(TERM_WEEKLY_LEADERBOARDS_1);
                default:
                    return LocalizationManager.GetTermTranslation(TERM_WEEKLY_LEADERBOARDS);
            }
        }
    }

    string GetChallengeNoEntriesText(ChallengeType _challengeType)
    {
        if (_challengeType == ChallengeType.Daily)
        {
            return LocalizationManager.GetTermTranslation(TERM_DAILY_NO_ENTRIES);
        }
        return LocalizationManager.GetTermTranslation(TERM_WEEKLY_NO_ENTRIES);
    }

    string GetLeaderboardScoreViewText(ScoreDisplayType _scoreDisplayType)
    {
        switch (_scoreDisplayType)
        {
            case ScoreDisplayType.Near:
                return LocalizationManager.GetTermTranslation(TERM_SCORES_NEAR);
            case ScoreDisplayType.Friends:
                return LocalizationManager.GetTermTranslation(TERM_SCORES_FRIENDS);
            // Global and any unlisted display type both show the top-scores label.
            default:
                return LocalizationManager.GetTermTranslation(TERM_SCORES_TOP);
        }
    }

    public ChallengeLeaderboardEntryController GetYourChallengeEntry()
    {
        return yourChallengeEntry;
    }

    public SRBTAPIHandlerModuleBase GetAPIHandler()
    {
        // The handler component is fetched from APIManager on first use and then cached in
        // srbtAPIHandler.
        if (srbtAPIHandler == null)
        {
            srbtAPIHandler = Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();
        }
        return srbtAPIHandler;
    }

    public void ToggleChallengeActive()
    {
        // The daily can be toggled only while this hub party size has not yet done it, but the
        // weekly can always be toggled. The announced value is the inverse of the current option.
        if ((currentChallengeType == ChallengeType.Daily && !GetAPIHandler().GetDidDaily(HubManager.Instance.GetHubPlayersCount()))
            || currentChallengeType == ChallengeType.Weekly)
        {
            HubManager.Instance.AnnounceChallengeChange(currentChallengeType, !Singleton<OptionsManager>.Instance.GetChallengeActive(currentChallengeType));
            TutorialTextUpdate();
        }
    }

    public void GenerateLeaderboard(int _countViewing)
    {
        // Old entries are cleared and the loading icons switched on before the request, so stale
        // rows never show during the load.
        DestroyLeaderboard();

        ToggleChallengeLoadingIcons(true);
        GetAPIHandler().CallDisplayChallengeLeaderboards(currentChallengeType, _countViewing);
    }

    public void DestroyLeaderboard()
    {
        // Entries are destroyed when dailies or weeklies are available.
        if (GetAPIHandler().GetAbleToDaily() || GetAPIHandler().GetAbleToWeekly())
        {
            // Entries are null-checked because a listed object may already have been destroyed.
            for (int i = 0; i < leaderboardList.Count; i++)
            {
                if (leaderboardList[i] != null)
                {
                    Destroy(leaderboardList[i].gameObject);
                }
            }

            leaderboardList.Clear();
        }
    }

    /// <summary>
    /// Rebuilds the list from the supplied entries. Each row is set up with leaderboardCountView as
    /// it stands at fill time, and the loading icons are switched off afterwards.
    /// </summary>
    public void FillLeaderboard(List<ChallengeLeaderboardEntry> _dailies)
    {
        DestroyLeaderboard();

        for (int i = 0; i < _dailies.Count; i++)
        {
            ChallengeLeaderboardEntryController newEntry = Instantiate(leaderboardEntryPrefab, leaderboardEntryParent).GetComponent<ChallengeLeaderboardEntryController>();
            newEntry.Setup(_dailies[i], leaderboardCountView, false);

            leaderboardList.Add(newEntry.gameObject);
        }

        ToggleChallengeLoadingIcons(false);

        // An empty result shows the no-entries text for the current challenge type in place of
        // rows.
        if(leaderboardList.Count <= 0)
        {
            leaderboardNoEntriesText.text = GetChallengeNoEntriesText(currentChallengeType);
            leaderboardNoEntriesText.enabled = true;
        } else
        {
            leaderboardNoEntriesText.enabled = false;
        }
    }

    /// <summary>
    /// Wraps within 0 to MAX_PLAYER_COUNT: moving right from MAX_PLAYER_COUNT gives 0, and moving
    /// left from 0 gives MAX_PLAYER_COUNT. The header is updated and the leaderboard is fetched
    /// again.
    /// </summary>
    public void LeaderboardCycleCountView(bool _right)
    {
        if (_right)
        {
            leaderboardCountView++;
            if(leaderboardCountView > MainManager.MAX_PLAYER_COUNT)
            {
                leaderboardCountView = 0;
            }
        } else
        {
            leaderboardCountView--;
            if (leaderboardCountView < 0)
            {
                leaderboardCountView = MainManager.MAX_PLAYER_COUNT;
            }
        }

        headerText.text = GetLeaderboardHeaderText(leaderboardCountView);

        GenerateLeaderboard(leaderboardCountView);
    }

    public void LeaderboardCycleScoreView()
    {
        // Cycles Global to Near to Friends to Global and leaves any other value unchanged. It only
        // stores the type and does not request a new leaderboard.
        if(GetAPIHandler().GetScoreDisplayType() == ScoreDisplayType.Global)
        {
            GetAPIHandler().SetScoreDisplayType(ScoreDisplayType.Near);
        } else if (GetAPIHandler().GetScoreDisplayType() == ScoreDisplayType.Near)
        {
            GetAPIHandler().SetScoreDisplayType(ScoreDisplayType.Friends);
        } else if (GetAPIHandler().GetScoreDisplayType() == ScoreDisplayType.Friends)
        {
            GetAPIHandler().SetScoreDisplayType(ScoreDisplayType.Global);
        }
    }

    public void DidTheChallengeCallback(bool _didDo)
    {
        // Ignored unless the challenge screen is the one currently interactable.
        if (challengeCanvasGroup.interactable)
        {
            challengeTryText.text = GetChallengeTryText(currentChallengeType);

            // A weekly, or a daily not yet done: the player's own entry is shown only if done, and
            // only the host gets the toggle button and try text. A guest who has not done it sees
            // the host-only message instead.
            if (!_didDo || currentChallengeType != ChallengeType.Daily)
            {
                CoolFunctions.DisplayCanvasGroup(yourChallengeEntry.GetCanvasGroup(), _didDo, true);

                if (Singleton<QueueManager>.Instance.GetIsHost())
                {
                    challengeToggleButton.gameObject.SetActive(true);
                    challengeToggleButton.SetOptionType(currentChallengeType == ChallengeType.Daily ? OptionType.Daily : OptionType.Weekly);
                    challengeToggleText.text = GetChallengeHeaderText(currentChallengeType) + ":";
                    challengeOnlyHostMessageText.enabled = false;
                    challengeTryText.enabled = !_didDo;
                }
                else
                {
                    challengeToggleButton.gameObject.SetActive(false);
                    challengeTryText.enabled = false;
                    if (!_didDo)
                    {
                        challengeOnlyHostMessageText.enabled = true;
                    }
                }
            }
            else
            {
                challengeTryText.enabled = false;
                challengeToggleButton.gameObject.SetActive(false);
                challengeOnlyHostMessageText.enabled = false;
                CoolFunctions.DisplayCanvasGroup(yourChallengeEntry.GetCanvasGroup(), true, true);
                
                if(Singleton<QueueManager>.Instance.GetIsHost() && Singleton<OptionsManager>.Instance.GetDailyActive()) {
                    Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
                }
            }

            weeklyBuildDisplay.Show(currentChallengeType == ChallengeType.Weekly);
        }
    }

    void ToggleChallengeLoadingIcons(bool _on)
    {
        yourChallengeEntryLoadIcon.enabled = _on;
        leaderboardsLoadIcon.enabled = _on;

        // Switching on hides every result widget. Switching off hides only the icons, and those
        // widgets are shown again by FillLeaderboard and DidTheChallengeCallback.
        if (_on)
        {
            leaderboardNoEntriesText.enabled = false;
            challengeOnlyHostMessageText.enabled = false;
            challengeTryText.enabled = false;
            challengeToggleButton.gameObject.SetActive(false);
            weeklyBuildDisplay.Show(false);
            CoolFunctions.DisplayCanvasGroup(yourChallengeEntry.GetCanvasGroup(), false, true);
        }
    }

    public void ToggleTutorialActive()
    {
        if(Singleton<MainManager>.Instance.GetPlayerCount() <= 1)
        {
            // Flips between Tutorial and Default based on GetTutorialActive, and only when there
            // is at most one player.
            Singleton<OptionsManager>.Instance.SetRunModType(Singleton<OptionsManager>.Instance.GetTutorialActive() ? RunModType.Default : RunModType.Tutorial);
            TutorialTextUpdate();
        }
        
    }

    void TutorialTextUpdate()
    {
        // The label is built as the tutorial term, then ": ", then the localized on or off term.
        string onOrOff = Singleton<OptionsManager>.Instance.GetTutorialActive() ? LocalizationManager.GetTermTranslation(TERM_ON) : LocalizationManager.GetTermTranslation(TERM_OFF);
        tutorialButtonText.text = LocalizationManager.GetTermTranslation(TERM_TUTORIAL) + ": " + onOrOff;
    }
}
