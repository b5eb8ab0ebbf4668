using UnityEngine;

/// <summary>
/// Mission board that shows a message sprite when a reward is waiting to be collected.
/// </summary>
public class MissionNPCController : InteractableBase
{
    [Header("Sprites")]
    [SerializeField] Sprite sprEmpty = null;
    [SerializeField] Sprite sprMessage = null;
    [SerializeField] SpriteRenderer srExclamationPoint = null;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Checked once in Start; later mission changes need SetMessage called from elsewhere.
    /// </summary>
    void Start()
    {
        // Disable for demo.
        if (Singleton<MainManager>.Instance.GetDemoOrShowcase())
        {
            // Hidden entirely in demo or showcase builds.
            gameObject.SetActive(false);
            return;
        }

        // Check if a mission is finished or rescue mission is unlocked.
        bool missionAvailable = CheckForMessage();
        SetMessage(missionAvailable);
    }

    // Update is called once per frame.
    protected override void Update()
    {
        base.Update();
    }

    bool CheckForMessage()
    {
        // Check milestone missions.
        for (int i = 0; i < Singleton<MissionManager>.Instance.GetMilestoneMissionCount(); i++)
        {
            MissionContentObject checkMission = Singleton<MissionManager>.Instance.GetMilestoneMission(i);

            // If the mission is unrewarded and finished.
            if (checkMission.GetMissionTaskType() == MissionTaskType.RescueNPC && !checkMission.GetMissionRewarded() &&
                checkMission.GetRewardContent().GetUnlocked())
            {
                return true;
            }

            // If the mission is complete and unrewarded.
            if (checkMission.GetMissionComplete() && !checkMission.GetMissionRewarded())
            {
                return true;
            }
        }

        // Check daily missions.
        for (int i = 0; i < Singleton<MissionManager>.Instance.GetActiveDailyMissionCount(); i++)
        {
            // Daily missions only count when complete and unrewarded.
            MissionContentObject checkMission = Singleton<MissionManager>.Instance.GetActiveDailyMission(i);

            // If the mission is complete and unrewarded.
            if (checkMission.GetMissionComplete() && !checkMission.GetMissionRewarded())
            {
                return true;
            }
        }

        return false;
    }

    public void SetMessage(bool _on)
    {
        sr.sprite = _on ? sprMessage : sprEmpty;
        srExclamationPoint.enabled = _on;
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // If the Mission menu isn't already open.
        if (!HubManager.Instance.GetMissionScreenEnabled() && !paused)
        {
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());

            // The player index is passed so the screen opens for the pressing player.
            HubManager.Instance.ToggleMissionScreen(true, _playerBase.GetPlayerIndex());
        }
    }
}
