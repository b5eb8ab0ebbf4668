/*
 * Builds gameplay and system telemetry records and posts each one as a JSON body to a single web
 * endpoint. Each public event method fills a new AnalyticsData subclass from the game's manager
 * singletons and the given GamePlayer. It then starts the Post coroutine with the matching table
 * name. Post wraps token, table and record in AnalyticsFormData, serializes it with TotalJSON and
 * sends it through UnityWebRequest. It sends only while the component is switched on, the
 * application is not quitting and CanUploadData allows the current build type. The player
 * identifier is read once, half a second after Start, and reused by every later record; the system
 * specs record is sent right after it is read.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reached through Singleton&lt;AnalyticsManager&gt;; the event methods return void and start their
/// sends as coroutines, so callers never wait on an upload and its outcome is only written to the
/// log.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// Each table name is sent in the table field of the request body; every public event method
    /// pairs exactly one of these names with its own data class.
    /// </summary>
    private const string TABLE_PLAYER_RUN_START = "SRBT_Player_RunStart_V2";
    private const string TABLE_PLAYER_RUN_END = "SRBT_Player_RunEnd_V2";
    private const string TABLE_PLAYER_DEATH = "SRBT_Player_Death_V2";
    private const string TABLE_SQUAD_RUN_END = "SRBT_Squad_RunEnd_V2";
    private const string TABLE_ENEMY_DAMAGE = "SRBT_EnemyDamage_V2";
    private const string TABLE_CHEST_TRINKET = "SRBT_ChestTrinkets_V2";
    private const string TABLE_SHOP_PURCHASE = "SRBT_ShopPurchase_V2";
    private const string TABLE_PASSENGER_PURCHASE = "SRBT_PassengerPurchase_V2";
    private const string TABLE_PLAYER_HUB_START = "SRBT_Player_HubStart_V2";
    private const string TABLE_SYSTEM_SPECS = "SRBT_SystemSpecs_V2";
    private const string TABLE_TUTORIAL_PROMPT = "SRBT_TutorialPrompt_V2";

    /// <summary>
    /// Copied into the token field of every request body by Post.
    /// </summary>
    private const string TOKEN = "YOUR_ANALYTICS_TOKEN";
    /// <summary>
    /// Every event is POSTed to this one endpoint; the table field in the body is what tells the
    /// records apart.
    /// </summary>
    private const string URL = "https://analytics.example/v1/log";

    /// <summary>
    /// Master switch: Post sends nothing while on is false, whatever debugOn says, and
    /// CanUploadData checks it again for non-debug builds.
    /// </summary>
    [Header("Activation")]
    [SerializeField] private bool on = false;
    /// <summary>
    /// Lets sends through in builds where ConfigManager reports debug; because Post tests on first,
    /// a debug build uploads only when both flags are true.
    /// </summary>
    [SerializeField] private bool debugOn = false;

    /// <summary>
    /// Holds the literal text "null" until SetPlayerID replaces it, so any record built in the
    /// first half second after Start carries that text instead of a real identifier.
    /// </summary>
    [SerializeField] private string playerID = "null";

    /// <summary>
    /// Set once on quit and never cleared; Post checks it before building a request, so no new
    /// sends start during shutdown.
    /// </summary>
    private bool isGameClosing = false;

    // Functions
    private void Start()
    {
        // Runs the identifier lookup as a coroutine so the wait inside it does not hold up Start.
        StartCoroutine(SetPlayerID());
    }

    void Update()
    {

    }

    /// <summary>
    /// Unity calls this when the application is quitting; flipping isGameClosing here makes every
    /// later Post call return without sending.
    /// </summary>
    private void OnApplicationQuit()
    {
        isGameClosing = true;
    }

    private IEnumerator SetPlayerID()
    {
        // Delays the lookup by the wait object from CoolFunctions.GetWait(0.5f); events raised
        // during this window still carry the default identifier.
        yield return CoolFunctions.GetWait(0.5f);
        playerID = Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule().GetPlayerIdentifier();

        // Called only after playerID is assigned, so the specs record carries the looked-up
        // identifier rather than the default text.
        SystemSpecsCall();
    }

    // Calling it after shutting down could cause an error
    private IEnumerator Post(string _table, AnalyticsData _data)
    {
        // The gate is evaluated once, before the first yield, so a send that has started is not
        // cancelled if the game begins closing while it waits. When the gate fails, the coroutine
        // ends at once and the record is dropped without any log entry.
        if (on && isGameClosing == false && CanUploadData())
        {
            // Form data packet
            AnalyticsFormData formData = new AnalyticsFormData(TOKEN, _table, _data);

            // Convert the object to a JSON string
            string jsonText = Leguar.TotalJSON.JSON.Serialize(formData).CreateString();

            // Create request that points to the analytics endpoint
            UnityWebRequest request = new UnityWebRequest(URL, "POST");

            // Put the json string into something Unity can handle
            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonText);

            // Attach these two items to the web request
            request.uploadHandler = new UploadHandlerRaw(jsonToSend);
            // A buffer download handler keeps the response on the request, though only
            // responseCode is read afterwards.
            request.downloadHandler = new DownloadHandlerBuffer();

            // Let our server know that it's receiving json
            request.SetRequestHeader("Content-Type", "application/json");

            // Request and wait for the desired page.
            yield return request.SendWebRequest();

            // Check for issues
            Debug.Log("Status Code for " + _table + ": " + request.responseCode);


            // Releases the request's native resources; it runs after SendWebRequest completes
            // whatever the status code, since failures are only logged and not retried.
            request.Dispose();
        }
    }

    //PlayerHubStart
    public void PlayerHubStart()
    {
        // Create data to upload
        PlayerHubStartAnalyticData playerHubStartAnalyticData = new PlayerHubStartAnalyticData();
        // Hub records carry no RunID; their counters come from StatsManager rather than from
        // GameStatsManager, which supplies the per-run figures in PlayerRunEnd.
        playerHubStartAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        playerHubStartAnalyticData.PlayerID = playerID;
        playerHubStartAnalyticData.Language = Singleton<OptionsManager>.Instance.GetLanguage();
        
        playerHubStartAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        playerHubStartAnalyticData.LoopCount = Singleton<StatsManager>.Instance.GetLoops();
        playerHubStartAnalyticData.AccountLevel = Singleton<StatsManager>.Instance.GetAccountLevel();
        // TotalTime is sent as the string returned by GameManager.FormatTime_Hours, not as a raw
        // number.
        playerHubStartAnalyticData.TotalTime = GameManager.FormatTime_Hours(Singleton<StatsManager>.Instance.GetTotalTime());
        playerHubStartAnalyticData.TrinketsUnlocked = Singleton<StatsManager>.Instance.GetTrinketsUnlocked();
        playerHubStartAnalyticData.KrakenWins = Singleton<StatsManager>.Instance.GetKrakenSwarmWins();
        // ProgressStatus is one of two fixed strings: "BeatSuperKraken" when GetBeatSuperKraken is
        // true, otherwise "Blank".
        playerHubStartAnalyticData.ProgressStatus = Singleton<StatsManager>.Instance.GetBeatSuperKraken() ? "BeatSuperKraken" : "Blank";

        // Call to post data
        StartCoroutine(Post(TABLE_PLAYER_HUB_START, playerHubStartAnalyticData));
    }

    //TutorialPrompt
    public void TutorialPrompt(bool _choseTutorial)
    {
        // Create data to upload
        TutorialPromptAnalyticData tutorialPromptAnalyticData = new TutorialPromptAnalyticData();
        tutorialPromptAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        tutorialPromptAnalyticData.PlayerID = playerID;
        tutorialPromptAnalyticData.Language = Singleton<OptionsManager>.Instance.GetLanguage();
        // The bool becomes the text "Yes" or "No" so the table stores a readable answer.
        tutorialPromptAnalyticData.TutorialResponse = _choseTutorial ? "Yes" : "No";

        // Call to post data
        StartCoroutine(Post(TABLE_TUTORIAL_PROMPT, tutorialPromptAnalyticData));
    }

    //PlayerRunStart
    public void PlayerRunStart(GamePlayer _gamePlayer)
    {
        // Create data to upload
        PlayerRunStartAnalyticData playerRunStartAnalyticData = new PlayerRunStartAnalyticData();
        // The character is read once and used both for the per-character run count and for the
        // Character text below.
        CharacterType loadCharacter = _gamePlayer.GetCharacterContentObject().Character;
        playerRunStartAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        // RunID ties this row to the matching end, death, damage, chest and shop rows of the same
        // run.
        playerRunStartAnalyticData.RunID = GameManager.Instance.GetRunID();
        playerRunStartAnalyticData.PlayerID = playerID;
        playerRunStartAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        playerRunStartAnalyticData.CharacterRunCount = Singleton<StatsManager>.Instance.GetCharacterRuns(loadCharacter);
        playerRunStartAnalyticData.Character = loadCharacter.ToString();
        playerRunStartAnalyticData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        playerRunStartAnalyticData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        playerRunStartAnalyticData.AccountLevel = _gamePlayer.GetAccountLevel();
        playerRunStartAnalyticData.CharacterLevel = _gamePlayer.GetCharacterLevel();

        // Call to post data
        StartCoroutine(Post(TABLE_PLAYER_RUN_START, playerRunStartAnalyticData));
    }

    //PlayerRunEnd
    public void PlayerRunEnd(GamePlayer _gamePlayer, int _totalScore)
    {
        // Create data to upload
        PlayerRunEndAnalyticsData playerRunEndData = new PlayerRunEndAnalyticsData();
        // Identity and loadout fields match PlayerRunStart, so start and end rows of one run can
        // be joined on RunID and PlayerID.
        playerRunEndData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        playerRunEndData.RunID = GameManager.Instance.GetRunID();
        playerRunEndData.PlayerID = playerID;
        playerRunEndData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        playerRunEndData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        playerRunEndData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        playerRunEndData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        playerRunEndData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        playerRunEndData.EndLoop = GameManager.Instance.LoopCount;
        // BiomeIndex is sent one-based: index 0 is reported as EndBiome 1, and index 2 as 3. The
        // same +1 is applied in every record that has an EndBiome field.
        playerRunEndData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        playerRunEndData.EndWave = GameManager.Instance.WaveNumberInBiome;

        // statIndex selects this player's slot in the per-run stat and trinket tables, so the
        // figures below are this player's own; _totalScore is taken from the caller as given.
        int statIndex = _gamePlayer.GetStatIndex();
        playerRunEndData.Points = _totalScore;
        playerRunEndData.Kills = GameStatsManager.Instance.GetKills(statIndex);
        playerRunEndData.Deaths = GameStatsManager.Instance.GetDeaths(statIndex);
        playerRunEndData.Rafts = GameStatsManager.Instance.GetRaftsBuilt(statIndex);
        playerRunEndData.SuperRafts = GameStatsManager.Instance.GetSuperRaftsBuilt(statIndex);
        playerRunEndData.DamageDealt = GameStatsManager.Instance.GetDamageDealt(statIndex);
        playerRunEndData.MoneySpent = GameStatsManager.Instance.GetMoneySpent(statIndex);
        playerRunEndData.CoinsSpent = GameStatsManager.Instance.GetCoinsSpent(statIndex);
        playerRunEndData.TrinketsAmount = TrinketManager.Instance.GetTrinketTotalCount(statIndex);

        // Call to post data
        StartCoroutine(Post(TABLE_PLAYER_RUN_END, playerRunEndData));
    }

    //PlayerDeath
    public void PlayerDeath(GamePlayer _gamePlayer, string _enemyName)
    {
        // Create data to upload
        PlayerDeathAnalyticData playerDeathAnalyticsData = new PlayerDeathAnalyticData();
        playerDeathAnalyticsData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        playerDeathAnalyticsData.RunID = GameManager.Instance.GetRunID();
        playerDeathAnalyticsData.PlayerID = playerID;
        playerDeathAnalyticsData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        playerDeathAnalyticsData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        playerDeathAnalyticsData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        playerDeathAnalyticsData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        playerDeathAnalyticsData.AccountLevel = _gamePlayer.GetAccountLevel();
        playerDeathAnalyticsData.CharacterLevel = _gamePlayer.GetCharacterLevel();
        
        playerDeathAnalyticsData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        playerDeathAnalyticsData.EndLoop = GameManager.Instance.LoopCount;
        playerDeathAnalyticsData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        playerDeathAnalyticsData.EndWave = GameManager.Instance.WaveNumberInBiome;
        // _enemyName is stored exactly as passed, with no check for null or empty text.
        playerDeathAnalyticsData.EnemyKilledBy = _enemyName;
        // Only x and y of the center transform's world position are kept; z is dropped.
        playerDeathAnalyticsData.PosX = _gamePlayer.GetCenterTransform().position.x;
        playerDeathAnalyticsData.PosY = _gamePlayer.GetCenterTransform().position.y;
        
        // Call to post data
        StartCoroutine(Post(TABLE_PLAYER_DEATH, playerDeathAnalyticsData));
    }

    // SquadRunEnd
    public void SquadRunEnd(string _runModType)
    {
        // Create data to upload
        SquadRunEndAnalyticsData squadRunEndAnalyticsData = new SquadRunEndAnalyticsData();
        // Squad records describe the whole group, so they carry no PlayerID or per-player loadout.
        squadRunEndAnalyticsData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        squadRunEndAnalyticsData.RunID = GameManager.Instance.GetRunID();
        // One of Local, Online or Solo, chosen by GetGroupSizeType below.
        squadRunEndAnalyticsData.GroupSizeType = GetGroupSizeType();
        squadRunEndAnalyticsData.PlayerAmount = GameManager.Instance.GetRealGamePlayersCount();
        squadRunEndAnalyticsData.RunType = _runModType;
        // RunTime is stored as whatever string GetGameTime returns.
        squadRunEndAnalyticsData.RunTime = GameManager.Instance.GetGameTime();
        squadRunEndAnalyticsData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        squadRunEndAnalyticsData.EndLoop = GameManager.Instance.LoopCount;
        squadRunEndAnalyticsData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        squadRunEndAnalyticsData.EndWave = GameManager.Instance.WaveNumberInBiome;

        // Squad-wide totals, unlike the per-player figures in PlayerRunEnd, which are looked up by
        // stat index.
        squadRunEndAnalyticsData.TotalSquadTrinkets = TrinketManager.Instance.GetTrinketSquadTotalCount();
        squadRunEndAnalyticsData.MoneyCollected = GameStatsManager.Instance.GetMoneyTotal();
        squadRunEndAnalyticsData.CoinsCollected = GameStatsManager.Instance.GetCoinsTotal();
        
        // Call to post data
        StartCoroutine(Post(TABLE_SQUAD_RUN_END, squadRunEndAnalyticsData));
    }

    //EnemyDamageTracker
    public void EnemyDamageTracker(GamePlayer _gamePlayer)
    {
        // Create data to upload
        EnemyDamageAnalyticData enemyDamageAnalyticData = new EnemyDamageAnalyticData();
        enemyDamageAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        enemyDamageAnalyticData.RunID = GameManager.Instance.GetRunID();
        enemyDamageAnalyticData.PlayerID = playerID;
        enemyDamageAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();

        enemyDamageAnalyticData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        enemyDamageAnalyticData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        enemyDamageAnalyticData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        enemyDamageAnalyticData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        enemyDamageAnalyticData.EndLoop = GameManager.Instance.LoopCount;
        enemyDamageAnalyticData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        enemyDamageAnalyticData.EndWave = GameManager.Instance.WaveNumberInBiome;

        // These defaults are what remain in a slot when the list has fewer than three entries, so
        // an empty slot reads as "Blank" with value 0 rather than null.
        enemyDamageAnalyticData.DamageName_1 = "Blank";
        enemyDamageAnalyticData.DamageValue_1 = 0;
        enemyDamageAnalyticData.DamageName_2 = "Blank";
        enemyDamageAnalyticData.DamageValue_2 = 0;
        enemyDamageAnalyticData.DamageName_3 = "Blank";
        enemyDamageAnalyticData.DamageValue_3 = 0;

        // Sort below works in place on the list returned here.
        List<EnemyDamageData> topDamagesAmount = _gamePlayer.GetTopEnemyDamageData();

        //sort them
        // Sort the list by TotalDamage in descending order
        topDamagesAmount.Sort((a, b) => b.TotalDamage.CompareTo(a.TotalDamage));
        // Comparing b to a orders largest first: totals 5, 20, 12 become 20, 12, 5. Capping at
        // three keeps the loop within the three slots. With two entries, only slots 1 and 2 are
        // filled and slot 3 keeps its defaults.
        int capCount = Mathf.Min(topDamagesAmount.Count, 3);

        for (int i = 0; i < capCount; i++)
        {
            EnemyDamageData indexedData = topDamagesAmount[i];

            // Loop index i maps to slot i + 1; capCount is at most 3, so the default branch is not
            // reached.
            switch (i)
            {
                case 0:
                    enemyDamageAnalyticData.DamageName_1 = indexedData.Enemy.ToString();
                    enemyDamageAnalyticData.DamageValue_1 = indexedData.TotalDamage;
                    break;
                case 1:
                    enemyDamageAnalyticData.DamageName_2 = indexedData.Enemy.ToString();
                    enemyDamageAnalyticData.DamageValue_2 = indexedData.TotalDamage;
                    break;
                case 2:
                    enemyDamageAnalyticData.DamageName_3 = indexedData.Enemy.ToString();
                    enemyDamageAnalyticData.DamageValue_3 = indexedData.TotalDamage;
                    break;
                default:
                    break;
            }
        }
        
        // Call to post data
        StartCoroutine(Post(TABLE_ENEMY_DAMAGE, enemyDamageAnalyticData));
    }

    //ChestTrinketCall
    public void ChestTrinketCall(GamePlayer _gamePlayer, ChestValues _chestValues, int _chosenIndex)
    {
        // Create data to upload
        ChestTrinketAnalyticData chestTrinketAnalyticData = new ChestTrinketAnalyticData();
        chestTrinketAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        chestTrinketAnalyticData.RunID = GameManager.Instance.GetRunID();
        chestTrinketAnalyticData.PlayerID = playerID;
        chestTrinketAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        chestTrinketAnalyticData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        chestTrinketAnalyticData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        chestTrinketAnalyticData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();

        // The Rarity value comes from the chest itself; the player and run fields above place the
        // choice in context.
        chestTrinketAnalyticData.Rarity = _chestValues.Rarity.ToString();
        // _chosenIndex must be a valid index into Trinkets; an out-of-range value throws here,
        // before anything is posted.
        chestTrinketAnalyticData.ChosenTrinket = _chestValues.Trinkets[_chosenIndex].ToString();

        // otherCounter counts the trinkets not chosen and routes the first to OtherTrinket1 and
        // the second to OtherTrinket2. With three trinkets and _chosenIndex 1, OtherTrinket1 is
        // Trinkets[0] and OtherTrinket2 is Trinkets[2]. A fourth trinket is counted but not
        // recorded, and with only two trinkets OtherTrinket2 stays null.
        int otherCounter = 0;
        for (int i = 0; i < _chestValues.Trinkets.Length; i++)
        {
            if (i != _chosenIndex)
            {
                if (otherCounter == 0) //Other 1 here
                {
                    chestTrinketAnalyticData.OtherTrinket1 = _chestValues.Trinkets[i].ToString();
                }
                else if (otherCounter == 1) //Other 2 here
                {
                    chestTrinketAnalyticData.OtherTrinket2 = _chestValues.Trinkets[i].ToString();
                }

                otherCounter += 1;
            }
        }
        
        // Call to post data
        StartCoroutine(Post(TABLE_CHEST_TRINKET, chestTrinketAnalyticData));
    }

    // TableShopPurchaseCall 
    public void TableShopPurchaseCall(GamePlayer _gamePlayer, string _chosenItem, ShopShipItemValues _shopValues)
    {
        // Create data to upload
        ShopTablePurchaseAnalyticData shopAnalyticData = new ShopTablePurchaseAnalyticData();
        shopAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        shopAnalyticData.RunID = GameManager.Instance.GetRunID();
        shopAnalyticData.PlayerID = playerID;
        shopAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        shopAnalyticData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        shopAnalyticData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        shopAnalyticData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        shopAnalyticData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        shopAnalyticData.EndLoop = GameManager.Instance.LoopCount;
        shopAnalyticData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        // The money total is read when this method runs, so whether it reflects the purchase
        // depends on when the caller invokes it.
        shopAnalyticData.TotalDollars = _gamePlayer.GetCurrentMoney();
        shopAnalyticData.ShipType = _shopValues.ShopName;
        shopAnalyticData.ChosenItem = _chosenItem;

        // Copies shop item names by position into the fixed Item1 to Item8 fields; names past the
        // eighth are ignored and missing positions stay null.
        for (int i = 0; i < _shopValues.ShopItemNames.Count; i++)
        {
            switch (i)
            {
                case 0:
                    shopAnalyticData.Item1 = _shopValues.ShopItemNames[i];
                    break;
                case 1:
                    shopAnalyticData.Item2 = _shopValues.ShopItemNames[i];
                    break;
                case 2:
                    shopAnalyticData.Item3 = _shopValues.ShopItemNames[i];
                    break;
                case 3:
                    shopAnalyticData.Item4 = _shopValues.ShopItemNames[i];
                    break;
                case 4:
                    shopAnalyticData.Item5 = _shopValues.ShopItemNames[i];
                    break;
                case 5:
                    shopAnalyticData.Item6 = _shopValues.ShopItemNames[i];
                    break;
                case 6:
                    shopAnalyticData.Item7 = _shopValues.ShopItemNames[i];
                    break;
                case 7:
                    shopAnalyticData.Item8 = _shopValues.ShopItemNames[i];
                    break;
                default:
                    break;
            }
        }
        
        // Call to post data
        StartCoroutine(Post(TABLE_SHOP_PURCHASE, shopAnalyticData));
    }

    // PassengerShopPurchaseCall 
    public void PassengerShopPurchaseCall(GamePlayer _gamePlayer, string _shopKeepType, string _chosenItem, string _otherItem)
    {
        // Create data to upload
        ShopPassengerPurchaseAnalyticData passengerShopAnalyticData = new ShopPassengerPurchaseAnalyticData();
        passengerShopAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        passengerShopAnalyticData.RunID = GameManager.Instance.GetRunID();
        passengerShopAnalyticData.PlayerID = playerID;
        passengerShopAnalyticData.RunCount = Singleton<StatsManager>.Instance.GetRuns();
        passengerShopAnalyticData.Character = _gamePlayer.GetCharacterContentObject().Character.ToString();
        passengerShopAnalyticData.Weapon = _gamePlayer.GetChosenWeaponContentObject().Weapon.ToString();
        passengerShopAnalyticData.SuperRaft = _gamePlayer.GetSuperRaftContentObject().RaftType.ToString();
        passengerShopAnalyticData.EndBiomeName = GameManager.Instance.GetCurrentBiome().Biome.ToString();
        passengerShopAnalyticData.EndLoop = GameManager.Instance.LoopCount;
        passengerShopAnalyticData.EndBiome = GameManager.Instance.BiomeIndex + 1;
        // Passenger purchases record the player's coins, where table shop purchases record money
        // in TotalDollars.
        passengerShopAnalyticData.TotalCoins = _gamePlayer.GetCurrentCoins();
        passengerShopAnalyticData.Shopkeep = _shopKeepType;
        passengerShopAnalyticData.ChosenItem = _chosenItem;
        // The shopkeep type and both item names are stored as given by the caller, without
        // validation.
        passengerShopAnalyticData.OtherItem = _otherItem;
        
        // Call to post data
        StartCoroutine(Post(TABLE_PASSENGER_PURCHASE, passengerShopAnalyticData));
    }

    //SystemSpecsCall
    public void SystemSpecsCall()
    {
        // Create data to upload
        SystemSpecAnalyticData systemSpecAnalyticData = new SystemSpecAnalyticData();
        // Run and loadout fields are absent here; this record describes the machine and build, not
        // a run.
        systemSpecAnalyticData.VersionNumber = Torrolin.Works.Telrifen.GetCompiledVersion();
        systemSpecAnalyticData.PlayerID = playerID;
        systemSpecAnalyticData.Language = Singleton<OptionsManager>.Instance.GetLanguage();
        systemSpecAnalyticData.Genuine = Singleton<OptionsManager>.Instance.GetBuildGenuineType().ToString();
        // The hardware values come straight from Unity's SystemInfo; systemMemorySize and
        // graphicsMemorySize are reported in megabytes.
        systemSpecAnalyticData.OSFamily = SystemInfo.operatingSystemFamily.ToString();
        systemSpecAnalyticData.OS = SystemInfo.operatingSystem;
        systemSpecAnalyticData.Model = SystemInfo.deviceModel;
        systemSpecAnalyticData.CPU = SystemInfo.processorType;
        systemSpecAnalyticData.RAM = SystemInfo.systemMemorySize;
        systemSpecAnalyticData.GPU = SystemInfo.graphicsDeviceName;
        systemSpecAnalyticData.VRAM = SystemInfo.graphicsMemorySize;

        // Call to post data
        StartCoroutine(Post(TABLE_SYSTEM_SPECS, systemSpecAnalyticData));
    }

    // Returns a string describing local, online, or solo mode
    public string GetGroupSizeType()
    {
        // Local is tested before online, so if both checks were true the result would be Local;
        // Solo is the fallback when neither is.
        if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
        {
            return PlayerGroupSizeType.Local.ToString();
        }
        else if (Singleton<MainManager>.Instance.CheckIfOnlineMultiplayer())
        {
            return PlayerGroupSizeType.Online.ToString();
        }
        else
        {
            return PlayerGroupSizeType.Solo.ToString();
        }
    }

    private bool CanUploadData()
    {
        // When ConfigManager reports a non-debug build, the result follows on; when it reports
        // debug, the result follows debugOn. For example, on true and debugOn false uploads in a
        // release build but not in a debug one.
        return (on && Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug() == false) || (debugOn && Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug() == true);
    }

    // Web Form is supposed to follow this
    class AnalyticsFormData
    {
        /// <summary>
        /// These three public fields are what Post hands to the serializer, so they form the outer
        /// object of the request body with the record nested under data.
        /// </summary>
        public string token;
        public string table;
        public AnalyticsData data;

        public AnalyticsFormData(string _token, string _table, AnalyticsData _data)
        {
            token = _token;
            table = _table;
            data = _data;
        }
    }
}

// Base class for Analytics Types
[System.Serializable]
public class AnalyticsData
{

}

/// <summary>
/// Filled only by PlayerHubStart; unlike the in-run records it has no RunID, so its rows link to a
/// player only through PlayerID.
/// </summary>
public class PlayerHubStartAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string PlayerID;
    public string Language;

    public int RunCount;
    public int LoopCount;
    public float AccountLevel;
    /// <summary>
    /// A formatted text value from FormatTime_Hours rather than a number of seconds.
    /// </summary>
    public string TotalTime;
    public int TrinketsUnlocked;
    public int KrakenWins;
    public string ProgressStatus;
}

/// <summary>
/// Filled only by TutorialPrompt; TutorialResponse holds "Yes" or "No".
/// </summary>
public class TutorialPromptAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string PlayerID;
    public string Language;

    public string TutorialResponse;
}

/// <summary>
/// Filled only by PlayerRunStart; RunCount is the overall StatsManager count and CharacterRunCount
/// the count for the chosen character.
/// </summary>
public class PlayerRunStartAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;

    public int RunCount;
    public int CharacterRunCount;
    public string Character;
    public string Weapon;
    public string SuperRaft;
    public float AccountLevel;
    public float CharacterLevel;
}

/// <summary>
/// Filled only by PlayerRunEnd; every field from Points onward except Points is looked up by that
/// player's stat index.
/// </summary>
public class PlayerRunEndAnalyticsData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;

    public int RunCount;
    public string Character;
    public string Weapon;
    public string SuperRaft;

    public string EndBiomeName;
    public int EndLoop;
    /// <summary>
    /// EndBiome is the one-based biome position, while EndBiomeName holds the biome's enum text.
    /// </summary>
    public int EndBiome;
    public int EndWave;

    public int Points;
    public int Kills;
    public int Deaths;
    public int Rafts;
    public int SuperRafts;
    public float DamageDealt;
    public int TrinketsAmount;
    public int MoneySpent;
    public int CoinsSpent;
}

/// <summary>
/// Filled only by PlayerDeath; it repeats the run-start loadout and levels so each death can be
/// read on its own.
/// </summary>
public class PlayerDeathAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;

    public int RunCount;
    public string Character;
    public string Weapon;
    public string SuperRaft;
    public float AccountLevel;
    public float CharacterLevel;

    public string EndBiomeName;
    public int EndLoop;
    public int EndBiome;
    public int EndWave;

    public string EnemyKilledBy;
    /// <summary>
    /// PosX and PosY are world coordinates of the player's center transform at death.
    /// </summary>
    public float PosX;
    public float PosY;
}

/// <summary>
/// Filled only by SquadRunEnd; one row per run for the whole group.
/// </summary>
public class SquadRunEndAnalyticsData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string GroupSizeType;
    public int PlayerAmount;
    public string RunType;
    public string RunTime;

    public string EndBiomeName;
    public int EndLoop;
    public int EndBiome;
    public int EndWave;

    public int TotalSquadTrinkets;
    public int MoneyCollected;
    public int CoinsCollected;
}

/// <summary>
/// Three fixed name and value pairs in descending total damage order; pairs past the list's length
/// hold "Blank" and 0.
/// </summary>
public class EnemyDamageAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;
    public int RunCount;

    public string Character;
    public string Weapon;
    public string SuperRaft;

    public string EndBiomeName;
    public int EndLoop;
    public int EndBiome;
    public int EndWave;

    public string DamageName_1;
    public float DamageValue_1;
    public string DamageName_2;
    public float DamageValue_2;
    public string DamageName_3;
    public float DamageValue_3;
}

/// <summary>
/// Filled only by ChestTrinketCall; ChosenTrinket is the picked entry and the two Other fields are
/// the first two remaining entries in array order.
/// </summary>
public class ChestTrinketAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;
    public int RunCount;

    public string Character;
    public string Weapon;
    public string SuperRaft;

    public string Rarity;
    public string ChosenTrinket;
    public string OtherTrinket1;
    public string OtherTrinket2;
}

/// <summary>
/// Filled only by TableShopPurchaseCall; Item1 to Item8 mirror the first eight ShopItemNames in
/// order.
/// </summary>
public class ShopTablePurchaseAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;
    public int RunCount;
    public string Character;
    public string Weapon;
    public string SuperRaft;
    public string EndBiomeName;
    public int EndLoop;
    public int EndBiome;

    public int TotalDollars;
    public string ShipType;
    public string ChosenItem;
    public string Item1;
    public string Item2;
    public string Item3;
    public string Item4;
    public string Item5;
    public string Item6;
    public string Item7;
    public string Item8;
}

/// <summary>
/// Filled only by PassengerShopPurchaseCall; it records one chosen item and one alternative rather
/// than a full item list.
/// </summary>
public class ShopPassengerPurchaseAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;
    public int RunCount;

    public string Character;
    public string Weapon;
    public string SuperRaft;
    public string EndBiomeName;
    public int EndLoop;
    public int EndBiome;

    public int TotalCoins;
    public string Shopkeep;
    public string ChosenItem;
    public string OtherItem;
}

/// <summary>
/// Filled only by SystemSpecsCall, which runs once after the player identifier is read.
/// </summary>
public class SystemSpecAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string PlayerID;
    public string Language;
    public string Genuine;
    public string OSFamily;
    public string OS;
    public string Model;
    public string CPU;
    /// <summary>
    /// Whole megabytes from SystemInfo.systemMemorySize; VRAM likewise from graphicsMemorySize.
    /// </summary>
    public int RAM;
    public string GPU;
    public int VRAM;
}

// Not active

public class DisconnectAnalyticData : AnalyticsData
{
    /// <summary>
    /// Holds only identity, Character and Weapon, plus DisconnectType as free text; there is no
    /// RunCount or SuperRaft field.
    /// </summary>
    public string VersionNumber;
    public string RunID;
    public string PlayerID;

    public string Character;
    public string Weapon;

    public string DisconnectType;
}

/// <summary>
/// AverageFPS, AveragePing, LowestPing and HighestPing are all whole numbers, so any fractional
/// averages would need rounding before being stored.
/// </summary>
public class StabilityAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string RunID;
    public string PlayerID;

    public string Character;
    public string Weapon;
    public int AverageFPS;
    public int AveragePing;

    public int LowestPing;
    public int HighestPing;
}

/// <summary>
/// EndBiome and EndWave are strings here, while the records built by AnalyticsManager store them as
/// int.
/// </summary>
public class ErrorCallAnalyticData : AnalyticsData
{
    public string VersionNumber;
    public string PlayerID;
    public string EndBiome;
    public string EndWave;
    public string Error;
}

/// <summary>
/// Holds only integer x and y, with no version or player fields, unlike the float PosX and PosY in
/// PlayerDeathAnalyticData.
/// </summary>
public class HeatmapAnalyticsData : AnalyticsData
{
    public int x;
    public int y;
}
