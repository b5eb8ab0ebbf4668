// Handles the pause menu logic

using UnityEngine;
using Torrolin.Works;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Class that handles pause logic
/// </summary>
public class PauseManager : Singleton<PauseManager>
{
    // Locales
    [Header("Loc Terms")]
    [SerializeField] private string termKills = "";
    [SerializeField] private string termRafts = "";
    private const string TERM_MENU_BACK_TO_HUB = "menu_back_to_hub";
    private const string TERM_MENU_LEAVE_LOBBY = "menu_lobby_leave";
    private const string TERM_MENU_DISBAND_LOBBY = "menu_lobby_disband";
    private const string TERM_HUB_NAME = "game_hub_name";

    // Class variables
    public bool Paused = false;

    [Header("UI")]
    [SerializeField] private GameObject pauseCanvas = null;
    [SerializeField] private PunchCardController punchCard = null;
    [SerializeField] private GameObject hubFirstSelectedButton = null;
    [SerializeField] private GameObject gameFirstSelectedButton = null;
    [SerializeField] private GameObject dropButton = null;

    [Header("Hub")]
    [SerializeField] private CanvasGroup hubCanvasGroup = null;
    [SerializeField] private GameObject leaveDisbandButton = null;
    [SerializeField] private Image leaveDisbandIcon = null;
    [SerializeField] private TMP_Text leaveDisbandText = null;

    [Header("Game UI")]
    [SerializeField] private CanvasGroup masterCanvasGroup = null;
    [SerializeField] private CanvasGroup gameCanvasGroup = null;
    [SerializeField] private Image pauseBiomeIcon = null;
    [SerializeField] private TMP_Text pauseBiomeText = null;
    [SerializeField] private TMP_Text pauseWaveText = null;
    [SerializeField] private TMP_Text pauseTimerText = null;
    [SerializeField] private TMP_Text pauseKillText = null;
    [SerializeField] private TMP_Text pauseRaftText = null;
    [SerializeField] private TMP_Text gamePauseLeaveButtonText = null;
    [SerializeField] private GameObject pauseTimeHeader = null;
    [SerializeField] private GameObject gamePauseLeaveButton = null;

    [Header("Sprites")]
    [SerializeField] private Sprite sprLeaveLobby = null;
    [SerializeField] private Sprite sprDisbandLobby = null;

    private bool trinketScreenEnabled = false;

