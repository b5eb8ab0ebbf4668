using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using Torrolin.Works;

public class HubManager : NetworkBehaviour
{
    // *******
    // Singleton Logic
    // *******
    #region SINGLETON LOGIC

    public static HubManager Instance;
    #endregion

    // *******
    // Constants
    // *******
    #region CONSTANTS
    public const int COSMETIC_SHOP_ITEM_COUNT = 4;
    public const float HUB_PLAYER_SPEED = 8f;
    private const float HUB_READY_TIMER = 5f;
    private const float HUB_READY_TIMER_HOST = 15f;
    #endregion



    // *******
    // SerializedField Properties
    // *******
    #region SERIALIZED PROPERTIES
    [Header("References")]
    [SerializeField] private BiomeContentObject hubBiomeContent;
    [SerializeField] private CameraController mainCamera;
    [SerializeField] private HubSpawnWellController spawnWellController;
    [SerializeField] private ReadyRaftController readyRaftController;
    [SerializeField] private LobbyGhostHandlerController lobbyGhostHandler;
    [SerializeField] private LobbyGhostDisplayController lobbyGhostDisplay;
    [SerializeField] private Transform krakenStatue;
    [Header("Canvas References")]
    [SerializeField] private CanvasGroup hubCanvasGroup;
    [SerializeField] private ShowControlsMenuController showControlsScreen;
    [SerializeField] private MatchmakerMenuController matchmakingScreen;
    [SerializeField] private ModifierMenuController modifierScreen;
    [SerializeField] private NewsboardMenuController newsBoardScreen;
    [SerializeField] private PunchCardMenuController punchCardScreen;
    [SerializeField] private MissionMenuController missionScreen;
    [SerializeField] private HubShopMenuController hubShopScreen;
    [Header("Money References")]
    [SerializeField] private CanvasGroup moneyCg;
    [SerializeField] private TMP_Text bottleText;
    [SerializeField] private TMP_Text coinText;
    [Header("Ready Countdown")]
    [SerializeField] private CanvasGroup gameCountdownCg;
    [SerializeField] private TMP_Text gameCountdownHeaderText;
    [SerializeField] private TMP_Text gameCountdownNumberText;
    [SerializeField] private Image gameCountdownIconBacking;
    [Header("Hub Players")]
    [SerializeField] private List<HubPlayer> hubPlayers = new List<HubPlayer>(); // A reference to all the HubPlayers
    [SerializeField] private SRBTNetworkRoomPlayer roomPlayerRef;
    [Header("Camera")]
    [SerializeField] private Vector2 playerMaxDistanceSize = new Vector2(50, 40); // The amount of size for the playerDistanceMax for this biome
    [SerializeField] private Vector2 playerMaxDistanceOffset = Vector2.zero; // The amount of offset for the playerDistanceMax for this biome
    [Header("Start Game")]
    [SyncVar][SerializeField] private bool hubStartingGame;
    [SyncVar][SerializeField] private bool hubReadyCountdown;
    [SyncVar][SerializeField] private float hubReadyTimer;
    [SyncVar][SerializeField] private int spawnWellCount = -1;
    [Header("Audio")]
    [SerializeField] private FMODAudio audioReadyCountdown;
    [SerializeField] private FMODAudio audioReadyCountdownFinal;
    [Header("Tutorial")]
    [SerializeField] private GameObject tutorialDockBlocker;
    [SerializeField] private Transform tutorialPointStart;
    [Header("Start Tutorial")]
    [SerializeField] private Transform[] tutorialPoints = new Transform[3];
    [SerializeField] private Transform[] tutorialTourPoints = new Transform[4];
    protected List<ContentObject> dailyShop_HammerSkins = new List<ContentObject>(); // The daily hammer skins offered in the shop
    protected List<ContentObject> dailyShop_Emotes = new List<ContentObject>(); // The daily emotes offered in the shop
    protected List<ContentObject> dailyShop_Banners = new List<ContentObject>(); // The daily banner skins offered in the shop
    #endregion



    // *******
    // My Functions
    // *******
    #region MY FUNCTIONS

    #region Awake

    // Awake sets my singleton logic
    private void Awake()
    {
        // A second HubManager destroys its own object and leaves the first as Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        // Loads in the hub area
        LoadHubArea();
    }

    #endregion



    #region Start

