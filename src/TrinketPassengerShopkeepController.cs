/*
 * Passenger shopkeeper on a merchant ship that holds two trinket slots. Setup places it and turns
 * both slots back on, and GetOtherTrinketOption names the remaining choice. CallBuyItem passes a
 * purchase to the merchant ship, along with whether this is the fish shopkeeper. Its stock counter
 * is only stored here for other code to read and write.
 */
using UnityEngine;

public class TrinketPassengerShopkeepController : InteractableBase
{
    [Header("References")]
    [SerializeField] private MerchantShipController merchantShipController;
    [SerializeField] private TrinketShopItemController trinketOption1;
    [SerializeField] private TrinketShopItemController trinketOption2;

    [Header("Values")]
    [SerializeField] private bool fishShopkeep;
    [SerializeField] private int stockLeft;

    public void Setup(Vector3 _pos)
    {
        trans.position = _pos;
        SetAvailable(true);
        // Clears playerInRange so the new placement starts with no player counted as in range.
        playerInRange = false;
        trinketOption1.gameObject.SetActive(true);
        trinketOption2.gameObject.SetActive(true);

        for (int i = 0; i < GameManager.Instance.GetRealGamePlayersCount(); i++)
        {
            
        }
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerInsideRangeAction(_playerBase);
    }

    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerOutsideRangeAction(_playerBase);
    }

    /// <summary>
    /// true selects trinketOption1 and false selects trinketOption2.
    /// </summary>
    public TrinketShopItemController GetTrinketOption(bool _left)
    {
        if (_left)
            return trinketOption1;
        else
            return trinketOption2;
    }

    public string GetOtherTrinketOption(TrinketType _trinket)
    {
        // Returns trinketOption1's name if it is available and differs from _trinket. Otherwise it
        // returns trinketOption2's name whenever that slot is available, and "SoldOut" when
        // neither applies.
        if (trinketOption1.GetTrinketType() != _trinket && trinketOption1.GetAvailable())
            return trinketOption1.GetTrinketType().ToString();
        else if (trinketOption2.GetAvailable())
            return trinketOption2.GetTrinketType().ToString();
        else
            return "SoldOut";
    }

    public int GetStockLeft()
    {
        return stockLeft;
    }

    public bool GetFishShopkeep()
    {
        return fishShopkeep;
    }

    public void SetStockLeft(int _stockLeft)
    {
        stockLeft = _stockLeft;
    }

    public void CallBuyItem(TrinketType _trinketType, bool _leftOption, int _playerNumber)
    {
        // This keeper's fish flag travels with the trinket type, the slot side and the buyer's
        // number.
        merchantShipController.BoughtPassengerItem_Trinket(_trinketType, fishShopkeep, _leftOption, _playerNumber);
    }
}
