/*
 * Shows the player's missions in a menu and hands out rewards that are waiting to be granted. The
 * first time the menu opens, Setup builds one entry from the content prefab for each showable
 * milestone and daily mission. It then schedules TryAvailableUnlocks, which walks milestones, then
 * dailies, and stops at the first mission that opens a reward popup, so each call grants at most
 * one reward. When nothing is waiting, it clears the NPC message and restores button focus
 * instead. The setup flag stops entries from being built twice, and the menu counts as open while
 * its own CanvasGroup is interactable.
 */
using I2.Loc;
using Torrolin.Works;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionMenuController : MenuBase
{
    const string TERM_REFRESH_TIMER = "menu_refresh_timer";
    const string TERM_MISSIONS = "game_missions";
    const string TERM_MISSIONS_DAILY = "game_missions_daily";
    const string TERM_MISSIONS_MILESTONE = "game_missions_milestone";
    const string TERM_MISSIONS_EVENT = "game_missions_event";

    [Header("References")]
    [SerializeField]
    GameObject firstSelectedButton;
    [SerializeField]
    CanvasGroup missionCanvasGroup;
    [SerializeField]
    ScrollRect scroller;
    [SerializeField]
    MissionNPCController missionNPC;
    [SerializeField]
    TMP_Text missionHeaderText;
    [SerializeField]
    CanvasGroup dailyCanvasGroup;
    [SerializeField]
    CanvasGroup milestoneCanvasGroup;
    [SerializeField]
    CanvasGroup eventCanvasGroup;
    [SerializeField]
    TMP_Text dailyRefreshTimerText;

    [Header("Prefabs")]
    [SerializeField]
    GameObject missionContentPrefab;

    [Header("Values")]
    [SerializeField]
    MissionType currentMissionType = MissionType.Daily;

    /// <summary>
    /// Cached in Awake from the three canvas groups; the milestone and daily ones are the parents
    /// that Setup instantiates entries under.
    /// </summary>
    RectTransform dailyCanvasTrans;
    RectTransform milestoneCanvasTrans;
    RectTransform eventCanvasTrans;
    CanvasGroup cg;
    /// <summary>
    /// Set only at the end of the first Setup call; while it is false, ToggleMenu hides
    /// missionCanvasGroup before building entries.
    /// </summary>
    bool setup;

    void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        dailyCanvasTrans = dailyCanvasGroup.GetComponent<RectTransform>();
        milestoneCanvasTrans = milestoneCanvasGroup.GetComponent<RectTransform>();
        eventCanvasTrans = eventCanvasGroup.GetComponent<RectTransform>();
    }

    void Update()
    {
        // Both cancel input and the timer label are handled only while cg is interactable, so a
        // closed menu does no per-frame work here.
        if (GetMenuEnabled())
        {
            CheckForCancel();
            
            // The countdown text is rebuilt every frame from HubManager's shop refresh time, so
            // the label stays current without a separate timer.
            string refreshTimerText = CoolFunctions.GetFormatedLocalizedText(TERM_REFRESH_TIMER, HubManager.Instance.GetTimeTillShopRefresh());
            dailyRefreshTimerText.text = refreshTimerText;
        }
    }

    public void Setup()
    {
        if (!setup)
        {
            // Milestone entries are created only for missions whose CanShowMission is true, and
            // the count is read from MissionManager on each loop check.
            for(int i = 0; i<Singleton<MissionManager>.Instance.GetMilestoneMissionCount(); i++)
            {
                MissionContentObject mission = Singleton<MissionManager>.Instance.GetMilestoneMission(i);
                if (mission.CanShowMission())
                {
                    GameObject visual = Instantiate(missionContentPrefab, milestoneCanvasTrans);
                    MissionContentController missionContent = visual.GetComponent<MissionContentController>();
                    missionContent.Setup(mission);
                }
            }

            // Daily slots run from 0 to DAILY_MISSION_COUNT - 1, and a slot whose mission cannot
            // be shown gets no entry.
            for (int i = 0; i < MissionManager.DAILY_MISSION_COUNT; i++)
            {
                MissionContentObject mission = Singleton<MissionManager>.Instance.GetActiveDailyMission(i);
                if (mission.CanShowMission())
                {
                    GameObject visual = Instantiate(missionContentPrefab, dailyCanvasTrans);
                    MissionContentController missionContent = visual.GetComponent<MissionContentController>();
                    missionContent.Setup(mission);
                }
            }

            if (!setup)
            {
                // Unity's Invoke calls TryAvailableUnlocks by name after UNLOCK_WAIT_TIME seconds,
                // so reward popups come after the entries have been built.
                Invoke("TryAvailableUnlocks", UNLOCK_WAIT_TIME);
            }

            DisplayMissions(currentMissionType);

            setup = true;
        }
    }

    /// <summary>
    /// Moving right runs Daily to Event to Milestone to Daily, and moving left runs the other way.
    /// Example: from Daily with no festival running, right first gives Event, which the check below
    /// turns into Milestone.
    /// </summary>
    public void CycleMissionType(bool _right)
    {
        if (currentMissionType == MissionType.Daily)
        {
            if (_right)
            {
                currentMissionType = MissionType.Event;
            }
            else
            {
                currentMissionType = MissionType.Milestone;
            }
        } else if (currentMissionType == MissionType.Milestone)
        {
            if (_right)
            {
                currentMissionType = MissionType.Daily;
            }
            else
            {
                currentMissionType = MissionType.Event;
            }
        } else if (currentMissionType == MissionType.Event)
        {
            if (_right)
            {
                currentMissionType = MissionType.Milestone;
            }
            else
            {
                currentMissionType = MissionType.Daily;
            }
        }

        // The Event tab is skipped while FestivalManager reports FestivalType.None, by taking the
        // next tab in the same direction.
        if (currentMissionType == MissionType.Event && Singleton<FestivalManager>.Instance.GetFestivalType() == FestivalType.None) {
            if (_right) {
                currentMissionType = MissionType.Milestone;
            } else {
                currentMissionType = MissionType.Daily;
            }
        }

        DisplayMissions(currentMissionType);
    }

    public void DisplayMissions(MissionType _missionType)
    {
        missionHeaderText.text = LocalizationManager.GetTermTranslation(TERM_MISSIONS);

        scroller.content = milestoneCanvasTrans;
        CoolFunctions.DisplayCanvasGroup(milestoneCanvasGroup, true, true);
        CoolFunctions.DisplayCanvasGroup(dailyCanvasGroup, true, true);
        CoolFunctions.DisplayCanvasGroup(eventCanvasGroup, false, true);
    }

    public void ToggleMenu(bool _on, int _playerIndex)
    {
        // Closing is routed through here too, from both CallBack and CheckForCancel, with player
        // index -1.
        DelayToggleMenu(_on, cg, firstSelectedButton, false);

        Singleton<MainManager>.Instance.SetInMenu(_on);

        if (_on)
        {
            if (!setup)
            {
                // On the first open only, the mission group is hidden before Setup fills it.
                CoolFunctions.DisplayCanvasGroup(missionCanvasGroup, false, true);
            }
            Setup();
        }
    }

    public void CallBack()
    {
        ToggleMenu(false, -1);
    }

    void CheckForCancel()
    {
        if (Singleton<InputHandlerManager>.Instance.GetInputPressed_MenuCancel())
        {
            ToggleMenu(false, -1);
        }
    }
    
    public override void SetFirstSelectedButtonToEvent(bool _override = false)
    {
        Singleton<MainManager>.Instance.SetEventSystemButton(firstSelectedButton);
    }

    public bool GetMenuEnabled()
    {
        return cg.interactable;
    }

    /// <summary>
    /// Milestones are checked before dailies, and the first TryMissionUnlock that returns true ends
    /// the call, so each call shows at most one popup.
    /// </summary>
    public void TryAvailableUnlocks()
    {
        for(int i = 0; i<Singleton<MissionManager>.Instance.GetMilestoneMissionCount(); i++)
        {
            MissionContentObject mission = Singleton<MissionManager>.Instance.GetMilestoneMission(i);
            if (TryMissionUnlock(mission))
            {
                return;
            }
        }
        
        for(int i = 0; i<Singleton<MissionManager>.Instance.GetActiveDailyMissionCount(); i++)
        {
            MissionContentObject mission = Singleton<MissionManager>.Instance.GetActiveDailyMission(i);
            if (TryMissionUnlock(mission))
            {
                return;
            }
        }

        // This point is reached only when no mission had a reward waiting; the NPC message is then
        // switched off if an NPC is assigned.
        if (missionNPC != null)
        {
            missionNPC.SetMessage(false);
        }
        SetFirstSelectedButtonToEvent();
    }

    /// <summary>
    /// Returns true when it has opened a popup and marked the mission rewarded, and false when
    /// nothing was due.
    /// </summary>
    bool TryMissionUnlock(MissionContentObject _mission)
    {
        if (_mission.GetMissionTaskType() == MissionTaskType.RescueNPC)
        {
            // A RescueNPC mission is granted as soon as its reward content is already unlocked and
            // it has not yet been rewarded, and it is also marked complete here.
            if (!_mission.GetMissionRewarded() && _mission.GetRewardContent().GetUnlocked())
            {
                Singleton<MainManager>.Instance.CallUnlockPopup(_mission.GetRewardContent(), cg, true);
                _mission.SetMissionComplete(true);
                _mission.SetMissionRewarded(true);
                return true;
            }
        }

        // Other missions need to be complete and not yet rewarded. The flag is set before the
        // popup call, so a later pass finds it rewarded and skips it.
        if (_mission.GetMissionComplete() && !_mission.GetMissionRewarded())
        {
            // Content rewards open the unlock popup, and any other currency opens the money popup
            // with the mission's reward amount.
            if (_mission.GetRewardCurrency() == CurrencyType.Content)
            {
                _mission.SetMissionRewarded(true);

                Singleton<MainManager>.Instance.CallUnlockPopup(_mission.GetRewardContent(), cg, true);
                return true;
            }
            else
            {
                _mission.SetMissionRewarded(true);

                Singleton<MainManager>.Instance.CallMoneyGainPopup(_mission.GetRewardCurrency(), cg, _mission.GetRewardAmount());
                return true;
            }
        }
        return false;
    }
}
