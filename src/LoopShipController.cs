/*
 * Runs the loop event ship. When the event starts on the server, it spawns a chest at each chest
 * spot; spawned chests are stored by index through SetChest. When the ship leaves, any chest still
 * available is air-dropped. At ship setup, each client gives its owned, normally living players
 * half their max rafts and one heart of healing. Departure is checked each frame in LeaveLogic
 * once a player has boarded.
 */
using Mirror;
using UnityEngine;

public class LoopShipController : EventShipController
{
    [Header("Loop References")]
    [SerializeField]
    private NPCContentObject loopNPCContent;

    [SerializeField]
    private Transform[] chestSpots = new Transform[3];

    [SerializeField]
    private ChestTrinketController[] chests = new ChestTrinketController[3];

    private const float CHEST_SPOT_SPAWN_OFFSET_Y = 0.25f;

    protected override void Update()
    {
        base.Update();
    }

    private void SetupChests()
    {
        if (isServer)
        {
            for (int i = 0; i < chestSpots.Length; i++)
            {
                // The first spot always gets an Epic chest; the others roll a rarity from the
                // chest rarity chances.
                RarityType rarity = RarityType.Epic;

                if (i != 0)
                    rarity = Singleton<ContentManager>.Instance.RarityChance(RandomSeedOffsetType.ChestType);

                // Chests spawn slightly above each spot, raised on y by CHEST_SPOT_SPAWN_OFFSET_Y,
                // at z zero.
                var pos = new Vector3(chestSpots[i].position.x, chestSpots[i].position.y + CHEST_SPOT_SPAWN_OFFSET_Y, 0f);
                PoolManager.Instance.RpcSpawnLoopChest(pos, rarity, i);
                PoolManager.Instance.SpawnDeathPoofEffect(pos, 3f, false);
            }
        }
    }

    public void SetChest(ChestTrinketController _chest, int _index)
    {
        // There is no bounds check, so _index must fall within the chests array, which has three
        // slots unless changed in the inspector.
        chests[_index] = _chest;
    }

    private void DropOffChests()
    {
        for (int i = 0; i < chests.Length; i++)
        {
            // Empty slots and chests that are no longer available are skipped.
            if (chests[i] != null)
            {
                if (chests[i].GetAvailable())
                {
                    chests[i].RpcAirDrop(SpawnDropStyle.AvailableRaft, Vector2.zero);
                }
            }
        }
    }

    //Server
    protected override void LeaveLogic()
    {
        if (active)
        {
            // Boarding is reported when a player is found on the event ship while the flag is
            // still false.
            if (!playerHasBoardedShip && GameManager.Instance.GetGamePlayersOnEventShip() > 0)
            {
                CmdPlayerHasBoardedShip();
            }

            if (playerHasBoardedShip)
            {
                // leaveTime only accumulates once a player has boarded.
                leaveTime += Time.deltaTime;
            }

            // Leaving needs both the base leave condition and a fully lifted anchor.
            if (GetIfCanTryToLeave() && GetAnchorFullyLifted())
            {
                ShipSceneLeave();
            }
        }
    }

    //Server
    protected override void ResetValues(bool _on)
    {
        base.ResetValues(_on);
    }

    [Server]
    protected override void ShipEventStart()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void LoopShipController::ShipEventStart()' called when server was not active");
            return;
        }

        base.ShipEventStart();

        // Chests are spawned only after the base start has run.
        SetupChests();
    }

    [Server]
    protected override void ShipLeaveActions()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void LoopShipController::ShipLeaveActions()' called when server was not active");
            return;
        }

        base.ShipLeaveActions();

        // The base leave actions run before unclaimed chests are dropped.
        DropOffChests();
    }

    public override NPCContentObject GetLeftDialogueNPC()
    {
        return loopNPCContent;
    }

    [ClientRpc]
    protected override void RpcSetupShipStart(ShopTableType _shopTableType, ShopEventType _shopEventType1, ShopEventType _shopEventType2)
    {
        base.RpcSetupShipStart(_shopTableType, _shopEventType1, _shopEventType2);

        for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
        {
            GamePlayer player = GameManager.Instance.TryGetGamePlayer(i);

            if (player != null)
            {
                // Each client rewards only the players it owns that are in the Normal living
                // state; integer division halves the max rafts, so a max of 5 gives 2.
                if (player.GetLivingState() == LivingState.Normal && player.GetIsOwned())
                {
                    player.ObtainRafts(player.GetMaxRaftCount() / 2);
                    player.Heal(1f, PlayerHealType.Heart);
                }
            }
        }
    }

    protected override void CallDialogue()
    {
        // The int overload of Random.Range excludes its upper bound, so three dialogues give an
        // index from 0 to 2.
        RpcShopDialogue(Random.Range(0, shipIntroDialogues.Count));
    }

    private void MirrorProcessed()
    {
    }
}
