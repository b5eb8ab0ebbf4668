/*
 * Keeps a set of HUD status icons and a stats panel in step with game state by polling every
 * frame. It also flashes a save icon whenever the saving manager raises OnSave. Update toggles the
 * weekly, daily, daily-done and tutorial icons. It then copies the anchors and position of one of
 * three placeholder rects onto extraStats, depending on whether the player is in the hub, an
 * online game or local multiplayer. The save icon runs in a coroutine that restarts on every save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Torrolin.Works;

public class ExtraIconScreenController : MonoBehaviour
{
    #region Private Variables
    #region Components
    [Header("References")]
    [SerializeField] private Image tutorialIcon = default;
    [SerializeField] private Image weeklyIcon = default;
    [SerializeField] private Image dailyIcon = default;
    [SerializeField] private Image crossDailyIcon = default;
    [SerializeField] private Transform saveIconTrans = default;
    [SerializeField] private RectTransform extraStats = default;
    [SerializeField] private RectTransform hubStatsPoint = default;
    [SerializeField] private RectTransform gameStatsPoint = default;
    [SerializeField] private RectTransform localMultiplayerGameStatsPoint = default;
    #endregion
    #region Tweening
    [Header("Tweens")]
    [SerializeField] private Ease showEase = default;
    [SerializeField] private Ease hideEase = default;
    [SerializeField] private float showTime = 0.25f;
    [SerializeField] private float hideTime = 0.25f;
    #endregion
    /// <summary>
    /// Kept so a new save can stop a flash already in progress before starting another.
    /// </summary>
    private Coroutine saveIconCoroutine = default;
    /// <summary>
    /// Minimum and maximum hold time for the save icon, in seconds.
    /// </summary>
    private Vector2 saveTimeRange = new Vector2(0.75f, 1.25f);
    private SRBTAPIHandlerModuleBase srbtAPIHandler = default;
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        // Fetched in Start, which runs after the first OnEnable, so Update checks it for null
        // before using it.
        srbtAPIHandler = Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();
    }

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled screen stops reacting to saves.
        Singleton<SavingManager>.Instance.OnSave.AddListener(CallShowSaveIcon);
    }

    private void OnDisable()
    {
        Singleton<SavingManager>.Instance.OnSave.RemoveListener(CallShowSaveIcon);
    }

    private void Update()
    {
        //Weekly
        bool _active = Singleton<OptionsManager>.Instance.GetWeeklyActive();
        weeklyIcon.enabled = _active;

        //Daily
        _active = Singleton<OptionsManager>.Instance.GetDailyActive();
        dailyIcon.enabled = _active;

        //Check if done daily
        bool _didDaily = false;
        // The done-daily cross shows only while daily is active and the API handler has been
        // found.
        if (_active == true && srbtAPIHandler != null)
        {
            _didDaily = srbtAPIHandler.GetDidDaily(Singleton<MainManager>.Instance.GetPlayerCount());
        }
        crossDailyIcon.enabled = _didDaily;

        //Check for tutorial
        _active = (Singleton<OptionsManager>.Instance.GetTutorialActive() || (GameManager.Instance != null && GameManager.Instance.GetTutorialRun()));
        tutorialIcon.enabled = _active;

        //Check for which stat point to take
        if(Singleton<MainManager>.Instance.GetGameRoomStateIsGame() == true)
        {
            if(Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() == true)
            {
                // anchoredPosition, anchorMax and anchorMin are all copied, because a position
                // alone would be read against the panel's old anchors.
                extraStats.anchoredPosition = localMultiplayerGameStatsPoint.anchoredPosition;
                extraStats.anchorMax = localMultiplayerGameStatsPoint.anchorMax;
                extraStats.anchorMin = localMultiplayerGameStatsPoint.anchorMin;
            }
            else
            {
                extraStats.anchoredPosition = gameStatsPoint.anchoredPosition;
                extraStats.anchorMax = gameStatsPoint.anchorMax;
                extraStats.anchorMin = gameStatsPoint.anchorMin;
            }
        }
        else
        {
            extraStats.anchoredPosition = hubStatsPoint.anchoredPosition;
            extraStats.anchorMax = hubStatsPoint.anchorMax;
            extraStats.anchorMin = hubStatsPoint.anchorMin;
        }
    }
    #endregion

    #region Save Functions
    private void CallShowSaveIcon()
    {
        // Stopping the previous run keeps two coroutines from tweening the same transform.
        if(saveIconCoroutine != null)
        {
            StopCoroutine(saveIconCoroutine);
        }

        saveIconCoroutine = StartCoroutine(ShowSaveIcon());
    }

    private IEnumerator ShowSaveIcon()
    {
        saveIconTrans.DOKill();
        saveIconTrans.localScale = Vector3.zero;
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while the game is
        // paused or slowed.
        saveIconTrans.DOScale(1f, showTime).SetEase(showEase).SetUpdate(true);

        // Random.Range with floats can return either end, so the hold lasts between 0.75 and 1.25
        // seconds.
        float _saveTime = Random.Range(saveTimeRange.x, saveTimeRange.y);
        yield return CoolFunctions.GetWaitReal(_saveTime);

        saveIconTrans.DOKill();
        saveIconTrans.localScale = Vector3.one;
        saveIconTrans.DOScale(0f, hideTime).SetEase(hideEase).SetUpdate(true);
        // The coroutine waits the same duration again after the shrink begins, then ends.
        yield return CoolFunctions.GetWaitReal(_saveTime);
    }
    #endregion
}
