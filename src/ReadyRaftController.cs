/*
 * Raft that readies owned players who step onto it and unreadies them when they leave. During
 * online single-player, each frame it sets an owned in-range player's ready state to the opposite
 * of the pause state. It shows the daily and weekly raft sprites according to the options, and
 * hands out per-player quick-ready positions.
 */
using UnityEngine;

public class ReadyRaftController : InteractableBase
{
    [SerializeField] Transform[] quickReadyTransArray = new Transform[4];

    [Header("Ready Raft Sprites")]
    [SerializeField] SpriteRenderer srDailyRaft = null;
    [SerializeField] SpriteRenderer srWeeklyRaft = null;

    protected override void Update()
    {
        base.Update();

        CheckToUnready();

        // Logic.
        SpriteLogic();
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerInsideRangeAction(_playerBase);

        // If the player is the owner.
        if (_playerBase != null && _playerBase.GetIsOwned())
        {
            // Ready is keyed by the player's local index, not the player index.
            Singleton<MainManager>.Instance.CallReadyUp(true, _playerBase.GetLocalIndex());
        }
    }

    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        if (_playerBase != null && _playerBase.GetIsOwned())
        {
            Singleton<MainManager>.Instance.CallReadyUp(false, _playerBase.GetLocalIndex());
        }

        base.PlayerOutsideRangeAction(_playerBase);
    }

    void CheckToUnready()
    {
        if (playerInRange && playerRef != null && playerRef.GetIsOwned())
        {
            // If online and single player IN THE RAFT and pauses the game, then unready up automatically.
            if (SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer())
            {
                if (Singleton<PauseManager>.Instance.Paused)
                {
                    // These ready calls repeat every frame while the player stays in range, not
                    // only when the pause state changes.
                    Singleton<MainManager>.Instance.CallReadyUp(false, playerRef.GetLocalIndex());
                } else if (!Singleton<PauseManager>.Instance.Paused)
                {
                    Singleton<MainManager>.Instance.CallReadyUp(true, playerRef.GetLocalIndex());
                }
            }
        }
    }

    /// <summary>
    /// With more than one player, the index is clamped into the array: with four slots, 5 gives
    /// slot 3 and -1 gives slot 0. With a single player, the raft's own transform is returned.
    /// </summary>
    public Transform GetQuickReadyPosition(int _playerIndex)
    {
        // As long as there are two or more players.
        if (Singleton<MainManager>.Instance.GetPlayerCount() > 1)
        {
            // Clamp the index.
            int index = Mathf.Clamp(_playerIndex, 0, quickReadyTransArray.Length - 1);

            return quickReadyTransArray[index];
        }

        return trans;
    }

    void SpriteLogic()
    {
        srDailyRaft.enabled = Singleton<OptionsManager>.Instance.GetDailyActive();
        srWeeklyRaft.enabled = Singleton<OptionsManager>.Instance.GetWeeklyActive();
    }
}
