/*
 * Runs the hub shop panel for one shopkeeper NPC at a time. SetupShopMenu shows the panels, picks
 * the portrait and dialogue terms from the NPC, and spawns pooled buttons for either the NPC's
 * daily cosmetic items or the fixed trinket-bottle unlocks. While the main canvas group is
 * interactable, Update refreshes the money label, dialogue and refresh timer every frame and
 * listens for cancel. SelectShopItem stages an item and its cost in the buy view; Buy then deducts
 * from the shop's currency and passes the item to the unlock popup, while DontBuy goes back to the
 * item list. Per-rarity trinket counts are built once at Start and kept current by the increment
 * and decrement methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Torrolin.Works;
using System.Collections.Generic;

public class HubShopMenuController : MenuBase
{
    /// <summary>
    /// Raised at the start of both item loaders, before any new buttons are spawned for the shop
    /// being opened.
    /// </summary>
    public System.Action OnChangeShop;

    [Header("Base Shop")]
    [SerializeField] CanvasGroup shopCanvasGroup = null;
    [SerializeField] CanvasGroup itemContentCanvasGroup = null;
    [SerializeField] Transform shopItemsParent = null;
    [SerializeField] Image shopMoneyIcon = null;
    [SerializeField] TMP_Text shopMoneyText = null;
    [SerializeField] TMP_Text shopKeepNameText = null;
    [SerializeField] TMP_Text dialogueText = null;
    [SerializeField] TMP_Text shopRefreshTimerText = null;
    [SerializeField] BasicButtonController buyButton = null;

    [Header("Portraits")]
    [SerializeField] Image hammerShopKeepImage = null;
    [SerializeField] Image skinShopKeepImage = null;
    [SerializeField] Image emoteShopKeepImage = null;
    [SerializeField] Image bannerShopKeepImage = null;
    [SerializeField] Image trinketShopKeepImage = null;

    [Header("Chosen Item")]
    [SerializeField] Image chosenItemImage = null;
    [SerializeField] Image chosenItemBacking = null;
    [SerializeField] Image chosenItemFront = null;
    [SerializeField] TMP_Text chosenItemHeaderText = null;
    [SerializeField] TMP_Text chosenItemCostText = null;
    [SerializeField] Image chosenItemCostCurrencyIcon = null;
    [SerializeField] CanvasGroup itemChosenCanvasGroup = null;
    [SerializeField] CanvasGroup buyViewCanvasGroup = null;
    [SerializeField] BannerPlayerDisplayController chosenBannerDisplay = null;

    [Header("Values")]
    [SerializeField] CurrencyType shopMoneyType = CurrencyType.Coins;
    [SerializeField] ContentCategoryType shopCategory = ContentCategoryType.Hammers;
    /// <summary>
    /// Cost of the staged item, written only by SelectShopItem. RefreshShopDisplay and Buy compare
    /// the current money against it.
    /// </summary>
    [SerializeField] int shopItemBuyingCost= -1;
    [SerializeField] ContentObject shopHighlightContentObject = null;
    [SerializeField] ContentObject shopItemBuyingContentObject = null;

    [Header("Bottle Unlocks")]
    [SerializeField] TrinketUnlockContentObject[] bottleTrinketUnlockContents = new TrinketUnlockContentObject[4];

    [Header("Trinkets")]
    [SerializeField] AllTrinketScreenController allTrinketScreenController = null;
    [SerializeField] GameObject allTrinketsButton = null;

    /// <summary>
    /// Its interactable flag is the only test GetMenuEnabled uses to decide whether the shop is
    /// open.
    /// </summary>
    CanvasGroup mainCanvasGroup = null;

    NPCContentObject shopkeepNpcContent = null;

    /// <summary>
    /// The two localization terms are copied from the NPC in SetupShopMenu. RefreshShopDisplay
    /// translates one of them every frame, depending on whether the buy view is active.
    /// </summary>
    string termDefaultMessage  = "";
    string termBuyMessage  = "";

    private const string TERM_REFRESH_TIMER = "menu_refresh_timer";

    /// <summary>
    /// The left-to-unlock counters are set to zero in SetupTrinketShop and then counted up from the
    /// trinket list. After that, the public increment and decrement methods keep them current.
    /// </summary>
    int allTrinketsLeftToUnlock = -1;
    int commonTrinketsLeftToUnlock = -1;
    int commonTrinketsTotal = -1;
    int rareTrinketsLeftToUnlock = -1;
    int rareTrinketsTotal = -1;
    int epicTrinketsLeftToUnlock = -1;
    int epicTrinketsTotal = -1;
    int cursedTrinketsLeftToUnlock = -1;
    int cursedTrinketsTotal = -1;
    public const int TRINKET_COMMON_BASE_COST = 20;
    public const int TRINKET_RARE_BASE_COST = 30;
    public const int TRINKET_EPIC_BASE_COST = 40;
    public const int TRINKET_CURSED_BASE_COST = 30;

    /// <summary>
    /// Daily cosmetic items in the same order as their buttons. Only LoadCosmeticShopItems clears
    /// and refills this list.
    /// </summary>
    List<ContentObject> contentShopItems = new List<ContentObject>();

    /// <summary>
    /// Hides the menu and counts the trinkets once, then deactivates the GameObject. Update does
    /// not run again until something reactivates the object.
    /// </summary>
    void Start()
    {
        mainCanvasGroup = GetComponent<CanvasGroup>();
        CoolFunctions.DisplayCanvasGroup(mainCanvasGroup, false);
        SetupTrinketShop();
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        // All per-frame work is skipped unless the main canvas group is interactable.
        if(GetMenuEnabled())
        {
            MoneyTextLogic();
            RefreshShopDisplay();
            CheckForCancel();
        }
    }

    public bool GetMenuEnabled()
    {
        return mainCanvasGroup.interactable;
    }

    /// <summary>
    /// Opens the shop for one NPC. It shows the panels, turns on fade and blur, sets the currency
    /// and portrait, loads the matching items, and clears any earlier selection before moving input
    /// focus to the first item.
    /// </summary>
    public void SetupShopMenu(NPCContentObject _npc)
    {
        CoolFunctions.DisplayCanvasGroup(mainCanvasGroup);
        CoolFunctions.DisplayCanvasGroup(itemContentCanvasGroup);
        CoolFunctions.DisplayCanvasGroup(shopCanvasGroup);

        MainManager.Instance.SetInMenu(true);
        UIEffectManager.Instance.ToggleFade(UIEffectActivate.On);
        UIEffectManager.Instance.ToggleBlur(UIEffectActivate.On, 10f);

        // This stays Characters when the NPC type matches none of the five cases. DisplayPortrait
        // then hides every portrait, and the cosmetic loader runs with the Characters category.
        ContentCategoryType contentType = ContentCategoryType.Characters;
        shopkeepNpcContent = _npc;
        // The currency has to be set before MoneyTextLogic runs, so that the label and icon show
        // the NPC's currency rather than the previous shop's.
        shopMoneyType = _npc.MoneyType;
        MoneyTextLogic();

        switch (_npc.NpcType)
        {
            case NPCType.Hammer:
                {
                    contentType = ContentCategoryType.Hammers;
                    hammerShopKeepImage.sprite = _npc.Portrait;
                    break;
                }
            case NPCType.Skin:
                {
                    contentType = ContentCategoryType.Skins;
                    skinShopKeepImage.sprite = _npc.Portrait;
                    break;
                }
            case NPCType.Emote:
                {
                    contentType = ContentCategoryType.Emotes;
                    emoteShopKeepImage.sprite = _npc.Portrait;
                    break;
                }
            case NPCType.Banners:
                {
                    contentType = ContentCategoryType.Banners;
                    bannerShopKeepImage.sprite = _npc.Portrait;
                    break;
                }
            case NPCType.TrinketBottles:
                {
                    contentType = ContentCategoryType.Trinkets;
                    trinketShopKeepImage.sprite = _npc.Portrait;
                    break;
                }
        }
        DisplayPortrait(contentType);

        termBuyMessage = _npc.TermBuyMessage;
        termDefaultMessage = _npc.TermDefaultMessage;
        dialogueText.text = LocalizationManager.GetTermTranslation(termDefaultMessage);

        shopKeepNameText.text = _npc.GetCharacterName();

        // Trinket shops get bottle buttons and the all-trinkets button. Every other category gets
        // the NPC's daily items and hides that button.
        if(contentType == ContentCategoryType.Trinkets)
        {
            LoadTrinketShopItems(contentType);
            allTrinketsButton.SetActive(true);
        }
        else
        {
            LoadCosmeticShopItems(_npc, contentType);
            allTrinketsButton.SetActive(false);
        }
        // Clears any highlight or staged purchase left from an earlier visit. Without this,
        // HideShopMenu would back out of a stale purchase instead of closing.
        ResetShopContentObjects();
        SetFirstSelectedButtonToEvent();
        MainManager.Instance.CallReadyUp(false, InputHandlerManager.Instance.GetMenuPlayerInControl());
        SetMenuOn(true);
    }

    /// <summary>
    /// Backs out one layer per call. It closes the trinket screen first, then cancels a staged
    /// purchase, and only then closes the whole menu. For example, cancelling with an item staged
    /// takes two presses to leave the shop.
    /// </summary>
    public void HideShopMenu()
    {
        if(allTrinketScreenController.GetEnabled())
        {
            ToggleTrinketMenu();
            return;
        }
        if(shopItemBuyingContentObject != null)
        {
            DontBuy();
            return;
        }
            
        CoolFunctions.DisplayCanvasGroup(buyViewCanvasGroup, false);
        DelayToggleMenu(false, mainCanvasGroup);
    }

    /// <summary>
    /// Spawns HubManager.COSMETIC_SHOP_ITEM_COUNT pooled buttons under shopItemsParent. Each button
    /// gets the daily item at its index for this NPC type, and the refresh timer is shown.
    /// </summary>
    public void LoadCosmeticShopItems(NPCContentObject _npc, ContentCategoryType _shopType)
    {

        OnChangeShop?.Invoke();

        shopCategory = _shopType;
        shopRefreshTimerText.enabled = true;

        contentShopItems.Clear();
        for(int i = 0; i < HubManager.COSMETIC_SHOP_ITEM_COUNT; i++)
        {
            ContentObject shopItem = HubManager.Instance.GetDailyShopItem(_npc.NpcType, i);
            contentShopItems.Add(shopItem);

            HubShopButtonController buttonController = PoolManager.Instance.GetHubShopButtonPool().Spawn(shopItemsParent).GetComponent<HubShopButtonController>();
            buttonController.Activate(_npc, shopItem, i);
        }
    }

    /// <summary>
    /// Spawns one button per bottle unlock and hides the refresh timer.
    /// DecrementTrinketsLeftToUnlock also calls this, so every unlock spawns a new set of bottle
    /// buttons after OnChangeShop fires.
    /// </summary>
    private void LoadTrinketShopItems(ContentCategoryType _shopType)
    {
        OnChangeShop?.Invoke();

        shopCategory = _shopType;
        shopRefreshTimerText.enabled = false;

        for(int i = 0; i < bottleTrinketUnlockContents.Length; i++)
        {
            HubShopButtonController buttonController = PoolManager.Instance.GetHubShopButtonPool().Spawn(shopItemsParent).GetComponent<HubShopButtonController>();
            buttonController.TrinketBottleActivate(bottleTrinketUnlockContents[i], i);
        }
    }

    /// <summary>
    /// Runs every frame while the menu is open. For example, with 25 coins and a staged cost of 30,
    /// the buy button is not interactable. The timer text is formatted even when its label is
    /// disabled.
    /// </summary>
    private void RefreshShopDisplay()
    {
        if(buyViewCanvasGroup.interactable)
        {
            dialogueText.text = LocalizationManager.GetTermTranslation(termBuyMessage);
        }
        else
        {
            dialogueText.text = LocalizationManager.GetTermTranslation(termDefaultMessage);
        }
        buyButton.interactable = GetCurrentMoney() >= shopItemBuyingCost;

        string text = CoolFunctions.GetFormatedLocalizedText(TERM_REFRESH_TIMER, HubManager.Instance.GetTimeTillShopRefresh());
        shopRefreshTimerText.text = text;
    }

    /// <summary>
    /// Enables only the portrait that matches the category. Any other category leaves all five
    /// portraits disabled.
    /// </summary>
    private void DisplayPortrait(ContentCategoryType _category)
    {
        hammerShopKeepImage.enabled = (_category == ContentCategoryType.Hammers);

        skinShopKeepImage.enabled = (_category == ContentCategoryType.Skins);

        emoteShopKeepImage.enabled = (_category == ContentCategoryType.Emotes);

        bannerShopKeepImage.enabled = _category == ContentCategoryType.Banners;

        trinketShopKeepImage.enabled = _category == ContentCategoryType.Trinkets;
    }

    /// <summary>
    /// The operator | binds tighter than &amp;&amp;, so the condition reads childCount &gt; 0
    /// &amp;&amp; (no popup | _override). The override can skip the popup check, but it never skips
    /// the need for at least one item button.
    /// </summary>
    public override void SetFirstSelectedButtonToEvent(bool _override = false)
    {
        if (shopItemsParent.childCount > 0 && PopupManager.Instance.GetCurrentPopup() == null | _override)
        {
            MainManager.Instance.SetEventSystemButton(shopItemsParent.GetChild(0).gameObject);

        }
    }

    /// <summary>
    /// Stages a purchase. It stores the item and cost, swaps the item list for the chosen-item and
    /// buy views, closes the trinket screen, and focuses the buy button. The preview then has three
    /// modes: trinkets, banners, and all other items.
    /// </summary>
    public void SelectShopItem(ContentObject _contentObject, int _cost)
    {
        shopItemBuyingContentObject = _contentObject;
        shopItemBuyingCost = _cost;

        chosenItemHeaderText.text = shopItemBuyingContentObject.GetName();
        chosenItemCostText.text = shopItemBuyingCost.ToString();
        // Uses the currency set in SetupShopMenu, so the cost icon matches the shop's money label.
        chosenItemCostCurrencyIcon.sprite = ContentManager.Instance.GetMoneyIcon(shopMoneyType);

        CoolFunctions.DisplayCanvasGroup(itemContentCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(itemChosenCanvasGroup);
        CoolFunctions.DisplayCanvasGroup(buyViewCanvasGroup);
        allTrinketScreenController.ToggleMenu(false);
        MainManager.Instance.SetEventSystemButton(buyButton.gameObject);
        
        // A trinket shows only its portrait on the backing image, with the item image, front and
        // banner display hidden.
        if(_contentObject.GetContentType() == ContentCategoryType.Trinkets)
        {
            chosenItemBacking.sprite = shopItemBuyingContentObject.GetPortrait();
            chosenItemBacking.enabled = true;
            chosenItemImage.enabled = false;
            chosenItemFront.enabled = false;
            chosenBannerDisplay.ToggleMasterDisplay(false);
        }
        else if(_contentObject.GetContentType() == ContentCategoryType.Banners)
        {
            // A banner is previewed through the banner display, using the local room player and
            // the banner sprite. All three item images stay hidden.
            Sprite bannerSprite = _contentObject.GetBannerSprite();
            chosenBannerDisplay.ToggleMasterDisplay(true);
            chosenBannerDisplay.SetupShopItemDisplay(MainManager.Instance.GetLocalRoomPlayer(), bannerSprite);
            chosenItemBacking.enabled = false;
            chosenItemImage.enabled = false;
            chosenItemFront.enabled = false;
        }
        else
        {
            // Other cosmetics show the NPC's box backing, with the item portrait and front layered
            // on top.
            chosenItemBacking.sprite = shopkeepNpcContent.ShopItemBoxBacking;
            chosenItemBacking.enabled = true;
            chosenItemFront.enabled = true;
            chosenItemImage.enabled = true;
            chosenItemImage.sprite = shopItemBuyingContentObject.GetPortrait();
            chosenBannerDisplay.ToggleMasterDisplay(false);
        }
    }

    /// <summary>
    /// Reverses the view swap from SelectShopItem and clears the staged item, so HideShopMenu's
    /// next call closes the menu instead.
    /// </summary>
    public void DontBuy()
    {
        CoolFunctions.DisplayCanvasGroup(itemContentCanvasGroup);
        CoolFunctions.DisplayCanvasGroup(itemChosenCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(buyViewCanvasGroup, false);
        shopItemBuyingContentObject = null;
        SetFirstSelectedButtonToEvent();
    }

    //Buy Logic
    public void Buy()
    {
        if(GetCurrentMoney() >= shopItemBuyingCost)
        {
            CoolFunctions.DisplayCanvasGroup(itemContentCanvasGroup);
            CoolFunctions.DisplayCanvasGroup(itemChosenCanvasGroup, false);
            CoolFunctions.DisplayCanvasGroup(buyViewCanvasGroup, false);

            SetCurrentMoney(GetCurrentMoney() - shopItemBuyingCost);

            // Trinkets are the only purchase that passes false for this flag to the unlock popup.
            bool unequip = shopItemBuyingContentObject.GetContentType() != ContentCategoryType.Trinkets;
            MainManager.Instance.CallUnlockPopup(shopItemBuyingContentObject, shopCanvasGroup, unequip);
            // Clears the staged item so that a later cancel closes the shop rather than trying to
            // back out of the purchase.
            ResetShopContentObjects();
            SetFirstSelectedButtonToEvent();
            ContentManager.Instance.PlayAudioBuyItem();
        }
        else
        {
            ContentManager.Instance.PlayAudioBuyItemError();
        }
    }

    /// <summary>
    /// A cancel press is routed through HideShopMenu, so each press backs out only one layer.
    /// </summary>
    private void CheckForCancel()
    {
        if(InputHandlerManager.Instance.GetInputPressed_MenuCancel())
        {
            HideShopMenu();
        }
    }

    /// <summary>
    /// Reads the balance through GetMoneyOfType, while GetCurrentMoney reads bottles or coins
    /// directly.
    /// </summary>
    private void MoneyTextLogic()
    {
        shopMoneyText.text = StatsManager.Instance.GetMoneyOfType(shopMoneyType).ToString();
        shopMoneyIcon.sprite = ContentManager.Instance.GetMoneyIcon(shopMoneyType);
    }

    public ContentCategoryType GetContentCatergory()
    {
        return shopCategory;
    }

    /// <summary>
    /// Bottles reads the bottle count. Every other currency type falls through to coins, and
    /// SetCurrentMoney uses the same mapping.
    /// </summary>
    protected int GetCurrentMoney()
    {
        if(shopMoneyType == CurrencyType.Bottles)
        {
            return StatsManager.Instance.GetBottles();
        }
        else
        {
            return StatsManager.Instance.GetCoins();
        }
    }

    /// <summary>
    /// Returns the counter for the four known rarities and 0 for any other rarity.
    /// </summary>
    public int GetTrinketsLeftToUnlock(RarityType _rarity)
    {
        if(_rarity == RarityType.Common)
        {
            return commonTrinketsLeftToUnlock;
        }
        else if(_rarity == RarityType.Rare)
        {
            return rareTrinketsLeftToUnlock;
        }
        else if(_rarity == RarityType.Epic)
        {
            return epicTrinketsLeftToUnlock;
        }
        else if(_rarity == RarityType.Cursed)
        {
            return cursedTrinketsLeftToUnlock;
        }

        return 0;
    }

    /// <summary>
    /// The highlight is set from outside through SetContentHighlightContent and cleared by
    /// ResetShopContentObjects.
    /// </summary>
    public ContentObject GetContentHighlightContent()
    {
        return shopHighlightContentObject;
    }

    /// <summary>
    /// Looks at the overall counter, which changes for every rarity, including ones without their
    /// own counter.
    /// </summary>
    public bool GetAnyTrinketLeftToUnlock()
    {
        return allTrinketsLeftToUnlock > 0;
    }

    public bool GetCommonTrinketsLeftToUnlock()
    {
        return commonTrinketsLeftToUnlock > 0;
    }

    public bool GetRareTrinketsLeftToUnlock()
    {
        return rareTrinketsLeftToUnlock > 0;
    }

    public bool GetEpicTrinketsLeftToUnlock()
    {
        return epicTrinketsLeftToUnlock > 0;
    }

    public bool GetCursedTrinketsLeftToUnlock()
    {
        return cursedTrinketsLeftToUnlock > 0;
    }

    public void SetContentHighlightContent(ContentObject _contentObject)
    {
        shopHighlightContentObject = _contentObject;
    }

    private void ResetShopContentObjects()
    {
        shopHighlightContentObject = null;
        shopItemBuyingContentObject = null;
    }

    protected void SetCurrentMoney(int _newMoney)
    {
        if(shopMoneyType == CurrencyType.Bottles)
        {
            StatsManager.Instance.SetBottles(_newMoney);
        }
        else
        {
            StatsManager.Instance.SetCoins(_newMoney);
        }
    }

    /// <summary>
    /// Checks two separate conditions per trinket. Trinkets not unlocked by default add to their
    /// rarity's total, and trinkets not yet unlocked add to the left-to-unlock counts. For example,
    /// a locked Rare trinket that is not unlocked by default raises rareTrinketsTotal,
    /// rareTrinketsLeftToUnlock and allTrinketsLeftToUnlock.
    /// </summary>
    private void SetupTrinketShop()
    {
        List<TrinketContentObject> trinketContents = ContentManager.Instance.GetAllTrinketList();

        allTrinketsLeftToUnlock = 0;
        commonTrinketsLeftToUnlock = 0;
        rareTrinketsLeftToUnlock = 0;
        epicTrinketsLeftToUnlock = 0;
        cursedTrinketsLeftToUnlock = 0;

        for(int i = 0; i < trinketContents.Count; i++)
        {
            if(!trinketContents[i].UnlockedByDefault)
            {
                IncrementTrinketsTotal(trinketContents[i].TrinketRarity);
            }
            if(!trinketContents[i].GetUnlocked())
            {
                IncrementTrinketsLeftToUnlock(trinketContents[i].TrinketRarity);
            }
        }
    }

    /// <summary>
    /// The overall counter always goes up. Only Common, Rare, Epic and Cursed also have their own
    /// counter.
    /// </summary>
    public void IncrementTrinketsLeftToUnlock(RarityType _rarity)
    {
        allTrinketsLeftToUnlock++;
        switch(_rarity)
        {
            case RarityType.Common:
                {
                    commonTrinketsLeftToUnlock++;
                    break;
                }
            case RarityType.Rare:
                {
                    rareTrinketsLeftToUnlock++;
                    break;
                }
            case RarityType.Epic:
                {
                    epicTrinketsLeftToUnlock++;
                    break;
                }
            case RarityType.Cursed:
                {
                    cursedTrinketsLeftToUnlock++;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Changes only the per-rarity totals. Rarities outside the four known ones are ignored.
    /// </summary>
    public void IncrementTrinketsTotal(RarityType _rarity)
    {
        switch(_rarity)
        {
            case RarityType.Common:
                {
                    commonTrinketsTotal++;
                    break;
                }
            case RarityType.Rare:
                {
                    rareTrinketsTotal++;
                    break;
                }
            case RarityType.Epic:
                {
                    epicTrinketsTotal++;
                    break;
                }
            case RarityType.Cursed:
                {
                    cursedTrinketsTotal++;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// The overall counter drops for every rarity, and no counter is held at zero. After the counts
    /// change, the trinket buttons are loaded again.
    /// </summary>
    public void DecrementTrinketsLeftToUnlock(RarityType _rarity)
    {
        
        allTrinketsLeftToUnlock--;
        switch(_rarity)
        {
            case RarityType.Common:
                {
                    commonTrinketsLeftToUnlock--;
                    break;
                }
            case RarityType.Rare:
                {
                    rareTrinketsLeftToUnlock--;
                    break;
                }
            case RarityType.Epic:
                {
                    epicTrinketsLeftToUnlock--;
                    break;
                }
            case RarityType.Cursed:
                {
                    cursedTrinketsLeftToUnlock--;
                    break;
                }
            default:
                {
                    break;
                }
        }
        LoadTrinketShopItems(ContentCategoryType.Trinkets);
    }

    /// <summary>
    /// Flips the all-trinkets screen. Opening it cancels any staged purchase and hides the shop
    /// canvas. Closing it either shuts the whole shop, in demo or showcase mode, or shows the shop
    /// canvas again and refocuses the first item.
    /// </summary>
    public void ToggleTrinketMenu()
    {
        allTrinketScreenController.ToggleMenu(!allTrinketScreenController.GetEnabled());

        if(allTrinketScreenController.GetEnabled() && shopItemBuyingContentObject != null)
        {
            DontBuy();
        }

        if(allTrinketScreenController.GetEnabled() == false)
        {
            if(MainManager.Instance.GetDemoOrShowcase())
            {
                CoolFunctions.DisplayCanvasGroup(buyViewCanvasGroup, false);
                DelayToggleMenu(false, mainCanvasGroup);       
            }
            else
            {
                SetFirstSelectedButtonToEvent();
                CoolFunctions.DisplayCanvasGroup(shopCanvasGroup);
            }
        }
        else
        {
            CoolFunctions.DisplayCanvasGroup(shopCanvasGroup, false);
        }
    }
}
