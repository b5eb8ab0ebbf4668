/*
 * Base for a shop slot: it keeps the slot's item kind, price, currency and availability, and works
 * out the price players see. Activate scales the stored base price for player count and loop.
 * GetTrueMoneyWorth then applies any SteamyDeal reduction and the wood amount. Update writes that
 * price into the label each frame, coloured by whether the local highest money or coin total
 * covers it. Trigger contact sets highlighted, SoldOut and SetupNothing make the slot unavailable,
 * and subclasses supply the sprite, the base price and the buy actions.
 */
using UnityEngine;
using TMPro;
using Mirror;

public class ShopItemController : MonoBehaviour
{
    //->SeeTableShopItemController for what to change in Doppelgangers* (if something can exist on the table, but isnt used)

    protected const int HEART_COST = 50;
    protected const int WOOD_COST_PER_RAFT = 20;
    protected const int EGG_COST = 300;

    [Header("References")]
    [SerializeField] protected TMP_Text priceText;
    [SerializeField] protected SpriteRenderer trinketSprite;
    [SerializeField] protected SpriteRenderer priceSymbol;
    [SerializeField] protected SpriteRenderer questionMarkSprite;

    /// <summary>
    /// Drives the question mark, the price label and GetAvailable; SoldOut and SetupNothing clear
    /// it.
    /// </summary>
    [SerializeField] protected bool available = true;
    [Header("Values")]
    [SerializeField] protected ShopEventType shopEventType;
    [SerializeField] protected CurrencyType currencyType;
    [SerializeField] protected bool highlighted;
    [SerializeField] protected Color canBuyColor = Color.green;
    [SerializeField] protected Color cantBuyColor = Color.gray;
    /// <summary>
    /// Holds the base price before Activate and the scaled price after it.
    /// </summary>
    [SerializeField] protected int moneyWorth;
    /// <summary>
    /// In pricing, this only matters for Wood items, where it multiplies the price.
    /// </summary>
    [SerializeField] protected int amount;

	[Header("Other")]
    [SerializeField] protected Sprite sprSoldSign;
    [SerializeField] protected RarityType rarity;

