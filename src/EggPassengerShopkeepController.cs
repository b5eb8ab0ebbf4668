/*
 * Places an egg-selling passenger on the merchant ship with two egg slots, a left one and a right
 * one, and passes purchases from those slots to the merchant ship controller. Setup moves it,
 * marks it available, clears the in-range flag and shows both slots again. Each frame its sorting
 * group order follows its y position.
 */
using UnityEngine;
using UnityEngine.UI;

public class EggPassengerShopkeepController : InteractableBase
{
    [Header("Values")]
    [SerializeField] private MerchantShipController merchantShipController = default;
    [SerializeField] private EggShopItemController eggOption1 = default;
    [SerializeField] private EggShopItemController eggOption2 = default;
    [SerializeField] private int stockLeft;///How many stocks of this passenger are left

    private UnityEngine.Rendering.SortingGroup sortingGroup;

    protected override void Awake()
    {
        base.Awake();

        sortingGroup = GetComponent<UnityEngine.Rendering.SortingGroup>();
    }
    protected override void Update()
    {
        // Sorting order is recomputed every frame from the current y position, so it keeps up with
        // any movement.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }
    public void Setup(Vector3 _pos)
    {
        trans.position = _pos;

        SetAvailable(true);
        
        // Clears any in-range state left over from an earlier placement.
        playerInRange = false;

        eggOption1.gameObject.SetActive(true);
        eggOption2.gameObject.SetActive(true);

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
    public EggShopItemController GetEggOption(bool _left)
    {
        // A true value maps to eggOption1 and false to eggOption2, matching each slot's own
        // leftOption flag.
        if (_left)
            return eggOption1;
        else
            return eggOption2;
    }
    public string GetOtherEggOption(EggAnimalType _egg)
    {
        // Slot 1 is returned only when it holds a different egg type and is still available.
        // Otherwise slot 2 is returned whenever it is available. "SoldOut" is returned only when
        // neither branch applies.
        if (eggOption1.GetEggType() != _egg && eggOption1.GetAvailable())
            return eggOption1.GetEggType().ToString();
        else if (eggOption2.GetAvailable())
            return eggOption2.GetEggType().ToString();

        return "SoldOut";
    }
    public int GetStockLeft()
    {
        return stockLeft;
    }
    public void SetStockLeft(int _stockLeft)
    {
        stockLeft = _stockLeft;
    }
    public void CallBuyItem(EggAnimalType _eggType, bool _leftOption, int _playerNumber)
    {
        // The egg slots call this for online purchases, passing the egg type, which side was
        // bought and the buyer's player number.
        merchantShipController.BoughtPassengerItem_Egg(_eggType, _leftOption, _playerNumber);
    }
}
