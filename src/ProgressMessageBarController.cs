/*
 * Shows a bar with a localized leaving message and a fill that tracks how far the current event
 * ship's departure has progressed. Each physics step, UpdateEventShip resolves the ship for the
 * current biome event. FixedUpdate then shows the bar when the ship's conditions hold in a safe
 * biome and sets the fill. ToggleBar starts a fade only when the visible state actually changes.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ProgressMessageBarController : MonoBehaviour
{
    private const string TERM_SHOP_LEAVING = "prompt_shop_leaving";

    private const float PROGRESS_RATE = 1.0f;

    #region Variables

    [Header("References")]
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private TMPro.TMP_Text messageText;
    [SerializeField]
    private Image fillImage;


    [Header("Tweens")]
    [SerializeField]
    private Ease appearEase;
    [SerializeField]
    private Ease disappearEase;

    [SerializeField]
    private float appearTime = 0.25f;

    [SerializeField]
    private float disappearTime = 0.25f;

    private BiomeEventType eventType;
    private EventShipController eventShip;
    private bool active;

    private float progressFillAmount;

    #endregion

    #region Start Update

    private void Start()
    {
        messageText.text = LocalizationManager.GetTermTranslation(TERM_SHOP_LEAVING);
    }

    private void FixedUpdate()
    {
        UpdateEventShip();
        if (eventShip != null && GameManager.Instance.IsSafeBiome())
        {
            // Shows the bar only once leave progress passes 0.025, the ship's intro has completed
            // and the player has boarded.
            ToggleBar(eventShip.GetLeaveProgressValue() > 0.025f && eventShip.IntroCompleted() && eventShip.GetPlayerHasBoardedShip());

            if (active)
            {
                // A lerp factor of 1.0 returns the target, so the fill equals progress divided by
                // maximum. For example, progress 3 of 10 gives 0.3.
                progressFillAmount = Mathf.Lerp(progressFillAmount, eventShip.GetLeaveProgressValue() / eventShip.GetLeaveProgressMax(), PROGRESS_RATE);
                fillImage.fillAmount = progressFillAmount;
            }
        }
        else
        {
            // Resets the fill so the next appearance does not start from a stale value.
            progressFillAmount = 0;
            ToggleBar(false);
        }
    }

    private void UpdateEventShip()
    {
        if (GameManager.Instance != null)
        {
            // Looks the ship up again only when the event type changes or no ship is held. Other
            // event types leave both fields unchanged.
            if (eventType != GameManager.Instance.GetCurrentBiomeEventType() || eventShip == null)
            {
                switch (GameManager.Instance.GetCurrentBiomeEventType())
                {
                    case BiomeEventType.ShipOfDeals:
                        eventShip = GameManager.Instance.GetShopShipController();
                        eventType = BiomeEventType.ShipOfDeals;
                        break;
                    case BiomeEventType.ShipOfDreams:
                        eventShip = GameManager.Instance.GetLoopShipController();
                        eventType = BiomeEventType.ShipOfDreams;
                        break;
                    case BiomeEventType.ShipOfGear:
                        eventShip = GameManager.Instance.GetGearShipController();
                        eventType = BiomeEventType.ShipOfGear;
                        break;
                }
            }
        }
    }

    #endregion

    #region Toggle

    public void ToggleBar(bool _on)
    {
        // Fades only on a transition, so calling this every physics step does not restart the
        // tween. The active flag records the requested state at once, even while the fade is still
        // running.
        if (_on && !active)
        {
            canvasGroup.DOFade(1, appearTime).SetEase(appearEase);
        }
        else if (!_on && active)
        {
            canvasGroup.DOFade(0, disappearTime).SetEase(disappearEase);
        }

        active = _on;
    }

    #endregion
}
