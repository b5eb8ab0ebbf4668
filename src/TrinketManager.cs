/*
 * Tracks trinkets across the network. Four synced lists hold what each player slot owns, and
 * synced pool lists hold the trinkets that can currently spawn, with the same entries also split
 * by rarity. The server builds the pool at game start with SetupTrinketDictionary. That method
 * then asks each client to send back, through CmdAddTrinketBottlePool, any trinket that passes its
 * own local filter. AddLoopTrinketsToPool grows the pool as loops pass. Counting helpers read the
 * player lists, and static equations turn a stack count into a scaling factor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class TrinketManager : NetworkBehaviour
{
    #region Variables
    /// <summary>
    /// Set in Awake and read by static helpers such as CheckToShrinkRay.
    /// </summary>
    public static TrinketManager Instance;

    /// <summary>
    /// There is one owned-trinket list per slot, 0 to 3. Each pickup adds one entry, so repeated
    /// entries count as stacks.
    /// </summary>
    [Header("Sync Lists")]
    public readonly SyncList<TrinketType> PlayerTrinkets_0 = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> PlayerTrinkets_1 = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> PlayerTrinkets_2 = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> PlayerTrinkets_3 = new SyncList<TrinketType>();

    /// <summary>
    /// activeTrinkets is the whole spawn pool. An entry with one of the four handled rarities also
    /// sits in the matching rarity list, and AddTrinketRarityList and RemoveTrinketRarityList keep
    /// the two in step.
    /// </summary>
    [Header("Available Trinkets")]
    public readonly SyncList<TrinketType> activeTrinkets = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> commonTrinkets = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> rareTrinkets = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> epicTrinkets = new SyncList<TrinketType>();
    public readonly SyncList<TrinketType> cursedTrinkets = new SyncList<TrinketType>();

    [Header("References")]
    [SerializeField]private TrinketScreenController trinketScreen;
    [SerializeField]private TrinketSquadScreenController trinketSquadScreen;

    // Trinket Balancing
    public const int MAX_MISFIRE_MANTLE_BULLETS = 30;
    public const float FOCUS_CLEAVER_DISTANCE = 12f;
    public const float HAUNTED_LANTERN_OWNED_FIRE_RATE_BUFF = 1.1f;
    public const float HAUNTED_LANTERN_RANGE_FIRE_RATE_BUFF = 1.3f;
    public const float HAUNTED_LANTERN_DISTANCE = 2f;
    public const float HAUNTED_LANTERN_STACK_INCREASE = 1.5f;
    public const float FAMILY_TOOLBOX_DISTANCE = 4f;
    public const float FAMILY_TOOLBOX_STACK_INCREASE = 3f;
    public const float BFF_RING_DISTANCE = 4f;
    public const float BFF_RING_DISTANCE_INCREASE = 3f;
    public const float SHRINK_RAY_SCALE = 0.5f;
    public const float ORANGE_SODA_HEAL = 4f;
    public const float MACROMUSH_HEALH_INCREASE = 1.5f;
    public const float SEAPICKLE_HEALH_DECREASE = 0.5f;

    private const int LIST_AMOUNT = 4;
    #endregion

    #region Main Core
    private void Awake()
    {
        //Check for instance
        if (Instance != null && Instance != this)
        {
            // A second manager destroys its own GameObject, so Instance keeps pointing at the
            // first one.
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Update()
    {
        
    }
    #endregion

    #region Player Trikets
    /// <summary>
    /// Runs on the server and can be called from any client. Nothing happens before the game starts
    /// or for index -1, and an index outside 0 to 3 falls through the default case unchanged.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdRecieveTrinket(int _playerIndex,TrinketType _trinket)
    {
        if (!CheckIfSetup(_playerIndex))
        {
            return;
        }

        switch (_playerIndex)
        {
            case 0:
                PlayerTrinkets_0.Add(_trinket);
                break;
            case 1:
                PlayerTrinkets_1.Add(_trinket);
                break;
            case 2:
                PlayerTrinkets_2.Add(_trinket);
                break;
            case 3:
                PlayerTrinkets_3.Add(_trinket);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Any index outside 0 to 3, including -1, falls back to slot 0's list.
    /// </summary>
    public SyncList<TrinketType> GetPlayerTrinkets(int _playerIndex)
    {
        switch (_playerIndex)
        {
            case 0: return PlayerTrinkets_0;
            case 1: return PlayerTrinkets_1;
            case 2: return PlayerTrinkets_2;
            case 3: return PlayerTrinkets_3;
            default: return PlayerTrinkets_0;
        }
    }

    /// <summary>
    /// Returns the stack size of one trinket for a slot; for example, the list [A, B, A] gives 2
    /// for A. It returns 0 for index -1, before the game starts, or when GameManager reports the
    /// slot inactive.
    /// </summary>
    public int GetTrinketCount(int _statIndex, TrinketType _trinket)
    {
        if (!CheckIfSetup(_statIndex) || !GameManager.Instance.GetGamePlayerActive(_statIndex))
        {
            return 0;
        }

        int total = 0;
        for (int i = 0; i < GetPlayerTrinkets(_statIndex).Count; i++)
        {
            if (_trinket == GetPlayerTrinkets(_statIndex)[i])
            {
                total++;
            }
        }

        return total;
    }

    /// <summary>
    /// Skips the setup and active-player checks, so an out-of-range index counts slot 0's list
    /// through the fallback.
    /// </summary>
    public int GetTrinketTotalCount(int _statIndex = 0)
    {
        return GetPlayerTrinkets(_statIndex).Count;
    }

    /// <summary>
    /// Sums one trinket's stacks over all four slots; inactive slots add 0 through GetTrinketCount.
    /// </summary>
    public int GetTrinketSquadCount(TrinketType _trinket)
    {
        int total = 0;
        for (int j = 0; j < LIST_AMOUNT; j++)
        {
            total += GetTrinketCount(j, _trinket);
        }

        return total;
    }

    public int GetTrinketSquadTotalCount()
    {
        int total = 0;
        for (int j = 0; j < LIST_AMOUNT; j++)
        {
            total += GetTrinketTotalCount(j);
        }

        return total;
    }

    /// <summary>
    /// Counts each held copy whose content has ExtraType Squad, looking up every entry in
    /// ContentManager.
    /// </summary>
    public int GetTrinketSquadStackTotalCount()
    {
        int total = 0;
        for (int i = 0; i < LIST_AMOUNT; i++)
        {
            for (int j = 0; j < GetPlayerTrinkets(i).Count; j++)
            {
                if(Singleton<ContentManager>.Instance.GetTrinketOfType(GetPlayerTrinkets(i)[j]).ExtraType == TrinketExtraType.Squad)
                {
                    total++;
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Returns false only for -1, a missing GameManager, or a game that has not started;
    /// out-of-range indexes still pass.
    /// </summary>
    private bool CheckIfSetup(int _statIndex)
    {
        if (_statIndex == -1 || GameManager.Instance == null || !GameManager.Instance.GetStartGame())
        {
            return false;
        }

        return true;
    }

    public TrinketScreenController GetTrinketScreen()
    {
        return trinketScreen;
    }

    public TrinketSquadScreenController GetTrinketSquadScreen()
    {
        return trinketSquadScreen;
    }
    #endregion

    #region Trinket Spawn and Rarities
    /// <summary>
    /// Picks uniformly from the whole pool using the BottleType seed offset. The pool must be
    /// non-empty for the index to be valid. TryGetValue leaves the result null when the type is
    /// absent from the dictionary.
    /// </summary>
    public TrinketContentObject GetRandomActiveTrinket()
    {
        //Get Random Index
        int index = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.BottleType, 0, activeTrinkets.Count);

        //Get Trinket
        TrinketType type = activeTrinkets[index];

        Singleton<ContentManager>.Instance.GetAllTrinketDictionary().TryGetValue(type, out TrinketContentObject trinket);
        return trinket;
    }

    public SyncList<TrinketType> GetActiveTrinketList()
    {
        return activeTrinkets;
    }

    /// <summary>
    /// Clears all five lists first, because the add path never removes old entries. It then admits
    /// each content entry that is active, unlocked or allowed by ignore-progression, and not
    /// multiplayer-only in single-player. The Contains check keeps duplicated content from entering
    /// twice.
    /// </summary>
    [Server]
    public void SetupTrinketDictionary()
    {
        activeTrinkets.Clear();
        commonTrinkets.Clear();
        rareTrinkets.Clear();
        epicTrinkets.Clear();
        cursedTrinkets.Clear();

        List<TrinketContentObject> _content = Singleton<ContentManager>.Instance.GetAllTrinketList();
        for (int i = 0; i < _content.Count; i++)
        {
            //First,
            //Check for content being active
            if (_content[i].IsActive())
            {
                //If active,
                //Check for unlocked trinket
                //Or for ignore progression
                if (_content[i].GetUnlocked() ||
                    Singleton<OptionsManager>.Instance.GetIgnoreProgression())
                {
                    //Then,
                    //Check for multiplayer trinket
                    //Or for multiplayer mode
                    if(!_content[i].MultiplayerOnly ||
                        (_content[i].MultiplayerOnly && !GameManager.Instance.IsSinglePlayer()))
                    {
                        //Finally,
                        //Check to add trinket
                        //Then add trinket rarity
                        if (!activeTrinkets.Contains(_content[i].Trinket))
                        {
                            activeTrinkets.Add(_content[i].Trinket);
                            AddTrinketRarityList(_content[i]);
                        }
                    }

                }
            }
        }

        // Each client then runs the same filter with its own local unlock state and options.
        RpcCheckOtherPlayersTrinkets();
    }

    /// <summary>
    /// Runs on every client. Only trinkets missing from the synced pool are sent to the server, so
    /// this filter must match the one in SetupTrinketDictionary.
    /// </summary>
    [ClientRpc]
    private void RpcCheckOtherPlayersTrinkets()
    {
        List<TrinketContentObject> _content = Singleton<ContentManager>.Instance.GetAllTrinketList();
        for (int i = 0; i < _content.Count; i++)
        {
            //First,
            //Check for content being active
            if (_content[i].IsActive())
            {
                //If active,
                //Check for unlocked trinket
                //Or for ignore progression
                if (_content[i].GetUnlocked() ||
                    Singleton<OptionsManager>.Instance.GetIgnoreProgression())
                {
                    //Then,
                    //Check for multiplayer trinket
                    //Or for multiplayer mode
                    if (!_content[i].MultiplayerOnly ||
                        (_content[i].MultiplayerOnly && !GameManager.Instance.IsSinglePlayer()))
                    {
                        //Finally,
                        //Check to add trinket
                        //Then add trinket rarity
                        if (!activeTrinkets.Contains(_content[i].Trinket))
                        {
                            // The server checks Contains again, so several clients sending the
                            // same trinket add it only once.
                            CmdAddTrinketBottlePool(_content[i].Trinket);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Adds up to three new trinkets per loop; for example, _loopCount 2 allows 6. Content is
    /// walked in order and each candidate must win a coin flip, so fewer may be added. Earlier
    /// entries get first claim on the quota. Unlock state is not checked here. With
    /// ignore-progression on, setup has already admitted every active trinket that passes the
    /// multiplayer check, so the whole step is skipped.
    /// </summary>
    [Server]
    public void AddLoopTrinketsToPool(int _loopCount)
    {
        if (!Singleton<OptionsManager>.Instance.GetIgnoreProgression())
        {
            List<TrinketContentObject> _content = Singleton<ContentManager>.Instance.GetAllTrinketList();
            int _count = _loopCount * 3;

            for (int i = 0; i < _content.Count; i++)
            {
                if(_count > 0)
                {
                    //First,
                    //Check at random
                    //Then check for content being active
                    if (CoolFunctions.RandomBoolean() &&
                        _content[i].IsActive())
                    {
                        //Then,
                        //Check to make sure item isnt in active trinkets
                        if (!activeTrinkets.Contains(_content[i].Trinket))
                        {
                            //Check for multiplayer trinket
                            //Or for multiplayer mode
                            if (!_content[i].MultiplayerOnly ||
                                (_content[i].MultiplayerOnly && !GameManager.Instance.IsSinglePlayer()))
                            {
                                activeTrinkets.Add(_content[i].Trinket);
                                AddTrinketRarityList(_content[i]);
                                _count--;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the type to the pool and to its rarity list when it is absent.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdAddTrinketBottlePool(TrinketType _type)
    {
        if (!activeTrinkets.Contains(_type))
        {
            Singleton<ContentManager>.Instance.GetAllTrinketDictionary().TryGetValue(_type, out TrinketContentObject trinketContent);
            activeTrinkets.Add(_type);
            AddTrinketRarityList(trinketContent);
        }
    }

    /// <summary>
    /// The inverse of CmdAddTrinketBottlePool; an absent type does nothing.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdRemoveTrinketBottlePool(TrinketType _type)
    {
        if (activeTrinkets.Contains(_type))
        {
            Singleton<ContentManager>.Instance.GetAllTrinketDictionary().TryGetValue(_type, out TrinketContentObject trinketContent);
            activeTrinkets.Remove(_type);
            RemoveTrinketRarityList(trinketContent);
        }
    }

    /// <summary>
    /// Works by rejection sampling. It draws uniformly from the rarity list and keeps the pick only
    /// if a roll from 0 to 1 is at or below its SpawnChance; otherwise it recurses and draws again.
    /// For example, with SpawnChance 0.25 a roll of 0.2 keeps the pick and a roll of 0.3 retries.
    /// An unlisted rarity uses the common list, and the chosen list must be non-empty.
    /// </summary>
    public TrinketType GetRandomTrinketByRarity(RarityType _rarity, RandomSeedOffsetType _randomSeedOffset)
    {
        TrinketType trinket = TrinketType.BLANK;
        TrinketContentObject trinketContent = null;
        switch (_rarity)
        {
            case RarityType.Cursed:
                trinket = cursedTrinkets[RandomSeedManager.GetRandomInt(_randomSeedOffset, 0, cursedTrinkets.Count)];
                break;
            case RarityType.Epic:
                trinket = epicTrinkets[RandomSeedManager.GetRandomInt(_randomSeedOffset, 0, epicTrinkets.Count)];
                break;
            case RarityType.Rare:
                trinket = rareTrinkets[RandomSeedManager.GetRandomInt(_randomSeedOffset, 0, rareTrinkets.Count)];
                break;
            case RarityType.Common:
            default:
                trinket = commonTrinkets[RandomSeedManager.GetRandomInt(_randomSeedOffset, 0, commonTrinkets.Count)];
                break;
        }

        trinketContent = Singleton<ContentManager>.Instance.GetTrinketOfType(trinket);

        if (RandomSeedManager.GetRandomFloat(_randomSeedOffset, 0, 1) <= trinketContent.SpawnChance)
        {
            return trinket;
        }

        return GetRandomTrinketByRarity(_rarity, _randomSeedOffset);
    }

    /// <summary>
    /// A trinket whose rarity is none of the four cases goes into no rarity list, so
    /// GetRandomTrinketByRarity never returns it.
    /// </summary>
    [Server]
    private void AddTrinketRarityList(TrinketContentObject _trinket)
    {
        TrinketType trinketType = _trinket.Trinket;

        switch (_trinket.TrinketRarity)
        {
            case RarityType.Common:
                if (!commonTrinkets.Contains(trinketType))
                {
                    commonTrinkets.Add(trinketType);
                }
                break;
            case RarityType.Rare:
                if (!rareTrinkets.Contains(trinketType))
                {
                    rareTrinkets.Add(trinketType);
                }
                break;
            case RarityType.Epic:
                if (!epicTrinkets.Contains(trinketType))
                {
                    epicTrinkets.Add(trinketType);
                }
                break;
            case RarityType.Cursed:
                if (!cursedTrinkets.Contains(trinketType))
                {
                    cursedTrinkets.Add(trinketType);
                }
                break;
            default: return;
        }
    }

    /// <summary>
    /// The Contains guards make removing a missing entry a no-op.
    /// </summary>
    [Server]
    private void RemoveTrinketRarityList(TrinketContentObject _trinket)
    {
        TrinketType trinketType = _trinket.Trinket;

        switch (_trinket.TrinketRarity)
        {
            case RarityType.Common:
                if (commonTrinkets.Contains(trinketType))
                {
                    commonTrinkets.Remove(_trinket.Trinket);
                }
                break;
            case RarityType.Rare:
                if (rareTrinkets.Contains(trinketType))
                {
                    rareTrinkets.Remove(_trinket.Trinket);
                }
                break;
            case RarityType.Epic:
                if (epicTrinkets.Contains(trinketType))
                {
                    epicTrinkets.Remove(_trinket.Trinket);
                }
                break;
            case RarityType.Cursed:
                if (cursedTrinkets.Contains(trinketType))
                {
                    cursedTrinkets.Remove(_trinket.Trinket);
                }
                break;
            default: return;
        }
    }
    #endregion

    #region Equations
    /// <summary>
    /// Returns 1 + count × scaler, or just count × scaler without the one; count 3 with scaler 0.1
    /// gives 1.3.
    /// </summary>
    public static float EquationLinearUp(int _count, float _linearScaler, bool _includeOne = true)
    {
        return ((_includeOne ? 1 : 0) + (_count * _linearScaler));
    }

    /// <summary>
    /// Count 3 with scaler 0.1 gives 0.7. Large counts go below zero because there is no clamp.
    /// </summary>
    public static float EquationLinearDown(int _count, float _linearScaler, bool _includeOne = true)
    {
        return ((_includeOne ? 1 : 0) - (_count * _linearScaler));
    }

    /// <summary>
    /// Computes 1 - 1/(scaler × count + 1), which rises from 0 toward 1 for a positive scaler.
    /// Scaler 0.5 with count 2 gives 0.5, or 1.5 when the one is included.
    /// </summary>
    public static float EquationHyperbolicUp(int _count, float _hyperbolicScaler, bool _includeOne)
    {
        return ((_includeOne ? 1 : 0) + (1 - (1 / (_hyperbolicScaler * _count + 1))));
    }

    /// <summary>
    /// Computes 1/(scaler × count + 1), which falls from 1 toward 0, plus 1 when included. Scaler
    /// 0.15 with count 2 gives about 0.769. An exact 0 is returned as 0.0001.
    /// </summary>
    public static float EquationHyperbolicDown(int _count, float _hyperbolicScaler, bool _includeOne = true)
    {
        float val = ((_includeOne ? 1 : 0) + (1 / (_hyperbolicScaler * _count + 1)));

        if(val == 0)
        {
            return 0.0001f;
        }

        return val;
    }

    /// <summary>
    /// Uses the average stack per player, so stacks are shared across the squad. Float division
    /// makes 3 trinkets over 2 players act as count 1.5, not 1.
    /// </summary>
    public static float SquadEquationHyperbolicUp(int _playerCount, int _trinketCount, float _hyperbolicScaler, bool _includeOne)
    {
        float count = (float)_trinketCount / (float)_playerCount;

        return ((_includeOne ? 1 : 0) + (1 - (1 / (_hyperbolicScaler * count + 1))));
    }

    /// <summary>
    /// Works on the per-player average of EquationHyperbolicDown and keeps the same 0.0001 floor.
    /// </summary>
    public static float SquadEquationHyperbolicDown(int _playerCount, int _trinketCount, float _hyperbolicScaler, bool _includeOne)
    {
        float count = (float)_trinketCount / (float)_playerCount;

        float val = ((_includeOne ? 1 : 0) + (1 / (_hyperbolicScaler * count + 1)));

        if (val == 0)
        {
            return 0.0001f;
        }

        return val;
    }
    #endregion

    #region Trinket Equations
    /// <summary>
    /// Count 0 gives 1 and count 10 gives 1/(1 + 1) = 0.5.
    /// </summary>
    public static float TrinketEquationDeadFish(int _count)
    {
        return 1 / (0.1f * _count + 1);
    }

    /// <summary>
    /// Uses the same curve as TrinketEquationDeadFish; count 5 gives about 0.667.
    /// </summary>
    public static float TrinketEquationPlasticFangs(int _count)
    {
        return 1 / (0.1f * _count + 1);
    }

    /// <summary>
    /// Count 5 gives 1 - 1/2 = 0.5, rising toward 1 as stacks grow.
    /// </summary>
    public static float TrinketEquationGranolaBar(int _count)
    {
        return 1 - (1 / (0.2f * _count + 1));
    }
    #endregion

    #region Trinket Checks
    /// <summary>
    /// Passes when a UnityEngine.Random value from 0 to 1 exceeds 1/(0.15n + 1), where n is the
    /// squad's ShrinkRay stacks. With none owned the threshold is 1 and the check never passes.
    /// With 2 stacks the threshold is about 0.769, so roughly 23 percent of checks pass.
    /// </summary>
    public static bool CheckToShrinkRay()
    {
        int trinketTotalCount = Instance.GetTrinketSquadCount(TrinketType.ShrinkRay);
        return UnityEngine.Random.Range(0, 1f) > EquationHyperbolicDown(trinketTotalCount, 0.15f, false);
    }
    #endregion
}
