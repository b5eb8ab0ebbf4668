// Handles the logic for the biome pop-up and wave grid

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BiomePopupController : MonoBehaviour
{
    //Locales
    private const string TERM_SHIP_SHOP_NAME = "content_ship_shop_name";
    private const string TERM_SHIP_LOOP_NAME = "content_ship_loop_name";
    private const string TERM_SHIP_SPECIFIC_NAME = "content_ship_specific_name";
    private const string TERM_GEAR = "content_ship_type_gear";

    // Offset for when pools are at 4 and are centered on the ship
    private const float EVENT_MAP_ADDITION_OFFSET = -48f;

    [SerializeField] private RectTransform[] wavePopupPools = new RectTransform[3];
    [Header("References")]
    [SerializeField] private GameCanvasController gameCanvas = null;
    [SerializeField] private RectTransform biomePopUpTrans = null;
    [SerializeField] private RectTransform biomePopDownTrans = null;
    [SerializeField] private float wavePopupPointerFreq = 8f;
    [SerializeField] private float wavePopupPointerAmp = 16f;
    [SerializeField] private float wavePopupPointerOffset = 16f;

    [Header("Biome Popup")]
    [SerializeField] private CanvasGroup biomePopupCanvansGroup = null;
    [SerializeField] private TMP_Text biomePopupText = null;
    [SerializeField] private Image biomePopupIcon = null;
    [SerializeField] private Image biomePopupBossIcon = null;
    [SerializeField] private Image biomePopupBossExtraIcon = null;

    [Header("Wave Map")]
    [SerializeField] private TMP_Text wavePopupText = null;
    [SerializeField] private RectTransform wavePopupRaft = null;
    [SerializeField] private RectTransform wavePopupParentTrans = null;
    [SerializeField] private GameObject eventMapAddition = null;

    [Header("Pointer")]
    [SerializeField] private RectTransform wavePopupPointer = null;

    [Header("Tweens")]
    [SerializeField] private Ease popUpEase = Ease.OutBack;
    [SerializeField] private float popUpTime = 0.33f;
    [SerializeField] private Ease popDownEase = Ease.InBack;
    [SerializeField] private float popDownTime = 0.33f;
    [SerializeField] private float lingerTime = 1.5f;

    [Header("Sprites")]
    [SerializeField] private Sprite sprBossIcon = null;
    [SerializeField] private Sprite sprShopIcon = null;
    [SerializeField] private Sprite sprDreamIcon = null;
    [SerializeField] private Sprite sprGearIcon = null;

    private RectTransform rectTrans;

    private void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        // Starts parked at the down position until a popup is called.
        rectTrans.anchoredPosition = biomePopDownTrans.anchoredPosition;
    }

    // Updates the move of the pointer on the UI
    private void Update()
    {
        // Only Y is animated here; X is set by SetPoolAmountEnabled. Example: offset 16, amplitude
        // 16 bobs between 0 and 32.
        wavePopupPointer.anchoredPosition = new Vector2(wavePopupPointer.anchoredPosition.x, wavePopupPointerOffset + Mathf.Sin(Time.time * wavePopupPointerFreq) * wavePopupPointerAmp);
    }

    /// <summary>
    /// Pops up during a biome transition, the raft map, displays all relevant info
    /// </summary>
    /// <param name="_biomeText"></param>
    /// <param name="_waveText"></param>
    public void BiomePopup(string _biomeText, string _waveText)
    {
        // Reset values
        biomePopupIcon.transform.localScale = Vector3.one;
        biomePopupCanvansGroup.alpha = 1;

        // Set POPUP texts
        biomePopupText.text = _biomeText;
        wavePopupText.text = _waveText;

        //Set lingering time
        float _extraLinger = GameManager.Instance.WaveNumberInBiome == 3 ? 2f : 0f;

        // The fourth pool appears only in BloodSea once the super kraken is unlocked.
        if (GameManager.Instance.GetCurrentBiome().Biome == BiomeType.BloodSea && GameManager.Instance.GetSuperKrakenUnlocked())
        {
            SetPoolAmountEnabled(4);
        }
        else
        {
            SetPoolAmountEnabled(3);
        }


        // Set event icon
        if (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss || GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Swarm)
        {
            biomePopupIcon.sprite = sprBossIcon;
        }
        else
        {
            biomePopupIcon.sprite = GameManager.Instance.GetCurrentBiome().BiomeIcon;
        }

        // Close boss health bar
        gameCanvas.GetBossHealthBarController().ToggleBossHealthBar(false, "");

        // Tween it up
        rectTrans.DOAnchorPosY(biomePopUpTrans.anchoredPosition.y, popUpTime).SetEase(popUpEase);

        // Set invoke to call popdown
        Invoke("BiomePopupFade", popUpTime + lingerTime + _extraLinger);

        // biome progress icon, sprite representing that fraction of the biome, disabled if it's the boss fight
        if (GameManager.Instance.WaveNumberInBiome == 3)
        {
            // The boss progress icon hides on the boss wave itself.
            biomePopupBossIcon.enabled = false;
        }
        else
        {
            biomePopupBossIcon.enabled = true;
        }

        // Toggle player spawn effect
        gameCanvas.GetPlayerEffectIconHandler().Hide();
    }

    /// <summary>
    /// Pops up during a ship/magic encounter transition, the raft map, displays all relevant info + ship
    /// </summary>
    /// <param name="_biomeEventType"></param>
    /// <param name="_waveText"></param>
    public void ShipPopup(BiomeEventType _biomeEventType, string _waveText)
    {
        // Reset events
        biomePopupIcon.transform.localScale = Vector3.one;

        //Set lingering time
        float _extraLinger = 1f;
        string _popupString = "";

        switch (_biomeEventType)
        {
            case BiomeEventType.ShipOfDeals:
                _popupString = I2.Loc.LocalizationManager.GetTranslation(TERM_SHIP_SHOP_NAME);
                biomePopupIcon.sprite = sprShopIcon;
                break;
            case BiomeEventType.ShipOfDreams:
                _popupString = I2.Loc.LocalizationManager.GetTranslation(TERM_SHIP_LOOP_NAME);
                biomePopupIcon.sprite = sprDreamIcon;
                break;
            case BiomeEventType.ShipOfGear:
                // Gear icon is scaled down; the scale is reset to one at the start of each popup
                // so it does not carry over.
                _popupString = CoolFunctions.GetFormatedLocalizedText(TERM_SHIP_SPECIFIC_NAME, I2.Loc.LocalizationManager.GetTranslation(TERM_GEAR));
                biomePopupIcon.sprite = sprGearIcon;
                biomePopupIcon.transform.localScale = Vector3.one * 0.75f;
                break;
        }

        // Set POPUP texts
        biomePopupText.text = _popupString;
        wavePopupText.text = _waveText;

        // Sets the pool amount enabled
        SetPoolAmountEnabled(4, true);

        // Tween it up
        rectTrans.DOAnchorPosY(biomePopUpTrans.anchoredPosition.y, popUpTime).SetEase(popUpEase);

        // Set invoke to call popdown
        Invoke("BiomePopupFade", popUpTime + lingerTime + _extraLinger);

        // Toggle player spawn effect
        gameCanvas.GetPlayerEffectIconHandler().Hide();
    }

    /// <summary>
    /// Hides the popup, then shows the boss bar only after it has moved out of view.
    /// </summary>
    private void BiomePopupFade()
    {
        rectTrans.DOAnchorPosY(biomePopDownTrans.anchoredPosition.y, popDownTime).SetEase(popDownEase).OnComplete(() =>
        {
            CheckToDisplayBossHealth();
        });

        // Toggle player spawn effect
        gameCanvas.GetPlayerEffectIconHandler().Show();
    }

    /// <summary>
    /// Checks whether the bossheath should be displayed
    /// </summary>
    private void CheckToDisplayBossHealth()
    {
        bool _show = (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss || GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Swarm) && !GameManager.Instance.IsSafeBiome();

        // Demo or showcase builds never show the BloodSea boss bar.
        if (MainManager.Instance.GetDemoOrShowcase() && GameManager.Instance.GetCurrentBiome().Biome == BiomeType.BloodSea)
        {
            _show = false;
        }

        if (_show)
        {
            gameCanvas.GetBossHealthBarController().ToggleBossHealthBar(true, GameManager.Instance.GetCurrentWave(0).GetBossName());
        }
    }

    /// <summary>
    /// Sets the enabled state of the pools in accordance to the number passed in
    /// </summary>
    /// <param name="_poolAmount"></param>
    /// <param name="_usePoolAmountForSpot"></param>
    private void SetPoolAmountEnabled(int _poolAmount, bool _usePoolAmountForSpot = false)
    {
        // Enable/disable the event map addition
        if (_poolAmount == 3)
        {
            eventMapAddition.SetActive(false);
            // Reset map position
            wavePopupParentTrans.localPosition = new Vector3(0, wavePopupParentTrans.localPosition.y, wavePopupParentTrans.localPosition.z);
        }
        else if (_poolAmount == 4)
        {
            eventMapAddition.SetActive(true);
            wavePopupParentTrans.localPosition = new Vector3(EVENT_MAP_ADDITION_OFFSET, wavePopupParentTrans.localPosition.y, wavePopupParentTrans.localPosition.z);
            // Not a navigator event ship that ISN'T the last fight ship
            biomePopupBossExtraIcon.enabled = (GameManager.Instance.GetCurrentBiomeEventType() == BiomeEventType.NavigatorEvent && GameManager.Instance.GetCurrentBiome().Biome == BiomeType.BloodSea && GameManager.Instance.WaveNumberInBiome != 4);
        }

        // If _usePoolAmountForSpot is true, the pool set is in accordance with the pool amount sent in instead of the biome step, used to prep pointer for the bios screen
        int _poolSpot = _usePoolAmountForSpot ? _poolAmount - 1 : Mathf.Clamp(GameManager.Instance.WaveNumberInBiome - 1, 0, wavePopupPools.Length - 1);

        // Get the position of the pool at spot (wavenumberinbiome - 1)
        Vector2 _targetLocalPos = wavePopupPools[_poolSpot].anchoredPosition;

        wavePopupRaft.anchoredPosition = _targetLocalPos;

        wavePopupPointer.anchoredPosition = new Vector2(_targetLocalPos.x, wavePopupPointer.anchoredPosition.y);
    }
}
