/*
 * A popup that announces an unlock, built on the message popup. One Setup overload fills it for a
 * content item: localized name text, the item's icon, its type name, and a category icon. The
 * other overload fills it for a currency amount and hides the title and category icon. Both
 * overloads play the unlock sound and select the first button. Closing notifies whichever game or
 * hub screen is present, then runs the base close.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Feedbacks;
using Rewired;
using TMPro;
using Torrolin.Works;

public class UnlockPopupController : MessagePopupController {
    private const string TERM_UNLOCK = "menu_unlocked";
    private const string TERM_GOT = "menu_you_got_excited";

    [Header("Unlock References")]
    [SerializeField] private Image unlockImage;
    [SerializeField] private Image contentIcon;
    [SerializeField] private TMP_Text titleText;

    [Header("Content Icons")]
    [SerializeField] private Sprite iconWeapon;
    [SerializeField] private Sprite iconSkin;
    [SerializeField] private Sprite iconHammer;
    [SerializeField] private Sprite iconEmote;
    [SerializeField] private Sprite iconBanner;
    [SerializeField] private Sprite iconTrinket;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioUnlock;

    /// <summary>
    /// Each manager is checked on its own. In the hub, only the first enabled screen in the order
    /// shop, punch card, mission is notified, and the base close runs after all notifications.
    /// </summary>
    public override void Close() {
        if (GameManager.Instance != null) {
            GameManager.Instance.GetGameCanvas().GetGameOverDisplay().GainExperience(true);
        }

        if (HubManager.Instance != null) {
            if (HubManager.Instance.GetHubShopScreenEnabled()) {
                HubManager.Instance.GetHubShopMenuController().SetFirstSelectedButtonToEvent(true);
            }
            else if (HubManager.Instance.GetPunchCardScreenEnabled()) {
                HubManager.Instance.GetPunchCardMenuController().TryAvailableUnlocks();
            }
            else if (HubManager.Instance.GetMissionScreenEnabled()) {
                HubManager.Instance.GetMissionMenuController().TryAvailableUnlocks();
            }
        }

        base.Close();
    }

    /// <summary>
    /// Turns the title text back on, because the currency overload disables it.
    /// </summary>
    public void Setup(ContentObject _unlockContent) {
        //Get Text
        string unlockedText = CoolFunctions.GetFormatedLocalizedText(TERM_UNLOCK, _unlockContent.GetName());

        //Set Specific Assets to GameObject
        this.text.text = unlockedText;
        this.unlockImage.sprite = _unlockContent.GetIcon(ContentIconType.Default);
        this.titleText.text = _unlockContent.GetContentTypeName();
        this.titleText.enabled = true; ;
        // Categories with no mapped sprite give null, and the icon is then hidden rather than
        // drawn empty.
        this.contentIcon.sprite = GetContentIcon(_unlockContent.GetContentType());
        this.contentIcon.enabled = this.contentIcon.sprite != null;

        //Play Audio
        audioUnlock.PlayOneShot();

        //Set First Selected
        if (this.firstSelectedButton != null)
            Singleton<MainManager>.Instance.SetEventSystemButton(this.firstSelectedButton, true);
    }

    /// <summary>
    /// The amount and currency name are joined with a space before formatting; for example, 50
    /// gives "50 " followed by the money name.
    /// </summary>
    public void Setup(CurrencyType _currencyType, int _amount) {
        //Get Text
        string unlockedText = CoolFunctions.GetFormatedLocalizedText(TERM_GOT, _amount.ToString() + " " + Singleton<ContentManager>.Instance.GetMoneyName(_currencyType));

        //Set Specific Assets to GameObject
        this.text.text = unlockedText;
        this.unlockImage.sprite = Singleton<ContentManager>.Instance.GetMoneyIcon(_currencyType);
        this.titleText.enabled = false;
        this.contentIcon.enabled = false;
        // The icon is both disabled and cleared, so no earlier category sprite stays on the
        // component.
        this.contentIcon.sprite = null;

        //Play Audio
        audioUnlock.PlayOneShot();

        //Set First Selected
        if (this.firstSelectedButton != null)
            Singleton<MainManager>.Instance.SetEventSystemButton(this.firstSelectedButton, true);
    }

    /// <summary>
    /// Maps each of six categories to its serialized sprite. Any other category, or an unset sprite
    /// field, gives null.
    /// </summary>
    private Sprite GetContentIcon(ContentCategoryType _contentCategoryType) {
        switch(_contentCategoryType) {
            case ContentCategoryType.Weapons:
                return this.iconWeapon;
            case ContentCategoryType.Skins:
                return this.iconSkin;
            case ContentCategoryType.Banners:
                return this.iconBanner;
            case ContentCategoryType.Emotes:
                return this.iconEmote;
            case ContentCategoryType.Hammers:
                return this.iconHammer;
            case ContentCategoryType.Trinkets:
                return this.iconTrinket;
            default:
                return null;
        }
    }
}
