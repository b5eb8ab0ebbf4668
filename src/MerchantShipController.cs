/*
 * Runs a networked merchant ship's shop: on arrival the server picks a table layout and up to two
 * passenger events, fills the stocks, and pushes each item's contents to clients. Most flows go
 * server method, then Command relay, then ClientRpc that updates the item visuals. Trinket, raft,
 * weapon and egg stocks are shared lists: each setup appends newly generated entries and advances
 * a start index past the ones put on display, and SetupAllShopItems then trims those displayed
 * entries from the front. A purchase decrements a count and starts a 0.75 second coroutine, which
 * either restocks from the front of the matching list or marks the slot sold out.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Mirror;
using Torrolin.Works;

/// <summary>
/// Extends EventShipController with table items run by two shopkeepers, optional passenger traders
/// and a mercenary. Shop state lives in the fields below, and on the server those fields are
/// rebuilt every time the ship starts a visit.
/// </summary>
public class MerchantShipController : EventShipController
{
  protected const int SHOP_ITEM_COUNT = 8;
  /// <summary>
  /// Upper bound on random draws per stock entry when avoiding duplicates. After 45 draws the last
  /// one is kept even if it is already in the stock.
  /// </summary>
  protected const int SHOP_ITEM_DUPLICATE_CHECKER_MAX = 45;

  /// <summary>
  /// Added to shopEventChanceModifier for each shop visit that gets no passenger event. The
  /// modifier goes back to 0 once a visit gets at least one event.
  /// </summary>
  protected const int SHOP_EVENT_CHANCE_MODIFIER = 15;

  [Header("Shop Values")]
  [SyncVar, SerializeField] protected ShopTableType shopTableType;
  /// <summary>
  /// Both event slots are synced so clients know which passengers to enable. The second slot is
  /// generated with the first one passed in as the value it must not repeat.
  /// </summary>
  [SyncVar, SerializeField] protected ShopEventType shopEventType1;
  [SyncVar, SerializeField] protected ShopEventType shopEventType2;
  [SerializeField] protected GameObject lockerObject;
  [SerializeField] protected Transform passengerSpot1;
  [SerializeField] protected Transform passengerSpot2;

  [Header("NPCs")]
  [SerializeField] protected ShipShopkeepController shopkeepLeft;
  [SerializeField] protected ShipShopkeepController shopkeepRight;
  [SerializeField] protected CompassBirdController compassBird;
  [SerializeField] protected RaftSwapperController raftSwapper;
  [SerializeField] protected WeaponSwapperController weaponSwapper;
  [SerializeField] protected EggPassengerShopkeepController eggPassenger;
  [SerializeField] protected TrinketPassengerShopkeepController trinketPassengerFish;
  [SerializeField] protected TrinketPassengerShopkeepController trinketPassengerBird;
  [SerializeField] protected MercenaryController mercenary;

  [Header("Egg")]
  [SerializeField] protected EggAnimalType eggAnimalType;

  /// <summary>
  /// Trinkets not yet shown, shared by the table bottles and both trinket passengers. Restocks
  /// always take entry 0, so the order of the list is the order items come back.
  /// </summary>
  [SerializeField] protected List<TrinketType> trinketStock = new List<TrinketType>();
  /// <summary>
  /// Remaining count per table slot, indexed like shopItems. It must have at least as many entries
  /// as shopItems, because setup and purchases write to it by slot index.
  /// </summary>
  [SerializeField] protected List<int> tableItemsLeft = new List<int>();
  [SerializeField] protected List<RaftType> raftStock = new List<RaftType>();
  [SerializeField] protected List<WeaponType> weaponStock = new List<WeaponType>();
  [SerializeField] protected List<EggAnimalType> eggStock = new List<EggAnimalType>();
  /// <summary>
  /// Eggs bought during the current visit. It is cleared only on the server when the shop is set up
  /// again.
  /// </summary>
  [SerializeField] protected List<EggAnimalType> eggBoughtStock = new List<EggAnimalType>();

  [Header("References")]
  [SerializeField] protected List<TableShopItemController> shopItems = new List<TableShopItemController>();
  
  /// <summary>
  /// Grows by SHOP_EVENT_CHANCE_MODIFIER on each visit with no event and keeps its value from one
  /// visit to the next. For example, three visits in a row with no event take it to 15, 30 and then
  /// 45.
  /// </summary>
  protected int shopEventChanceModifier = 0;
  /// <summary>
  /// Counts how many entries at the front of the matching stock list have been handed to display
  /// slots during the current setup. They are removed in one RemoveRange call at the end of
  /// SetupAllShopItems.
  /// </summary>
  protected int trinketStartIndex = 0;
  protected int raftStartIndex = 0;
  protected int weaponStartIndex = 0;
  protected int eggStartIndex = 0;

  protected override void Update()
  {
    // In debug mode, keeps the locker's active state in line with the debug manager's setting
    // every frame. It calls SetActive only when the two differ.
    base.Update();
    
    // debug shop locker
    if (Singleton<ConfigManager>.Instance.GetDebug() && lockerObject.activeSelf != Singleton<DebugPlusManager>.Instance.GetLockerInShop())
    {
      // Nothing here checks lockerObject for null, so debug mode needs it assigned in the
      // inspector.
      lockerObject.SetActive(Singleton<DebugPlusManager>.Instance.GetLockerInShop());
    }
  }

  protected override void AwakeSetup()
  {
    base.AwakeSetup();
  }

  protected override void ResetValues(bool _on)
  {
    base.ResetValues(_on);
  }

  [Server]
  protected override void SetupShipStart()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupShipStart()' called when server was not active"); return; }

    // The events have to be generated before the RPC is sent, because the RPC carries the newly
    // synced table type and both event types to every client.
    SetupShopEvents();
    RpcSetupShipStart(shopTableType, shopEventType1, shopEventType2);
  }

  [Server]
  protected void SetupShopEvents()
  {
    // Runs on the server each time a visit starts.
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupShopEvents()' called when server was not active"); return; }

    // destroy the shop merc if he exists
    if (mercenary != null)
    {
      // A mercenary left over from an earlier visit is removed before new events are rolled, so at
      // most one exists at a time.
      mercenary.CmdDestroyMerc();
      mercenary = null;
    }
    
    shopTableType = GenerateShopTableType();
    // Passing None here places no limit on the first event. The second roll then excludes whatever
    // the first slot received.
    shopEventType1 = GenerateShopEvent(ShopEventType.None);
    shopEventType2 = GenerateShopEvent(shopEventType1);

    // if we do not get a table event, modifier to next shop
    if (shopEventType1 == ShopEventType.None && shopEventType2 == ShopEventType.None)
    {
      shopEventChanceModifier += SHOP_EVENT_CHANCE_MODIFIER;
    }
    // otherwise, reset modifier to next shop
    else
    {
      shopEventChanceModifier = 0;
    }

    // Only the Mercenary event has a server-side spawn. The other passengers are enabled through
    // the client RPC.
    PassengerSpotSetup(shopEventType1, GetPassengerSpot1().position);
    PassengerSpotSetup(shopEventType2, GetPassengerSpot2().position);
  }

  [Server]
  protected ShopTableType GenerateShopTableType()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'ShopTableType MerchantShipController::GenerateShopTableType()' called when server was not active"); return default(ShopTableType); }

    // Rolls from the WaveBiomeEvents seed stream. A roll of 95 gives AllRandom, 85 gives NoRandom,
    // and 50 gives Default.
    int chance = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 100);

    if (chance > 90)
    {
      return ShopTableType.AllRandom;
    }
    
    if (chance > 80)
    {
      return ShopTableType.NoRandom;
    }

    return ShopTableType.Default;
  }

  [Server]
  protected virtual ShopEventType GenerateShopEvent(ShopEventType _dontBeThisEvent)
  {
    // This base version never chooses an event. Subclasses override it to choose one, using
    // _dontBeThisEvent so the second slot does not repeat the first.
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'ShopEventType MerchantShipController::GenerateShopEvent(ShopEventType)' called when server was not active"); return default(ShopEventType); }

    return ShopEventType.None;
  }

  [ClientRpc]
  protected override void RpcSetupShipStart(ShopTableType _shopTableType, ShopEventType _shopEventType1, ShopEventType _shopEventType2)
  {
    // Runs on every client, and on the host as well. Shopkeepers and passengers are set up here so
    // each client shows the same layout.
    base.RpcSetupShipStart(_shopTableType, _shopEventType1, _shopEventType2);

    shopkeepRight.Setup();
    shopkeepLeft.Setup();

    // Every passenger is hidden first. After that only the ones named by the two event types are
    // turned back on, so nothing stays visible from an earlier visit.
    DisablePassengers();
    EnablePassenger(_shopEventType1, GetPassengerSpot1().position);
    EnablePassenger(_shopEventType2, GetPassengerSpot2().position);
    
    // The passenger setup further down checks activeSelf, so passengers have to be enabled before
    // shop items are set up.
    SetupAllShopItems(shopTableType);
  }

  protected void EnablePassenger(ShopEventType _shopEventType, Vector3 _spawnPos)
  {
    // Any event type without a case here, None included, leaves both spots empty.
    switch (_shopEventType)
    {
      default: return;

      // enable raft swapper, reload their stock
      case ShopEventType.RaftShop:
        raftSwapper.gameObject.SetActive(true);
        raftSwapper.Setup(_spawnPos);
        break;

      // enable weapon swapper, reload their stock
      case ShopEventType.WeaponShop:
        weaponSwapper.gameObject.SetActive(true);
        weaponSwapper.Setup(_spawnPos);
        break;

      // enable egg passenger, reload their stock
      case ShopEventType.EggShop:
        eggPassenger.gameObject.SetActive(true);
        eggPassenger.Setup(_spawnPos);
        break;

      // enable compass, spawn compass spot next to merchant
      case ShopEventType.Compass:
        compassBird.gameObject.SetActive(true);
        compassBird.Setup(_spawnPos);
        break;

      // enable fish shopkeep, reload their stock
      case ShopEventType.FishShopkeep:
        // The fish passenger is the object behind GetTrinketPassengerShopkeep(true), and the bird
        // passenger is the one behind false.
        GetTrinketPassengerShopkeep(true).gameObject.SetActive(true);
        GetTrinketPassengerShopkeep(true).Setup(_spawnPos);
        break;

      // enable bird shopkeep, reload their stock
      case ShopEventType.BirdShopkeep:
        GetTrinketPassengerShopkeep(false).gameObject.SetActive(true);
        GetTrinketPassengerShopkeep(false).Setup(_spawnPos);
        break;

      // merc
      case ShopEventType.Mercenary:
        // its already setup
        break;
    }
  }

  protected void DisablePassengers()
  {
    // Each passenger is null-checked, so a ship that lacks some of these NPCs can still call this.
    if (compassBird != null) { compassBird.gameObject.SetActive(false); }
    if (raftSwapper != null) { raftSwapper.gameObject.SetActive(false); }
    if (weaponSwapper != null) { weaponSwapper.gameObject.SetActive(false); }
    if (eggPassenger != null) { eggPassenger.gameObject.SetActive(false); }
    if (trinketPassengerBird != null) { trinketPassengerBird.gameObject.SetActive(false); }
    if (trinketPassengerFish != null) { trinketPassengerFish.gameObject.SetActive(false); }
  }

  protected virtual void SetupAllShopItems(ShopTableType _shopTableType)
  {
    // The player count scales how many of each item are stocked. Most counts are three times the
    // player count plus a random offset between minus and plus that count.
    int playerCount = GameManager.Instance.GetRealGamePlayersCount();

    // Only the server resets indices and clears stocks. On clients the start indices keep their
    // values, and the RemoveRange calls at the end remove nothing while those values are 0.
    if (isServer)
    {
      trinketStartIndex = 0;
      raftStartIndex = 0;
      weaponStartIndex = 0;
      eggStartIndex = 0;
      
      // clear our shop stocks
      trinketStock.Clear();
      raftStock.Clear();
      weaponStock.Clear();
      eggStock.Clear();

      // empty the networked eggs bought list for next shop (DON"T RESET THIS IN CLIENT OR CRASH)
      eggBoughtStock.Clear();
    }

    int i = 0;

    // setup all table shop items
    foreach (TableShopItemController shopItem in shopItems)
    {
      // Slots 0 to 3 belong to the left shopkeeper and every later slot to the right one. Both the
      // slot and its index are passed to the item.
      ShipShopkeepController shopkeep = (i < 4) ? shopkeepLeft : shopkeepRight;
      
      shopItem.SetShopkeep(shopkeep, i);
      
      if (isServer)
      {
        SetupTableItem(_shopTableType, shopItem, playerCount, i, shopkeep.GetShopkeeperType());
      }
      
      i++;
    }

    // setup all passenger shop items
    if (isServer)
    {
      // The passengers run after every table slot, so their stock entries go after the table's in
      // each list, and their start indices continue from where the table slots stopped.
      SetupPassengerItem_Raft(playerCount);
      SetupPassengerItem_Weapon(playerCount);
      SetupPassengerItem_Egg(playerCount);
      SetupPassengerItem_Trinket(true, playerCount);
      SetupPassengerItem_Trinket(false, playerCount);
    }

    // remove left over difference items
    trinketStock.RemoveRange(0, trinketStartIndex);
    raftStock.RemoveRange(0, raftStartIndex);
    weaponStock.RemoveRange(0, weaponStartIndex);
    eggStock.RemoveRange(0, eggStartIndex);
  }

  #region Setup Table

  [Server]
  protected virtual void SetupTableItem(ShopTableType _shopTableType, TableShopItemController _shopItem, int _playerCount, int _index, ShopkeeperType _shopKeeperType)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupTableItem(ShopTableType,TableShopItemController,System.Int32,System.Int32,ShopkeeperType)' called when server was not active"); return; }

    // Bottles are checked with IsBottle before the item type is compared, so a bottle always goes
    // to the trinket path whatever type it reports.
    ShopItemType shopItemType = _shopItem.GetShopItemType();

    // setup bottles
    if (_shopItem.IsBottle())
    {
      SetupTableItem_Bottle(_shopTableType, _playerCount, _index);
    }

    // setup a random raft, random wood, or null raft
    else if (shopItemType == ShopItemType.Raft)
    {
      SetupTableItem_Raft(_shopTableType, _playerCount, _index);
    }

    // setup random weapons, random primary, or random secondary
    else if (shopItemType == ShopItemType.Weapon)
    {
      SetupTableItem_Weapon(_shopTableType, _playerCount, _index);
    }

    // no random basic values
    else
    {
      SetupTableItem_Basic(shopItemType, _playerCount, _index);
    }
  }

  [Server]
  protected void SetupTableItem_Basic(ShopItemType _shopItemType, int _playerCount, int _index)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupTableItem_Basic(ShopItemType,System.Int32,System.Int32)' called when server was not active"); return; }

    // its an egg
    if (_shopItemType == ShopItemType.Egg)
    {
      // An egg table slot always holds a single egg, so after one purchase the slot sells out.
      tableItemsLeft[_index] = 1;
    }
    // otherwise randomize count
    else
    {
      // For 2 players this is 6 plus a roll between -2 and 2.
      tableItemsLeft[_index] = (_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount);
    }

    // The command checks the index before any RPC is sent.
    CmdSetupTableItem_Basic(_shopItemType, _index);
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupTableItem_Basic(ShopItemType _shopItemType, int _index)
  {
    if (!IsValidShopItemIndex(_index)) { return; }

    if (_shopItemType == ShopItemType.Heart)
    {
      RpcSetupTableItem_Heart(_index);
    }
    else if (_shopItemType == ShopItemType.Wood)
    {
      // A wood slot gets a random amount between 1 and 8 from its own seed stream, and that amount
      // goes to clients as the item's amount.
      RpcSetupTableItem_Wood(_index, RandomSeedManager.GetRandomInt(RandomSeedOffsetType.RaftWoodShop, 1, 8));
    }
    else if (_shopItemType == ShopItemType.Egg)
    {
      // The rolled egg type is also saved in the eggAnimalType field. Each restock of an egg slot
      // rolls a new type and overwrites it.
      eggAnimalType = Singleton<ContentManager>.Instance.GetRandomEggAnimalType();
      RpcSetupTableItem_Egg(eggAnimalType, _index);
    }
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Heart(int _index)
  {
    shopItems[_index].SetupBasic();
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Wood(int _index, int _amount)
  {
    shopItems[_index].SetupBasic();
    shopItems[_index].SetAmount(_amount);
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Egg(EggAnimalType _eggType, int _index)
  {
    shopItems[_index].SetupEgg(_eggType);
  }

  [Server]
  protected void SetupTableItem_Bottle(ShopTableType _shopTableType, int _playerCount, int _index)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupTableItem_Bottle(ShopTableType,System.Int32,System.Int32)' called when server was not active"); return; }

    // randomize count of item
    tableItemsLeft[_index] = (_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount);

    for (int i = 0; i < tableItemsLeft[_index]; i++)
    {
      // random item and make sure we don't get double up of the same item
      RarityType rarity = GenerateShopItemRarity();
      TrinketType trinketType = TrinketType.BLANK;
      int duplicateCheckMax = SHOP_ITEM_DUPLICATE_CHECKER_MAX;
      while (true)
      {
        // grab our random trinket
        trinketType = TrinketManager.Instance.GetRandomTrinketByRarity(rarity, RandomSeedOffsetType.Shop);
        
        // apply dupelicate count check
        duplicateCheckMax--;

        // if we dont contain the trinket already or we reached the duplicate checker max, break
        if (!trinketStock.Contains(trinketType) || duplicateCheckMax <= 0)
        { break; }
      }
      
      trinketStock.Add(trinketType);
    }

    // The displayed trinket is the entry at the shared start index, which can belong to an earlier
    // slot's batch. The start index counts entries handed out, and the later RemoveRange depends
    // on that count.
    TrinketType stockItem = trinketStock[trinketStartIndex];
    trinketStartIndex++;

    CmdSetupTableItem_Bottle(_shopTableType, stockItem, _index);
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupTableItem_Bottle(ShopTableType _shopTableType, TrinketType _trinketType, int _index)
  {
    // An index outside shopItems is ignored here, so the RPC can never index past the list.
    if (!IsValidShopItemIndex(_index)) { return; }

    RpcSetupTableItem_Bottle(_shopTableType, _trinketType, _index);
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Bottle(ShopTableType _shopTableType, TrinketType _trinketType, int _index)
  {
    shopItems[_index].SetupBottle(_shopTableType, _trinketType);
  }

  [Server]
  protected void SetupTableItem_Raft(ShopTableType _shopTableType, int _playerCount, int _index)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupTableItem_Raft(ShopTableType,System.Int32,System.Int32)' called when server was not active"); return; }

    // randomize count of item
    tableItemsLeft[_index] = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 1, 3);

    // setup our raft stock for this item
    SetupRaftStock(tableItemsLeft[_index]);

    // take our raft stock and assign it to the item
    RaftType stockItem = raftStock[raftStartIndex];
    raftStartIndex++;

    CmdSetupTableItem_Raft(_shopTableType, stockItem, _index);
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupTableItem_Raft(ShopTableType _shopTableType, RaftType _raftType, int _index)
  {
    if (!IsValidShopItemIndex(_index)) { return; }

    RpcSetupTableItem_Raft(_raftType, _index);
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Raft(RaftType _raftType, int _index)
  {
    shopItems[_index].SetupRaft(_raftType);
  }

  protected void SetupRaftStock(int _shopItemCount)
  {
    // grab the next super raft's type unlocked
    RaftType nextRaftType = GameManager.Instance.GetSinglePlayerRaft();

    // reload our stock
    for (int i = 0; i < _shopItemCount; i++)
    {
      // grab random raft
      RaftType rType = RaftType.Null;
      int duplicateCheckMax = SHOP_ITEM_DUPLICATE_CHECKER_MAX;
      while (true)
      {
        rType = Singleton<ContentManager>.Instance.GetRandomSuperRaftType(true, true);

        // apply dupelicate count check
        duplicateCheckMax--;

        // if we dont contain the raft type already, we aren't equal to our raft type that they have, or we reached the duplicate checker max, break
        if ((!raftStock.Contains(rType) && rType != nextRaftType) || duplicateCheckMax <= 0)
        { break; }
      }
      raftStock.Add(rType);
    }
  }

  [Server]
  protected void SetupTableItem_Weapon(ShopTableType _shopTableType, int _playerCount, int _index)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupTableItem_Weapon(ShopTableType,System.Int32,System.Int32)' called when server was not active"); return; }

    // randomize count of item
    tableItemsLeft[_index] = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 1, 2);
    
    // setup our weapon stock for this item
    SetupWeaponStock(tableItemsLeft[_index]);

    // take our weapon stock and assign it to the item
    WeaponType stockItem = weaponStock[weaponStartIndex];
    weaponStartIndex++;

    CmdSetupTableItem_Weapon(_shopTableType, stockItem, _index);
  }

  [Command(requiresAuthority = false)]
  protected virtual void CmdSetupTableItem_Weapon(ShopTableType _shopTableType, WeaponType _weaponType, int _index)
  {
    if (!IsValidShopItemIndex(_index)) { return; }

    RpcSetupTableItem_Weapon(_weaponType, _index);
  }

  [ClientRpc]
  protected void RpcSetupTableItem_Weapon(WeaponType _weaponType, int _index)
  {
    shopItems[_index].SetupWeapon(_weaponType);
  }

  protected void SetupWeaponStock(int _shopItemCount)
  {
    // grab the next super weapon's type unlocked
    WeaponType nextWeaponType = GameManager.Instance.GetSinglePlayerWeapon();

    // reload our stock
    for (int i = 0; i < _shopItemCount; i++)
    {
      // grab random weapon
      WeaponType wType = WeaponType.Blank;
      int duplicateCheckMax = SHOP_ITEM_DUPLICATE_CHECKER_MAX;
      while (true)
      {
        wType = Singleton<ContentManager>.Instance.GetRandomWeapon(true);

        // apply dupelicate count check
        duplicateCheckMax--;

        // if we dont contain the weapon type already, we aren't equal to our weapon type that they have, or we reached the duplicate checker max, break
        if ((!weaponStock.Contains(wType) && wType != nextWeaponType) || duplicateCheckMax <= 0)
        { break; }
      }
      weaponStock.Add(wType);
    }
  }

  [Server]
  public virtual void BoughtTableItem(int _playerNumber, int _shopItemIndex, ShopkeeperType _shopKeepType, TrinketType _boughtTrinket)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::BoughtTableItem(System.Int32,System.Int32,ShopkeeperType,TrinketType)' called when server was not active"); return; }

    // remove from stock
    if (_boughtTrinket != TrinketType.BLANK)
    {
      // List.Remove takes out only the first matching entry. If the trinket is not in the stock,
      // because it was already removed on display, nothing changes.
      trinketStock.Remove(_boughtTrinket);
    }

    // disable the item
    tableItemsLeft[_shopItemIndex]--;

    RpcBoughtTableItem(_shopItemIndex, _shopKeepType);

    // The restock decision is delayed by 0.75 seconds, after the purchase RPC and the server-side
    // SetupNothing have run.
    StartCoroutine(DelayRestockTableItem(_shopItemIndex)); // AND DONT TOUCH THIS OR GAME IS GONNA CRASH

    // add the the bought stock
    if (shopItems[_shopItemIndex].GetShopItemType() == ShopItemType.Egg)
    {
      eggBoughtStock.Add(shopItems[_shopItemIndex].GetEggType());
      GameManager.Instance.RpcTextLogMessage(TextLogMessageType.ShopPurchaseEgg, _playerNumber, TrinketType.BLANK);
    }

    shopItems[_shopItemIndex].SetupNothing();
  }

  [ClientRpc]
  protected virtual void RpcBoughtTableItem(int _index, ShopkeeperType _shopKeepType)
  {
    // Clients clear the slot, play the buy sound, and play the animation on the shopkeeper that
    // matches the type through GetShopkeep.
    shopItems[_index].SetupNothing(true);
    Singleton<ContentManager>.Instance.PlayAudioBuyItem();
    GetShopkeep(_shopKeepType).CallBuyAnimation();
  }

  [Server]
  protected IEnumerator DelayRestockTableItem(int _shopItemIndex)
  {
    yield return CoolFunctions.GetWait(0.75f);

    // no more are left
    if (tableItemsLeft[_shopItemIndex] <= 0)
    {
      RpcSoldOutTableItem(_shopItemIndex);
    }
    // restock
    else
    {
      CmdRestockTableItem(_shopItemIndex);
    }
  }

  [Command(requiresAuthority = false)]
  public void CmdRestockTableItem(int _shopItemIndex)
  {
    if (!IsValidShopItemIndex(_shopItemIndex)) { return; }
    // Repeats the remaining-count check, so calling the command directly on a sold-out slot does
    // nothing.
    if (tableItemsLeft[_shopItemIndex] <= 0) { return; }

    ShopItemController shopItem = shopItems[_shopItemIndex];

    if (shopItem.IsBottle())
    {
      // GetNextAvailableTrinket returns entry 0 of the stock, or a fresh random trinket when the
      // stock is empty. If nothing matches, Remove then does nothing.
      TrinketType stockItem = GetNextAvailableTrinket(); // this one already exists in the trinket stock
      trinketStock.Remove(stockItem);
      CmdSetupTableItem_Bottle(shopTableType, stockItem, _shopItemIndex);
    }
    else if (shopItem.GetShopItemType() == ShopItemType.Raft)
    {
      RaftType stockItem = GetNextAvailableRaft(); // this one already exists in the raft stock
      raftStock.Remove(stockItem);
      CmdSetupTableItem_Raft(shopTableType, stockItem, _shopItemIndex);
    }
    else if (shopItem.GetShopItemType() == ShopItemType.Weapon)
    {
      WeaponType stockItem = GetNextAvailableWeapon(); // this one already exists in the weapon stock
      weaponStock.Remove(stockItem);
      CmdSetupTableItem_Weapon(shopTableType, stockItem, _shopItemIndex);
    }
    else
    {
      // Hearts, wood and eggs keep no stock list, so the basic setup is run again. Wood gets a new
      // random amount and an egg gets a new random type.
      CmdSetupTableItem_Basic(shopItem.GetShopItemType(), _shopItemIndex);
    }
  }

  [ClientRpc]
  protected void RpcSoldOutTableItem(int _index)
  {
    shopItems[_index].SoldOut();
  }

  private bool IsValidShopItemIndex(int _index)
  {
    // A valid index runs from 0 up to one less than the number of shop items.
    return _index >= 0 && _index < shopItems.Count;
  }
  #endregion

  #region Setup Passengers

  #region Raft Swapper

  [Server]
  protected void SetupPassengerItem_Raft(int _playerCount)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupPassengerItem_Raft(System.Int32)' called when server was not active"); return; }

    // Runs only when the raft swapper was turned on by this visit's event. The client RPC enables
    // it first, and on a host that happens before this server code runs.
    if (raftSwapper != null && raftSwapper.gameObject.activeSelf)
    {
      // shared stock left
      raftSwapper.SetStockLeft((_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount));
      // The swapper's shared count is how many rafts it sells in total. That many are added to the
      // stock, two are shown, and the rest stay in reserve.
      SetupRaftStock(raftSwapper.GetStockLeft()); // we want to decrement this raft stock because of the left over difference

      // Both options are read from the stock, so the shared count has to be at least 2. If it is
      // lower, the second index is past the entries this swapper added.
      RaftType raftTypeLeft = raftStock[raftStartIndex];
      RaftType raftTypeRight = raftStock[raftStartIndex + 1];
      raftStartIndex += 2;

      CmdSetupPassengerItem_Raft(raftTypeLeft, true);
      CmdSetupPassengerItem_Raft(raftTypeRight, false);
    }
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupPassengerItem_Raft(RaftType _raftType, bool _leftOption)
  {
    // Passenger commands check no index; the option is picked only by the boolean.
    RpcSetupPassengerItem_Raft(_raftType, _leftOption);
  }

  [ClientRpc]
  protected void RpcSetupPassengerItem_Raft(RaftType _raftType, bool _leftOption)
  {
    raftSwapper.GetRaftOption(_leftOption).SetRaft(_raftType);
  }

  [Server]
  public virtual void BoughtPassengerItem_Raft(RaftType _boughtRaft, bool _leftOption, int _playerNumber)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::BoughtPassengerItem_Raft(RaftType,System.Boolean,System.Int32)' called when server was not active"); return; }

    // remove from stock
    if (_boughtRaft != RaftType.Null) { raftStock.Remove(_boughtRaft); }

    // disable the item
    raftSwapper.SetStockLeft(raftSwapper.GetStockLeft() - 1);

    RpcBoughtPassengerItem_Raft(_boughtRaft, _leftOption);

    StartCoroutine(DelayRestockPassengerItem_Raft(_leftOption)); // AND DONT TOUCH THIS OR GAME IS GONNA CRASH

    raftSwapper.GetRaftOption(_leftOption).SetupNothing();
  }

  [ClientRpc]
  protected void RpcBoughtPassengerItem_Raft(RaftType _raftType, bool _leftOption)
  {
    raftSwapper.GetRaftOption(_leftOption).SetupNothing(true);
    Singleton<ContentManager>.Instance.PlayAudioBuyItem();
  }

  [Server]
  protected IEnumerator DelayRestockPassengerItem_Raft(bool _leftOption)
  {
    yield return CoolFunctions.GetWait(0.75f);

    // no more are left
    if (raftSwapper.GetStockLeft() <= 1)
    {
      RpcSoldOutPassengerItem_Raft(_leftOption);
    }
    // restock
    else
    {
      CmdRestockPassengerItem_Raft(_leftOption);
    }
  }

  [Command(requiresAuthority = false)]
  public void CmdRestockPassengerItem_Raft(bool _leftOption)
  {
    // The same threshold is checked again, so a command call made directly cannot show more than
    // the shared count allows.
    if (raftSwapper.GetStockLeft() <= 1) { return; }

    // Entry 0 of the raft stock, or a fresh random raft when the stock is empty.
    RaftType stockItem = GetNextAvailableRaft(); // this one already exists in the raft stock
    raftStock.Remove(stockItem);

    CmdSetupPassengerItem_Raft(stockItem, _leftOption);
  }

  [ClientRpc]
  protected void RpcSoldOutPassengerItem_Raft(bool _leftOption)
  {
    raftSwapper.GetRaftOption(_leftOption).SoldOut();
  }

  #endregion

  #region Weapon Swapper

  [Server]
  protected void SetupPassengerItem_Weapon(int _playerCount)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupPassengerItem_Weapon(System.Int32)' called when server was not active"); return; }

    // Works the same way as the raft swapper: it runs only if active, adds a stock the size of the
    // shared count and shows two entries from the start index.
    if (weaponSwapper != null && weaponSwapper.gameObject.activeSelf)
    {
      // shared stock left
      weaponSwapper.SetStockLeft((_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount));
      SetupWeaponStock(weaponSwapper.GetStockLeft()); // we want to decrement this weapon stock because of the left over difference

      // The shared count has to be at least 2 here too, so that both options read entries this
      // swapper added.
      WeaponType weaponTypeLeft = weaponStock[weaponStartIndex];
      WeaponType weaponTypeRight = weaponStock[weaponStartIndex + 1];
      weaponStartIndex += 2;

      CmdSetupPassengerItem_Weapon(weaponTypeLeft, true);
      CmdSetupPassengerItem_Weapon(weaponTypeRight, false);
    }
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupPassengerItem_Weapon(WeaponType _weaponType, bool _leftOption)
  {
    RpcSetupPassengerItem_Weapon(_weaponType, _leftOption);
  }

  [ClientRpc]
  protected void RpcSetupPassengerItem_Weapon(WeaponType _weaponType, bool _leftOption)
  {
    weaponSwapper.GetWeaponOption(_leftOption).SetWeapon(_weaponType);
  }

  [Server]
  public virtual void BoughtPassengerItem_Weapon(WeaponType _boughtWeapon, bool _leftOption, int _playerNumber)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::BoughtPassengerItem_Weapon(WeaponType,System.Boolean,System.Int32)' called when server was not active"); return; }

    // remove from stock
    if (_boughtWeapon != WeaponType.Blank) { weaponStock.Remove(_boughtWeapon); }

    // disable the item
    weaponSwapper.SetStockLeft(weaponSwapper.GetStockLeft() - 1);

    RpcBoughtPassengerItem_Weapon(_boughtWeapon, _leftOption);

    StartCoroutine(DelayRestockPassengerItem_Weapon(_leftOption)); // AND DONT TOUCH THIS OR GAME IS GONNA CRASH

    weaponSwapper.GetWeaponOption(_leftOption).SetupNothing();
  }

  [ClientRpc]
  protected void RpcBoughtPassengerItem_Weapon(WeaponType _weaponType, bool _leftOption)
  {
    weaponSwapper.GetWeaponOption(_leftOption).SetupNothing(true);
    Singleton<ContentManager>.Instance.PlayAudioBuyItem();
  }

  [Server]
  protected IEnumerator DelayRestockPassengerItem_Weapon(bool _leftOption)
  {
    yield return CoolFunctions.GetWait(0.75f);

    // no more are left
    if (weaponSwapper.GetStockLeft() <= 1)
    {
      RpcSoldOutPassengerItem_Weapon(_leftOption);
    }
    // restock
    else
    {
      CmdRestockPassengerItem_Weapon(_leftOption);
    }
  }

  [Command(requiresAuthority = false)]
  public void CmdRestockPassengerItem_Weapon(bool _leftOption)
  {
    if (weaponSwapper.GetStockLeft() <= 1) { return; }

    WeaponType stockItem = GetNextAvailableWeapon(); // this one already exists in the weapon stock
    weaponStock.Remove(stockItem);

    CmdSetupPassengerItem_Weapon(stockItem, _leftOption);
  }

  [ClientRpc]
  protected void RpcSoldOutPassengerItem_Weapon(bool _leftOption)
  {
    weaponSwapper.GetWeaponOption(_leftOption).SoldOut();
  }

  #endregion

  #region Trinket Swapper

  [Server]
  protected void SetupPassengerItem_Trinket(bool _fishShopkeep, int _playerCount)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupPassengerItem_Trinket(System.Boolean,System.Int32)' called when server was not active"); return; }

    // The flag chooses the fish passenger when true and the bird passenger when false. Each one
    // uses its own roll table and shares the single trinketStock with the table bottles.
    TrinketPassengerShopkeepController trinketPassenger = GetTrinketPassengerShopkeep(_fishShopkeep);

    if (trinketPassenger != null && trinketPassenger.gameObject.activeSelf)
    {
      // shared stock left
      trinketPassenger.SetStockLeft((_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount));

      // generate more trinkets into the stock
      for (int i = 0; i < trinketPassenger.GetStockLeft(); i++)
      {
        // random item and make sure we don't get double up of the same item
        RarityType rarity = GenerateShopItemRarity_Passenger(_fishShopkeep);
        TrinketType trinketType = TrinketType.BLANK;
        int duplicateCheckMax = SHOP_ITEM_DUPLICATE_CHECKER_MAX;
        while (true)
        {
          // grab our random trinket
          trinketType = TrinketManager.Instance.GetRandomTrinketByRarity(rarity, RandomSeedOffsetType.Shop);

          // apply dupelicate count check
          duplicateCheckMax--;

          // if we dont contain the trinket already or we reached the duplicate checker max, break
          if (!trinketStock.Contains(trinketType) || duplicateCheckMax <= 0)
          { break; }
        }

        trinketStock.Add(trinketType);
      }

      // These come from the shared trinketStock at trinketStartIndex. When both trinket passengers
      // are active, the fish one runs first and moves the index on by two before the bird one
      // reads.
      TrinketType trinketTypeLeft = trinketStock[trinketStartIndex];
      TrinketType trinketTypeRight = trinketStock[trinketStartIndex + 1];
      trinketStartIndex += 2;

      // Each option decides separately whether to show a plain Bottle or a RandomBottle. The roll
      // is drawn from the Shop stream on every setup and every restock.
      ShopItemType shopItemTypeLeft = (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, 10) > 6) ? ShopItemType.Bottle : ShopItemType.RandomBottle; // 40% chance to be a bottle
      ShopItemType shopItemTypeRight = (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, 10) > 6) ? ShopItemType.Bottle : ShopItemType.RandomBottle; // 40% chance to be a bottle

      CmdSetupPassengerItem_Trinket(shopItemTypeLeft, trinketTypeLeft, _fishShopkeep, true);
      CmdSetupPassengerItem_Trinket(shopItemTypeRight, trinketTypeRight, _fishShopkeep, false);
    }
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupPassengerItem_Trinket(ShopItemType _shopItemType, TrinketType _trinketType, bool _fishShopkeep, bool _leftOption)
  {
    RpcSetupPassengerItem_Trinket(_shopItemType, _trinketType, _fishShopkeep, _leftOption);
  }

  [ClientRpc]
  protected void RpcSetupPassengerItem_Trinket(ShopItemType _shopItemType, TrinketType _trinketType, bool _fishShopkeep, bool _leftOption)
  {
    // The fish flag and the side flag together choose which option on which passenger gets the
    // trinket.
    GetTrinketPassengerShopkeep(_fishShopkeep).GetTrinketOption(_leftOption).SetTrinket(_shopItemType, _trinketType);
  }

  [Server]
  public virtual void BoughtPassengerItem_Trinket(TrinketType _boughtTrinket, bool _fishShopkeep, bool _leftOption, int _playerNumber)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::BoughtPassengerItem_Trinket(TrinketType,System.Boolean,System.Boolean,System.Int32)' called when server was not active"); return; }

    // remove from stock
    if (_boughtTrinket != TrinketType.BLANK)
    {
      trinketStock.Remove(_boughtTrinket);
    }

    // disable the item
    GetTrinketPassengerShopkeep(_fishShopkeep).SetStockLeft(GetTrinketPassengerShopkeep(_fishShopkeep).GetStockLeft() - 1);

    RpcBoughtPassengerItem_Trinket(_boughtTrinket, _fishShopkeep, _leftOption);

    StartCoroutine(DelayRestockPassengerItem_Trinket(_fishShopkeep, _leftOption)); // AND DONT TOUCH THIS OR GAME IS GONNA CRASH

    // Clears the option on the server after the client RPC is sent, the same way the other
    // passenger purchase methods do.
    GetTrinketPassengerShopkeep(_fishShopkeep).GetTrinketOption(_leftOption).SetupNothing();
  }

  [ClientRpc]
  protected void RpcBoughtPassengerItem_Trinket(TrinketType _trinketType, bool _fishShopkeep, bool _leftOption)
  {
    GetTrinketPassengerShopkeep(_fishShopkeep).GetTrinketOption(_leftOption).SetupNothing(true);
    Singleton<ContentManager>.Instance.PlayAudioBuyItem();
  }

  [Server]
  protected IEnumerator DelayRestockPassengerItem_Trinket(bool _fishShopkeep, bool _leftOption)
  {
    yield return CoolFunctions.GetWait(0.75f);

    TrinketPassengerShopkeepController trinketPassenger = GetTrinketPassengerShopkeep(_fishShopkeep);

    // no more are left
    if (trinketPassenger.GetStockLeft() <= 1)
    {
      RpcSoldOutPassengerItem_Trinket(_fishShopkeep, _leftOption);
    }
    // restock
    else
    {
      CmdRestockPassengerItem_Trinket(_fishShopkeep, _leftOption);
    }
  }

  [Command(requiresAuthority = false)]
  public void CmdRestockPassengerItem_Trinket(bool _fishShopkeep, bool _leftOption)
  {
    if (GetTrinketPassengerShopkeep(_fishShopkeep).GetStockLeft() <= 1) { return; }

    // grab our random trinket
    TrinketType stockItem = GetNextAvailableTrinket(); // this one already exists in the trinket stock
    trinketStock.Remove(stockItem);
    // A restock rolls bottle or random bottle again, so a refilled option can switch between the
    // two.
    ShopItemType shopItemType = (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, 10) > 6) ? ShopItemType.Bottle : ShopItemType.RandomBottle; // 40% chance to be a bottle

    CmdSetupPassengerItem_Trinket(shopItemType, stockItem, _fishShopkeep, _leftOption);
  }

  [ClientRpc]
  protected void RpcSoldOutPassengerItem_Trinket(bool _fishShopkeep, bool _leftOption)
  {
    GetTrinketPassengerShopkeep(_fishShopkeep).GetTrinketOption(_leftOption).SoldOut();
  }

  #endregion

  #region Egg Trader

  [Server]
  protected void SetupPassengerItem_Egg(int _playerCount)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::SetupPassengerItem_Egg(System.Int32)' called when server was not active"); return; }

    // Egg types come from ContentManager with no duplicate check, so the list can hold the same
    // animal more than once.
    if (eggPassenger != null && eggPassenger.gameObject.activeSelf)
    {
      // shared stock left
      eggPassenger.SetStockLeft((_playerCount * 3) + RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, -_playerCount, _playerCount));

      // generate more eggs into the stock
      for (int i = 0; i < eggPassenger.GetStockLeft(); i++)
      {
        // grab our random egg, don't worry about duplicates (stock needs to be sold based on how many we want left)
        EggAnimalType eggType = Singleton<ContentManager>.Instance.GetRandomEggAnimalType();
        eggStock.Add(eggType);
      }

      // The shared count has to be at least 2, the same as for the other passengers.
      EggAnimalType eggTypeLeft = eggStock[eggStartIndex];
      EggAnimalType eggTypeRight = eggStock[eggStartIndex + 1];
      eggStartIndex += 2;

      CmdSetupPassengerItem_Egg(eggTypeLeft, true);
      CmdSetupPassengerItem_Egg(eggTypeRight, false);
    }
  }

  [Command(requiresAuthority = false)]
  protected void CmdSetupPassengerItem_Egg(EggAnimalType _eggType, bool _leftOption)
  {
    RpcSetupPassengerItem_Egg(_eggType, _leftOption);
  }

  [ClientRpc]
  protected void RpcSetupPassengerItem_Egg(EggAnimalType _eggType, bool _leftOption)
  {
    eggPassenger.GetEggOption(_leftOption).SetEgg(_eggType);
  }

  [Server]
  public virtual void BoughtPassengerItem_Egg(EggAnimalType _boughtEgg, bool _leftOption, int _playerNumber)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::BoughtPassengerItem_Egg(EggAnimalType,System.Boolean,System.Int32)' called when server was not active"); return; }

    // spawn into the ship
    PoolManager.Instance.RpcSpawnEggAirDrop(_boughtEgg, eggPassenger.GetEggOption(_leftOption).GetEggSpriteTransform().position);

    // remove from stock and add the bought egg in
    if (_boughtEgg != EggAnimalType.Blank)
    {
      // Only the first matching egg is removed from the stock, and only one copy is recorded as
      // bought. A Blank egg changes neither list.
      eggStock.Remove(_boughtEgg);
      eggBoughtStock.Add(_boughtEgg);
    }

    // disable the item
    eggPassenger.SetStockLeft(eggPassenger.GetStockLeft() - 1);

    RpcBoughtPassengerItem_Egg(_boughtEgg, _leftOption);

    StartCoroutine(DelayRestockPassengerItem_Egg(_leftOption)); // AND DONT TOUCH THIS OR GAME IS GONNA CRASH

    eggPassenger.GetEggOption(_leftOption).SetupNothing();
  }

  [ClientRpc]
  protected void RpcBoughtPassengerItem_Egg(EggAnimalType _eggType, bool _leftOption)
  {
    eggPassenger.GetEggOption(_leftOption).SetupNothing(true);
    Singleton<ContentManager>.Instance.PlayAudioBuyItem();
  }

  [Server]
  protected IEnumerator DelayRestockPassengerItem_Egg(bool _leftOption)
  {
    yield return CoolFunctions.GetWait(0.75f);

    // no more are left
    if (eggPassenger.GetStockLeft() <= 1)
    {
      RpcSoldOutPassengerItem_Egg(_leftOption);
    }
    // restock
    else
    {
      CmdRestockPassengerItem_Egg(_leftOption);
    }
  }

  [Command(requiresAuthority = false)]
  public void CmdRestockPassengerItem_Egg(bool _leftOption)
  {
    if (eggPassenger.GetStockLeft() <= 1) { return; }

    // Entry 0 of the egg stock, or a fresh random egg type when the stock is empty.
    EggAnimalType stockItem = GetNextAvailableEgg(); // this one already exists in the egg stock
    eggStock.Remove(stockItem);

    CmdSetupPassengerItem_Egg(stockItem, _leftOption);
  }

  [ClientRpc]
  protected void RpcSoldOutPassengerItem_Egg(bool _leftOption)
  {
    eggPassenger.GetEggOption(_leftOption).SoldOut();
  }

  #endregion

  #region Random NPC Passengers

  [Server]
  protected void PassengerSpotSetup(ShopEventType _shopEventType, Vector3 _pos)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::PassengerSpotSetup(ShopEventType,UnityEngine.Vector3)' called when server was not active"); return; }

    // Of the two passenger spots, only a Mercenary event spawns anything on the server. The spot's
    // position is used for the spawn.
    if (_shopEventType == ShopEventType.Mercenary)
    {
      MercenarySetup(_pos);
    }
  }

  [Server]
  protected void MercenarySetup(Vector3 _pos)
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::MercenarySetup(UnityEngine.Vector3)' called when server was not active"); return; }

    // The mercenary comes from the pool and is then spawned on the network. The reference is kept
    // so the next SetupShopEvents or DropOffMercenary can act on it.
    mercenary = PoolManager.Instance.GetMercenaryPool().Spawn(_pos).GetComponent<MercenaryController>();

    // It is spawned on the network before the content RPC is sent, so clients have the object when
    // the RPC arrives.
    NetworkServer.Spawn(mercenary.gameObject);
    mercenary.RpcSetMercenaryContentWithIndex(PoolManager.Instance.GetMercenaryCount() + 20, Singleton<ContentManager>.Instance.GetRandomMercenaryIndex()); // 0-n are blank mercs, limit 20s are items mercs, limit 30-n are available mercs
  }

  #endregion

  #endregion

  [Server]
  protected override void ShipEventStart()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::ShipEventStart()' called when server was not active"); return; }

    base.ShipEventStart();

    // move mercenary onto the ship
    if (mercenary != null)
    {
      // The mercenary is moved only when one of this visit's events is Mercenary. Setting its
      // local position to zero puts it at its parent's origin.
      if (shopEventType1 == ShopEventType.Mercenary || shopEventType2 == ShopEventType.Mercenary)
      {
        mercenary.GetTransform().localPosition = Vector3.zero;
      }
    }
  }

  [Server]
  protected override void ShipEnterActions()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::ShipEnterActions()' called when server was not active"); return; }

    base.ShipEnterActions();
  }

  [Server]
  protected override void ShipLeaveActions()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::ShipLeaveActions()' called when server was not active"); return; }

    base.ShipLeaveActions();

    // spawn raft npc off the edge of the raft
    DropOffMercenary();

    // make sure anchor sfx is not playing chain sfx when this ship leaves
    if (audioAnchorChainRise.IsInstancePlaying())
    {
      audioAnchorChainRise.StopInstance();
    }
    if (audioAnchorChainFall.IsInstancePlaying())
    {
      audioAnchorChainFall.StopInstance();
    }
  }

  [Server]
  protected void DropOffEggs()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::DropOffEggs()' called when server was not active"); return; }

    // drop off our bought eggs that have no timer
    if (eggBoughtStock.Count > 0)
    {
      for (int i = 0; i < eggBoughtStock.Count; i++)
      {
        PoolManager.Instance.RpcSpawnEggAirDrop(eggBoughtStock[i], trans.position);
      }
    }
  }

  [Server]
  protected void DropOffMercenary()
  {
    if (!NetworkServer.active) { Debug.LogWarning("[Server] function 'System.Void MerchantShipController::DropOffMercenary()' called when server was not active"); return; }

    if (mercenary != null)
    {
      // The reference is cleared only after the drop, so an unbought mercenary stays tied to this
      // ship.
      if (mercenary.GetMercBought())
      {
        mercenary.RpcAirDrop(SpawnDropStyle.AvailableRaft, Vector2.zero, SpawnDropObjectStyle.Entity);
        mercenary = null;
      }
    }
  }

  [ClientRpc]
  public override void RpcPlayerBoardingShipActions()
  {
    base.RpcPlayerBoardingShipActions();
  }

  protected RarityType GenerateShopItemRarity()
  {
    // A roll above 9.7 gives Epic, above 9.2 Cursed, and above 6.7 Rare. Anything lower is Common,
    // so a roll of 9.5 gives Cursed and 7.0 gives Rare.
    float chance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Shop, 0f, 10f);

    // epic
    if (chance > 9.7f)
    {
      return RarityType.Epic;
    }
    // cursed
    else if (chance > 9.2f)
    {
      return RarityType.Cursed;
    }
    // rare
    else if (chance > 6.7f)
    {
      return RarityType.Rare;
    }
    // common
    else
    {
      return RarityType.Common;
    }
  }

  public RarityType GenerateShopItemRarity_Passenger(bool _fishShopkeep)
  {
    float chance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Shop, 0f, 10f);

    // The fish table has a wider Cursed band than the table rarity (8.0 to 9.7 against 9.2 to 9.7)
    // and starts Rare slightly lower, at 6.5. A roll of 8.5 is Cursed here but Rare on the table.
    if (_fishShopkeep)
    {
      // epic
      if (chance > 9.7f)
      {
        return RarityType.Epic;
      }
      // cursed
      else if (chance > 8.0f)
      {
        return RarityType.Cursed;
      }
      // rare
      else if (chance > 6.5f)
      {
        return RarityType.Rare;
      }
      // common
      else
      {
        return RarityType.Common;
      }
    }
    // if there's no fish shop and we're a bird shop then generate a default trinket
    else
    {
      return GenerateShopItemRarity();
    }
  }

  public ShipShopkeepController GetShopkeep(ShopkeeperType _shopKeepType)
  {
    // A Fish type maps to the left shopkeeper and any other type maps to the right one. This
    // matches the split in SetupAllShopItems, where slots 0 to 3 go to the left.
    if (_shopKeepType == ShopkeeperType.Fish)
    {
      return shopkeepLeft;
    }

    return shopkeepRight;
  }

  public Transform GetPassengerSpot1()
  {
    return passengerSpot1;
  }

  public Transform GetPassengerSpot2()
  {
    return passengerSpot2;
  }

  public ShopEventType GetShopEventType1()
  {
    return shopEventType1;
  }

  public ShopEventType GetShopEventType2()
  {
    return shopEventType2;
  }

  public ShopShipItemValues GetShopShipItemValues()
  {
    // Builds a summary with the biome event name and one label per table slot, in slot order.
    ShopShipItemValues shopShipItemValues = new ShopShipItemValues();

    shopShipItemValues.ShopName = biomeEventType.ToString();

    shopShipItemValues.ShopItemNames = new List<string>();
    for (int i = 0; i < shopItems.Count; i++)
    {
      string shopItemName = ConvertShopItemToString(shopItems[i]);
      shopShipItemValues.ShopItemNames.Add(shopItemName);
    }

    return shopShipItemValues;
  }

  public static string ConvertShopItemToString(ShopItemController _shopItem, bool _ignoreSoldOut = false)
  {
    // The sold-out check comes first, so an unavailable item reads SoldOut whatever it contains,
    // unless _ignoreSoldOut is set.
    if (!_shopItem.GetAvailable() && !_ignoreSoldOut)
    {
      return "SoldOut";
    }
    else if (_shopItem.GetShopItemType() == ShopItemType.Heart)
    {
      return "Heart";
    }
    else if (_shopItem.GetShopItemType() == ShopItemType.Egg)
    {
      return "Egg (" + _shopItem.GetEggType().ToString() + ")";
    }
    else if (_shopItem.GetShopItemType() == ShopItemType.RandomBottle)
    {
      return _shopItem.GetRarity().ToString() + " Random";
    }
    else if (_shopItem.GetShopItemType() == ShopItemType.Raft)
    {
      return _shopItem.GetRaftType().ToString();
    }
    else if (_shopItem.GetShopItemType() == ShopItemType.Weapon)
    {
      return _shopItem.GetWeaponType().ToString();
    }
    else
    {
      // Plain bottles and any other type not matched above are described by their trinket type.
      return _shopItem.GetTrinketType().ToString();
    }
  }

  public RaftType GetNextAvailableRaft()
  {
    // Restocks always take the front of the list. When the list is empty a fresh random raft is
    // returned, and the caller's Remove then finds nothing to remove.
    if (raftStock.Count > 0)
    {
      return raftStock[0];
    }

    return Singleton<ContentManager>.Instance.GetRandomSuperRaftType(true, true);
  }

  public WeaponType GetNextAvailableWeapon()
  {
    if (weaponStock.Count > 0)
    {
      return weaponStock[0];
    }

    return Singleton<ContentManager>.Instance.GetRandomWeapon(true);
  }

  public EggAnimalType GetNextAvailableEgg()
  {
    if (eggStock.Count > 0)
    {
      return eggStock[0];
    }

    return Singleton<ContentManager>.Instance.GetRandomEggAnimalType();
  }

  public TrinketType GetNextAvailableTrinket()
  {
    if (trinketStock.Count > 0)
    {
      return trinketStock[0];
    }
    
    // When the stock is empty a new trinket is rolled from the table rarity. The duplicate check
    // is skipped here.
    return TrinketManager.Instance.GetRandomTrinketByRarity(GenerateShopItemRarity(), RandomSeedOffsetType.Shop);
  }

  public TrinketPassengerShopkeepController GetTrinketPassengerShopkeep(bool _fish)
  {
    if (_fish)
    {
      return trinketPassengerFish;
    }

    return trinketPassengerBird;
  }

  public string GetOtherPassengerShopItemName(ShopItemController _shopItem)
  {
    // Returns "Blank" when the item is null or its event type is not one of the passenger events
    // below.
    string name = "Blank";

    // When the item is null the trinket falls back to BLANK, but the switch below runs only for a
    // non-null item.
    TrinketType trinketType = (_shopItem != null) ? _shopItem.GetTrinketType() : TrinketType.BLANK;

    // get the string for the other shopkeeps
    if (_shopItem != null)
    {
      switch (_shopItem.GetShopEventType())
      {
        // Each passenger is asked for the item on its other option, given the one this item holds.
        case ShopEventType.BirdShopkeep: return trinketPassengerBird.GetOtherTrinketOption(trinketType);
        case ShopEventType.FishShopkeep: return trinketPassengerFish.GetOtherTrinketOption(trinketType);

        case ShopEventType.RaftShop: return raftSwapper.GetOtherRaftOption(_shopItem.GetRaftType());
        case ShopEventType.WeaponShop: return weaponSwapper.GetOtherWeaponOption(_shopItem.GetWeaponType());
        case ShopEventType.EggShop: return eggPassenger.GetOtherEggOption(_shopItem.GetEggType());
      }
    }

    return name;
  }

  public override NPCContentObject GetLeftDialogueNPC()
  {
    return shopkeepLeft.GetNPCContentObject();
  }

  public override NPCContentObject GetRightDialogueNPC()
  {
    return shopkeepRight.GetNPCContentObject();
  }
}