    // Start is our initialization function
    void Start()
    {
        // First, close out the current popup which would have been the connecting screen
        MainManager.Instance.CloseCurrentPopup();

        // Stop all sound effects that may hav eleft over from previous scene
        FMODManager.Instance.StopSoundEffects(true);

        // Remember we're in the hub
        MainManager.Instance.SetInMenu(false);

        // QOL for saving options file after entering the hub
        SavingManager.Instance.Save(StatsManager.Instance.GetOptionsSaveFile());

        // Clear out our current behavior cause we spawn in a new queue behavior right away
        if (isServer)
        {
            // Only the server clears the lobby game state. Every peer resets its own behaviour and
            // direct-join flag.
            QueueManager.Instance.SetLobbyGameState(false);
        }
        QueueManager.Instance.SetCurrentBehavior(QueueBehaviorType.Idle);
        QueueManager.Instance.SetDirectJoining(false);

        // Set the biome music and ambience
        GetHubBiomeContent().GetSong().PlayMusic();
        GetHubBiomeContent().GetAmbience().PlayAmbience();

        // Clear out our current players if we happened to come back to Hubworld
        ClearHubPlayers();

        // Clear out the start game values
        hubReadyTimer = HUB_READY_TIMER;

        // Start the slow update function
        StartCoroutine(SlowUpdate());

        // Rich Presence debug updates
        APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().RichUpdatePresenceArea("Raftport");

        // Rich Presence start hub
        APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().HubManagerStart();

        // Instantly whoosh the screen effect away
        UIEffectManager.Instance.ToggleFade(UIEffectActivate.OverrideOff);
        UIEffectManager.Instance.ToggleBlur(UIEffectActivate.OverrideOff);

        // Clear out the last match's daily
        OptionsManager.Instance.SetRunModType(RunModType.Default);

        // Just in case we didn't already get rid of the connecting screed when we started != remove it.
        MainManager.Instance.GetConnectingScreen().HideConnectingScreen();

        // Hide ALL tutorial prompts
        MainManager.Instance.GetTutorialInfoController().HideTutorialPrompt(TutorialPromptType.Null);
        
        // Reset all the required cutscene values
        CutsceneManager.Instance.ResetValues();

        // Start the hub with Analytics
        AnalyticsManager.Instance.PlayerHubStart();

        // Remove blank inputs
        InputHandlerManager.Instance.RemoveBlankPlayers();

        // Any time we load into Raftport, generate a daily build
        // This is the first step to generating a fun playable each day
        ContentManager.Instance.GenerateWeeklyBuild(1);
    }
    #endregion

    #region Update

    // Update is called once per frame
    void Update()
    {
        // * Check if we're starting the game
        CheckToStartCountdown();
        CountdownLogic();

        // * Refresh our displays
        RefreshUIDisplay();

        // * Ensure our hub player count stays accurate to active players
        HubPlayerCountChecker();

        // New Day Logic
        CheckIfNextDayLogic();
    }

    // We use a slow update for performance heavy cost of checking an array every frame. 250ms is fine.
    IEnumerator SlowUpdate()
    {
        // Runs for the object's lifetime and checks every 0.25 seconds instead of every frame.
        while (true)
        {
            // * Create Hub Players
            yield return CoolFunctions.GetWait(0.25f);
            // No hub players are created or added while the ready countdown runs.
            if (!GetHubReadyCountdown())
            {
                CheckToCreateHubPlayer();
            }
        }
    }
    private int hubPlayerCountChecker = 0;
    private void HubPlayerCountChecker()
    {
        // Only runs when the count of filled slots changes, not every frame.
        if (hubPlayerCountChecker != GetHubPlayersCount())
        {
            hubPlayerCountChecker = GetHubPlayersCount();
            // Rich Presence player count change
            APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().HubPlayerCountChange();
            // A tutorial with more than one player turns off the daily or weekly run modifier.
            if (OptionsManager.Instance.GetTutorialActive() && GetHubPlayersCount() > 1)
            {
                // We don't want daily challenges if we're doing a tutorial
                OptionsManager.Instance.SetRunModType(RunModType.Default);
            }
            RemoveBlankHubPlayers();
            // So we can generate a new daily for each player who joins (but not 2 new dailies bc host is also joining)
            ContentManager.Instance.GenerateWeeklyBuild(MainManager.Instance.GetPlayerCount());
        }
    }
    private void RemoveBlankHubPlayers()
    {
        int blankIndex = -1;
        for (int i = 0; i < hubPlayers.Count; i++)
        {
            if (hubPlayers[i] == null)
            {
                blankIndex = i;
                break;
            }
        }

        if (blankIndex != -1)
        {
            hubPlayers.RemoveAt(blankIndex);
            // Removes one null slot per call and recurses until none are left. The else branch
            // then pads the list back to four slots.
            RemoveBlankHubPlayers();
        }
        else
        {
            // The list is kept at no fewer than four entries, with nulls as empty slots, because
            // AddHubPlayer can only place a player into a null slot.
            if (hubPlayers.Count < MainManager.MAX_PLAYER_COUNT)
            {
                int difference = MainManager.MAX_PLAYER_COUNT - hubPlayers.Count;
                for (int i = 0; i < difference; i++)
                {
                    hubPlayers.Add(null);
                }
            }
            return;
        }
    }
    private void RefreshUIDisplay()
    {
        // Init our logic
        CoolFunctions.DisplayCanvasGroup(moneyCg, !MainManager.Instance.GetDemoOrShowcase() && !MainManager.Instance.GetInMenu() && !PauseManager.Instance.Paused); // We have some UI that we never want to show while in showcase mode, but gotta keep the hub scene intact
        // The whole UI on our camera
        CoolFunctions.DisplayCanvasGroup(hubCanvasGroup, OptionsManager.Instance.GetDisplayUI(), true); // The options setting is a valid boolean input
        // The credits UI on camera
        bottleText.text = StatsManager.Instance.GetBottles().ToString() ?? "";
        coinText.text = StatsManager.Instance.GetCoins().ToString() ?? "";
    }
    #endregion
    #endregion

