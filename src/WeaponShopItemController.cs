/*
 * A weapon shop slot. SetWeapon loads the weapon's content, shows its shop sprite at the item
 * position and sets the price to the content's shop cost. Online purchases go to the
 * WeaponSwapperController along with the slot's side. The sold-out state shows the sold sign
 * higher up, and SetupNothing clears the sprite and marks the slot unavailable.
 */
using UnityEngine;

public class WeaponShopItemController : ShopItemController {
    [Header("References")]
    [SerializeField] private WeaponSwapperController weaponSwapperRef;
    [SerializeField] private SpriteRenderer weaponSprite;
    [Header("Positions")]
    [SerializeField] private Vector2 shopWeaponPosition = new Vector2(-0.5f, 1f);
    [SerializeField] private Vector2 shopSignPosition = new Vector2(0f, 1.7f);

    [SerializeField] private bool leftOption = false;

    private WeaponContentObject weaponContent;

    private Transform weaponSpriteTrans = null;

    #region MonoBehaviour
    private void Start() {
        // SetWeapon and ShowSoldOutSign move this cached transform, so they must run after Start.
        weaponSpriteTrans = weaponSprite.transform;
    }

    protected override void Update() {
        base.Update();
    }
    public override void Activate() {
    }
    #endregion

    public void SetWeapon(WeaponType _weaponType) {
        SetShopEventType(ShopEventType.WeaponShop);

        weaponType = _weaponType;
        weaponContent = ContentManager.Instance.GetWeaponOfType(_weaponType);
        weaponSprite.sprite = weaponContent.ShopWeaponSprite;
        // The position is reset because ShowSoldOutSign moves the sprite to shopSignPosition.
        weaponSpriteTrans.localPosition = shopWeaponPosition;

        moneyWorth = weaponContent.ShopCost;
        SetAvailable(true);
    }

    public override void LocalBuyItem(int _localIndex) {
        base.LocalBuyItem(_localIndex);
    }
    public override void OnlineBuyItem(int _playerNumber) {
        // leftOption tells the swapper which of its two slots was bought.
        weaponSwapperRef.CallBuyItem(weaponType, leftOption, _playerNumber);
    }

    public override void SetupNothing(bool _spawnPoof = false) {
        if (_spawnPoof) {
            PoolManager.Instance.SpawnDeathPoofEffect(questionMarkSprite.transform.position, 3f, false, 1f, ExtraDestroyEffectType.None);
        }
        weaponSprite.sprite = null;
        SetAvailable(false);
    }

    #region Shoppy Stuff
    protected override void ShowSoldOutSign() {
        weaponSprite.sprite = sprSoldSign;
        weaponSpriteTrans.localPosition = shopSignPosition;
    }
    /// <summary>
    /// Reports that weapon slots can't be discounted.
    /// </summary>
    protected override bool GetCanBeDiscounted() {
        return false;
    }
    #endregion
}