	[Header("Item Values")]
    [SerializeField] protected ShopItemType shopItemType;
    [SerializeField] protected TrinketType trinketType;
    [SerializeField] protected EggAnimalType eggType;
    [SerializeField] protected RaftType raftType;
    [SerializeField] protected WeaponType weaponType;
    protected SpriteRenderer sr;
    protected Transform trans;


    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        trans = transform;
    }

	protected virtual void Update()
    {
        //Question Sprite
        questionMarkSprite.enabled = shopItemType == ShopItemType.RandomBottle && available;

        PriceTextUpdate();
    }

    public virtual void Activate()
    {
        // Scales whatever moneyWorth holds, so moneyWorth must hold the unscaled base price when
        // this runs. TableShopItemController.Activate sets it just before this call.
        moneyWorth = CalculateShopCost(moneyWorth);
        SetAvailable(true);
    }

    public void SetupBasic()
    {
		Activate();
    }

	public virtual void SetupNothing(bool _spawnPoof = false)
    {
        sr.sprite = null;
        SetAvailable(false);

        if (trinketSprite != null)
        {
            trinketSprite.enabled = false;
        }

        if (_spawnPoof)
        {
            PoolManager.Instance.SpawnDeathPoofEffect(trans.position, 3, false, 1, ExtraDestroyEffectType.None);
        }
    }

    #region Getters & Setters
    public ShopItemType GetShopItemType()
    {
        return shopItemType;
    }

    public ShopEventType GetShopEventType()
    {
        return shopEventType;
    }

    public int GetTrueMoneyWorth()
    {
        int multipliedCost = moneyWorth;
        int playerCount = MainManager.Instance.GetPlayerCount();
        int squadCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SteamyDeal);

        // The reduction needs at least one SteamyDeal in the squad and a slot that allows
        // discounts; otherwise moneyWorth passes through unchanged.
        if (squadCount > 0 && GetCanBeDiscounted())
        {
            float baseReduction = 0.075f;

			//Loop-Count Trinket Effect
			if (GameManager.Instance.LoopCount > 0)
            {
                // After the first loop, the 0.075 base reduction is scaled by
                // TrinketManager.EquationHyperbolicDown of the loop count.
                baseReduction *= TrinketManager.EquationHyperbolicDown(GameManager.Instance.LoopCount, 0.1f, false);
            }

            // The squad equation's result multiplies moneyWorth, and the product is truncated to
            // an int.
            multipliedCost = (int)(moneyWorth * TrinketManager.SquadEquationHyperbolicDown(playerCount, squadCount, baseReduction, false));
        }

        //Multiply by Amount
        if (amount > 0 && shopItemType == ShopItemType.Wood)
        {
            // Wood is priced per unit. Example: WOOD_COST_PER_RAFT is 20, which stays 20 in single
            // player at loop 0, so an amount of 3 gives 60.
            multipliedCost *= amount;
        }

        return multipliedCost;
    }

    public bool GetAvailable()
    {
        return available;
    }

    public Transform GetTransform()
    {
        return trans;
    }

    public bool GetHighlighted()
    {
        return highlighted;
    }

    public RarityType GetRarity()
    {
        return rarity;
    }

    public CurrencyType GetCurrencyType()
    {
        return currencyType;
    }

    public bool IsBottle()
    {
        return shopItemType == ShopItemType.Bottle || shopItemType == ShopItemType.RandomBottle;
    }

    public int GetAmount()
    {
        return amount;
    }

    public RaftType GetRaftType()
    {
        return raftType;
    }

    public WeaponType GetWeaponType()
    {
        return weaponType;
    }

    public TrinketType GetTrinketType()
    {
        return trinketType;
    }

    public EggAnimalType GetEggType()
    {
        return eggType;
    }

    public void SetAvailable(bool _on)
    {
        available = _on;
    }

    public void SetAmount(int _amount)
    {
        amount = _amount;
    }

    public void SetShopEventType(ShopEventType _shopEventType)
    {
        shopEventType = _shopEventType;
    }
    #endregion

    protected virtual void OnTriggerStay2D(Collider2D _other)
    {
        // Any collider staying in the trigger sets it, and any collider leaving clears it.
        highlighted = true;
    }
    
    protected virtual void OnTriggerExit2D(Collider2D _other)
    {
        highlighted = false;
    }

    public virtual void LocalBuyItem(int _localIndex)
    {
        
    }

    public virtual void OnlineBuyItem(int _playerNumber)
    {

    }

    public void SoldOut()
    {
        // The sign is shown before availability drops, and then a poof spawns at the slot.
        ShowSoldOutSign();
		SetAvailable(false);
        PoolManager.Instance.SpawnDeathPoofEffect(trans.position, 3, false, 1, ExtraDestroyEffectType.None);
    }

    protected virtual void ShowSoldOutSign()
    {
        sr.sprite = sprSoldSign;
    }

    private void PriceTextUpdate()
    {
        //Price Logic (only active when shop event is enabled)
        if (available && GameManager.Instance.IsShopEvent())
        {
            //Text
            priceText.text = GetTrueMoneyWorth().ToString();
            priceSymbol.enabled = true;

            //Color
            if ((currencyType == CurrencyType.Dollars && GameStatsManager.Instance.GetLocalCurrentMoneyHighest() >= GetTrueMoneyWorth())
                || (currencyType == CurrencyType.Coins && GameStatsManager.Instance.GetLocalCurrentCoinHighest() >= GetTrueMoneyWorth()))
            {
                //Can Buy
                priceText.color = canBuyColor;
            }
            else
            {
                //Cant Buy
                priceText.color = cantBuyColor;
            }
        }
        else
        {
            //None
            priceText.text = "";
            priceSymbol.enabled = false;
        }
    }

    protected virtual bool GetCanBeDiscounted()
    {
        return true;
    }

    public static int CalculateShopCost(int _value)
    {
        // Player scaling applies only outside single player, and loop scaling is applied to its
        // result. Example: 275 with two players at loop 1 becomes 357, then 571.
        if (!GameManager.Instance.IsSinglePlayer())
        {
            _value = ShopCostPlayerMultiplier(_value);
        }

        _value = ShopCostLoopMultiplier(_value, GameManager.Instance.LoopCount);

        return _value;
    }

    public static int ShopCostPlayerMultiplier(int _value)
    {
        //65% more for every
        return (int)(_value * GameManager.Instance.GetRealGamePlayersCount() * 0.65f);
    }

    public static int ShopCostLoopMultiplier(int _value, int _loopCount)
    {
        // Loop 0 leaves the price unchanged. Loops 1 to 4 multiply it by loop × 1.6, and loop 5
        // and up by loop × 2. Example: 100 becomes 320 at loop 2 and 1000 at loop 5.
        if (_loopCount > 0)
        {
            if (_loopCount > 4)
            {
                return (int)(_value * _loopCount * 2f);
            }
            else
            {
                return (int)(_value * _loopCount * 1.6f);
            }
        }

        return _value;
    }
}
