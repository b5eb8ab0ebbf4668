/*
 * Holds two raft shop slots on a merchant ship, places them and turns them back on in Setup, and
 * passes a raft purchase from a slot on to the merchant ship controller. It also keeps a stock
 * counter, which it only stores for other code to read and write. Its draw order is updated from
 * its height every frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Mirror;
using DG.Tweening;

public class RaftSwapperController : InteractableBase
{
    [Header("Values")]
    [SerializeField] private MerchantShipController merchantShipController;
    [SerializeField] private RaftShopItemController raftOption1;
    [SerializeField] private RaftShopItemController raftOption2;
    [SerializeField] private int stockLeft;
    private SortingGroup sortingGroup;


	protected override void Awake()
    {
        base.Awake();
        sortingGroup = GetComponent<SortingGroup>();
    }

	protected override void Update()
    {
        // Passes the current y position to CoolFunctions.SortingOrderUpdate every frame, so the
        // draw order follows movement.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

	public void Setup(Vector3 _pos)
    {
        trans.position = _pos;
        SetAvailable(true);
        // Clears playerInRange so the new placement starts with no player counted as in range.
        playerInRange = false;
        raftOption1.gameObject.SetActive(true);
        raftOption2.gameObject.SetActive(true);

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
    /// true selects raftOption1 and false selects raftOption2.
    /// </summary>
    public RaftShopItemController GetRaftOption(bool _left)
    {
        if (_left)
            return raftOption1;
        else
            return raftOption2;
    }

	/// <summary>
	/// Checks raftOption1 first, which counts only if it is available and its type differs from
	/// _raft. Otherwise it returns raftOption2's name whenever that slot is available, and
	/// "SoldOut" when neither applies. Example: raftOption1 is sold and raftOption2 is available,
	/// so raftOption2's name is returned.
	/// </summary>
	public string GetOtherRaftOption(RaftType _raft)
    {
        if (raftOption1.GetRaftType() != _raft && raftOption1.GetAvailable())
            return raftOption1.GetRaftType().ToString();
        else if (raftOption2.GetAvailable())
            return raftOption2.GetRaftType().ToString();
        else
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

    public void CallBuyItem(RaftType _raftType, bool _leftOption, int _playerNumber)
    {
        // RaftShopItemController.OnlineBuyItem ends here; the merchant ship receives the raft
        // type, the slot side and the buyer's number.
        merchantShipController.BoughtPassengerItem_Raft(_raftType, _leftOption, _playerNumber);
    }
}
