/*
 * Merchant ship with two table shopkeepers. It links the shopkeepers to itself on wake, tops up
 * the server's table trinket stock, and picks which shop event the ship brings. When a player
 * boards, both shopkeepers wave. Event choice and the stock top-up run on the server, while the
 * boarding wave runs as a client RPC.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using JetBrains.Annotations;
using Steamworks;

public class ShopShipController : MerchantShipController
{
    #region Awake
    protected override void AwakeSetup()
    {
        base.AwakeSetup();

        // Shopkeepers need this link before their CallBuyItem can reach the ship.
        shopkeepRight.SetMerchantShipController(this);
        shopkeepLeft.SetMerchantShipController(this);
    }
    #endregion

	#region Connection
	protected override void ResetValues(bool _on)
    {
        base.ResetValues(_on);

		//SERVER-SIDE START
		if (isServer)
        {
            //Reset List (Repopulate basically)
            if (trinketStock.Count <= 0)
            {
                // Only when the stock list is empty, this fills eight paired entries: a
                // RomanceNovel in trinketStock and 2 in tableItemsLeft at the same index.
                for (int i = 0; i < 8; i++)
                {
                    trinketStock.Add(TrinketType.RomanceNovel);
                    tableItemsLeft.Add(2);
                }
            }
        }
    }
    #endregion

    #region Shop Event Setup
    [Server]
    protected override ShopEventType GenerateShopEvent(ShopEventType _dontBeThisEvent)
    {
        // Drawn from the seeded WaveBiomeEvents stream; shopEventChanceModifier raises the upper
        // bound.
        int eventRoll = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 100 + shopEventChanceModifier, false);
        float extraMinionChance = 1f;
        if (PoolManager.Instance.GetMercenaryCount() > 1)
        {
            // Only the mercenary check uses this factor. Four mercenaries give 2.5, so a roll of
            // 12 counts as 30 and passes the mark of 25.
            extraMinionChance = PoolManager.Instance.GetMercenaryCount() * 0.625f;
        }

        if (OptionsManager.Instance.GetWeeklyActive())
        {
            // Weekly mode lowers the roll by 30, which can make it negative. A negative roll
            // passes none of the roll checks and can only reach Compass or None.
            eventRoll -= 30;
        }

        //Chances (..points)
        if (eventRoll > 75 && _dontBeThisEvent != ShopEventType.RaftShop) 
        {
            return ShopEventType.RaftShop;
        }
        else if (eventRoll > 50 && _dontBeThisEvent != ShopEventType.WeaponShop)
        {
            return ShopEventType.WeaponShop;
        }
        else if (!MainManager.Instance.GetDemoOrShowcase() && eventRoll > 40 && _dontBeThisEvent != ShopEventType.EggShop && PoolManager.Instance.GetEggAnimalCount() < 3)
        {
            return ShopEventType.EggShop;
        }
        else if (!MainManager.Instance.GetDemoOrShowcase() && eventRoll * extraMinionChance > 25 && _dontBeThisEvent != ShopEventType.Mercenary)
        {
            return ShopEventType.Mercenary;
        }
        else if (!MainManager.Instance.GetDemoOrShowcase()
            && GameManager.Instance.GetBiomeChoice(1).biomeDefault.Biome != GameManager.Instance.GetBiomeChoice(1).biomeAlternate.Biome
            && GameManager.Instance.GetBiomeChoice(1).biomeAlternate.GetUnlocked()
            && _dontBeThisEvent != ShopEventType.Compass)
        {
            return ShopEventType.Compass;
        }
        else
        {
            return ShopEventType.None;
        }
    }
    #endregion

    [Server]
    protected override void ShipEnterActions()
    {
        base.ShipEnterActions();
    }

	[Server]
	protected override void ShipLeaveActions()
    {
        base.ShipLeaveActions();
    }

    #region Player
    [ClientRpc]
    public override void RpcPlayerBoardingShipActions()
    {
        base.RpcPlayerBoardingShipActions();

        shopkeepLeft.CallWaveAnimation();
        shopkeepRight.CallWaveAnimation();
    }
    #endregion

    protected override void CallDialogue()
    {
        if (MainManager.Instance.GetDemoOrShowcase())
        {
			// The index is chosen here from the size of the demo or the normal intro list and
			// passed to RpcShopDialogue.
			RpcShopDialogue(Random.Range(0, shipDemoIntroDialogues.Count));
		}
        else
        {
			RpcShopDialogue(Random.Range(0, shipIntroDialogues.Count));
		}
    }
}