    #region HUBMANAGER FUNCTIONS
    // Loads the hub area setup
    private void LoadHubArea()
    {
        // Grab our stored player max distance values (not using these values currently, setup to just use values locally)
        playerMaxDistanceSize = new Vector2(60, 40);
        playerMaxDistanceOffset = Vector2.zero;
        // The camera limits are set here from fixed values, so the serialized camera fields are
        // overwritten.
        mainCamera.SetMaxDistanceSize(playerMaxDistanceSize);
        mainCamera.SetMaxDistanceOffset(playerMaxDistanceOffset);

        // Setup the defaults for the daily
        SetLocalDate();
    }

    // Generates the daily items for the current player group
    public void GenerateDailyShopItems(NPCContentObject _npc)
    {
        if (_npc != null)
        {
            // When an item is already in the list, i is stepped back so the same index is asked
            // for again. The loop therefore only moves on once a new item is added.
            for (int i = 0; i < COSMETIC_SHOP_ITEM_COUNT; i++)
            {
                // Get the daily item for this index from the NPC
                ContentObject _item = _npc.GetDailyCosmeticShopItem(i);
                // Now we determine where this item goes, based on the NPC type
                if (_npc.NpcType == NPCType.Banners)
                {
                    // We got the banners NPC, so this cosmetic item must be a banner skin type item
                    if (!dailyShop_Banners.Contains(_item))
                    {
                        // Add it to the list as long as its not already in the list!
                        dailyShop_Banners.Add(_item);
                    }
                    else
                    {
                        // If the content was already in the list, reduce the index by 1. Just do this same steps all over again.
                        i--;
                    }
                }
                else if (_npc.NpcType == NPCType.Emote)
                {
                    // We got the emote NPC, so this cosmetic item must be an emote type item
                    if (!dailyShop_Emotes.Contains(_item))
                    {
                        // Add it to the list as long as its not already in the list!
                        dailyShop_Emotes.Add(_item);
                    }
                    else
                    {
                        // If the content was already in the list, reduce the index by 1. Just do this same steps all over again.
                        i--;
                    }
                }
                else if (_npc.NpcType == NPCType.Hammer)
                {
                    // We got the hammer NPC, so this cosmetic item must be a hammer skin type item
                    if (!dailyShop_HammerSkins.Contains(_item))
                    {
                        // Add it to the list as long as its not already in the list!
                        dailyShop_HammerSkins.Add(_item);
                    }
                    else
                    {
                        // If the content was already in the list, reduce the index by 1. Just do this same steps all over again.
                        i--;
                    }
                }
            }
        }
    }
    #endregion

    #region GETTERS AND SETTERS

    // Returns if we are starting the game
    public bool GetHubStartingGame()
    {
        return hubStartingGame;
    }
    // Returns if the ready countdown is running
    public bool GetHubReadyCountdown()
    {
        return hubReadyCountdown;
    }
    // Returns the hub ready countdown value for us to start the game - Used by external sources such as the well
    public float GetHubReadyTimer()
    {
        return hubReadyTimer;
    }

    // returns the main camera component
    public CameraController GetMainCamera()
    {
        return mainCamera;
    }

    // Returns the well script component
    public HubSpawnWellController GetSpawnWellController()
    {
        return spawnWellController;
    }

    // Returns the hub player list
    public List<HubPlayer> GetHubPlayers()
    {
        return hubPlayers;
    }
    // Returns the active hub players currently in this hub
    public int GetHubPlayersCount()
    {
        // Counts only the filled slots. The null padding kept by ClearHubPlayers and
        // RemoveBlankHubPlayers is not counted.
        int hubPlayerCount = 0;
        for (int i = 0; i < hubPlayers.Count; i++)
        {
            if (hubPlayers[i] != null)
            {
                hubPlayerCount++;
            }
        }
        return hubPlayerCount;
    }
    // Returns a player in the hub if its there, null if it isnt
    public HubPlayer TryGetHubPlayer(int _index)
    {
        if (RealPlayerIndexCheck(_index))
        {
            return hubPlayers[_index];
        }
        return null;
    }
    // Returns true if we have a hub player or not
    public static bool RealPlayerIndexCheck(int _index)
    {
        // The upper bound is the number of non-null entries, not the list length with its null
        // padding.
        if (_index >= 0 && _index < Instance.GetHubPlayersCount())
        {
            // This player exists, so they are playing the game!
            return true;
        }
        return false;
    }
    // Returns true if we're single player or not
    public bool IsSinglePlayer()
    {
        return GetHubPlayersCount() <= 1;
    }
    // Returns all the biome content and such
    public BiomeContentObject GetHubBiomeContent()
    {
        return hubBiomeContent;
    }
    // Returns the max distance size from the camera while in here
    public Vector2 GetPlayerMaxDistanceSize()
    {
        return playerMaxDistanceSize;
    }

    // Returns the max distance offset from the camera while in here
    public Vector2 GetPlayerMaxDistanceOffset()
    {
        return playerMaxDistanceOffset;
    }

    // Returns the matchmaker UI script component
    public MatchmakerMenuController GetMatchmakerMenuController()
    {
        return matchmakingScreen;
    }

