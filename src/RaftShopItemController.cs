/*
 * Shows one of the raft swapper's two rafts for sale and hands its purchase to that swapper.
 * SetRaft loads the raft's sprite and price from content and makes the slot available.
 * SetupNothing empties the slot, and ShowSoldOutSign swaps the raft sprite for the sold sign at a
 * higher position. A bought raft goes through OnlineBuyItem to the swapper, together with which
 * side this slot is on.
 */
using UnityEngine;
using Mirror;

public class RaftShopItemController : ShopItemController
{
    [Header("References")]
    [SerializeField] private RaftSwapperController raftSwapperRef;
    [SerializeField] private SpriteRenderer raftSprite;

    [Header("Positions")]
    [SerializeField] private Vector2 shopRaftPosition = new Vector2(0f, 1.3f);
    [SerializeField] private Vector2 shopSignPosition = new Vector2(0f, 1.7f);

    /// <summary>
    /// Tells the swapper which of its two slots this is; it is sent with each online purchase.
    /// </summary>
    [SerializeField] private bool leftOption;
    private RaftContentObject raftContent;
    private Transform raftSpriteTrans;


    private void Start()
    {
        // SetRaft and ShowSoldOutSign move this cached transform, so they rely on Start having run
        // first.
        raftSpriteTrans = raftSprite.transform;
    }

	protected override void Update()
    {
        base.Update();
    }

	public override void Activate()
    {
    }

    /// <summary>
    /// Raft slots never get the SteamyDeal reduction in GetTrueMoneyWorth.
    /// </summary>
    protected override bool GetCanBeDiscounted()
    {
        //Swapper Thief
        return false;
    }

	public void SetRaft(RaftType _raftType)
    {
        SetShopEventType(ShopEventType.RaftShop);
        raftType = _raftType;
        raftContent = ContentManager.Instance.GetRaftOfType(raftType);
        raftSprite.sprite = raftContent.GetFullSprite();
        // Moves the sprite back from the sold-sign position that ShowSoldOutSign uses.
        raftSpriteTrans.localPosition = shopRaftPosition;
        // ShopCost is used as the price as it is, with no CalculateShopCost scaling applied here.
        moneyWorth = raftContent.ShopCost;
        SetAvailable(true);
    }

    public override void LocalBuyItem(int _localIndex)
    {
        base.LocalBuyItem(_localIndex);
    }

    public override void OnlineBuyItem(int _playerNumber)
    {
        //Send Call
        raftSwapperRef.CallBuyItem(raftType, leftOption, _playerNumber);
    }

    public override void SetupNothing(bool _spawnPoof = false)
    {
        if (_spawnPoof)
        {
            PoolManager.Instance.SpawnDeathPoofEffect(questionMarkSprite.transform.position, 3, false, 1, ExtraDestroyEffectType.None);
        }

        raftSprite.sprite = null;
        SetAvailable(false);
    }

    protected override void ShowSoldOutSign()
    {
        raftSprite.sprite = sprSoldSign;
        raftSpriteTrans.localPosition = shopSignPosition;
    }
}
