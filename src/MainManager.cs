/*
 * Coordinates the local side of a networked session: lobby readiness, each local player's loadout,
 * menu and pause screens, popups, connection timeouts and scene-dependent lookups. Every frame,
 * Update recomputes whether the player displays may show and whether pause input is accepted,
 * using the current scene name, open screens and popups. Loadout values are read from the save
 * file into a per-local-player list, and the setters mirror them into "equipped" copies. The
 * Refresh and Setup methods push those values to the room player through its commands and update
 * the lobby banners. Lookups for players, colours, camera and server role go to GameManager when
 * it exists and otherwise to HubManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.EventSystems;
using Torrolin.Works;
using Mirror;
using I2.Loc;

/// <summary>
/// Getters fall back to neutral values (0, 1, null, blue) when a manager or list entry is missing.
/// Much of the behaviour depends on localRoomPlayerRef, which stays null until
/// DelaySetupLocalRoomPlayer or SetLocalRoomPlayerRef assigns it. Until then, the ready, refresh
/// and emote calls do nothing.
/// </summary>
public class MainManager : Singleton<MainManager>
{
    /// <summary>
    /// Sizes both the loadout list built in ReadSaveLoadoutValues and equippedRaftIndexes, so local
    /// indexes 0 to 3 are valid.
    /// </summary>
    public const int MAX_PLAYER_COUNT = 4;
    /// <summary>
    /// Default delay in seconds before TimedOutConnection acts, used when CallTimedOutConnection
    /// gets no argument.
    /// </summary>
    const float OFFLINE_TIME_OUT = 15f;
    /// <summary>
    /// Number of polls made by DelaySetupLocalRoomPlayer. At 0.025 seconds per poll, 400 attempts
    /// give about 10 seconds before it gives up.
    /// </summary>
    const int PLAYER_SETUP_ATTEMPT_COUNT = 400;
    /// <summary>
    /// Localization term keys passed to LocalizationManager.GetTermTranslation for popup text and
    /// the shared dialogue name.
    /// </summary>
    public const string TERM_PLAYER = "game_player";
    const string TERM_EXIT_ATTEMPT_MESSAGE = "menu_exit_attempt_message";
    const string TERM_TIMEOUT_MESSAGE = "menu_timeout_message";
    const string TERM_CREW = "game_crew";
    [Header("Lobby References")]
    [SerializeField] EventSystem eventSystem;
    /// <summary>
    /// Scene names in which the player displays canvas group may be shown. CheckToActivateMenu
    /// compares them against the active scene every frame.
    /// </summary>
    [SerializeField] string[] activeRooms;
    [SerializeField] LobbyPlayerHandlerController lobbyPlayerHandlerController;
    [Header("Room Player")]
    [SerializeField] int localRoomIndex;
    [SerializeField] SRBTNetworkRoomPlayer localRoomPlayerRef;
    [Header("UI Screens")]
    [SerializeField] CanvasGroup playerDisplaysCanvasGroup;
    [SerializeField] LoadoutMenuController loadoutScreen;
    [SerializeField] OptionsScreenController optionsScreen;
    [SerializeField] ConnectingGameplayScreenController connectingScreen;
    [SerializeField] TextLogController textLogController;
    [SerializeField] CharacterInfoScreenController characterInfoScreen;
    [SerializeField] TutorialInfoController tutorialInfoController;
    [Header("Popup")]
    [SerializeField] GameObject dialoguePopupPrefab;
    [SerializeField] GameObject exitPopupPrefab, demoPopupPrefab, unlockPopupPrefab, timeoutPopupPrefab, quitRunPopupPrefab;
    [Header("Values")]
    [SerializeField] List<LocalLoadoutValues> localLoadoutValues = new List<LocalLoadoutValues>();
    [SerializeField] GameRoomState gameRoomState;
    [SerializeField] bool inMenu, connectionInRoom;
    /// <summary>
    /// Recomputed every frame in CheckToActivateMenu, so the serialized value only matters before
    /// the first Update.
    /// </summary>
    [SerializeField] bool canPause = true;
    string localPlayerName = "Player";
    [Header("FMOD Audio")]
    [SerializeField] FMODAudio audioClick;
    /// <summary>
    /// returningToLobby blocks repeated CallBackToHubAll calls and pause input while the scene
    /// change is pending. returnedToLobbyFromGame is only set here, by ResetValuesToHub, or through
    /// its setter.
    /// </summary>
    bool returningToLobby = false, returnedToLobbyFromGame;
    /// <summary>
    /// Holds the running timeout coroutine so that CallTimedOutConnection can stop it before
    /// starting a new one, keeping at most one timer alive.
    /// </summary>
    Coroutine timeOutConnectionCoroutine;
    TitleScreenController titleScreenController;
    /// <summary>
    /// Remembers each local player's raft chosen outside weekly mode and outside a game, so that
    /// SetLocalRoomPlayerWeeklyBuild(false) can restore it.
    /// </summary>
    int[] equippedRaftIndexes = new int[MAX_PLAYER_COUNT];

    private void Start()
    {
        // Starts a loop that never ends and runs for this object's lifetime.
        StartCoroutine(ResourcesUnloadAssets());
    }

    void Update()
    {
        // The menu check runs before the pause check, so CheckToPause sees the canPause value
        // computed this frame.
        CheckToActivateMenu();
        CheckToPause();
        // Entering the scene named "Room" forces the Room state and marks the connection as in a
        // room on every frame, overriding any state set elsewhere while that scene is active.
        if (SceneManager.GetActiveScene().name == "Room")
        {
            SetGameRoomState(GameRoomState.Room);
            SetConnectionInRoom(true);
        }
    }

    /// <summary>
    /// Decides each frame whether the player displays are visible, and also refreshes canPause.
    /// </summary>
    private void CheckToActivateMenu()
    {
        bool _activateMenu = false;
        // The menu is allowed only when the active scene's name appears in activeRooms; an empty
        // array never allows it.
        for (int i = 0; i < activeRooms.Length; i++)
        {
            if (activeRooms[i] == SceneManager.GetActiveScene().name)
            {
                _activateMenu = true;
                break;
            }
        }
        // An open hub menu, chest trinket screen or loadout screen cancels the allowance, and so
        // does the pause state.
        if (CheckIfUIScreenActive() || PauseManager.Instance.Paused)
        {
            _activateMenu = false;
        }
        // Pausing is possible only when no such UI screen is open and no popup is current.
        canPause = !CheckIfUIScreenActive() && Torrolin.Works.PopupManager.Instance.GetCurrentPopup() == null;
        bool _noTrinket = true;
        // With no TrinketManager in the scene, the trinket squad screen counts as closed.
        if (TrinketManager.Instance != null)
        {
            _noTrinket = !TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled();
        }
        // The displays show when the menu is allowed, or while paused with the pause screen
        // active. In either case the character info screen and the trinket squad screen must be
        // closed, and the display UI option must be on.
        CoolFunctions.DisplayCanvasGroup(playerDisplaysCanvasGroup, ((_activateMenu || (PauseManager.Instance.Paused && PauseManager.Instance.GetScreenActive())) && !GetCharacterInfoScreenEnabled()) && _noTrinket && OptionsManager.Instance.GetDisplayUI(), true);
    }

    /// <summary>
    /// Checked in order: hub menu, then the game's chest trinket screen, then the loadout screen.
    /// Missing managers are skipped.
    /// </summary>
    public bool CheckIfUIScreenActive()
    {
        if (HubManager.Instance != null && HubManager.Instance.GetMenuEnabled())
        {
            return true;
        }
        if (GameManager.Instance != null && GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn())
        {
            return true;
        }
        return GetLoadoutScreenEnabled();
    }

    /// <summary>
    /// Prepares the local state for a return to the hub. It flags the return, clears the room
    /// player's local readies and unreadies every banner owned by a local player.
    /// </summary>
    void ResetValuesToHub()
    {
        SetReturnedToLobbyFromGame(true);
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.ResetLocalReadies();
        }
        // Only banners that exist and belong to a local player are unreadied; remote players'
        // banners are left alone.
        for (int i = 0; i < lobbyPlayerHandlerController.GetLobbyPlayerCount(); i++)
        {
            if (lobbyPlayerHandlerController.GetPlayerBanner(i) != null && lobbyPlayerHandlerController.GetPlayerBanner(i).GetIsLocalPlayer())
            {
                lobbyPlayerHandlerController.GetPlayerBanner(i).ReadyUp(false);
            }
        }
    }

    #region LobbyHandle
    /// <summary>
    /// Saves game stats before stopping the client, so progress is written before the connection
    /// drops.
    /// </summary>
    public void CallBackToHubLeave()
    {
        StatsManager.Instance.TrySaveGameStats(false);
        ResetValuesToHub();
        SRBTNetworkRoomManager.Instance.StopClient();
    }

    /// <summary>
    /// Guarded by returningToLobby, so repeated calls during the pending return do nothing until
    /// ReturnToHub clears the flag.
    /// </summary>
    public void CallBackToHubAll()
    {
        if (!returningToLobby)
        {
            ResetValuesToHub();
            returningToLobby = true;
            if (localRoomPlayerRef != null)
            {
                // Asks the server to destroy this client's room player before the scene change.
                localRoomPlayerRef.CmdDestroyRoomPlayer();
            }
            // A paused game is handed to PauseManager.CallPause for player 0 before the return is
            // scheduled.
            if (PauseManager.Instance.Paused)
            {
                PauseManager.Instance.CallPause(0, true);
            }
            StartCoroutine(ReturnToHub());
        }
    }

    /// <summary>
    /// Waits 0.5 seconds, tells the server to switch everyone to the Room scene, and waits 0.25
    /// seconds more before clearing returningToLobby. The flag therefore stays set for about 0.75
    /// seconds in total.
    /// </summary>
    IEnumerator ReturnToHub()
    {
        yield return CoolFunctions.GetWait(0.5f);
        SRBTNetworkRoomManager.Instance.ServerChangeScene("Room");
        yield return CoolFunctions.GetWait(0.25f);
        returningToLobby = false;
    }

    /// <summary>
    /// Does nothing until a room player reference exists.
    /// </summary>
    public void CallReadyUp(bool _ready, int _localIndex)
    {
        if (localRoomPlayerRef != null)
        {
            ReadyUp(_ready, _localIndex);
        }
    }

    public void ToggleReadyUp(int _localIndex)
    {
        if (localRoomPlayerRef != null)
        {
            audioClick.PlayOneShot();
            // Inverts the ready state that the room player reports for this local index.
            ReadyUp(!localRoomPlayerRef.GetIsReady(_localIndex), _localIndex);
        }
    }

    public void ReadyUp(bool _ready, int _localIndex = 0)
    {
        if (localRoomPlayerRef != null)
        {
            // The command is sent when the requested state differs from either the per-index ready
            // flag or the room player's readyToBegin. For example, a ready of true with the index
            // already ready but readyToBegin false still sends the command.
            if (_ready != localRoomPlayerRef.GetIsReady(_localIndex) || _ready != localRoomPlayerRef.readyToBegin)
            {
                localRoomPlayerRef.CmdSetIsReady(_localIndex, _ready);
            }
        }
    }

    public void CallStartGame()
    {
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Hides menus, shows the connecting screen, stops any matchmaking search, and lets only the
    /// host start the game. It then waits for GameManager to exist and report that the game has
    /// started before hiding the connecting screen.
    /// </summary>
    IEnumerator StartGame()
    {
        SetInMenu(false);
        connectingScreen.ShowConnectingScreen();
        if (QueueManager.Instance.GetSearchingForPublicRooms() || QueueManager.Instance.GetQueueHosting())
        {
            QueueManager.Instance.SetSearchForMatch(false);
        }
        // Waits for the connecting screen's show time plus 0.05 seconds, so the screen is fully
        // shown before the scene changes.
        yield return CoolFunctions.GetWait(connectingScreen.GetConnectingScreenShowTime() + 0.05f);
        // Only a room player whose local index 0 is flagged as host triggers the game start.
        // Clients just wait for the game scene below.
        if (localRoomPlayerRef.GetIsHost(0))
        {
            SRBTNetworkRoomManager.Instance.SRBTStartGame();
        }
        // Polls until the game scene's GameManager exists, then until it reports the game started.
        // There is no upper bound on either wait.
        while (GameManager.Instance == null)
        {
            yield return CoolFunctions.GetWait(0.001f);
        }
        while (!GameManager.Instance.GetStartGame())
        {
            yield return CoolFunctions.GetWait(0.001f);
        }
        connectingScreen.HideConnectingScreen(true);
    }
    #endregion
    #region Loadout
    /// <summary>
    /// Does nothing when the screen is already in the requested state. Opening activates the
    /// GameObject before toggling the menu, while closing only toggles the menu and leaves the
    /// GameObject active.
    /// </summary>
    public void ToggleLoadoutScreen(bool _on)
    {
        bool _currentStatus = GetLoadoutScreenEnabled();
        if (!_on && _currentStatus)
        {
            loadoutScreen.ToggleLoadoutMenu(_on);
        }
        else if (_on && !_currentStatus)
        {
            ToggleLoadoutGameObjet(_on);
            loadoutScreen.ToggleLoadoutMenu(_on);
        }
    }

    void ToggleLoadoutGameObjet(bool _on)
    {
        loadoutScreen.gameObject.SetActive(_on);
    }

    public bool GetLoadoutScreenEnabled()
    {
        return loadoutScreen.GetMenuOn();
    }

    /// <summary>
    /// Rebuilds the loadout list from the game save file with one entry per possible local player.
    /// Skin, hammer and weapon keys include the character index, so each character keeps its own
    /// choices.
    /// </summary>
    public void ReadSaveLoadoutValues()
    {
        //local idexes
        localLoadoutValues = new List<LocalLoadoutValues>();
        // A new list is built each call, replacing any earlier values.
        for (int i = 0; i < MAX_PLAYER_COUNT; i++)
        {
            localLoadoutValues.Add(new LocalLoadoutValues(ContentManager.MAX_EMOTES));
        }
        for (int i = 0; i < localLoadoutValues.Count; i++)
        {
            // Per-index key prefix. Every key below for local player i starts with it.
            string _indexValue = StatsManager.GetSaveLocalIndex(i);
            //character
            SetCharacterIndex(i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + ContentManager.GetCharacterSaveTitle(), i));
            //raft
            SetRaftIndex(i, i + 1);
            //skin
            int _characterIndex = localLoadoutValues[i].CharacterIndex;
            SetSkinIndex(i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + "skinIndex", 0));
            //hammer
            SetHammerIndex(i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + "hammerIndex", 0));
            //weapon
            SetWeaponIndex(i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + ContentManager.GetWeaponSaveTitle(), -1));
            //banner
            SetBannerIndex(i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + "bannerIndex", i));
            //emotes
            for (int j = 0; j < localLoadoutValues[i].EmoteIndexes.Length; j++)
            {
                // SetEmoteIndex only writes while a room player reference exists.
                SetEmoteIndex(i, j, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + "emoteIndex_" + j.ToString(), j));
            }
        }
        optionsScreen.LoadButtonTexts(true);
    }

    /// <summary>
    /// Loads the weapon and skin a local player last used with the given character, falling back to
    /// that character's default weapon.
    /// </summary>
    public void SetSavedCharacterContent(int _localIndex, int _characterIndex)
    {
        string _indexValue = StatsManager.GetSaveLocalIndex(_localIndex);
        //weapon
        if (SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + ContentManager.GetWeaponSaveTitle(), -1) == -1)
        {
            //_characterIndex -> to default weapon order
            int _weaponOrder = ContentManager.Instance.GetCharacter(_characterIndex).DefaultWeapon.WeaponOrder;
            SetWeaponIndex(_localIndex, _weaponOrder);
            SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + ContentManager.GetWeaponSaveTitle(), _weaponOrder);
        }
        else
        {
            SetWeaponIndex(_localIndex, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + ContentManager.GetWeaponSaveTitle(), 0));
        }
        //skin
        SetSkinIndex(_localIndex, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), _indexValue + _characterIndex.ToString() + "skinIndex", 0));
    }

    /// <summary>
    /// Sends the character, skin and level to the room player, then updates the local banner if one
    /// exists. The banner's weapon icon comes from the weapon currently stored for this local
    /// index.
    /// </summary>
    public void RefreshCharacterAppearance(int _localIndex, int _characterIndex, int _skinIndex)
    {
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.CmdSetCharacterIndex(_localIndex, _characterIndex, _skinIndex);
            // The level is looked up from stats for the chosen character, not for the account.
            int _level = StatsManager.Instance.GetCharacterLevel(ContentManager.Instance.GetCharacter(_characterIndex).Character);
            localRoomPlayerRef.CmdSetCharacterLevel(_localIndex, _level);
            //banner
            BannerPlayerDisplayController _playerBanner = lobbyPlayerHandlerController.GetPlayerBanner(_localIndex);
            if (_playerBanner != null)
            {
                _playerBanner.SetCharacter(ContentManager.Instance.GetCharacter(_characterIndex).Character, _skinIndex);
                _playerBanner.SetWeaponImage(ContentManager.Instance.GetWeapon(GetWeaponIndex(_localIndex)).GetIcon(ContentIconType.WhiteOutline));
                _playerBanner.SetCharacterLevel(_level);
            }
        }
    }

    public void RefreshSkinAppearance(int _localIndex, int _skinIndex)
    {
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.CmdSetSkinIndex(_localIndex, _skinIndex);
            //display
            if (lobbyPlayerHandlerController.GetPlayerBanner(_localIndex) != null)
            {
                // The banner's character comes from ContentManager's current character for this
                // index, and its skin is read back from the loadout list rather than taken from
                // the argument.
                lobbyPlayerHandlerController.GetPlayerBanner(_localIndex).SetCharacter(ContentManager.Instance.GetCurrentCharacter(_localIndex).Character, GetSkinIndex(_localIndex));
            }
        }
    }

    public void RefreshWeaponAppearance(int _localIndex, int _weaponIndex)
    {
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.CmdSetWeaponIndex(_localIndex, _weaponIndex);
            //display
            if (lobbyPlayerHandlerController.GetPlayerBanner(_localIndex) != null)
            {
                lobbyPlayerHandlerController.GetPlayerBanner(_localIndex).SetWeaponImage(ContentManager.Instance.GetWeapon(_weaponIndex).GetIcon(ContentIconType.WhiteOutline));
            }
        }
    }

    public void RefreshHammerAppearance(int _localIndex, int _hammerIndex)
    {
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.CmdSetHammerIndex(_localIndex, _hammerIndex);
        }
    }

    public void RefreshBannerAppearance(int _localIndex, int _bannerIndex)
    {
        if (localRoomPlayerRef != null)
        {
            localRoomPlayerRef.CmdSetBannerIndex(_localIndex, _bannerIndex);
            //display
            if (lobbyPlayerHandlerController.GetPlayerBanner(_localIndex) != null)
            {
                // The banner image uses the banner index stored in the loadout list, not the
                // argument passed in.
                lobbyPlayerHandlerController.GetPlayerBanner(_localIndex).SetBannerImage(ContentManager.Instance.GetBanner(GetBannerIndex(_localIndex)).BannerSprite);
            }
        }
    }
    #endregion
    #region OptionsAndInfo
    /// <summary>
    /// While paused in the room or in a game, the pause canvas is hidden while options are open and
    /// shown again when they close.
    /// </summary>
    public void ToggleOptionsScreen(bool _on)
    {
        if (PauseManager.Instance.Paused)
        {
            if (GetGameRoomStateIsRoom() || GetGameRoomStateIsGame())
            {
                PauseManager.Instance.ToggleCanvasGroup(!_on, true);
            }
        }
        bool _currentStatus = GetOptionsScreenEnabled();
        // Closing hides the canvas group before deactivating the GameObject; opening activates the
        // GameObject first so the canvas group can be shown.
        if (!_on && _currentStatus)
        {
            optionsScreen.ToggleMasterCanvasGroup(_on);
            optionsScreen.gameObject.SetActive(_on);
        }
        else if (_on && !_currentStatus)
        {
            optionsScreen.gameObject.SetActive(_on);
            optionsScreen.ToggleMasterCanvasGroup(_on);
        }
        // Closing brings the title screen back when one is connected, and always saves the options
        // file, even if the screen was already closed.
        if (!_on && titleScreenController != null)
        {
            titleScreenController.ShowTitleScreen(true, true);
        }
        if (!_on)
        {
            SavingManager.Instance.Save(StatsManager.Instance.GetOptionsSaveFile());
        }
    }

    public bool GetOptionsScreenEnabled()
    {
        // Both the component's active state and the master canvas flag must be on.
        return optionsScreen.isActiveAndEnabled && optionsScreen.GetMasterEnabled();
    }

    /// <summary>
    /// Only forwards to the info screen when the requested state differs from the current one.
    /// </summary>
    public void ToggleCharacterInfoScreen(bool _on, bool _toggleUIEffects = true)
    {
        bool _currentStatus = GetCharacterInfoScreenEnabled();
        if (!_on && _currentStatus)
        {
            characterInfoScreen.ToggleInfoScreen(_on, _toggleUIEffects);
        }
        else if (_on && !_currentStatus)
        {
            characterInfoScreen.ToggleInfoScreen(_on, _toggleUIEffects);
        }
    }

    public bool GetCharacterInfoScreenEnabled()
    {
        return characterInfoScreen.isActiveAndEnabled && characterInfoScreen.GetMenuEnabled();
    }
    #endregion

    /// <summary>
    /// Reads pause input only when no dialogue or demo popup is open, the connecting screen is
    /// hidden, the game is not over, canPause is set, the state is Room or Game, and no hub return
    /// is pending.
    /// </summary>
    void CheckToPause()
    {
        bool _canThereBePause = true;
        if (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() != null)
        {
            if (Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<PortraitDialoguePopupController>() != null || Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<DemoPopupController>() != null)
            {
                _canThereBePause = false;
            }
        }
        if (connectingScreen.GetActive())
        {
            _canThereBePause = false;
        }
        if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
        {
            _canThereBePause = false;
        }
        if (_canThereBePause && canPause)
        {
            if (GetGameRoomStateIsRoom() || GetGameRoomStateIsGame())
            {
                if (!returningToLobby)
                {
                    // A value of -1 means no player pressed pause this frame.
                    int _pressIndex = InputHandlerManager.Instance.GetInputPressed_PauseIndex();
                    if (_pressIndex != -1)
                    {
                        // Any player can pause an unpaused game, but only the player currently in
                        // control of the menu can act while paused.
                        if (!PauseManager.Instance.Paused || (PauseManager.Instance.Paused && _pressIndex == InputHandlerManager.Instance.GetMenuPlayerInControl()))
                        {
                            PauseManager.Instance.CallPause(_pressIndex);
                            if (GetOptionsScreenEnabled())
                            {
                                // Options are closed together with the pause change so they don't
                                // stay open over it.
                                ToggleOptionsScreen(false);
                            }
                        }
                    }
                    else if (!Application.isFocused && OptionsManager.Instance.GetPauseUnfocus() && !PauseManager.Instance.Paused)
                    {
                        PauseManager.Instance.CallPause(0);
                        if (GetOptionsScreenEnabled())
                        {
                            optionsScreen.ToggleMasterCanvasGroup(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Closing the options screen this way also saves the options file. The info screen closes
    /// without its UI effects.
    /// </summary>
    public void CloseAllHubScreens()
    {
        ToggleLoadoutScreen(false);
        ToggleOptionsScreen(false);
        ToggleCharacterInfoScreen(false, false);
    }

    #region GetValues
    public SRBTNetworkRoomPlayer GetLocalRoomPlayer()
    {
        return localRoomPlayerRef;
    }

    public int GetLocalRoomIndex()
    {
        return localRoomIndex;
    }

    /// <summary>
    /// Each getter returns 0 for an index beyond the list and clamps negative stored values to 0. A
    /// saved weapon of -1, for example, is returned as 0.
    /// </summary>
    public int GetCharacterIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].CharacterIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetEquippedCharacterIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].EquippedCharacterIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetSkinIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].SkinIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetWeaponIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].WeaponIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetEquippedWeaponIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].EquippedWeaponIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetRaftIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].RaftIndex;
            return Math.Max(0, _value);
        }
        // An out-of-range index returns raft 1 instead of 0, matching the i + 1 numbering used
        // when the list is loaded.
        return 1;
    }

    public int GetHammerIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].HammerIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }

    public int GetBannerIndex(int _localIndex)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            int _value = localLoadoutValues[_localIndex].BannerIndex;
            return Math.Max(0, _value);
        }
        return 0;
    }
    /// <summary>
    /// Unlike the other getters, this one does not clamp the value, and _emoteSpot must be within
    /// the entry's EmoteIndexes array.
    /// </summary>
    public int GetEmoteIndex(int _localIndex, int _emoteSpot)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            return localLoadoutValues[_localIndex].EmoteIndexes[_emoteSpot];
        }
        return 0;
    }

    /// <summary>
    /// Categories without a case here return 0.
    /// </summary>
    public int GetCategoryIndex(ContentCategoryType _category, int _localIndex)
    {
        switch (_category)
        {
            default:
                return 0;
            case ContentCategoryType.Characters:
                return GetCharacterIndex(_localIndex);
            case ContentCategoryType.Weapons:
                return GetWeaponIndex(_localIndex);
            case ContentCategoryType.Skins:
                return GetSkinIndex(_localIndex);
            case ContentCategoryType.Hammers:
                return GetHammerIndex(_localIndex);
            case ContentCategoryType.Banners:
                return GetBannerIndex(_localIndex);
        }
    }

    public string GetLocalPlayerName()
    {
        return localPlayerName;
    }

    public BannerPlayerDisplayController GetLocalLobbyPlayerDisplay(int _localIndex)
    {
        return lobbyPlayerHandlerController.GetPlayerBanner(_localIndex);
    }

    public bool GetReturningToLobby()
    {
        return returningToLobby;
    }

    public bool GetReturnedToLobbyFromGame()
    {
        return returnedToLobbyFromGame;
    }

    public CharacterInfoScreenController GetCharacterInfoScreen()
    {
        return characterInfoScreen;
    }

    public GameRoomState GetGameRoomState()
    {
        return gameRoomState;
    }

    public bool GetGameRoomStateIsGame()
    {
        return gameRoomState == GameRoomState.Game;
    }

    public bool GetGameRoomStateIsRoom()
    {
        return gameRoomState == GameRoomState.Room;
    }

    public bool GetGameRoomStateIsConnecting()
    {
        return gameRoomState == GameRoomState.Connecting;
    }

    public bool GetGameRoomStateIsSplash()
    {
        return gameRoomState == GameRoomState.Splash;
    }

    public bool GetGameRoomStateIsTitle()
    {
        return gameRoomState == GameRoomState.Title;
    }

    public bool GetCanPause()
    {
        return canPause;
    }
    public bool GetConnectionInRoom()
    {
        return connectionInRoom;
    }

    public LoadoutMenuController GetLoadoutMenuController()
    {
        return loadoutScreen;
    }

    public TextLogController GetTextLogController()
    {
        return textLogController;
    }

    public TutorialInfoController GetTutorialInfoController()
    {
        return tutorialInfoController;
    }

    public bool GetInMenu()
    {
        return inMenu;
    }

    /// <summary>
    /// The game takes precedence over the hub. Wave 0's ocean override replaces the biome colour
    /// when set, and with neither manager active the colour is blue.
    /// </summary>
    public Color GetUIColor()
    {
        //biome, if in game
        if (GetGameRoomStateIsGame() && GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentWave(0).GetOceanOverride())
            {
                return GameManager.Instance.GetCurrentWave(0).GetUIColor();
            }
            else
            {
                return GameManager.Instance.GetCurrentBiome().GetUIColor();
            }
        }
        else if (GetGameRoomStateIsRoom() && HubManager.Instance != null)
        {
            return HubManager.Instance.GetHubBiomeContent().GetUIColor();
        }
        return Color.blue;
    }

    public Color GetWaterColor()
    {
        //biome, if in game
        if (GetGameRoomStateIsGame() && GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentWave(0).GetOceanOverride())
            {
                return GameManager.Instance.GetCurrentWave(0).GetWaterColor();
            }
            else
            {
                return GameManager.Instance.GetCurrentBiome().GetWaterColor();
            }
        }
        else if (GetGameRoomStateIsRoom() && HubManager.Instance != null)
        {
            // The festival water colour replaces the hub biome's during a festival; this applies
            // only to the water colour.
            if (FestivalManager.Instance.IsCurrentlyFestival())
            {
                return FestivalManager.Instance.GetWaterColor();
            }
            return HubManager.Instance.GetHubBiomeContent().GetWaterColor();
        }
        return Color.blue;
    }

    public Color GetShadowColor()
    {
        //biome, if in game
        if (GetGameRoomStateIsGame() && GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentWave(0).GetOceanOverride())
            {
                return GameManager.Instance.GetCurrentWave(0).GetShadowColor();
            }
            else
            {
                return GameManager.Instance.GetCurrentBiome().GetShadowColor();
            }
        }
        else if (GetGameRoomStateIsRoom() && HubManager.Instance != null)
        {
            return HubManager.Instance.GetHubBiomeContent().GetShadowColor();
        }
        // Falls back to black rather than blue.
        return Color.black;
    }

    public float GetWindSpeed()
    {
        //biome, if in game
        if (GetGameRoomStateIsGame() && GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentWave(0).GetOceanOverride())
            {
                return GameManager.Instance.GetCurrentWave(0).GetWindSpeed();
            }
            else
            {
                return GameManager.Instance.GetCurrentBiome().GetWindSpeed();
            }
        }
        else if (GetGameRoomStateIsRoom() && HubManager.Instance != null)
        {
            return HubManager.Instance.GetHubBiomeContent().GetWindSpeed();
        }
        // Falls back to a wind speed of 1.
        return 1;
    }

    public TitleScreenController GetTitleScreenController()
    {
        return titleScreenController;
    }

    public EventSystem GetEventSystem()
    {
        return eventSystem;
    }

    public OptionsScreenController GetOptionsScreen()
    {
        return optionsScreen;
    }

    public ConnectingGameplayScreenController GetConnectingScreen()
    {
        return connectingScreen;
    }

    /// <summary>
    /// Counts come from GameManager when it exists, otherwise from HubManager, and are 0 when
    /// neither exists.
    /// </summary>
    public int GetPlayerCount()
    {
        if (GameManager.Instance != null)
        {
            return GameManager.Instance.GetGamePlayerCount();
        }
        else if (HubManager.Instance != null)
        {
            return HubManager.Instance.GetHubPlayersCount();
        }
        return 0;
    }

    /// <summary>
    /// Returns null, not an empty list, when neither manager exists, so callers must check before
    /// iterating.
    /// </summary>
    public List<PlayerBase> GetAllPlayers()
    {
        if (GameManager.Instance != null)
        {
            return GameManager.Instance.GetGamePlayers().ConvertAll(x => (PlayerBase)x);
        }
        else if (HubManager.Instance != null)
        {
            return HubManager.Instance.GetHubPlayers().ConvertAll(x => (PlayerBase)x);
        }
        return null;
    }

    public PlayerBase TryGetPlayer(int _index)
    {
        if (GameManager.Instance != null)
        {
            return GameManager.Instance.TryGetGamePlayer(_index);
        }
        else if (HubManager.Instance != null)
        {
            return HubManager.Instance.TryGetHubPlayer(_index);
        }
        return null;
    }

    /// <summary>
    /// With no room player this reports 1, so CheckIfLocalSinglePlayer is true before setup.
    /// </summary>
    public int GetLocalPlayerCount()
    {
        if (localRoomPlayerRef != null)
        {
            return localRoomPlayerRef.GetLocalPlayersPlaying();
        }
        return 1;
    }

    public bool CheckIfLocalSinglePlayer()
    {
        // A count of 0 also counts as single-player.
        return GetLocalPlayerCount() <= 1;
    }

    public bool CheckIfLocalMultiplayer()
    {
        return GetLocalPlayerCount() > 1;
    }

    public bool CheckIfOnlineMultiplayer()
    {
        //if host and more than one player
        if (SRBTNetworkRoomManager.Instance != null)
        {
            return SRBTNetworkRoomManager.Instance.CheckIfOnlineMultiplayer();
        }
        return false;
    }

    /// <summary>
    /// The hub is checked first. If the hub has a player at this index that isn't owned, the result
    /// is false without consulting the game.
    /// </summary>
    public bool GetIfPlayerIndexIsLocal(int _playerIndex)
    {
        if (HubManager.Instance != null && HubManager.Instance.TryGetHubPlayer(_playerIndex) != null)
        {
            if (HubManager.Instance.TryGetHubPlayer(_playerIndex).GetIsOwned())
            {
                return true;
            }
        }
        else if (GameManager.Instance != null && GameManager.Instance.TryGetGamePlayer(_playerIndex) != null)
        {
            if (GameManager.Instance.TryGetGamePlayer(_playerIndex).GetIsOwned())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Online joining is open while actively hosting, or when only one local player is in.
    /// </summary>
    public bool CheckIfOnlineJoinable()
    {
        return QueueManager.Instance.GetActiveHosting() || CheckIfLocalSinglePlayer();
    }

    public bool CheckIfLocalJoinable()
    {
        //if host server is empty or only has local players on it, server, or client
        return !QueueManager.Instance.GetActiveHosting() && !CheckIfOnlineMultiplayer();
    }

    public bool GetStopLoopingSounds()
    {
        // Looping sounds stop while time is paused or the game is over.
        return TimeManager.Instance.GetPaused() || (GameManager.Instance != null && GameManager.Instance.GetGameOver());
    }

    public string GetPlayerDialogueName()
    {
        // With exactly one player, the first local player's character name is used. Otherwise the
        // localized "crew" term is returned.
        if (GetPlayerCount() == 1 && localRoomPlayerRef != null && localRoomPlayerRef.GetPlayerRef(0) != null)
        {
            return localRoomPlayerRef.GetPlayerRef(0).GetCharacterContentObject().GetCharacterName();
        }
        return LocalizationManager.GetTermTranslation(TERM_CREW);
    }

    public CameraController GetMainCamera()
    {
        if (GameManager.Instance != null)
        {
            return GameManager.Instance.GetMainCamera();
        }
        else if (HubManager.Instance != null)
        {
            return HubManager.Instance.GetMainCamera();
        }
        return null;
    }

    /// <summary>
    /// Reports the server flag of whichever scene manager exists, and false when neither does.
    /// </summary>
    public bool GetIsServer()
    {
        if (GameManager.Instance != null)
        {
            return GameManager.Instance.isServer;
        }
        else if (HubManager.Instance != null)
        {
            return HubManager.Instance.isServer;
        }
        return false;
    }
    #endregion
    #region SetValues
    public void SetLocalPlayerName(string _name)
    {
        localPlayerName = _name;
    }

    /// <summary>
    /// Polls every 0.025 seconds, up to 400 times (about 10 seconds), until the room is ready. On
    /// success it adopts the room player and sets up every local slot. The loadout screen's
    /// GameObject is kept active while the Select calls run and then restored. The game save is
    /// written whether or not setup succeeded.
    /// </summary>
    public IEnumerator DelaySetupLocalRoomPlayer(SRBTNetworkRoomPlayer _roomPlayer)
    {
        bool _success = false;
        int _count = PLAYER_SETUP_ATTEMPT_COUNT;
        bool _loadoutScreenWasOff = !loadoutScreen.isActiveAndEnabled;
        if (_loadoutScreenWasOff)
        {
            ToggleLoadoutGameObjet(true);
        }
        while ((!_success && _count > 0))
        {
            yield return CoolFunctions.GetWait(0.025f);
            if (GetGameRoomStateIsRoom())
            {
                // A slot is set up only when the state is Room, the given room player differs from
                // the current one, the loadout list has been loaded and the room player has
                // properties.
                if (localRoomPlayerRef == null || localRoomPlayerRef != _roomPlayer)
                {
                    if (localLoadoutValues.Count > 0 && _roomPlayer.GetRoomPlayerPropertiesCount() > 0)
                    {
                        SetLocalRoomPlayerRef(_roomPlayer);
                        HubManager.Instance.SetRoomPlayer(localRoomPlayerRef, localRoomPlayerRef.index);
                        for (int i = 0; i < _roomPlayer.GetRoomPlayerPropertiesCount(); i++)
                        {
                            SetupLocalRoomPlayer(i);
                        }
                        _success = true;
                    }
                }
            }
            // Counts down on every pass, including passes where the state isn't Room yet.
            _count--;
        }
        if (_loadoutScreenWasOff)
        {
            ToggleLoadoutGameObjet(false);
        }
        SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }

    /// <summary>
    /// Sends the local player's name and account level for this slot, registers its banner and
    /// applies its loadout.
    /// </summary>
    void SetupLocalRoomPlayer(int _localIndex)
    {
        string _name = GetLocalPlayerName();
        localRoomPlayerRef.CmdSetPlayerName(_localIndex, _name);
        localRoomPlayerRef.CmdSetAccountLevel(StatsManager.Instance.GetAccountLevel());
        // Only local index 0 sets the host flag. It is host when matchmaking says so, or when the
        // game is offline.
        if (_localIndex == 0)
        {
            localRoomPlayerRef.CmdSetIsHost(_localIndex, QueueManager.Instance.GetIsHost() || !OptionsManager.Instance.GetIsOnline());
        }
        BannerPlayerDisplayController _playerDisplay = lobbyPlayerHandlerController.GetPlayerBanner(_localIndex);
        if (_playerDisplay != null)
        {
            SetupLocalLobbyPlayerDisplay(_playerDisplay, localRoomPlayerRef.index, _localIndex);
            lobbyPlayerHandlerController.AddPlayerDisplay(_playerDisplay);
        }
        SetLocalRoomPlayerLoadout(_localIndex);
    }

    void SetLocalRoomPlayerLoadout(int _localIndex)
    {
        // The false arguments are passed on unchanged to the loadout screen's selection calls.
        loadoutScreen.SelectCharacter(_localIndex, GetCharacterIndex(_localIndex), false, false);
        loadoutScreen.SelectBanner(_localIndex, GetBannerIndex(_localIndex), false, false);
        loadoutScreen.SelectHammerSkin(_localIndex, GetHammerIndex(_localIndex), false, false);
        SetupEmoteLoadout(_localIndex, true);
    }

    /// <summary>
    /// With the weekly build on, every local slot gets the weekly character, weapon and raft. With
    /// it off, each slot gets back the equipped values remembered outside weekly mode.
    /// </summary>
    public void SetLocalRoomPlayerWeeklyBuild(bool _weeklyOn)
    {
        bool _loadoutScreenWasOff = !loadoutScreen.isActiveAndEnabled;
        if (_loadoutScreenWasOff)
        {
            ToggleLoadoutGameObjet(true);
        }
        for (int i = 0; i < MAX_PLAYER_COUNT; i++)
        {
            int _characterOrder, _weaponOrder, _raftOrder;
            if (_weeklyOn)
            {
                _characterOrder = ContentManager.Instance.GetWeeklyCharacter().CharacterOrder;
                _weaponOrder = ContentManager.Instance.GetWeeklyWeapon().WeaponOrder;
                _raftOrder = ContentManager.Instance.GetWeeklyRaft().RaftOrder;
            }
            else
            {
                _characterOrder = GetEquippedCharacterIndex(i);
                _weaponOrder = GetEquippedWeaponIndex(i);
                _raftOrder = equippedRaftIndexes[i];
            }
            loadoutScreen.SelectCharacter(i, _characterOrder, false, false);
            loadoutScreen.SelectWeapon(i, _weaponOrder, false, false);
            SetRaftIndex(i, _raftOrder);
        }
        if (_loadoutScreenWasOff)
        {
            ToggleLoadoutGameObjet(false);
        }
    }

    /// <summary>
    /// Marks the banner as local and as belonging to the host machine, and fills it from the room
    /// player's stored name and the account level.
    /// </summary>
    void SetupLocalLobbyPlayerDisplay(BannerPlayerDisplayController _lobbyPlayer, int _roomIndex, int _localIndex)
    {
        string _name = localRoomPlayerRef.GetPlayerName(_localIndex);
        float _level = StatsManager.Instance.GetAccountLevel();
        _lobbyPlayer.SetTheHostLocalPlayer(true);
        _lobbyPlayer.SetIsLocalPlayer(true);
        _lobbyPlayer.SetPlayerName(_name);
        _lobbyPlayer.SetAccountLevel(_level);
        _lobbyPlayer.SetRoomIndex(_roomIndex);
        _lobbyPlayer.SetLocalIndex(_localIndex);
        _lobbyPlayer.SetRoomPlayerRef(localRoomPlayerRef);
    }

    /// <summary>
    /// Iterates the room player's emote slots for this index. When _setValues is true it reloads
    /// each slot from the save (defaulting slot i to emote i) and sends it. In every case it
    /// refreshes the loadout screen's emote images.
    /// </summary>
    public void SetupEmoteLoadout(int _localIndex, bool _setValues)
    {
        for (int i = 0; i < localRoomPlayerRef.GetRoomPlayerProperties(_localIndex).EmoteIndexes.Length; i++)
        {
            if (_setValues)
            {
                SetEmoteIndex(_localIndex, i, SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + "emoteIndex_" + i.ToString(), i));
                localRoomPlayerRef.CmdSetEmoteIndex(_localIndex, i, GetEmoteIndex(_localIndex, i));
            }
            loadoutScreen.GetEmoteLoadoutController().SetEmoteImage(i, ContentManager.Instance.GetEmote(GetEmoteIndex(_localIndex, i)).EmoteSprite);
        }
    }

    public void SetGameRoomState(GameRoomState _state)
    {
        gameRoomState = _state;
    }
    public void SetConnectionInRoom(bool _on)
    {
        connectionInRoom = _on;
    }

    /// <summary>
    /// The equipped copy only follows changes made outside weekly mode and while no game is
    /// running. This lets weekly or in-game changes be undone later.
    /// </summary>
    public void SetCharacterIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.CharacterIndex = _index;
            if (!OptionsManager.Instance.GetWeeklyActive() && GameManager.Instance == null)
            {
                _loadoutValues.EquippedCharacterIndex = _index;
            }
            // The modified entry is written back to the list so the change is kept.
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    public void SetSkinIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.SkinIndex = _index;
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    public void SetWeaponIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.WeaponIndex = _index;
            if (!OptionsManager.Instance.GetWeeklyActive() && GameManager.Instance == null)
            {
                _loadoutValues.EquippedWeaponIndex = _index;
            }
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    public void SetHammerIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.HammerIndex = _index;
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    public void SetBannerIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.BannerIndex = _index;
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    /// <summary>
    /// Ignored until a room player exists. Each accepted change is also sent to the room player at
    /// once.
    /// </summary>
    public void SetEmoteIndex(int _localIndex, int _emoteSpot, int _emoteIndex)
    {
        if (localRoomPlayerRef != null && localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.EmoteIndexes[_emoteSpot] = _emoteIndex;
            localLoadoutValues[_localIndex] = _loadoutValues;
            localRoomPlayerRef.CmdSetEmoteIndex(_localIndex, _emoteSpot, _emoteIndex);
        }
    }

    public void SetRaftIndex(int _localIndex, int _index)
    {
        if (localLoadoutValues.Count > _localIndex)
        {
            LocalLoadoutValues _loadoutValues = localLoadoutValues[_localIndex];
            _loadoutValues.RaftIndex = _index;
            // Like the other equipped copies, the raft is remembered only outside weekly mode and
            // outside a game, and only for indexes within the array.
            if (!OptionsManager.Instance.GetWeeklyActive() && GameManager.Instance == null && _localIndex < equippedRaftIndexes.Length)
            {
                equippedRaftIndexes[_localIndex] = _index;
            }
            localLoadoutValues[_localIndex] = _loadoutValues;
        }
    }

    public void SetInMenu(bool _on)
    {
        inMenu = _on;
    }

    public void SetEventSystemButton(GameObject _gameObject, bool _ignorePopup = true)
    {
        // With _ignorePopup false, selection is skipped while a popup is open, leaving the popup's
        // focus alone.
        if (_ignorePopup || Torrolin.Works.PopupManager.Instance.GetCurrentPopup() == null)
        {
            eventSystem.firstSelectedGameObject = _gameObject;
            eventSystem.SetSelectedGameObject(_gameObject);
        }
    }

    /// <summary>
    /// A different, already-set room player is destroyed through its command before the new one
    /// replaces it. A null argument clears the reference but keeps localRoomIndex unchanged.
    /// </summary>
    public void SetLocalRoomPlayerRef(SRBTNetworkRoomPlayer _roomPlayer)
    {
        //means something is earlier than the player
        if (localRoomPlayerRef != null && localRoomPlayerRef != _roomPlayer)
        {
            localRoomPlayerRef.CmdDestroyRoomPlayer();
        }
        localRoomPlayerRef = _roomPlayer;
        if (_roomPlayer != null)
        {
            localRoomIndex = _roomPlayer.index;
        }
    }

    public void SetReturnedToLobbyFromGame(bool _on)
    {
        returnedToLobbyFromGame = _on;
    }
    #endregion
    #region Links
    /// <summary>
    /// Each of these methods opens a fixed address with Application.OpenURL.
    /// </summary>
    public void OpenBugReport()
    {
        Application.OpenURL("https://studio.example/bug-report");
    }
    public void OpenContentRequest()
    {
        Application.OpenURL("https://studio.example/content-request");
    }
    public void OpenDiscord()
    {
        Application.OpenURL("https://studio.example/discord");
    }
    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }
    public void OpenSteam()
    {
        Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID");
    }
    public void OpenContactDevLink()
    {
        // The literal "null" is both the fallback value and the sentinel, so nothing opens when
        // the remote key is missing.
        string _link = (string)Torrolin.Works.RemoteConfigManager.Instance.GetData("contact_dev_link", "null");
        if (_link != "null")
        {
            Application.OpenURL(_link);
        }
    }
    #endregion
    #region Popup
    public void CloseCurrentPopup()
    {
        if (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() != null)
        {
            // Removes the current popup through its PopupBase component.
            Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<Torrolin.Works.Spawnables.PopupBase>().Nuke();
        }
    }

    /// <summary>
    /// PopupManager returns false when it did not create the popup. The canvas group is then left
    /// untouched.
    /// </summary>
    public void CreatePopup(GameObject _popup, CanvasGroup _currentCanvasGroup = null, bool _stopTime = false)
    {
        //create popup if there isn't one
        if (Torrolin.Works.PopupManager.Instance.CreatePopup(_popup, _stopTime))
        {
            //turn off old canvas and set new one
            Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetCurrentCanvasGroup(_currentCanvasGroup);
        }
    }

    public void QuitRunPopup(QuitRunType _quitRunType, CanvasGroup _currentCanvasGroup)
    {
        CreatePopup(quitRunPopupPrefab, _currentCanvasGroup);
        Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<QuitRunPromptPopupController>().Setup(_quitRunType);
    }

    public void DemoPopup(DemoPopupType _demoPopupType)
    {
        Torrolin.Works.PopupManager.Instance.CreatePopup(demoPopupPrefab);
        Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<DemoPopupController>().Setup(_demoPopupType);
    }

    //called from certain places
    public void CallUnlockPopup(ContentObject _unlockedContent, CanvasGroup _currentCanvasGroup, bool _showPopup)
    {
        // Runs as a coroutine so the unlock waits for any open popup to close first.
        StartCoroutine(UnlockPopup(_unlockedContent, _currentCanvasGroup, _showPopup));
    }

    public void CallMoneyGainPopup(CurrencyType _currencyType, CanvasGroup _currentCanvasGroup, int _amount, bool _showPopup = true)
    {
        StartCoroutine(MoneyPopup(_currencyType, _currentCanvasGroup, _amount, _showPopup));
    }

    //checks to see if there is another popup that hasn't been closed
    IEnumerator UnlockPopup(ContentObject _unlockedContent, CanvasGroup _currentCanvasGroup, bool _showPopup)
    {
        // Checks every 0.1 seconds, so queued unlocks appear one after another. The content is
        // unlocked after the wait even when no popup is shown.
        while (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() != null)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }
        if (_showPopup)
        {
            CreatePopup(unlockPopupPrefab, _currentCanvasGroup);
            Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<UnlockPopupController>().Setup(_unlockedContent);
        }
        ContentManager.Instance.UnlockContent(_unlockedContent);
    }

    IEnumerator MoneyPopup(CurrencyType _currencyType, CanvasGroup _currentCanvasGroup, int _amount, bool _showPopup)
    {
        while (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() != null)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }
        if (_showPopup)
        {
            // Currency gains reuse the unlock popup prefab with the currency overload of Setup,
            // and the currency is granted after any popup closes.
            CreatePopup(unlockPopupPrefab, _currentCanvasGroup);
            Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<UnlockPopupController>().Setup(_currencyType, _amount);
        }
        StatsManager.Instance.GainCurrency(_currencyType, _amount);
    }

    /// <summary>
    /// Opens a dialogue only when no popup is current and time isn't stopped. It returns true only
    /// when the popup was created and activated.
    /// </summary>
    public bool QuickDialoguePopup(PortraitDialogueType _portraitDialogueType, Dialogue _dialogue, NPCContentObject _leftNPC, NPCContentObject _rightNPC = null, string _insertText = "")
    {
        if (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() == null && !TimeManager.Instance.GetTimeStopped())
        {
            Torrolin.Works.PopupManager.Instance.CreatePopup(dialoguePopupPrefab, false);
            PortraitDialoguePopupController _popup = (PortraitDialoguePopupController)Torrolin.Works.PopupManager.Instance.GetCurrentPopup();
            if (_popup != null)
            {
                _popup.Activate(_portraitDialogueType, _dialogue, _leftNPC, _rightNPC, _insertText);
                return true;
            }
            return false;
        }
        return false;
    }

    public UnityEvent GetDialogueOnClose()
    {
        // Returns the close event of the current dialogue popup, or null when the current popup is
        // something else.
        if (Torrolin.Works.PopupManager.Instance.GetCurrentPopup() != null && Torrolin.Works.PopupManager.Instance.GetCurrentPopup() is PortraitDialoguePopupController)
        {
            return ((PortraitDialoguePopupController)Torrolin.Works.PopupManager.Instance.GetCurrentPopup()).GetOnClose();
        }
        return null;
    }
    #endregion
    #region Connection
    /// <summary>
    /// Restarting replaces any pending timeout, so only the latest call's timer fires.
    /// </summary>
    public void CallTimedOutConnection(float _time = OFFLINE_TIME_OUT)
    {
        if (timeOutConnectionCoroutine != null)
        {
            StopCoroutine(timeOutConnectionCoroutine);
        }
        timeOutConnectionCoroutine = StartCoroutine(TimedOutConnection(_time));
    }

    /// <summary>
    /// After the delay, if the state is still Connecting, it shows the timeout popup, stops the
    /// client if it is active, stops hosting and waits one second. If the state is still Connecting
    /// after that, it starts hosting a new lobby with ID 0.
    /// </summary>
    public IEnumerator TimedOutConnection(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        if (GetGameRoomStateIsConnecting())
        {
            Debug.Log("Connection timed out, returning to hub!");
            Torrolin.Works.PopupManager.Instance.CreatePopup(timeoutPopupPrefab, false);
            Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(LocalizationManager.GetTermTranslation(TERM_TIMEOUT_MESSAGE));
            if (NetworkClient.active)
            {
                SRBTNetworkRoomManager.Instance.StopClient();
            }
            SRBTNetworkRoomManager.Instance.StopHost();
            yield return CoolFunctions.GetWait(1.0f);
        }
        if (GetGameRoomStateIsConnecting())
        {
            SRBTNetworkRoomManager.Instance.StartHost();
            QueueManager.Instance.SetIsHosting(true);
            QueueManager.Instance.SetLobbyID(0);
        }
    }

    public void AttemptExitGame(CanvasGroup _currentCanvasGroup)
    {
        // Unreadies local player 0 before asking to exit. Time is stopped only if it isn't already
        // paused.
        CallReadyUp(false, 0);
        CreatePopup(exitPopupPrefab, _currentCanvasGroup, !TimeManager.Instance.GetPaused());
        Torrolin.Works.PopupManager.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(LocalizationManager.GetTermTranslation(TERM_EXIT_ATTEMPT_MESSAGE));
    }

    public void LeaveLobbyButton()
    {
        SRBTNetworkRoomManager.Instance.StopClient();
    }

    public void ConnectTitleScreenController(TitleScreenController _controller)
    {
        titleScreenController = _controller;
    }
    #endregion
    public bool GetDemoOrShowcase()
    {
        return Torrolin.Works.ConfigManager.Instance.GetMode() == Torrolin.Works.ConfigManager.ConfigMode.Demo || Torrolin.Works.ConfigManager.Instance.GetMode() == Torrolin.Works.ConfigManager.ConfigMode.Showcase;
    }

    /// <summary>
    /// Moves each playing slot that follows a free slot down by one. After a move it re-examines
    /// the same index, which is now free. For example, slots playing/free/playing/free become
    /// playing/playing/free/free, and the hub player reference moves with its slot.
    /// </summary>
    public void CheckToRearrangeLocalPlayerSlots()
    {
        if (localRoomPlayerRef != null)
        {
            bool _foundOpenSpot = false;
            for (int i = 0; i < localRoomPlayerRef.GetRoomPlayerPropertiesCount(); i++)
            {
                if (!localRoomPlayerRef.GetIsPlaying(i))
                {
                    _foundOpenSpot = true;
                }
                else if (localRoomPlayerRef.GetIsPlaying(i) && _foundOpenSpot)
                {
                    localRoomPlayerRef.CmdSetIsPlaying(i - 1, true);
                    localRoomPlayerRef.CmdSetIsPlaying(i, false);
                    // The hub player is also told its new local index.
                    if (localRoomPlayerRef.GetHubPlayerRef(i) != null)
                    {
                        localRoomPlayerRef.SetHubPlayerRef(i - 1, localRoomPlayerRef.GetHubPlayerRef(i));
                        localRoomPlayerRef.SetHubPlayerRef(i, null);
                        localRoomPlayerRef.GetHubPlayerRef(i - 1).SetLocalIndex(i - 1, false);
                    }
                    _foundOpenSpot = false;
                    //restart it
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Wipes the game and achievement save files and saves both, so the empty state is written out.
    /// The loadout menu is reset when in the Room state.
    /// </summary>
    public void WipeSaveData()
    {
        SavingManager.Instance.Wipe(StatsManager.Instance.GetGameSaveFile());
        SavingManager.Instance.Wipe(StatsManager.Instance.GetAchievementsSaveFile());
        SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
        SavingManager.Instance.Save(StatsManager.Instance.GetAchievementsSaveFile());
        if (GetGameRoomStateIsRoom())
        {
            GetLoadoutMenuController().ResetLoadout();
        }
    }

    /// <summary>
    /// Every 2 seconds of GetWaitReal time, asks Unity to unload assets that are no longer
    /// referenced.
    /// </summary>
    IEnumerator ResourcesUnloadAssets()
    {
        while (true)
        {
            yield return CoolFunctions.GetWaitReal(2.0f);
            Resources.UnloadUnusedAssets();
        }
    }
}