    // Returns the modifier UI script component
    public ModifierMenuController GetModfierMenuController()
    {
        return modifierScreen;
    }
    public NewsboardMenuController GetNewsboardMenuController()
    {
        return newsBoardScreen;
    }
    // Returns the punchcard UI script component
    public PunchCardMenuController GetPunchCardMenuController()
    {
        return punchCardScreen;
    }
    // Returns the Mission UI script component
    public MissionMenuController GetMissionMenuController()
    {
        return missionScreen;
    }
    // Returns the shop UI script component
    public HubShopMenuController GetHubShopMenuController()
    {
        return hubShopScreen;
    }
    private bool CheckIfHostIsReady()
    {
        bool hostReady = false;
        if (SRBTNetworkRoomManager.Instance.GetHostRoomPlayer() != null)
        {
            if (SRBTNetworkRoomManager.Instance.GetHostRoomPlayer().readyToBegin)
            {
                hostReady = true;
            }
        }
        return hostReady;
    }
    private float GetStartingHubReadyTimer()
    {
        // If the host is ready but not everyone is, the longer 15 second timer is used. If all
        // players are ready, the 5 second timer is used.
        if (CheckIfHostIsReady() && !SRBTNetworkRoomManager.Instance.allPlayersReady)
        {
            return HUB_READY_TIMER_HOST;
        }
        return HUB_READY_TIMER;
    }
    private bool GetAbleToStartReadyTimer()
    {
        // The countdown may run when either the host is ready or every player is ready.
        return CheckIfHostIsReady() || SRBTNetworkRoomManager.Instance.allPlayersReady;
    }

    // Returns the ReadyRaftController
    public ReadyRaftController GetReadyRaftController()
    {
        return readyRaftController;
    }
    // Returns the gameobject we're using just for referenceability of tutorial interactions
    public GameObject GetTutorialDockBlocker()
    {
        return tutorialDockBlocker;
    }
    // Returns the number of game tutorial points
    public int GetGameTutorialPointLength()
    {
        return tutorialPoints.Length;
    }
    // Returns the number of hub tour points
    public int GetHubTourPointLength()
    {
        return tutorialTourPoints.Length;
    }
    // Returns the tutorial point specified - Returns null if it's not there
    public Transform GetTutorialPathPoint(int _index)
    {
        // An index of -1 means the start point. Any other index past the end returns null.
        if (_index != -1)
        {
            if (_index < tutorialPoints.Length)
            {
                return tutorialPoints[_index];
            }
            return null;
        }
        return tutorialPointStart;
    }
    public Transform GetCurrentTutorialTourPoint()
    {
        // Once the tour index runs past the last point, the first point is returned.
        if (CutsceneManager.Instance.GetTutorialTourPointIndex() >= tutorialTourPoints.Length)
        {
            return tutorialTourPoints[0];
        }
        return tutorialTourPoints[CutsceneManager.Instance.GetTutorialTourPointIndex()];
    }

    // The seed built from the local date
    private int localDailySeed;
    // Returns the game's launched day
    public int GetLocalDailySeed()
    {
        return localDailySeed;
    }

    // Gets the local system's time (it defaults to whatever the system time is). Useful for setting up the next daily refresh.
    protected DateTime localDailyTime;
    // Gets the local system's time (This is the next day at midnight)
    protected DateTime localNextDailyTime;
    protected bool localTimeSetup = false;
    // Returns how long until daily items expire
    public string GetTimeTillShopRefresh()
    {
        // Time left until the next local midnight, measured against the current local clock.
        TimeSpan ts = localNextDailyTime - DateTime.Now;
        return CoolFunctions.GetTimeSpanFormated(ts);
    }
    // If the local hub player has been assigned
    private bool localHubPlayerSetup;
    // Returns if the local hub player has been assigned
    public bool GetLocalHubPlayerSetup()
    {
        return localHubPlayerSetup;
    }
    public int GetSpawnWellCount()
    {
        return spawnWellCount;
    }
    // Returns the position for the kraken statue
    public Transform GetKrakenStatueTransform()
    {
        return krakenStatue;
    }

    // Returns the lobbyGhost logic
    public LobbyGhostHandlerController GetLobbyGhostHandler()
    {
        return lobbyGhostHandler;
    }

    // Returns the lobby ghost display
    public LobbyGhostDisplayController GetLobbyGhostDisplay()
    {
        return lobbyGhostDisplay;
    }

    // Returns the daily shop item for the NPC type and index
    public ContentObject GetDailyShopItem(NPCType _npcType, int _index)
    {
        switch (_npcType)
        {
            // Banners
            case NPCType.Banners:
                // Return the skin if it's in there
                if (dailyShop_Banners.Count > _index)
                {
                    return dailyShop_Banners[_index];
                }
                break;
            // Hammer
            case NPCType.Hammer:
                // Return the skin if it's in there
                if (dailyShop_HammerSkins.Count > _index)
                {
                    return dailyShop_HammerSkins[_index];
                }
                break;
            // Emote
            case NPCType.Emote:
                // Return the skin if it's in there
                if (dailyShop_Emotes.Count > _index)
                {
                    return dailyShop_Emotes[_index];
                }
                break;
        }
        // Safety Return
        return null;
    }
    
    // Sets the player ref when the player connects - For managing when we disconnect the player later
    public void SetRoomPlayer(SRBTNetworkRoomPlayer _roomPlayer, int _index)
    {
        roomPlayerRef = _roomPlayer;
    }

