/*
 * Table slot on a shop ship that can hold a bottle, heart, wood, egg, raft or weapon. A Setup
 * method stores the item, then Activate picks the sprite and base price for its kind and lets the
 * base class scale that price. SetShopkeep ties the slot to a shopkeeper and an index. Trigger
 * contact reports highlight changes to that shopkeeper, and online purchases go through it with
 * the slot index and the trinket.
 */
using UnityEngine;
using DG.Tweening;
using Mirror;

public class TableShopItemController : ShopItemController
{
    [Header("Table Sprites")]
    [SerializeField] protected Sprite sprHeart;
    [SerializeField] protected Sprite sprRaftWood;
    [SerializeField] protected Sprite sprBottleCommon;
    [SerializeField] protected Sprite sprBottleRare;
    [SerializeField] protected Sprite sprBottleEpic;
    [SerializeField] protected Sprite sprBottleCursed;
    /// <summary>
    /// Stays -1 until SetShopkeep runs; BottleDecideIfRandom treats -1 as a low index.
    /// </summary>
    protected int shopItemIndex = -1;
    protected ShipShopkeepController shopkeepController;


    private void Start()
    {
        
    }

    protected override void Update()
    {
        base.Update();
    }

	public override void Activate()
    {
        // Each branch sets moneyWorth fresh before base.Activate scales it, so repeated calls
        // start again from the base price.
        if (IsBottle())
        {
            // At each rarity a random bottle costs less than one with a visible trinket; for
            // example Cursed is 125 against 175. Any rarity not listed is priced as common.
            bool random = shopItemType == ShopItemType.RandomBottle;
            switch (rarity)
            {
                case RarityType.Cursed:

                    sr.sprite = sprBottleCursed;
                    moneyWorth = random ? 125 : 175;
                    break;

                case RarityType.Epic:

                    sr.sprite = sprBottleEpic;
                    moneyWorth = random ? 225 : 275;
                    break;

                case RarityType.Rare:

                    sr.sprite = sprBottleRare;
                    moneyWorth = random ? 150 : 175;
                    break;

                default:

                    sr.sprite = sprBottleCommon;
                    moneyWorth = random ? 85 : 100;
                    break;
            }
        }
        else if (shopItemType == ShopItemType.Heart)
        {
            sr.sprite = sprHeart;
            moneyWorth = HEART_COST;
        }
        else if (shopItemType == ShopItemType.Wood)
        {
            sr.sprite = sprRaftWood;
            moneyWorth = WOOD_COST_PER_RAFT;
        }
        else if (shopItemType == ShopItemType.Egg)
        {
            sr.sprite = ContentManager.Instance.GetEggAnimal(eggType).EggSprite;
            moneyWorth = EGG_COST;
        }
        else if (shopItemType == ShopItemType.Raft)
        {
            RaftContentObject raftContent = ContentManager.Instance.GetRaftOfType(raftType);
            sr.sprite = raftContent.GetFullSprite();
            // Table rafts use SecondaryCost, while the raft shop slot uses ShopCost.
            moneyWorth = raftContent.SecondaryCost;
        }
        else if (shopItemType == ShopItemType.Weapon)
        {
            WeaponContentObject weaponContent = ContentManager.Instance.GetWeaponOfType(weaponType);
            sr.sprite = weaponContent.ShopWeaponSprite;
            moneyWorth = weaponContent.SecondaryCost;
        }

		// Example: a non-random Epic bottle at 275 becomes 357 with two players at loop 0.
		base.Activate();
    }

    public void SetupBottle(ShopTableType _shopTableType, TrinketType _trinket)
    {
        // Runs first so that the branch below and Activate see the bottle kind.
        BottleDecideIfRandom(_shopTableType);
        trinketType = _trinket;
        TrinketContentObject trinketContent = ContentManager.Instance.GetTrinketOfType(trinketType);
        rarity = trinketContent.TrinketRarity;

        //Item inside bottle
        if (shopItemType == ShopItemType.Bottle)
        {
            // Only a non-random bottle shows its trinket; a random one hides it, and the base
            // Update shows the question mark instead.
            trinketSprite.sprite = trinketContent.GetIcon(ContentIconType.Default);
            trinketSprite.enabled = true;
        }
        else
        {
            trinketSprite.enabled = false;
        }

        Activate();
    }

    public void SetupEgg(EggAnimalType _egg)
    {
        eggType = _egg;
        Activate();
    }

    public void SetupRaft(RaftType _raft)
    {
        raftType = _raft;
        Activate();
    }

    public void SetupWeapon(WeaponType _weapon)
    {
        weaponType = _weapon;
        Activate();
    }

    protected void BottleDecideIfRandom(ShopTableType _shopTableType)
    {
        if (_shopTableType == ShopTableType.NoRandom)
        {
            shopItemType = ShopItemType.Bottle;
        }
        else if (_shopTableType == ShopTableType.AllRandom)
        {
            shopItemType = ShopItemType.RandomBottle;
        }
        else if (_shopTableType == ShopTableType.Default)
        {
            //Lower indices are NON random, higher ones are random
            if (shopItemIndex <= 5)
            {
                shopItemType = ShopItemType.Bottle;
            }
            else
            {
                shopItemType = ShopItemType.RandomBottle;
            }
        }
    }

    public void SetShopkeep(ShipShopkeepController _shopkeep, int _index)
    {
        shopkeepController = _shopkeep;
        shopItemIndex = _index;
    }

	protected override void OnTriggerStay2D(Collider2D _other)
    {
        // Reports only on the first stay after highlighted was false, because the base call sets
        // it right after.
        if (!highlighted && shopkeepController != null)
        {
            shopkeepController.SetNewItemHighlighted(true, shopItemIndex);
        }

        //Base
        base.OnTriggerStay2D(_other);
    }
    
    protected override void OnTriggerExit2D(Collider2D _other)
    {
        if (shopkeepController != null)
        {
            // Always reported; the shopkeeper ignores it if another item has taken the highlight
            // since.
            shopkeepController.SetNewItemHighlighted(false, shopItemIndex);
        }

        //Base
        base.OnTriggerExit2D(_other);
    }

    public override void OnlineBuyItem(int _playerNumber)
    {
        // Needs SetShopkeep to have run; the shopkeeper passes the slot index and trinket on to
        // the merchant ship.
        shopkeepController.CallBuyItem(_playerNumber, shopItemIndex, trinketType);
    }
}
