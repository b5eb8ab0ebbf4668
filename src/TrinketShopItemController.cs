/*
 * A trinket shop slot. SetTrinket picks the fish or bird shop event from the passenger shopkeep,
 * loads the trinket's content and shows its icon unless the slot is a random bottle. It then sets
 * the bottle sprite and price from the trinket's rarity. Online purchases go to the passenger
 * shopkeep along with the slot's side. The sold-out state shows the sold sign on the bottle, and
 * the empty state clears it.
 */
using UnityEngine;

public class TrinketShopItemController : ShopItemController {
    [Header("References")]
    [SerializeField] private TrinketPassengerShopkeepController trinketPassengerRef;
    [SerializeField] private SpriteRenderer bottleSprite;
    [Header("Positions")]
    [SerializeField] private Vector2 shopTrinketPosition = new Vector2(-0.5f, 1f);
    [SerializeField] private Vector2 shopSignPosition = new Vector2(0f, 1.7f);

    [SerializeField] private bool leftOption = false;

    [Header("Table Sprites")]
    [SerializeField] protected Sprite sprBottleCommon;
    [SerializeField] protected Sprite sprBottleRare;
    [SerializeField] protected Sprite sprBottleEpic;
    [SerializeField] protected Sprite sprBottleCursed;

    private TrinketContentObject trinketContent;

    private Transform bottleSpriteTrans = null;

    #region MonoBehaviour
    private void Start() {
        // SetTrinket and ShowSoldOutSign move this cached transform, so they must run after Start.
        bottleSpriteTrans = bottleSprite.transform;
    }

    protected override void Update() {
        base.Update();
    }
    public override void Activate() {
    }
    #endregion
    
    public void SetTrinket(ShopItemType _shopItemType, TrinketType _trinketType) {
        // Without a passenger reference, the slot uses the bird shop event.
        if (trinketPassengerRef != null && trinketPassengerRef.GetFishShopkeep()) {
            SetShopEventType(ShopEventType.FishShopkeep);
        } else {
            SetShopEventType(ShopEventType.BirdShopkeep);
        }

        trinketType = _trinketType;
        trinketContent = ContentManager.Instance.GetTrinketOfType(_trinketType);
        // For normal slots this icon is replaced below by the Default icon, and for random bottles
        // the sprite is hidden.
        trinketSprite.sprite = trinketContent.Icon;
        bottleSpriteTrans.localPosition = shopTrinketPosition;

        rarity = trinketContent.TrinketRarity;

        shopItemType = _shopItemType;
        // A random bottle hides which trinket it holds and costs 2 more at every rarity.
        bool showRandom = (shopItemType == ShopItemType.RandomBottle);

        if (!showRandom) {    
            trinketSprite.sprite = trinketContent.GetIcon(ContentIconType.Default);
            trinketSprite.enabled = true;
        } else {
            trinketSprite.enabled = false;
        }

        // Prices: cursed 6, epic 8, rare 6, any other rarity 3, and random bottles 8, 10, 8 and 5;
        // for example a rare random bottle costs 8.
        switch (rarity) {
            case RarityType.Cursed: {
                bottleSprite.sprite = sprBottleCursed;
                moneyWorth = (showRandom) ? 8 : 6;
                break;
            }
            case RarityType.Epic: {
                bottleSprite.sprite = sprBottleEpic;
                moneyWorth = (showRandom) ? 10 : 8;
                break;
            }
            case RarityType.Rare: {
                bottleSprite.sprite = sprBottleRare;
                moneyWorth = (showRandom) ? 8 : 6;
                break;
            }
            default: {
                bottleSprite.sprite = sprBottleCommon;
                moneyWorth = (showRandom) ? 5 : 3;
                break;
            }
        };
        SetAvailable(true);
    }

    public override void LocalBuyItem(int _localIndex) {
        base.LocalBuyItem(_localIndex);
    }
    public override void OnlineBuyItem(int _playerNumber) {
        // leftOption tells the shopkeep which of its two slots was bought.
        trinketPassengerRef.CallBuyItem(trinketType, leftOption, _playerNumber);
    }

    public override void SetupNothing(bool _spawnPoof = false) {
        if (_spawnPoof) {
            // The poof plays at the question mark sprite's position before the slot is cleared and
            // made unavailable.
            PoolManager.Instance.SpawnDeathPoofEffect(questionMarkSprite.transform.position, 3f, false, 1f, ExtraDestroyEffectType.None);
        }
        trinketSprite.enabled = false;
        bottleSprite.sprite = null;
        SetAvailable(false);
    }

    #region Shoppy Stuff
    protected override void ShowSoldOutSign() {
        bottleSprite.sprite = sprSoldSign;
        bottleSpriteTrans.localPosition = shopSignPosition;
    }
    /// <summary>
    /// Reports that trinket slots can't be discounted.
    /// </summary>
    protected override bool GetCanBeDiscounted() {
        return false;
    }
    #endregion
}