    private void SetLocalDate()
    {
        // Get the time in our system
        localDailyTime = DateTime.Now; // Example Location Time: 7/15/2023 8:59:02 PM
        // Add in our time buffer, and we adjust it to midnight after that.
        localNextDailyTime = new DateTime(localDailyTime.Year, localDailyTime.Month, localDailyTime.Day, 0, 0, 0, 0).AddDays(1); // Example Reset Time: 7/16/2023 12:00:00 AM

        // Set up our seed values
        string combined = localDailyTime.Year.ToString() + localDailyTime.Month.ToString("00") + localDailyTime.Day.ToString("00");
        // The seed is the year, month and day joined as text and parsed, month and day padded to two
        // digits. For example, 15 July 2023 gives "2023" + "07" + "15" = "20230715", so the seed is 20230715.
        localDailySeed = int.Parse(combined);

        // Tell the stats manager to keep track of what time logged us into the hub, that way we know if we need to refresh the daily seed on the next logout
        StatsManager.Instance.SetLastLocalDateLoaded(localDailySeed);

        // Setup the daily manager for daily mission tracker
        MissionManager.Instance.Setup(localDailySeed);

        // CheckIfNextDayLogic does nothing until this flag is set, so it needs localNextDailyTime
        // to be filled in first.
        localTimeSetup = true;

        // Set the festival day
        FestivalManager.Instance.SetupFestival(localDailyTime);
    }

    // Sets if the local hub player has been assigned
    public void SetLocalHubPlayerSetup(bool _on)
    {
        localHubPlayerSetup = _on;
    }
    #endregion




    #region NETWORK LOGIC
    [Server]
    public void IncrementSpawnWellCount()
    {
        spawnWellCount = spawnWellCount + 1;
        // Cycles through the spawn destinations and wraps back to 0 after the last one. Because
        // spawnWellCount starts at -1, the first call gives 0.
        if (spawnWellCount > spawnWellController.GetPlayerSpawnDestinationsCount() - 1)
        {
            spawnWellCount = 0;
        }
    }



    // Checks if we are able to create a hub player because its not already been made
    private void CheckToCreateHubPlayer()
    {
        // We have a max of 4 hub players, so let's basically create the 4 statues
        // Find each room player in the server to make sure we've checked every single possible player (some may have disconnected)
        foreach (SRBTNetworkRoomPlayer roomPlayer in SRBTNetworkRoomManager.Instance.roomSlots)
        {
            // Check each property for the room player and see if they are playing
            for (int i = 0; i < roomPlayer.GetRoomPlayerPropertiesCount(); i++)
            {
                // Only local players that are playing, have not entered the game scene and still
                // have an input device are considered.
                if (roomPlayer.GetIsPlaying(i) && !roomPlayer.GetEnteredGameScene() && InputHandlerManager.Instance.CheckIfInputExists(i))
                {
                    // Get the hub player reference
                    HubPlayer _hubPlayer = roomPlayer.GetHubPlayerRef(i);
                    // This player is playing, so let's see if they have a hub player reference
                    // Note: 3/16/2023 I had to add in a check for if I was currently setting this player up so the mass spawn didn't occur because this was running while a player was creating their hub player
                    if (isServer && _hubPlayer == null && !roomPlayer.GetCreatingHubPlayer(i))
                    {
                        // There is no hub player reference set, so we need to create it
                        CreateHubPlayer(roomPlayer, i);
                    }

                    // Now, let's add our hub player into the custom list we've made for indexing, and it's now ready to be used
                    if (_hubPlayer != null && !hubPlayers.Contains(_hubPlayer))
                    {
                        // Add them, and now they are ready to be interacted with out in Raftport!
                        AddHubPlayer(_hubPlayer);
                    }
                }
            }
        }
    }
    [Server]
    private void CreateHubPlayer(SRBTNetworkRoomPlayer _roomPlayer, int _localIndex)
    {
        Debug.Log("Creating hub player from Hub Manager's slow update checker!");
        _roomPlayer.CmdSpawnHubPlayer(_localIndex, GetSpawnWellController().GetSpawnPoint());
    }

    // Puts the hub player into the first empty slot of the hub player list
    public void AddHubPlayer(HubPlayer _hubPlayer)
    {
        if (!hubPlayers.Contains(_hubPlayer))
        {
            // A player is only added by replacing an existing null slot. If the list has no null
            // entry, the player is not added.
            for (int i = 0; i < hubPlayers.Count; i++)
            {
                if (hubPlayers[i] == null)
                {
                    // Remove and then insert at the same index keeps every other player at its
                    // slot position.
                    hubPlayers.RemoveAt(i);
                    hubPlayers.Insert(i, _hubPlayer);
                    return;
                }
            }
        }
    }

    // Clears out the hub player reference list
    private void ClearHubPlayers()
    {
        hubPlayers.Clear();
        for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
        {
            hubPlayers.Add(null);
        }
    }

    #endregion



    #region START GAME

