/*
 * Drives one pooled item button in the hub shop. It shows an item's icon, price and currency,
 * greys out and ticks items already unlocked, and scales itself and a name tooltip when
 * highlighted. Activate fills it for an NPC's shop item and TrinketBottleActivate for a trinket
 * bottle priced by rarity; both reset the scale and set the flag that Highlight requires.
 * Highlighting comes from pointer enter and exit while keyboard or mouse is the active menu input,
 * and otherwise from polling the event system's selected object each frame. The button registers
 * its highlighted content with the shop menu controller, hands purchases to that controller's
 * SelectShopItem, and returns itself to the pool when the controller raises OnChangeShop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using JamesFrowen.Spawning;

public class HubShopButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region Variables

    #region Values

    /// <summary>
    /// highlightScale is held while the button is highlighted, and equipScale is the brief peak
    /// reached on a click.
    /// </summary>
    [SerializeField] private float highlightScale = 1.2f;
    [SerializeField] private float equipScale = 1.3f;
    [Header("Colors")]
    [SerializeField] private Color colorNormal = Color.white;
    [SerializeField] private Color colorBought = Color.grey;

    #endregion

    #region Identification

    [Header("Values")]
    [SerializeField] private ContentObject contentObject;
    [SerializeField] private int shopItemIndex;

    #endregion

    #region References

    [Header("References")]
    [SerializeField] private Image icon;
    [SerializeField] private Image backing;
    [SerializeField] private CanvasGroup costCanvasGroup;
    [SerializeField] private CanvasGroup packagedItemCanvasGroup;
    [SerializeField] private Image moneyIcon;
    [SerializeField] private TMP_Text moneyText;
    [SerializeField] private Image boughtCheckMark;
    [Header("Highlight Info")]
    [SerializeField] private RectTransform highlightedInfoBox;
    [SerializeField] private TMP_Text highlightedInfoText;

    #endregion

    #region Tweening

    [Header("Tweening")]
    [SerializeField] private Ease highlightGrowEase;
    [SerializeField] private Ease equipGrowEase;
    [SerializeField] private Ease shrinkEase;
    [Header("Tweens")]
    [SerializeField] private Ease highlightInfoEase;
    [SerializeField] private Ease unhighlightInfoEase;

    [SerializeField] private float highlightGrowTime = .25f;
    [SerializeField] private float equipGrowTime = .25f;
    [SerializeField] private float shrinkTime = .25f;

    [SerializeField] private float highlightInfoTime = .5f;
    [SerializeField] private float unhighlightInfoTime = .5f;

    #endregion

    #region Controls

    /// <summary>
    /// This mirrors whether the button currently shows its highlight; the controller-input path
    /// compares against it to detect a change in selection.
    /// </summary>
    private bool highlighted;
    private bool bought;

    /// <summary>
    /// Stays false until an Activate call receives content and is cleared by PoolSelf, so Highlight
    /// does nothing on an unfilled or pooled button.
    /// </summary>
    private bool setup = false;

    /// <summary>
    /// Stays -1 until one of the Activate methods sets a price.
    /// </summary>
    private int cost = -1;

    #endregion

    #region Audio

    [Header("Audio")]
    [SerializeField] private FMODAudio audioHighlight;
    [SerializeField] private FMODAudio audioClick;

    #endregion

    #region Misc Components

    private PrefabPoolBehaviour poolBehav;
    private Transform trans;
    private RectTransform rectTrans;

    #endregion

    #endregion

    #region Start/update methods

    private void Awake()
    {
        poolBehav = GetComponent<PrefabPoolBehaviour>();
        trans = transform;
        rectTrans = GetComponent<RectTransform>();

        // Scale starts at one so tweens begin from a known size.
        trans.localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {
        // Bought state is refreshed each frame before the highlight check, so an item unlocked by
        // a purchase greys out and loses its highlight flag in the same frame.
        BoughtHighlightUpdate();
        ControllerHighlightLogic();
    }

    #endregion

    #region Subscribe/Unsubscribe

    private void OnEnable()
    {
        // The handler is subscribed only while the button is enabled; the removal in OnDisable
        // stops a pooled button from reacting to later shop changes.
        HubManager.Instance.GetHubShopMenuController().OnChangeShop += PoolSelf;
    }

    private void OnDisable()
    {
        HubManager.Instance.GetHubShopMenuController().OnChangeShop -= PoolSelf;
    }

    #endregion

    #region Spawn and despawn

    public void PoolSelf()
    {
        // Clearing both flags and the scale tween before Unspawn means the next spawn starts from
        // a neutral state.
        highlighted = false;
        setup = false;

        trans.DOKill();
        trans.localScale = Vector3.one;
        poolBehav.Unspawn();
    }

    #endregion

    #region Bought Highlight

    private void BoughtHighlightUpdate()
    {
        if (contentObject != null)
        {
            bought = contentObject.GetUnlocked();
            boughtCheckMark.enabled = bought;
            // Bought items hide the price through alpha only.
            costCanvasGroup.alpha = bought ? 0 : 1;
            icon.color = bought ? colorBought : colorNormal;
            backing.color = bought ? colorBought : colorNormal;
            if (bought)
            {
                // Only the flag is cleared here; no shrink tween plays and the menu's registered
                // highlight is left as it is.
                highlighted = false;
            }
        }
    }

    #endregion

    #region Setup

    public void Activate(NPCContentObject _npc, ContentObject _contentObject, int _index)
    {
        trans.DOKill();
        trans.localScale = Vector3.one;

        // With null content, only the scale reset happens; the earlier content, price and setup
        // flag stay as they were.
        if (_contentObject != null)
        {
            shopItemIndex = _index;
            contentObject = _contentObject;
            icon.sprite = _contentObject.GetIcon(ContentIconType.Default);
            cost = _contentObject.ShopCost;
            // Shop items show the packaged-item group, and trinket bottles hide it.
            CoolFunctions.DisplayCanvasGroup(packagedItemCanvasGroup, true, false);
            backing.sprite = _npc.ShopItemBoxBacking;
            moneyIcon.sprite = Singleton<ContentManager>.Instance.GetMoneyIcon(_npc.MoneyType);
            moneyText.text = cost.ToString() ?? "";
            BoughtHighlightUpdate();
            setup = true;
        }
    }

    public void TrinketBottleActivate(TrinketUnlockContentObject _contentObject, int _index)
    {
        trans.DOKill();
        trans.localScale = Vector3.one;

        if (_contentObject != null)
        {
            CoolFunctions.DisplayCanvasGroup(packagedItemCanvasGroup, false, false);
            contentObject = _contentObject;
            backing.sprite = _contentObject.GetIcon(ContentIconType.Default);
            shopItemIndex = _index;
            // The price is the base cost for the rarity from HubShopMenuController. A rarity
            // without a case keeps the earlier cost, which is -1 on a button that has never been
            // filled.
            switch (_contentObject.UnlockRarity)
            {
                case RarityType.Common:
                    cost = HubShopMenuController.TRINKET_COMMON_BASE_COST;
                    break;
                case RarityType.Rare:
                    cost = HubShopMenuController.TRINKET_RARE_BASE_COST;
                    break;
                case RarityType.Epic:
                    cost = HubShopMenuController.TRINKET_EPIC_BASE_COST;
                    break;
                case RarityType.Cursed:
                    cost = HubShopMenuController.TRINKET_CURSED_BASE_COST;
                    break;
            }
            // Bottles are always priced in the Bottles currency.
            moneyIcon.sprite = Singleton<ContentManager>.Instance.GetMoneyIcon(CurrencyType.Bottles);
            moneyText.text = cost.ToString() ?? "";
            BoughtHighlightUpdate();
            setup = true;
        }
    }

    #endregion

    #region Highlighting

    private void Highlight(bool _highlight)
    {
        if (setup)
        {
            // Bought items never grow, and hovering off them only unhighlights if their content is
            // still registered.
            if (_highlight && !bought)
            {
                HubManager.Instance.GetHubShopMenuController().SetContentHighlightContent(contentObject);
                // The sound plays only when the flag is still false on entry, so a repeated enter
                // while highlighted stays silent.
                if (!highlighted)
                {
                    audioHighlight.StopInstance();
                    audioHighlight.PlayInstance();
                }
                highlighted = true;
                trans.DOKill();
                trans.DOScale(highlightScale, highlightGrowTime).SetEase(highlightGrowEase);
                highlightedInfoText.text = contentObject.GetName();

                highlightedInfoBox.DOKill();
                highlightedInfoBox.localScale = Vector3.zero;
                // The info box pops from zero to full scale on unscaled time, while the button's
                // own scale tween has no SetUpdate and follows scaled time.
                highlightedInfoBox.DOScale(1, highlightInfoTime).SetEase(highlightInfoEase).SetUpdate(true);
            }
            else if (!_highlight && HubManager.Instance.GetHubShopMenuController().GetContentHighlightContent() == contentObject)
            {
                // This runs only when this button's content is the one registered with the menu
                // controller, so leaving one button never clears another button's highlight.
                highlighted = false;
                HubManager.Instance.GetHubShopMenuController().SetContentHighlightContent(null);
                trans.DOKill();
                trans.DOScale(1, shrinkTime).SetEase(shrinkEase);
                trans.DOLocalRotate(Vector3.zero, shrinkTime).SetEase(shrinkEase);

                highlightedInfoBox.DOKill();
                highlightedInfoBox.localScale = Vector3.one;
                highlightedInfoBox.DOScale(0, unhighlightInfoTime).SetEase(unhighlightInfoEase).SetUpdate(true);
            }
        }
    }

    private void ControllerHighlightLogic()
    {
        if (!Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
        {
            bool lastHighlighted = highlighted;
            // Under controller navigation the button counts as highlighted exactly when the event
            // system has it selected, and Highlight runs only when that changes.
            highlighted = Singleton<MainManager>.Instance.GetEventSystem().currentSelectedGameObject == gameObject;
            if (lastHighlighted != highlighted)
            {
                Highlight(highlighted);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer events are ignored unless keyboard or mouse is the active menu input, which
        // keeps them from fighting the selection polling.
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
        {
            Highlight(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
        {
            Highlight(false);
        }
    }

    #endregion

    #region Select Logic

    public void SelectItem()
    {
        if (!bought)
        {
            audioClick.PlayOneShot();
            // The menu controller receives the content and the cost fixed at activation.
            HubManager.Instance.GetHubShopMenuController().SelectShopItem(contentObject, cost);

            trans.DOKill();
            // The click jumps to highlightScale, grows to equipScale and settles back while
            // tilting to a random angle between -10 and 10 degrees and back to zero. With the
            // defaults it goes from 1.2 to 1.3 over 0.25 s and returns over another 0.25 s.
            trans.localScale = Vector3.one * highlightScale;
            trans.DOScale(equipScale, equipGrowTime).SetEase(equipGrowEase).OnComplete(delegate
            {
                trans.DOScale(highlightScale, shrinkTime).SetEase(shrinkEase);
            });
            trans.DOLocalRotate(new Vector3(0, 0, Random.Range(-10f, 10f)), equipGrowTime).SetEase(equipGrowEase).OnComplete(delegate
            {
                trans.DOLocalRotate(Vector3.zero, shrinkTime).SetEase(shrinkEase);
            });
        }
    }

    #endregion

    private bool CheckIfUnlocked(ContentSelectValues _contentValues)
    {
        // Passes the category values straight to ContentManager.GetCategoryUnlocked.
        return Singleton<ContentManager>.Instance.GetCategoryUnlocked(_contentValues);
    }
}
