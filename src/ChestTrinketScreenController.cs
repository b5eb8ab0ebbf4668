/*
 * Runs the chest trinket choice screen. ChestTrinketPopup shows the canvas, fills the detail panel
 * and the choice buttons, then after a short realtime delay marks the screen available for a pick.
 * A pick is made by button index, or at random when the multiplayer countdown runs out. It plays
 * the button tweens and starts a coroutine that finds the owned player for the active chest index
 * and hands it the chosen index before Fade hides the screen. The on and available flags gate each
 * step, and all timing uses unscaled time.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class ChestTrinketScreenController : MonoBehaviour
{
    /// <summary>
    /// Delay before picks are accepted; it is also passed to each button's Setup.
    /// </summary>
    private const float TIME_BEFORE_SELECTING = 0.4f;
    /// <summary>
    /// Countdown length in seconds for multiplayer picks.
    /// </summary>
    private const int CHEST_TIME_LIMIT = 25;

    [Header("Values")]

    [SerializeField] private bool on;
    [SerializeField] private bool available;

    [Header("References")]

    [SerializeField] private GameObject chestTrinketCanvas;
    [SerializeField] private CanvasGroup cg;
    [SerializeField] private TMP_Text playerNameText;
    [SerializeField] private CanvasGroup timeLimitCanvasGroup;
    [SerializeField] private Image timeLimitCircle;

    [Header("Buttons")]

    [SerializeField] private List<TrinketChoiceButtonController> trinketButtons = new List<TrinketChoiceButtonController>();

    [Header("Trinket References")]

    [SerializeField] private Image trinketImage;
    [SerializeField] private TMP_Text trinketNameText;
    [SerializeField] private TMP_Text trinketInfoText;

    [Header("Tweens")]

    [SerializeField] private Ease popInEase;
    [SerializeField] private float popInTime;
    [SerializeField] private Ease popOutEase;
    [SerializeField] private float popOutTime;

    /// <summary>
    /// Chest index whose owner receives the pick; -1 until a popup sets it.
    /// </summary>
    private int chestIndexActive = -1;
    private float timeLimit = CHEST_TIME_LIMIT;


    private void Update()
    {
        if (chestTrinketCanvas.activeSelf)
        {
            if (on && available && !GameManager.Instance.IsSinglePlayer()) // Time limit should only be in multiplayer
            {
                // Unscaled time keeps the countdown running even when the game time scale is zero;
                // it only counts after the selection delay and before a pick.
                timeLimit -= Time.unscaledDeltaTime;
                // The circle shows the remaining fraction, e.g. 12.5 s left gives 0.5.
                timeLimitCircle.fillAmount = timeLimit / CHEST_TIME_LIMIT;
                timeLimitCanvasGroup.alpha = 1f;

                if (timeLimit <= 0f)
                {
                    // Resets the timer and forces a random pick, which clears available so this
                    // branch stops.
                    ChooseRandomChestTrinket();
                }
            }
            else
            {
                timeLimitCanvasGroup.alpha = 0f;
            }
        }
    }

    #region Activation Functions

    public IEnumerator ChestTrinketPopup(List<TrinketContentObject> _trinkets, int _chestIndex)
    {
        timeLimit = CHEST_TIME_LIMIT;
        chestIndexActive = _chestIndex;

        // Only a popup arriving while the screen is hidden shows it and fills the detail panel,
        // using the first non-null trinket.
        if (!on && _trinkets.Count > 0)
        {
            Show();

            // Go through active trinkets until it finds one that is setup, then set values closer to when screen appears
            for (int i = 0; i < _trinkets.Count; i++)
            {
                if (_trinkets[i] != null)
                {
                    SetTrinketPopupValues(_trinkets[i]);
                    break;
                }
            }
        }

        // Buttons whose slot is missing or null are left as they were.
        for (int i = 0; i < trinketButtons.Count; i++)
        {
            if (i < _trinkets.Count && _trinkets[i] != null)
            {
                trinketButtons[i].Setup(_trinkets[i], TIME_BEFORE_SELECTING);
            }
        }

        yield return new WaitForSecondsRealtime(TIME_BEFORE_SELECTING);

        // Until this point ChooseChestTrinket ignores picks unless overridden.
        available = true;
    }

    public void SetTrinketPopupValues(TrinketContentObject _trinket)
    {
        trinketImage.sprite = _trinket.Icon;
        trinketNameText.text = _trinket.GetName();
        trinketInfoText.text = _trinket.GetTrinketInfo();
    }

    public void Show()
    {
        chestTrinketCanvas.SetActive(true);

        on = true;

        // Killing pending tweens first stops an unfinished fade-out from running its OnComplete
        // and deactivating the canvas just after it was shown.
        DOTween.Kill(cg);

        cg.alpha = 0f;
        // SetUpdate(true) makes the fade ignore the time scale.
        cg.DOFade(1f, popInTime).SetEase(popInEase).SetUpdate(true);

        cg.interactable = true;
        cg.blocksRaycasts = true;

        // Focuses the first button, so the button list must not be empty.
        Singleton<MainManager>.Instance.SetEventSystemButton(trinketButtons[0].gameObject, true);
        Singleton<MainManager>.Instance.SetInMenu(true);

        Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.On);
        Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.On, 10f);

        // In local multiplayer, shows which player holds menu control, in that player's colour at
        // full alpha.
        if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
        {
            int currentMenuPlayer = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();

            playerNameText.color = Singleton<OptionsManager>.Instance.GetLocalPlayerColor(currentMenuPlayer).ChangeColorAlpha(1f);
            playerNameText.text = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetPlayerName(currentMenuPlayer);
            playerNameText.enabled = true;
        }
        else
        {
            playerNameText.enabled = false;
        }
    }

    public void Fade()
    {
        // The guard makes repeated calls do nothing.
        if (on)
        {
            on = false;
            available = false;

            DOTween.Kill(cg);

            cg.alpha = 1f;
            // The canvas is deactivated only once the fade-out completes, which also stops the
            // countdown in Update.
            cg.DOFade(0f, popOutTime).SetEase(popOutEase).OnComplete(delegate { chestTrinketCanvas.SetActive(false); });

            cg.interactable = false;
            cg.blocksRaycasts = false;

            Singleton<MainManager>.Instance.SetInMenu(false);

            Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.Off);
            Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.Off, 10f);
        }
    }

    #endregion Activation Functions

    public bool GetOn()
    {
        return on;
    }

    public bool GetAvailable()
    {
        return available;
    }

    #region Buttons

    public void ChooseRandomChestTrinket()
    {
        timeLimit = CHEST_TIME_LIMIT;

        // Integer Range excludes the upper bound, so the index is 0 to Count - 1; the override
        // lets the pick through before the selection delay ends.
        ChooseChestTrinket(UnityEngine.Random.Range(0, trinketButtons.Count), true);
    }

    public void ChooseChestTrinket(int _buttonIndex, bool _overrideAvailable = false)
    {
        if (available || _overrideAvailable)
        {
            // Clearing available blocks a second pick while the trinket is being handed over.
            available = false;

            for (int i = 0; i < trinketButtons.Count; i++)
            {
                trinketButtons[i].TrinketChosenTween(_buttonIndex == i);
            }

            StartCoroutine(GiveTrinketToPlayer(_buttonIndex));
        }
    }

    private IEnumerator GiveTrinketToPlayer(int _buttonIndex)
    {
        // Gives the chosen-button tweens time to play before the screen fades.
        yield return new WaitForSecondsRealtime(0.75f);

        bool _playerGivenTrinket = false;

        while (!_playerGivenTrinket) // Loop until player object given for this chest is found and verified owned
        {
            // Each pass scans every game player; if none matches, it retries every 0.05 s of real
            // time, and Fade waits until one does.
            for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
            {
                GamePlayer _player = GameManager.Instance.GetGamePlayers()[i];

                if (_player != null)
                {
                    if (_player.GetIsOwned() && _player.GetChestIndex() == chestIndexActive)
                    {
                        _player.CallChooseChestTrinket(_buttonIndex);

                        _playerGivenTrinket = true;

                        break;
                    }
                }
            }

            if (!_playerGivenTrinket)
            {
                yield return new WaitForSecondsRealtime(0.05f);
            }
        }

        Fade();
    }

    #endregion Buttons
}