    private void CheckToStartCountdown()
    {
        // We're currently setting up our local hub player reference, so don't run this logic yet
        if (!GetHubStartingGame() && GetLocalHubPlayerSetup() && roomPlayerRef != null)
        {
            // If we're the host, we've readied up and we're not already finished with our countdown, but we've already started it, call this function to ready up everywhere
            if (roomPlayerRef.GetIsHost() && !GetHubReadyCountdown() && GetAbleToStartReadyTimer())
            {
                // Kick off a command from authority to start the game
                CmdHubReadyCountdown();
                // Returns so that the countdown visuals start on the next frame, after the synced
                // flag has been set.
                return;
            }
            // Given readyCountdown hasn't reached 1 yet, we need to carry out the countdown visuals
            if (GetHubReadyCountdown())
            {
                // Make sure that we're cleaned up for the next time we hit ready. The 5 is the amount of time until the game starts.
                int _currentTimerValue = (int)GetHubReadyTimer() + 1;
                if (_currentTimerValue != hubReadyTimerInt)
                {
                    // Each time the shown number changes, the icon backing's alpha resets to 1.
                    hubReadyTimerInt = _currentTimerValue;
                    // If we didn't get that we're starting the game =  reset our visual readyRaftBacking, and begin our game!
                    gameCountdownIconBacking.color = new Color(gameCountdownIconBacking.color.r, gameCountdownIconBacking.color.g, gameCountdownIconBacking.color.b, 1);
                }
                // Fades the backing alpha from 1 down to about 0.7 at 0.35 per second, so each
                // number gets a short pulse.
                if (gameCountdownIconBacking.color.a > 0.7f)
                {
                    gameCountdownIconBacking.color = new Color(gameCountdownIconBacking.color.r, gameCountdownIconBacking.color.g, gameCountdownIconBacking.color.b, gameCountdownIconBacking.color.a - (Time.deltaTime * 0.35f));
                }

                // Update the go with ready raft
                gameCountdownCg.alpha = 1;
                // Update the countdown visual text
                gameCountdownHeaderText.text = LocalizationManager.GetTermTranslation("menu_lobby_game_starting");
                // Pads the number to two digits. For example, 15 shows as "00:15" and 5 shows as
                // "00:05".
                if (hubReadyTimerInt > 9)
                {
                    gameCountdownNumberText.text = "00:" + hubReadyTimerInt.ToString();
                }
                else
                {
                    gameCountdownNumberText.text = "00:0" + hubReadyTimerInt.ToString();
                }

                // If we're the host,and we cancelled as the timer was slowly ticking away, let's reset our hubStartGame logic and cancel it for all clients
                if (roomPlayerRef.GetIsHost() && !GetAbleToStartReadyTimer())
                {
                    CmdResetStartValues();
                }
            }
            else // Otherwise, hide our GO with Ready, and clear our number to be empty
            {
                gameCountdownCg.alpha = 0;
                gameCountdownNumberText.text = "";
            }
        }
    }

    private float hubReadyTimerElapsed = 0;
    private int hubReadyTimerInt = 0;

    private void CountdownLogic()
    {
        // Start Game Logic
        if (!hubStartingGame)
        {
            // Let's keep track of our ready up countdown completely on the other clients - The readyToBegin and countdown value is all dependent on host's decision
            if (hubReadyCountdown)
            {
                // Host decrementing the timer, so the delay is in terms of server authority instead of client-side whenever we trigger toggling ready
                if (isServer)
                {
                    // A host-only ready starts at 15 seconds. Once every player is ready, any
                    // remaining time above 5 is cut to 5.
                    if (hubReadyTimer > HUB_READY_TIMER && SRBTNetworkRoomManager.Instance.allPlayersReady)
                    {
                        hubReadyTimer = HUB_READY_TIMER;
                    }
                    // Update our ready values
                    hubReadyTimer = hubReadyTimer - Time.deltaTime;
                }

                // * This is how we keep track of the Ready ui's sound effects and audio behaviors
                hubReadyTimerElapsed += Time.deltaTime;
                // Fires once per second of local elapsed time. A sound plays while the synced
                // timer is above zero, and the final sound plays after that.
                if (hubReadyTimerElapsed >= 1)
                {
                    hubReadyTimerElapsed = 0;
                    // play a sound effect for numbers 5, 4, 3, 2
                    if (hubReadyTimer > 0)
                    {
                        audioReadyCountdown.PlayOneShot();
                    }
                    else // play a sound effect for number 1
                    {
                        audioReadyCountdownFinal.PlayOneShot();
                    }
                }

                // LET'S START THIS GAME!
                // Host decrementing the timer, so the delay is in terms of server authority instead of client-side whenever we trigger toggling ready
                if (isServer)
                {
                    // The game starts only once the timer goes a little below zero, so the final
                    // second and its sound play out first. Only the server starts the game.
                    if (hubReadyTimer < -0.05f)
                    {
                        CallStartGame();
                    }
                }
            }
            else
            {
                // While no countdown runs, the timer is held at the value it would start from.
                // That value is 15 if only the host is ready, otherwise 5.
                hubReadyTimer = GetStartingHubReadyTimer();
                hubReadyTimerElapsed = 0;
            }
        }

    }
    
