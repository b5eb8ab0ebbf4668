/*
 * A merchant stall with two weapon slots. Setup moves it, makes it available, clears the in-range
 * flag and reactivates both slots. Update keeps its sorting order tied to its y position, and
 * purchases from either slot are passed to the MerchantShipController. GetOtherWeaponOption names
 * an available slot other than a given weapon.
 */
using UnityEngine;

public class WeaponSwapperController : InteractableBase {
    [Header("Values")]
    [SerializeField] private MerchantShipController merchantShipController;
    [SerializeField] private WeaponShopItemController weaponOption1;
    [SerializeField] private WeaponShopItemController weaponOption2;
    [SerializeField] private int stockLeft;

    private UnityEngine.Rendering.SortingGroup sortingGroup;

    protected override void Awake() {
        base.Awake();
        sortingGroup = GetComponent<UnityEngine.Rendering.SortingGroup>();
    }
    protected override void Update() {
        // base.Update is not called here, so each frame only the sorting order is refreshed.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

    #region Matches
    public void Setup(Vector3 _pos) {
        trans.position = _pos;
        SetAvailable(true);
        // Clears playerInRange so a moved stall starts with nobody in range.
        playerInRange = false;

        weaponOption1.gameObject.SetActive(true);
        weaponOption2.gameObject.SetActive(true);

        for (int i = 0; i < GameManager.Instance.GetRealGamePlayersCount(); i++) {
        }
    }
    #endregion

    #region Base Override
    public override void PlayerInsideRangeAction(PlayerBase _playerBase) {
        base.PlayerInsideRangeAction(_playerBase);
    }
    public override void PlayerOutsideRangeAction(PlayerBase _playerBase) {
        base.PlayerOutsideRangeAction(_playerBase);
    }
    #endregion

    #region Getters/Setters
    public WeaponShopItemController GetWeaponOption(bool _left) {
        return (_left) ? weaponOption1 : weaponOption2;
    }
    public string GetOtherWeaponOption(WeaponType _weapon) {
        // Option 1 is returned only if it differs from the given weapon and is available; option 2
        // is returned whenever it is available, even if it matches. For example, with both
        // available and option 1 matching, option 2's name is returned.
        if (weaponOption1.GetWeaponType() != _weapon && weaponOption1.GetAvailable()) {
            return weaponOption1.GetWeaponType().ToString();
        }
        if (weaponOption2.GetAvailable()) {
            return weaponOption2.GetWeaponType().ToString();
        }
        // SoldOut is returned only when option 1 doesn't qualify and option 2 is unavailable.
        return "SoldOut";
    }
    public int GetStockLeft() {
        return stockLeft;
    }
    public void SetStockLeft(int _stockLeft) {
        stockLeft = _stockLeft;
    }
    #endregion

    public void CallBuyItem(WeaponType _weaponType, bool _leftOption, int _playerNumber) {
        merchantShipController.BoughtPassengerItem_Weapon(_weaponType, _leftOption, _playerNumber);
    }
}