    // Use this for initialization
    void Start()
    {
        // The pause UI starts hidden and non-interactive until a pause is called.
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, false, true);
    }

    // Update is called once per frame
    void Update()
    {
        // Screen states are polled every frame while paused, so closing an info, trinket or
        // options screen brings the pause menu back without a callback.
        if (Paused)
        {
            trinketScreenEnabled = false;
            if (TrinketManager.Instance != null)
            {
                trinketScreenEnabled = TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled();
            }

            if (pauseCanvas.activeSelf)
            {
                if (MainManager.Instance.GetGameRoomStateIsGame())
                {
                    if (GameManager.Instance != null)
                    {
                        // Display game timer
                        pauseTimerText.text = GameManager.Instance.GetGameTime();
                    }
                }

                // While a popup is open the master group is left alone, so the popup keeps input
                // focus.
                if (PopupManager.Instance.GetCurrentPopup() == null)
                {
                    bool _checkScreenStates = !MainManager.Instance.GetCharacterInfoScreenEnabled() && !trinketScreenEnabled && !MainManager.Instance.GetOptionsScreenEnabled();

                    ToggleCanvasGroup(_checkScreenStates, true);
                }

                // Drop is offered only when local joining and local multiplayer both apply.
                dropButton.SetActive(MainManager.Instance.CheckIfLocalJoinable() && MainManager.Instance.CheckIfLocalMultiplayer());
            }
        }
    }

    // Enable or disable pause if the player is controlling something
    public void CallPause(int _localIndex = 0, bool _override = false)
    {
        // If the game is in the game scene and one of the players paused, pause
        if (CheckInGame(_override))
        {
            InputHandlerManager.Instance.SetMenuPlayerInControl(_localIndex);
            // The same call both pauses and resumes; Paused flips on every accepted call.
            Paused = !Paused;
            TryEnablePauseCanvas();
            GamePause(Paused);
            // If there is only one player, do a true pause
            if (SRBTNetworkRoomManager.Instance.roomSlots.Count < 2)
            {
                TruePause();
            }
        }
        // If the game is in the hub, pause at different level (more of a slowdown than an actual pause)
        else if (CheckInHub())
        {
            InputHandlerManager.Instance.SetMenuPlayerInControl(_localIndex);
            Paused = !Paused;
            TryEnablePauseCanvas();
            HubPause(Paused);
        }

        // These steps run even when neither game nor hub applied and Paused did not change.
        RefreshApperance(_localIndex);

        // If info screen is enabled, disable it
        if (MainManager.Instance.GetCharacterInfoScreenEnabled())
        {
            MainManager.Instance.ToggleCharacterInfoScreen(false, true);
        }

        // Runs after the toggle so that a resume hides the canvas; on a pause Paused is true and
        // nothing happens.
        TryDisablePauseCanvas();

        Debug.Log("Pause has been called.");
    }

    // Enables the respective UI for game pause
    public void CallResume()
    {
        if (Paused)
        {
            // Resuming goes through CallPause with the current menu player so the toggle, time and
            // canvases all unwind the same way.
            CallPause(InputHandlerManager.Instance.GetMenuPlayerInControl(), true);
        }
    }

    private void TruePause()
    {
        // If game is paused
        if (Paused)
        {
            TimeManager.Instance.Pause(true);
        }
        // If game is being resumed
        else
        {
            TimeManager.Instance.Unpause();
        }
    }

    // Toggles pause canvases based on Pause bool and sets different Game/popup Canvas Groups
    public void GamePause(bool _paused)
    {
        // Get current player index
        int _statIndex = 0;
        if (GameManager.Instance.GetLocalGamePlayer() != null)
        {
            _statIndex = GameManager.Instance.GetLocalGamePlayer().GetStatIndex();
        }
        // using stat manager to display player stats
        int _kills = GameStatsManager.Instance.GetKills(_statIndex);
        int _rafts = GameStatsManager.Instance.GetRaftsBuilt(_statIndex);

        // Format strings
        pauseKillText.text = I2.Loc.LocalizationManager.GetTranslation(termKills) + ": " + _kills.ToString();
        pauseRaftText.text = I2.Loc.LocalizationManager.GetTranslation(termRafts) + ": " + _rafts.ToString();

        // Displays the event's biome numbers, assigns biome's sprite icon
        pauseBiomeText.text = GameManager.Instance.GetCurrentBiome().GetName();
        pauseBiomeIcon.sprite = GameManager.Instance.GetCurrentBiome().BiomeIcon;

        // Get current Wave
        if (GameManager.Instance.LoopCount <= 0)
        {
            pauseWaveText.text = (GameManager.Instance.BiomeIndex + 1).ToString() + "-" + GameManager.Instance.WaveNumberInBiome.ToString();
        }
        else
        {
            pauseWaveText.text = "L" + GameManager.Instance.LoopCount.ToString() + " " + (GameManager.Instance.BiomeIndex + 1).ToString() + "-" + GameManager.Instance.WaveNumberInBiome.ToString();
        }

        // Enable/disable the game's menu canvasgroup for pausing (keeps the label group active)
        ToggleCanvasGroup(_paused, true);
        // Only the game group shows in a game pause, whatever the value of _paused.
        CoolFunctions.DisplayCanvasGroup(gameCanvasGroup, true, true);
        CoolFunctions.DisplayCanvasGroup(hubCanvasGroup, false, true);

        // Sets the button for reading the label group if you're paused
        if (_paused)
        {
            MainManager.Instance.SetEventSystemButton(gameFirstSelectedButton);
        }
    }

    // Toggles Hub UI for pausing
    public void HubPause(bool _paused)
    {
        //Display current scene
        pauseBiomeText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_HUB_NAME);

        // Enable/disable the hub's pause canvasgroup 
        ToggleCanvasGroup(_paused, true);
        CoolFunctions.DisplayCanvasGroup(gameCanvasGroup, false, true);
        CoolFunctions.DisplayCanvasGroup(hubCanvasGroup, true, true);

        // Selects default button for the pause screen
        if (_paused)
        {
            MainManager.Instance.SetEventSystemButton(hubFirstSelectedButton);
        }
    }

    // Tells the main manager to exit the game
    public void CallQuit()
    {
        MainManager.Instance.AttemptExitGame(masterCanvasGroup);
    }

    // Calls the set default button function
    public void DontQuit()
    {
        CallSetEventSystemDefaultButton();
    }

    // Sets the default button back to the equivalent scene
    public void CallSetEventSystemDefaultButton()
    {
        // selecting default button for game or hub
        if (gameCanvasGroup.interactable)
        {
            MainManager.Instance.SetEventSystemButton(gameFirstSelectedButton);
        }
        else if (hubCanvasGroup.interactable)
        {
            MainManager.Instance.SetEventSystemButton(hubFirstSelectedButton);
        }
    }

    // Called when leave button is pressed
    public void CallLeave()
    {
        // The host ends the run or goes back to port, while any other player only leaves the
        // lobby.
        if (MainManager.Instance.GetLocalRoomPlayer().GetIsHost())
        {
            // if you're in a game, you're not not going back to raft bay, you're leaving the game
            if (CheckInGame(false))
            {
                MainManager.Instance.QuitRunPopup(QuitRunType.EarlyQuit, masterCanvasGroup);
            }
            // if you're not in the game you're not leaving the game
            else
            {
                MainManager.Instance.QuitRunPopup(QuitRunType.BackToRaftport, masterCanvasGroup);
            }
        }
        else
        {
            MainManager.Instance.QuitRunPopup(QuitRunType.LeaveLobby, masterCanvasGroup);
        }
    }

    /// <summary>
    /// Leaves the current lobby, returning to the function in LobbyMenuController. Calls when the player confirms to leaving the lobby
    /// </summary>
    public void LeaveLobbyAction()
    {
        // Stats are saved before leaving so the run's progress is written first.
        StatsManager.Instance.TrySaveGameStats(false);

        // Resuming before the leave call restores time and hides the pause canvas.
        CallResume();
        QueueManager.Instance.CallLeaveLobby(MainManager.Instance.GetLocalRoomPlayer());
    }

    public void HostLeaveAction()
    {
        QueueManager.Instance.SetIsHostingLobby(false);
        // Refreshes button visibility after hosting stops, using the same rule as
        // RefreshApperance.
        leaveDisbandButton.SetActive(MainManager.Instance.CheckIfOnlineMultiplayer() && CheckInHub());
    }

    // Pushes player out of their controlling character
    public void Drop()
    {
        // Store the player's current index or else the CallResume does not actually send the drop call to the right player.
        int _menuPlayerIndex = InputHandlerManager.Instance.GetMenuPlayerInControl();
        // CallResume can change the menu player in control, so the index is read before it.
        CallResume();
        // Then send the LOCAL drop call with the player's current index.
        InputHandlerManager.Instance.CallDropPlayer(_menuPlayerIndex, false);
    }

    // Hooks directly into Main Manaager to open info screen. Easier than coding expensive hooks
    public void CallToggleInfoScreen()
    {
        MainManager.Instance.ToggleCharacterInfoScreen(true, true);
    }

    // Refreshes the state of the pause screen (Disband/Leave, etc..)
    public void RefreshApperance(int _localIndex)
    {
        // Sets punch card based on the local player's current equipped skin and character options
        CharacterType _playerCharacter = ContentManager.Instance.GetCurrentCharacter(_localIndex).Character;
        SkinContentObject _playerSkin = ContentManager.Instance.GetCurrentSkin(_localIndex);
        SetPauseCharacterPunchCard(_playerCharacter, _playerSkin);

        //refresh disband/leave and mid-game leave
        if (MainManager.Instance.GetLocalRoomPlayer() != null && MainManager.Instance.GetLocalRoomPlayer().GetIsHost())
        {
            leaveDisbandIcon.sprite = sprDisbandLobby;
            leaveDisbandText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_MENU_DISBAND_LOBBY);

            gamePauseLeaveButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_MENU_BACK_TO_HUB);
        }
        else
        {
            leaveDisbandIcon.sprite = sprLeaveLobby;
            leaveDisbandText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_MENU_LEAVE_LOBBY);

            gamePauseLeaveButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_MENU_LEAVE_LOBBY);
        }

        // Disband and leave lobby only usable in the hub
        leaveDisbandButton.SetActive(MainManager.Instance.CheckIfOnlineMultiplayer() && CheckInHub());
        // Back To Hub/Leave Game only usable in the game
        gamePauseLeaveButton.SetActive(CheckInGame(false));
        // the time will only be displayed when in the game, it doesn't matter whether the remote player is host or not, the time is the same
        pauseTimeHeader.SetActive(CheckInGame(false));
    }

    // Sets the punch card to display the current skin and character that the player has
    public void SetPauseCharacterPunchCard(CharacterType _characterType, SkinContentObject _skinContent)
    {
        punchCard.SetCharacter(_characterType, _skinContent);

        // Fetch the character type's level
        int _level = StatsManager.Instance.GetCharacterLevel(_characterType);
        punchCard.GetExperienceBar().Setup(_characterType, _level, StatsManager.Instance.GetCharacterExperience(_characterType));
    }

    /// <summary>
    /// Toggles the passed in canvasgroup
    /// </summary>
    /// <param name="_on">Turns canvasgroup to be true or false in displaying stuff</param>
    /// <param name="_alphaChange">Is alpha to be added</param>
    public void ToggleCanvasGroup(bool _on, bool _alphaChange)
    {
        // toggle interaction to the pause canvas
        if (_on != masterCanvasGroup.blocksRaycasts)
        {
            masterCanvasGroup.blocksRaycasts = _on;
            masterCanvasGroup.interactable = _on;
            if (_alphaChange)
            {
                masterCanvasGroup.alpha = _on ? 1 : 0;
            }
        }

        // Turning off keeps fade and blur while the info or trinket screen still needs them behind
        // it.
        if (_on || (!_on && !MainManager.Instance.GetCharacterInfoScreenEnabled() && !trinketScreenEnabled))
        {
            // Toggle the fade and blur
            UIEffectManager.Instance.ToggleFade(_on ? UIEffectActivate.On : UIEffectActivate.Off);

            // Both effects use the same mapping: on pause the fade and blur come on with
            // On, and on resume they go off with Off.
            UIEffectManager.Instance.ToggleBlur(_on ? UIEffectActivate.On : UIEffectActivate.Off, 10);
        }
    }

    // calls function from main manager
    public void CallToggleOptionsMenu(bool _on)
    {
        MainManager.Instance.ToggleOptionsScreen(_on);
    }

    // Calls when true pause
    private void TryEnablePauseCanvas()
    {
        if (Paused)
            pauseCanvas.SetActive(true);
    }

    // Calls when true pause is turned off
    private void TryDisablePauseCanvas()
    {
        if (!Paused)
        {
            ToggleCanvasGroup(false, true);
            pauseCanvas.SetActive(false);
        }
    }

    // Checks if the game is in the game scene
    private bool CheckInGame(bool _override = false)
    {
        bool _gameActive = MainManager.Instance.GetGameRoomStateIsGame();

        // _override lets a pause through after game over; otherwise a finished game does not count
        // as in game.
        return _gameActive && GameManager.Instance != null && GameManager.Instance.GetLocalGamePlayer() != null && (!GameManager.Instance.GetGameOver() || _override);
    }

    // Checks if the game is in the hub
    private bool CheckInHub()
    {
        // The hub counts only when at least one local player is present.
        return MainManager.Instance.GetGameRoomStateIsRoom() && HubManager.Instance != null && MainManager.Instance.GetLocalPlayerCount() > 0;
    }

    /// <summary>
    /// Returns if the pause screen is displayed or not. 
    /// </summary>
    /// <returns></returns>
    public bool GetScreenActive()
    {
        return masterCanvasGroup.interactable;
    }
}