    // Resets the ready values when a player has their ready state toggled off
    [Command(requiresAuthority = false)]
    public void CmdResetStartValues()
    {
        // Restores the timer to its starting value and clears both flags, so the next ready-up
        // begins fresh.
        hubReadyTimer = GetStartingHubReadyTimer();
        hubReadyCountdown = false;
        hubStartingGame = false;
    }
    // SERVER STOPS THE LOCAL PLAYER FROM BALLING UP THEIR READY VALUES
    [Command(requiresAuthority = false)]
    public void CmdHubReadyCountdown()
    {
        hubReadyCountdown = true;
        // requiresAuthority is false, so any client can trigger this. The server picks the
        // starting duration.
        hubReadyTimer = GetStartingHubReadyTimer();
    }

    // Calls our main start game function
    [Server]
    public void CallStartGame()
    {
        // The ready condition is checked again at the moment of starting, so the start is skipped
        // if it was lost on the final frame.
        if (GetAbleToStartReadyTimer())
        {
            // Setting this synced flag stops both CountdownLogic and CheckToStartCountdown from
            // running again.
            hubStartingGame = true;
            // Start the game on all clients!
            RpcCallStartGame();
        }
    }
    // CLIENTS START THE GAME WHEN THE SERVER TELLS EVERYONE TO GO!
    [ClientRpc]
    private void RpcCallStartGame()
    {
        // Start the main manager's start game function everywhere - This script is destroyed on start because it holds the DOL for whatever game mode we're about to enter into.
        MainManager.Instance.CallStartGame();
    }
    #endregion

    #region OPEN CHALLENGE PORTAL CLICK

    public void AnnounceChallengeChange(ChallengeType _challengeType, bool _on)
    {
        // We only wanna do something if we're the host. Host triggers the data, clients respond to it.
        if (isServer && QueueManager.Instance.GetIsHost())
        {
            RpcToggleChallengeActive(_challengeType, _on);
        }
    }

    [ClientRpc]
    private void RpcToggleChallengeActive(ChallengeType _challengeType, bool _on)
    {
        if (_on)
        {
            // * Challenge Active
            if (_challengeType == ChallengeType.Daily)
            {
                OptionsManager.Instance.SetRunModType(RunModType.Daily);
            }
            else if (_challengeType == ChallengeType.Weekly)
            {
                OptionsManager.Instance.SetRunModType(RunModType.Weekly);
            }
        }
        else
        {
            // * Challenge Deactivated
            OptionsManager.Instance.SetRunModType(RunModType.Default);
        }

        // Post log messages
        if (_challengeType == ChallengeType.Daily)
        {
            MainManager.Instance.GetTextLogController().CreateSettingsTextLogMessage(OptionsManager.Instance.GetDailyActive() ? TextLogMessageType.DailyOn : TextLogMessageType.DailyOff);
        }
        else if (_challengeType == ChallengeType.Weekly)
        {
            MainManager.Instance.GetTextLogController().CreateSettingsTextLogMessage(OptionsManager.Instance.GetWeeklyActive() ? TextLogMessageType.WeeklyOn : TextLogMessageType.WeeklyOff);
        }
    }

    #endregion

    #region TEXT LOG MESSAGES

    [Command(requiresAuthority = false)]
    public void CmdSettingsTextLogMessage(TextLogMessageType _textLogMessageType)
    {
        RpcSettingsTextLogMessage(_textLogMessageType);
    }

    [ClientRpc]
    public void RpcSettingsTextLogMessage(TextLogMessageType _textLogMessageType)
    {
        MainManager.Instance.GetTextLogController().CreateSettingsTextLogMessage(_textLogMessageType);
    }

    #endregion

