/*
 * Specialises the merchant ship. On awake it wires both shopkeepers to this controller. On the
 * server it fills an empty stock with fixed items and rolls which shop event appears. The enter
 * and leave hooks only add a server-activity guard before running the base behaviour.
 */
using Mirror;
using UnityEngine;

public class GearShipController : MerchantShipController
{
    protected override void AwakeSetup()
    {
        base.AwakeSetup();

        shopkeepRight.SetMerchantShipController(this);
        shopkeepLeft.SetMerchantShipController(this);
    }

    protected override void ResetValues(bool _on)
    {
        base.ResetValues(_on);

        if (isServer)
        {
            // Stock is filled only when the raft list is empty; each of SHOP_ITEM_COUNT slots adds
            // one entry to all four lists, so the lists grow in step.
            if (raftStock.Count <= 0)
            {
                for (int i = 0; i < SHOP_ITEM_COUNT; i++)
                {
                    trinketStock.Add(TrinketType.RomanceNovel);

                    raftStock.Add(RaftType.Net);

                    weaponStock.Add(WeaponType.Shotgun);

                    tableItemsLeft.Add(2);
                }
            }
        }
    }

    [Server]
    protected override ShopEventType GenerateShopEvent(ShopEventType _dontBeThisEvent = ShopEventType.None)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'ShopEventType GearShipController::GenerateShopEvent(ShopEventType)' called when server was not active");
            return default;
        }

        ShopEventType shopEventType = ShopEventType.None;

        // The roll's upper bound is 100 plus shopEventChanceModifier, so a positive modifier
        // widens the range and favours the higher-threshold events.
        int rng = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 100 + shopEventChanceModifier);

        //Mercenary Count Checker
        float mercenaryCountModifier = 1f;

        if (PoolManager.Instance.GetMercenaryCount() > 1)
        {
            // With two or more mercenaries only the Mercenary check is scaled: two give 1.25 and
            // three give 1.875, so a roll of 20 with three becomes 37.5 and passes the threshold
            // of 25.
            mercenaryCountModifier = PoolManager.Instance.GetMercenaryCount() * 0.625f;
        }

        // Thresholds are checked from the top down, and a skipped event falls through to the next
        // lower check; for example, a roll of 80 that excludes BirdShopkeep yields FishShopkeep.
        if (rng > 75 && _dontBeThisEvent != ShopEventType.BirdShopkeep)
        {
            return ShopEventType.BirdShopkeep;
        }
        else if (rng > 50 && _dontBeThisEvent != ShopEventType.FishShopkeep)
        {
            return ShopEventType.FishShopkeep;
        }
        else if (rng > 40 && _dontBeThisEvent != ShopEventType.EggShop && PoolManager.Instance.GetEggAnimalCount() < 3)
        {
            return ShopEventType.EggShop;
        }
        else if (rng * mercenaryCountModifier > 25f && _dontBeThisEvent != ShopEventType.Mercenary)
        {
            return ShopEventType.Mercenary;
        }
        else
        {
            // Compass needs the second biome choice to have an unlocked alternate whose biome
            // differs from its default.
            if (GameManager.Instance.GetBiomeChoice(1).biomeDefault.Biome != GameManager.Instance.GetBiomeChoice(1).biomeAlternate.Biome && GameManager.Instance.GetBiomeChoice(1).biomeAlternate.GetUnlocked() && _dontBeThisEvent != ShopEventType.Compass)
            {
                return ShopEventType.Compass;
            }
        }

        // Reaching this point means no event matched, so None is returned.
        return shopEventType;
    }

    [Server]
    protected override void ShipEnterActions()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void GearShipController::ShipEnterActions()' called when server was not active");
            return;
        }

        base.ShipEnterActions();
    }

    [Server]
    protected override void ShipLeaveActions()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void GearShipController::ShipLeaveActions()' called when server was not active");
            return;
        }

        base.ShipLeaveActions();
    }

    private void MirrorProcessed()
    {
    }
}
