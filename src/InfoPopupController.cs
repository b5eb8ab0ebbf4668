/*
 * Runs a single reusable popup panel that shows one kind of content at a time: a plain message, a
 * trinket, a random-trinket reward, a shop item, a compass route choice or a mercenary offer. Show
 * fades the panel in and turns on only the sub-panels for the current type. Fade closes it only if
 * it is still showing that same type. The Set…Values methods fill in the texts and sprites. The
 * compass and mercenary paths also keep a bird or mercenary reference, the price and an
 * availability flag. Purchases check the player's coins, record spending through GameStatsManager
 * and send the choice over the network.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class InfoPopupController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Localization term keys resolved through I2 LocalizationManager.
    /// </summary>
    private const string TERM_RAFT_COST = "game_raft_cost_show";
    private const string TERM_OBTAINED = "menu_obtained";

    /// <summary>
    /// True between Show and the Fade that closes it; most popup methods use it to decide whether
    /// to reopen.
    /// </summary>
    [SerializeField] private bool on = false;
	[Header("Values")]
	[SerializeField] private InfoPopupType infoPopupType = InfoPopupType.Message;
	/// <summary>
	/// Overwritten by SetShopPopupValues; the serialized value is only a starting value.
	/// </summary>
	[SerializeField] private int shopCost;
	[SerializeField] private int mercCost;
	[SerializeField] private int compassCost;

	[Header("References")]
	[SerializeField] private Image image;
	[SerializeField] private Image shopCostImage;
    [SerializeField] private TMP_Text nameHeader;
	[SerializeField] private TMP_Text info;
	[SerializeField] private TMP_Text smallTopHeaderText;
    [SerializeField] private TMP_Text costText;

    [Header("Canvas Groups")]
    [SerializeField] private CanvasGroup itemCg;
    [SerializeField] private CanvasGroup messageCg;
	[SerializeField] private CanvasGroup compassCg;
    [SerializeField] private CanvasGroup moneyCg;
    [SerializeField] private CanvasGroup mercCg;

    [Header("Compass")]
    [SerializeField] private TMP_Text compassCostText;
	[SerializeField] private TMP_Text choiceButtonText;
	[SerializeField] private Image choiceButtonIcon;

	[Header("Merc")]
    [SerializeField] private TMP_Text mercCostText;
	[SerializeField] private Image mercWeaponImage;
	/// <summary>
	/// Three trinket slots; a mercenary holding more than three shows only the first three.
	/// </summary>
	[SerializeField] private Image[] mercTrinketImages = new Image[3];

    [Header("Sprites")]
    [SerializeField] private Sprite sprUIHeart;
    [SerializeField] private Sprite sprUIRaftWood;
    [SerializeField] private Sprite sprUIEgg;
    [SerializeField] private Sprite sprUIBottleCommon;
    [SerializeField] private Sprite sprUIBottleRare;
    [SerializeField] private Sprite sprUIBottleEpic;
    [SerializeField] private Sprite sprUIBottleCursed;

	[Header("Tweens")]
	[SerializeField] private Ease popInEase;
	[SerializeField] private float popInTime;
	[SerializeField] private Ease popOutEase;
	[SerializeField] private float popOutTime;

	private CanvasGroup cg;
	private CurrencyType currencyType;
	private ShopItemType currentShopItem;
	private TrinketType trinketType;
    private RaftType raftType;
    private WeaponType weaponType;
	private bool compassAvailable;
	private BiomeType compassChoice;
	private bool mercAvailable;
	private CompassBirdController compassBird;
	private MercenaryController merc;

    #endregion

    private void Awake()
	{
		cg = GetComponent<CanvasGroup>();
    }

	private void Update()
	{
		// Closes the mercenary offer automatically once that mercenary is bought, whichever player
		// bought it.
		if (merc != null && merc.GetMercBought() && GetOn() && GetInfoPopupType() == InfoPopupType.Mercenary)
		{
			Fade(InfoPopupType.Mercenary);
		}
	}

	public void Show(InfoPopupType _infoPopupType)
	{
		SetInfoPopupType(_infoPopupType);
		on = true;

		// Killing running tweens before resetting alpha stops an unfinished fade-out from fighting
		// the new fade-in.
		cg.DOKill();
		cg.alpha = 0;
		cg.DOFade(1, popInTime)
			.SetEase(popInEase);
		// Interactivity switches on at once, not when the fade-in finishes.
		cg.interactable = true;
		cg.blocksRaycasts = true;

		if (infoPopupType != InfoPopupType.RandomTrinket)
		{
			smallTopHeaderText.text = "";
		}
		else
		{
			// A random-trinket reward closes itself after two seconds and keeps whatever small
			// header SetRandomTrinketPopupValues writes.
			StartCoroutine(DelayFade(InfoPopupType.RandomTrinket, 2));
		}

        // Exactly one group matches each type except ShopItem, which shows both the item group and
        // the money group.
        CoolFunctions.DisplayCanvasGroup(itemCg, (infoPopupType == InfoPopupType.Trinket || infoPopupType == InfoPopupType.RandomTrinket || infoPopupType == InfoPopupType.ShopItem), true);
        CoolFunctions.DisplayCanvasGroup(moneyCg, (infoPopupType == InfoPopupType.ShopItem));
        CoolFunctions.DisplayCanvasGroup(compassCg, (infoPopupType == InfoPopupType.Compass1 || infoPopupType == InfoPopupType.Compass2), true);
		CoolFunctions.DisplayCanvasGroup(mercCg, (infoPopupType == InfoPopupType.Mercenary), true);
        CoolFunctions.DisplayCanvasGroup(messageCg, (infoPopupType == InfoPopupType.Message));
    }

	public void Fade(InfoPopupType _infoPopupType)
	{
		// Requiring a matching type makes late calls harmless. For example, if a random-trinket
		// popup is replaced by a shop item within two seconds, the pending DelayFade for
		// RandomTrinket does nothing.
		if (on && infoPopupType == _infoPopupType)
		{
            on = false;

            cg.DOKill();
            cg.alpha = 1;
            cg.DOFade(0, popOutTime)
                .SetEase(popOutEase);
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
	}

    private IEnumerator DelayFade(InfoPopupType _infoPopupType, float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        Fade(_infoPopupType);
    }

    public void TrinketPopup(InfoPopupType _infoPopupType, TrinketContentObject _trinket)
	{
		if (_trinket != null)
		{
			// Repeat calls for the same trinket and type while the popup is open don't restart the
			// fade-in or rewrite the texts.
			if (GetInfoPopupType() != _infoPopupType || _trinket.Trinket != trinketType || !on)
			{
				Show(_infoPopupType);
				if (_infoPopupType == InfoPopupType.Trinket)
				{
					SetTrinketPopupValues(_trinket);
				}
				else if (_infoPopupType == InfoPopupType.RandomTrinket)
				{
					SetRandomTrinketPopupValues(_trinket);
				}
			}
		}
	}

	public void SetTrinketPopupValues(TrinketContentObject _trinket)
	{
		trinketType = _trinket.Trinket;

		image.sprite = _trinket.Icon;
		nameHeader.text = _trinket.GetName();
		info.text = _trinket.GetTrinketInfo();
        // Trinket popups always show the dollar icon beside the price.
        shopCostImage.sprite = ContentManager.Instance.GetMoneyIcon(CurrencyType.Dollars);
    }

	public void SetRandomTrinketPopupValues(TrinketContentObject _trinket)
	{
        trinketType = _trinket.Trinket;

        image.sprite = _trinket.Icon;
		nameHeader.text = _trinket.GetName();
		info.text = _trinket.GetTrinketInfo();
		smallTopHeaderText.text = LocalizationManager.GetTermTranslation(TERM_OBTAINED);
	}

	public void ShopPopup(ShopItemType _shopItemType, CurrencyType _currencyType, int _moneyCost, int _amount)
	{
		// Reopens only when closed or when the shop item type changes.
		if (!on || _shopItemType != currentShopItem)
		{
			Show(InfoPopupType.ShopItem);
			SetShopPopupValues(_shopItemType, _currencyType, _moneyCost, _amount);
		}
	}

    public void ShopPopup(ShopItemType _shopItemType, CurrencyType _currencyType, TrinketType _trinketType, int _moneyCost)
    {
        if (!on || _shopItemType != currentShopItem)
        {
            Show(InfoPopupType.ShopItem);
            // The trinket, raft or weapon type is stored before SetShopPopupValues runs, because
            // its switch reads these fields.
            trinketType = _trinketType;
            SetShopPopupValues(_shopItemType, _currencyType, _moneyCost);
        }
    }

    public void ShopPopup(ShopItemType _shopItemType, CurrencyType _currencyType, RaftType _raftType, int _moneyCost)
    {
        if (!on || _shopItemType != currentShopItem)
        {
            Show(InfoPopupType.ShopItem);
            raftType = _raftType;
            SetShopPopupValues(_shopItemType, _currencyType, _moneyCost);
        }
    }

    public void ShopPopup(ShopItemType _shopItemType, CurrencyType _currencyType, WeaponType _weaponType, int _moneyCost)
    {
        if (!on || _shopItemType != currentShopItem)
        {
            Show(InfoPopupType.ShopItem);
            weaponType = _weaponType;
            SetShopPopupValues(_shopItemType, _currencyType, _moneyCost);
        }
    }

    public void SetShopPopupValues(ShopItemType _shopItemType, CurrencyType _currencyType, int _moneyCost, int _amount = 0)
	{
		#region Common
        currentShopItem = _shopItemType;
        // The price is stored in shopCost but not otherwise used in this class.
        shopCost = _moneyCost;
        costText.text = shopCost + "";
        #endregion

        Sprite sprite;
        string name;
        // This local shadows the info text field, which is why the field is reached through
        // this.info below.
        string info;

        #region Extra
        string smallText = "";

        currencyType = _currencyType;

        switch (currentShopItem)
        {
            case ShopItemType.Heart:
                sprite = sprUIHeart;
                name = LocalizationManager.GetTranslation("shop_heart_name");
                info = LocalizationManager.GetTranslation("shop_heart_info");
                break;
            case ShopItemType.Wood:
                sprite = sprUIRaftWood;
                name = LocalizationManager.GetTranslation("shop_raft_wood_name");
                // The amount is inserted into the localized description, so an amount of 5 fills
                // the term's placeholder with "5".
                info = CoolFunctions.GetFormatedLocalizedText("shop_raft_wood_info", _amount + "");
                break;
            case ShopItemType.Egg:
                sprite = sprUIEgg;
                name = LocalizationManager.GetTranslation("shop_egg_name");
                info = LocalizationManager.GetTranslation("shop_egg_info");
                break;
            case ShopItemType.Bottle:
                TrinketContentObject trinket = ContentManager.Instance.GetTrinketOfType(trinketType);
                sprite = trinket.Icon;
                name = trinket.GetName();
                info = trinket.GetTrinketInfo();
                break;
            case ShopItemType.Raft:
                RaftContentObject raft = ContentManager.Instance.GetRaftOfType(raftType);
                sprite = raft.GetPortrait();
                name = raft.GetName();
                info = raft.GetRaftInfo();
                // Only raft items set the small top header; every other case clears it.
                smallText = CoolFunctions.GetFormatedLocalizedText(TERM_RAFT_COST, raft.RaftCost.ToString());
                break;
            case ShopItemType.Weapon:
                WeaponContentObject weapon = ContentManager.Instance.GetWeaponOfType(weaponType);
                sprite = weapon.GetPortrait();
                name = weapon.GetName();
                info = weapon.GetWeaponInfo();
                break;
            default:
                // Any item type not listed above is treated as a random bottle. Its name and
                // sprite follow the rarity of the stored trinket type, while the trinket itself
                // stays hidden.
                RarityType rarity = ContentManager.Instance.GetTrinketOfType(trinketType).TrinketRarity;
                sprite = GetRandomBottleSprite(rarity);
                name = LocalizationManager.GetTranslation(GetRandomBottleTerm(rarity));
                info = LocalizationManager.GetTranslation("shop_random_bottle_info");
                break;
        }
        #endregion

        image.sprite = sprite;
        nameHeader.text = name;
        this.info.text = info;
        smallTopHeaderText.text = smallText;
        shopCostImage.sprite = ContentManager.Instance.GetMoneyIcon(currencyType);
    }

    public string GetRandomBottleTerm(RarityType _rarity)
    {
        switch (_rarity)
        {
            case RarityType.Rare: return "shop_random_rare_bottle_name";
            case RarityType.Epic: return "shop_random_epic_bottle_name";
            case RarityType.Cursed: return "shop_random_cursed_bottle_name";
            // Common, and any rarity not listed, fall back to the common bottle term;
            // GetRandomBottleSprite follows the same mapping.
            default: return "shop_random_common_bottle_name";
        }
    }

    public Sprite GetRandomBottleSprite(RarityType _rarity)
    {
        switch (_rarity)
        {
            case RarityType.Rare: return sprUIBottleRare;
            case RarityType.Epic: return sprUIBottleEpic;
            case RarityType.Cursed: return sprUIBottleCursed;
            default: return sprUIBottleCommon;
        }
    }

    public void CompassChoiceChosen()
	{
		// The first compass popup picks the default route and the second picks the alternate one.
		// The -1 means the local player.
		CompassChoice((infoPopupType == InfoPopupType.Compass1 ? CompassChoiceState.Default : CompassChoiceState.Alternate), -1);
    }

	public void CompassChoice(CompassChoiceState _choice, int _playerIndex)
	{
		if (_playerIndex == -1)
		{
			// -1 stands for the local player, resolved through GameManager.
			_playerIndex = GameManager.Instance.GetLocalRoomPlayerIndex();
		}

		// The cost is only checked against the player's coins here; spending is recorded and the
		// choice is sent to the server, and compassAvailable is cleared so it is sent only once.
		if (compassBird != null && compassAvailable && GameStatsManager.Instance.GetCurrentCoins(_playerIndex) >= compassCost)
		{
            compassAvailable = false;
            ContentManager.Instance.PlayAudioBuyItem();
            GameStatsManager.Instance.AddCoinsSpent(_playerIndex, compassCost);
            GameManager.Instance.CmdSetCompassChoice(_choice);
        }
    }

    public void CompassUsed(bool _tellCompassBird = false)
    {
		// Cleared even if no purchase happened, so CompassChoice stops working until
		// SetCompassBirdController is called again.
		compassAvailable = false;

		// Fades whichever compass popup is current; Fade itself ignores the call if that popup is
		// already closed.
		if (infoPopupType == InfoPopupType.Compass1)
		{
			Fade(InfoPopupType.Compass1);
		}
		else if (infoPopupType == InfoPopupType.Compass2)
		{
			Fade(InfoPopupType.Compass2);
		}

		if (_tellCompassBird)
		{
			// Requires a bird to have been set through SetCompassBirdController.
			compassBird.CompassChoiceChosen();
		}
	}

	public void SetCompassPopupValues(BiomeType _biomeType, int _moneyCost)
	{
		compassChoice = _biomeType;
		compassCost = _moneyCost;
        // The price and the target biome's name and icon are shown on the choice button.
        compassCostText.text = compassCost + "";

        BiomeContentObject biome = GameManager.Instance.GetBiomeFromType(compassChoice);
		choiceButtonText.text = biome.GetName();
        choiceButtonIcon.sprite = biome.BiomeIcon;
    }

	public void BuyMerc(int _playerIndex)
	{
		if (_playerIndex == -1)
		{
			// -1 means the local player, as in CompassChoice.
			_playerIndex = GameManager.Instance.GetLocalRoomPlayerIndex();
		}
		if (merc != null && !merc.GetMercBought() && mercAvailable && GameStatsManager.Instance.GetCurrentCoins(_playerIndex) >= mercCost)
		{
            // Cleared before the network command so a second click cannot charge again. Only
            // SetMercPopupValues makes the mercenary available again.
            mercAvailable = false;
            ContentManager.Instance.PlayAudioBuyItem();
            GameStatsManager.Instance.AddCoinsSpent(_playerIndex, mercCost);
			merc.CmdBought(_playerIndex);
		}
	}

	public void SetMercPopupValues(MercenaryController _merc)
	{
		merc = _merc;
		MercenaryContentObject mercObject = merc.GetMercenaryContentObject();

		mercCost = mercObject.ShopCost;
		mercCostText.text = mercCost + "";
		mercWeaponImage.sprite = mercObject.DefaultWeapon.WeaponUISprite;
		// Fills slots in order and blanks the rest. A mercenary holding two trinkets enables slots
		// 0 and 1 and disables slot 2.
		for (int i = 0; i < mercTrinketImages.Length; i++)
		{
			if (merc.GetTrinketsHeld().Count > i)
			{
				mercTrinketImages[i].sprite = ContentManager.Instance.GetTrinketImage(merc.GetTrinketsHeld()[i]);
				mercTrinketImages[i].enabled = true;
			}
			else
			{
				mercTrinketImages[i].sprite = null;
				mercTrinketImages[i].enabled = false;
			}
		}

		mercAvailable = true;
    }

	#region Setters & Getters

	public bool GetOn() { return on; }
	public InfoPopupType GetInfoPopupType() { return infoPopupType; }
	public CompassBirdController GetCompassBirdController() { return compassBird; }
	public MercenaryController GetMercenaryController() { return merc; }
	public void SetInfoPopupType(InfoPopupType _infoPopupType) { infoPopupType = _infoPopupType; }
	public void SetCompassBirdController(CompassBirdController _bird)
	{
		compassBird = _bird;
		// Each new bird re-enables one compass purchase.
		compassAvailable = true;
	}
    #endregion
}