    // Public function to allow other scripts to turn on and off the controls screen clean!
    public void ToggleShowControlsScreen(bool _on)
    {
        // Record our old state so we don't double call animations
        bool _prevState = GetShowControlsScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            // When hiding, the menu is told to close before its object is deactivated.
            showControlsScreen.ToggleMenu(_on);
            showControlsScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            // When showing, the object is activated before the menu is told to open, so its
            // components are running when it opens.
            showControlsScreen.gameObject.SetActive(_on);
            showControlsScreen.ToggleMenu(_on);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the matchmaker screen clean!
    public void ToggleMatchmakerScreen(bool _on)
    {
        // Record our old state so we don't double call animations
        bool _prevState = GetMatchmakerScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            matchmakingScreen.ToggleMatchmakerMenu(_on);
            matchmakingScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            matchmakingScreen.gameObject.SetActive(_on);
            matchmakingScreen.ToggleMatchmakerMenu(_on);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the modifier screen clean!
    public void ToggleModifierScreen(bool _on)
    {
        bool _prevState = GetModifierScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            modifierScreen.ToggleMasterMenu(_on);
            modifierScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            modifierScreen.gameObject.SetActive(_on);
            modifierScreen.ToggleMasterMenu(_on);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the newsboard screen clean!
    public void ToggleNewsboardScreen(bool _on)
    {
        // Record our old state so we don't double call animations
        bool _prevState = GetNewsboardScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            newsBoardScreen.ToggleMenu(_on);
            newsBoardScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            newsBoardScreen.gameObject.SetActive(_on);
            newsBoardScreen.ToggleMenu(_on);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the punch card screen clean!
    public void TogglePunchcardScreen(bool _on, int _playerIndex)
    {
        // Record our old state so we don't double call animations
        bool _prevState = GetPunchCardScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            punchCardScreen.ToggleMenu(_on, _playerIndex);
            punchCardScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            punchCardScreen.gameObject.SetActive(_on);
            punchCardScreen.ToggleMenu(_on, _playerIndex);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the mission screen clean!
    public void ToggleMissionScreen(bool _on, int _playerIndex)
    {
        // Record our old state so we don't double call animations
        bool _prevState = GetMissionScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            missionScreen.ToggleMenu(_on, _playerIndex);
            missionScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            missionScreen.gameObject.SetActive(_on);
            missionScreen.ToggleMenu(_on, _playerIndex);
            return;
        }
    }
    // Public function to allow other scripts to turn on and off the shop screen clean!
    public void ToggleHubShopScreen(bool _on, NPCContentObject _npcContentobject)
    {
        bool _prevState = GetHubShopScreenEnabled();
        // If we're turning off now, but we were on before
        if (!_on && _prevState)
        {
            // Hides the shop before deactivating it. SetupShopMenu runs only after activation and
            // receives the NPC whose items are shown.
            hubShopScreen.HideShopMenu();
            hubShopScreen.gameObject.SetActive(_on);
            return;
        }
        // If we're turning this on and we were off recently
        if (_on && !_prevState)
        {
            hubShopScreen.gameObject.SetActive(_on);
            hubShopScreen.SetupShopMenu(_npcContentobject);
            return;
        }
    }
    // Returns if any of our screens are currently active
    public bool GetMenuEnabled()
    {
        // True if any hub menu is open. Each check needs the component to be active and its own
        // menu flag to be on.
        return (GetMatchmakerScreenEnabled() ||
        GetModifierScreenEnabled() ||
        GetNewsboardScreenEnabled() ||
        GetShowControlsScreenEnabled() ||
        GetPunchCardScreenEnabled() ||
        GetHubShopScreenEnabled() ||
        GetMissionScreenEnabled());
    }
    // Returns the state of the matchmaking screen (enabled/off)
    public bool GetMatchmakerScreenEnabled()
    {
        return matchmakingScreen.isActiveAndEnabled && matchmakingScreen.GetMenuEnabled();
    }
    // Returns the state of the modifier screen (enabled/off)
    public bool GetModifierScreenEnabled()
    {
        return modifierScreen.isActiveAndEnabled && modifierScreen.GetMenuEnabled();
    }
    // Returns the state of the newsboard screen (enabled/off)
    public bool GetNewsboardScreenEnabled()
    {
        return newsBoardScreen.isActiveAndEnabled && newsBoardScreen.GetMenuEnabled();
    }
    // Returns the state of the show controls screen (enabled/off)
    public bool GetShowControlsScreenEnabled()
    {
        return showControlsScreen.isActiveAndEnabled && showControlsScreen.GetMenuEnabled();
    }
    // Returns the state of the punch card screen (enabled/off)
    public bool GetPunchCardScreenEnabled()
    {
        return punchCardScreen.isActiveAndEnabled && punchCardScreen.GetMenuOn();
    }
    // Returns the state of the mission screen (enabled/off)
    public bool GetMissionScreenEnabled()
    {
        return missionScreen.isActiveAndEnabled && missionScreen.GetMenuOn();
    }
    // Returns the state of the shop screen (enabled/off)
    public bool GetHubShopScreenEnabled()
    {
        return hubShopScreen.isActiveAndEnabled && hubShopScreen.GetMenuOn();
    }
    
    // Checks if we need to start the tutorial phase - The spawn well functions the main probem here - Called from CameraController class whenever we call RAFTPORT! function
    public void CheckToStartTutorial()
    {
        // Only the server starts tutorials, and never while a cutscene is playing. At most one is
        // started per call, in this order: game tutorial, hub tour, then rescue announcement.
        if (isServer && !CutsceneManager.Instance.GetInCutscene())
        {
            // Do we need to do the game tutorial? The game tutorial starts in the spawn well
            if (!StatsManager.Instance.GetGameTutorialCompleted())
            {
                CutsceneManager.Instance.CallGameTutorial();
                return;
            }
            // Do we need to do the hub setup tutorial? The hub tutorial starts in the spawn well, and if a player fails it, they are forced to do it before they can play.
            if (!StatsManager.Instance.GetHubTutorialCompleted())
            {
                CutsceneManager.Instance.CallHubTour();
                return;
            }
            // You have to complete the tour, and have gone through the rescue sequence once when it is implemented
            if (!StatsManager.Instance.GetHubRescueIntroShown() && StatsManager.Instance.GetGameTutorialCompleted() && StatsManager.Instance.GetHubTutorialCompleted())
            {
                CutsceneManager.Instance.CallRescueAnnouncement();
                return;
            }
        }
    }

    // Checks if we're at the second day! MM DD YYYY
    private void CheckIfNextDayLogic()
    {
        // Only runs after SetLocalDate has run once. SetLocalDate moves localNextDailyTime to the
        // following midnight, so this fires once each time the local clock passes midnight.
        if (localTimeSetup && localNextDailyTime < System.DateTime.Now)
        {
            Debug.Log("It's a new day at Raftport!");
            SetLocalDate();
        }
    }
}
