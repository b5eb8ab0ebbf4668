/*
 * Drives the end-of-run results screen. The GameOver coroutine sets the title for the game-over
 * type, fills the arcade and wave/biome counters, and chooses simple or full results depending on
 * local multiplayer. It then fades the canvas group in, builds one results panel per player and
 * starts the experience bar. While the canvas group is interactable, Update polls input every
 * frame to toggle ready state, close the full results, run a hold-to-quit for couch players and
 * swap panels between raw stats and points. gameCanvasController, set in the inspector or by
 * Setup, must be present before GameOver runs, because its local host player is read throughout.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverDisplayController : MonoBehaviour
{
    /// <summary>
    /// Seconds the cancel input must be held, summed over frames, before local multiplayer quits.
    /// It is also the divisor for the fill circle, so holding for 1.0 s gives fillAmount 0.5.
    /// </summary>
    private const float BACK_HUB_TIMER_MAX = 2.0f;

    private const string TERM_GAME_OVER = "menu_game_over";
    private const string TERM_TO_BE_CONTINUED = "menu_to_be_continued";
    private const string TERM_TUTORIAL_COMPLETED = "menu_tutorial_completed";

    private const string TERM_RETURNING_TO_LOBBY = "menu_returning_to_lobby";

    private const string TERM_LOBBY_LEAVE = "menu_lobby_leave";
    private const string TERM_LOBBY_BACK = "menu_lobby_back";

    private const string TERM_READY = "menu_ready";
    private const string TERM_UNREADY = "menu_unready";
    private const string TERM_RETRY = "menu_retry";

    #region Variables
    [Header("Main References")]
    [SerializeField] private GameCanvasController gameCanvasController = null;
    [SerializeField] private ReadyCheckerController readyCheckerController = null;
    [SerializeField] private PunchCardController punchCard = null;
    [SerializeField] private CanvasGroup cgSimpleResults = null;
    [SerializeField] private CanvasGroup cgFullResults = null;
    [SerializeField] private CanvasGroup cgLocalControls = null;
    [SerializeField] private CanvasGroup cgButtonControls = null;
    [SerializeField] private GameObject readyButton = null;
    [SerializeField] private GameObject returnToLobbyButton = null;

    [Header("Results")]
    [SerializeField] private List<GameOverPlayerDisplayController> gameOverPlayerDisplays;
    [SerializeField] private Transform localPlayerDisplayParent = null;
    [SerializeField] private Transform playerDisplayParent = null;
    [SerializeField] private GameObject fullResultsBackButton = null;
    [SerializeField] private Image fullResultsBackFillCircle = null;
    [SerializeField] private Image waveBiomeProgressIcon = null;
    [SerializeField] private GameObject playerDisplayPrefab = null;
    [SerializeField] private GameObject singlePlayerDisplayPrefab = null;

    [Header("Text")]
    [SerializeField] private TMP_Text gameOverText = null;
    [SerializeField] private TMP_Text gameOverTimeText = null;
    [SerializeField] private TMP_Text gameOverReadyButtonText = null;
    [SerializeField] private TMP_Text returnToLobbyButtonText = null;
    [SerializeField] private TMP_Text waveBiomeProgressText = null;

    [Header("Arcade Counters")]
    [SerializeField] private CanvasGroup cgArcadeCounter = null;
    [SerializeField] private CanvasGroup cgArcadeCounterFull = null;
    [SerializeField] private TMP_Text arcadeCounterText = null;
    [SerializeField] private TMP_Text arcadeCounterTextFull = null;

    [Header("Tweens")]
    [SerializeField] private Ease appearEase = Ease.Linear;
    [SerializeField] float appearTime = 0.25f;
    [SerializeField] private Ease gameOverAppearEase = Ease.Linear;
    [SerializeField] float gameOverAppearTime = 0.25f;

    /// <summary>
    /// The CanvasGroup on this object; its interactable flag gates all per-frame input handling in
    /// Update.
    /// </summary>
    private CanvasGroup cg = null;

    /// <summary>
    /// Rises by deltaTime while any local player holds cancel and drains by deltaTime while nobody
    /// does. It stops draining once it is no longer above zero, so it can end slightly below zero.
    /// </summary>
    private float backToHubHoldTimer = 0.0f;
    /// <summary>
    /// Latched after the quit fires so that QuitGame is called only once and the fill circle stays
    /// full.
    /// </summary>
    private bool goingBackToHub = false;

    /// <summary>
    /// Shared toggle state for every panel: false shows raw stats, true shows points.
    /// </summary>
    private bool showScorePoints = false;

    #endregion

    #region Core
    private void Awake()
    {
        // Hidden at once so nothing shows or takes input until GameOver displays it; a CanvasGroup
        // is assumed on this object.
        cg = GetComponent<CanvasGroup>();
        cg.DisplayCanvasGroup(false, true);
    }
    #endregion

    #region Ready Up
    /// <summary>
    /// The ready button label is rewritten every frame, so single player always shows retry and
    /// multiplayer shows ready or unready from the local host's flag, even if the player count changes.
    /// </summary>
    private void Update()
    {
        // No input is read until GameOver has made the group visible and interactable.
        if (cg.interactable)
        {
            CheckForCancel();
            CheckForLocalControls();
            CheckForScoreDetailSwap();

            if (GameManager.Instance.IsSinglePlayer())
            {
                gameOverReadyButtonText.text = LocalizationManager.GetTermTranslation(TERM_RETRY);
            }
            else if (gameCanvasController.GetLocalHostGamePlayer() != null &&
                gameCanvasController.GetLocalHostGamePlayer().GetRetryReadyUp())
            {
                gameOverReadyButtonText.text = LocalizationManager.GetTermTranslation(TERM_UNREADY);
            }
            else
            {
                gameOverReadyButtonText.text = LocalizationManager.GetTermTranslation(TERM_READY);
            }
        }
    }
    #endregion

    #region Game Over Display
    // Reset value setups
    public IEnumerator GameOver(GameOverType _gameOverType)
    {
        // Any GameOverType not listed leaves the title text as it was.
        switch(_gameOverType)
        {
            case GameOverType.Default:
                gameOverText.text = LocalizationManager.GetTermTranslation(TERM_GAME_OVER);
                break;

            case GameOverType.ToBeContinued:
                gameOverText.text = LocalizationManager.GetTermTranslation(TERM_TO_BE_CONTINUED);
                break;

            case GameOverType.Tutorial:
                gameOverText.text = LocalizationManager.GetTermTranslation(TERM_TUTORIAL_COMPLETED);
                break;
        }

        // Debug option that holds the screen back for ten seconds before anything is set up.
        if (Singleton<DebugPlusManager>.Instance.GetDelayedGameOver())
        {
            yield return CoolFunctions.GetWait(10.0f);
        }

        // The button bar stays hidden until ToggleButtonControls(true) is called.
        ToggleButtonControls(false);

        // When the game tutorial is done but the hub tutorial is not, the ready/retry button is
        // removed, so ToggleButtonControls later focuses the return-to-lobby button instead.
        if (!Singleton<StatsManager>.Instance.GetHubTutorialCompleted() &&
            Singleton<StatsManager>.Instance.GetGameTutorialCompleted())
        {
            readyButton.SetActive(false);
        }

        #region Arcade Setup

        // Both counters appear only for an arcade score above zero, but their texts are written
        // either way.
        cgArcadeCounter.DisplayCanvasGroup(GameManager.Instance.GetArcadeScore() > 0, false);
        cgArcadeCounterFull.DisplayCanvasGroup(GameManager.Instance.GetArcadeScore() > 0, false);
        arcadeCounterText.text = GameManager.Instance.GetArcadeScore().ToString();
        arcadeCounterTextFull.text = GameManager.Instance.GetArcadeScore().ToString();
        

        #endregion

        #region Wave Biome Setup
        SetupWaveBiomeProgress();
        #endregion

        yield return CoolFunctions.GetWait(1.0f);

        // Uses the local game player's character and skin; GetLocalGamePlayer is assumed non-null
        // here and again in GainExperience.
        punchCard.SetCharacter(GameManager.Instance.GetLocalGamePlayer().GetCharacterContentObject().Character, 
            GameManager.Instance.GetLocalGamePlayer().GetSkinContentObject());

        // Couch multiplayer goes straight to the full results with no back button, since leaving
        // is done by the hold-to-quit in CheckForLocalControls. Other modes start on the simple
        // results.
        if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
        {
            ShowFullResults(true);
            fullResultsBackButton.SetActive(false);
            cgLocalControls.DisplayCanvasGroup(true, false);
        }
        else
        {
            fullResultsBackButton.SetActive(true);
            cgSimpleResults.DisplayCanvasGroup(true, true);
            cgLocalControls.DisplayCanvasGroup(false, false);
        }

        readyCheckerController.Setup();

        gameOverText.transform.DOScale(1.0f, gameOverAppearTime).SetEase(gameOverAppearEase);
        gameOverTimeText.text = GameManager.Instance.GetGameTime();

        // The group is made visible first and its alpha then forced to 0, so the DOFade always
        // runs from transparent to opaque over appearTime.
        cg.DisplayCanvasGroup(true, true);
        cg.alpha = 0.0f;
        cg.DOFade(1.0f, appearTime).SetEase(appearEase);

        Singleton<UIEffectManager>.Instance.TweenFade(UIEffectActivate.On);
        Singleton<UIEffectManager>.Instance.TweenBlur(UIEffectActivate.On, 10.0f);

        SetupPlayerGameOverDisplays();

        // Resumes an active pause so the game is not left paused behind the results.
        if (Singleton<PauseManager>.Instance.Paused)
        {
            Singleton<PauseManager>.Instance.CallResume();
        }

        Singleton<MainManager>.Instance.SetInMenu(true);

        yield return CoolFunctions.GetWait(0.25f);

        // false starts the bar from the stored experience; see GainExperience.
        GainExperience(false);
    }

    /// <summary>
    /// Builds a full panel for each non-null player slot from 0 to GetFullGamePlayersCount() - 1
    /// and skips empty slots. The player whose index matches the local host becomes the canvas
    /// controller's local host reference and gets its full panel registered on it. That player also
    /// gets a second, single-display panel under localPlayerDisplayParent. GetLocalHostGamePlayer
    /// must be non-null before this runs.
    /// </summary>
    private void SetupPlayerGameOverDisplays()
    {
        for(int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
        {
            GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
            if (gamePlayer != null)
            {
                GameOverPlayerDisplayController gameOverPlayerDisplayController = CreatePlayerGameOverDisplay(gamePlayer, playerDisplayParent, false);

                if (gamePlayer.GetPlayerIndex() == gameCanvasController.GetLocalHostGamePlayer().GetPlayerIndex())
                {
                    gameCanvasController.SetLocalHostGamePlayer(gamePlayer);
                    gameCanvasController.GetLocalHostGamePlayer().SetLocalGameOverPlayerDisplay(gameOverPlayerDisplayController);
                    gameOverPlayerDisplayController.SetLocalPlayer(true);
                    CreatePlayerGameOverDisplay(gamePlayer, localPlayerDisplayParent, true).SetLocalPlayer(true);
                }
                else
                {
                    gameOverPlayerDisplayController.SetLocalPlayer(false);
                }

                gameOverPlayerDisplays.Add(gameOverPlayerDisplayController);
            }
        }
    }

    private GameOverPlayerDisplayController CreatePlayerGameOverDisplay(GamePlayer _gamePlayer, Transform _parentTrans, bool _singleDisplay)
    {
        // The single prefab also receives true in Setup, which drops trinkets and all stats except
        // kills, deaths and rafts.
        GameObject displayObject = Instantiate(_singleDisplay ? singlePlayerDisplayPrefab : playerDisplayPrefab, _parentTrans);
        GameOverPlayerDisplayController gamePlayerDisplayController = displayObject.GetComponent<GameOverPlayerDisplayController>();
        gamePlayerDisplayController.Setup(_gamePlayer, _singleDisplay);

        return gamePlayerDisplayController;
    }

    /// <summary>
    /// Flips the local host's retry flag through CmdSetRetryReadyUp and writes the label from the
    /// new value at once instead of waiting for the flag to read back in Update. In single player
    /// the label is left as retry. Nothing happens without a local host player.
    /// </summary>
    public void GameOverReadyUp()
    {
        if (gameCanvasController.GetLocalHostGamePlayer() != null)
        {
            bool value = !gameCanvasController.GetLocalHostGamePlayer().GetRetryReadyUp();
            gameCanvasController.GetLocalHostGamePlayer().CmdSetRetryReadyUp(value);

            if (!GameManager.Instance.IsSinglePlayer())
            {
                if (value)
                {
                    gameOverReadyButtonText.text = LocalizationManager.GetTermTranslation(TERM_UNREADY);
                }
                else
                {
                    gameOverReadyButtonText.text = LocalizationManager.GetTermTranslation(TERM_READY);
                }
            }
        }
    }

    /// <summary>
    /// Shows the 1-based biome number, a dash and the wave number, prefixed by the loop count once
    /// LoopCount is above zero. For example, LoopCount 2, BiomeIndex 0 and WaveNumberInBiome 3 give
    /// "L2 1-3", while LoopCount 0 gives "1-3".
    /// </summary>
    private void SetupWaveBiomeProgress()
    {
        waveBiomeProgressIcon.sprite = GameManager.Instance.GetCurrentBiome().BiomeIcon;
        if (GameManager.Instance.LoopCount > 0)
        {
            waveBiomeProgressText.text = "L" + GameManager.Instance.LoopCount.ToString() + " " + (GameManager.Instance.BiomeIndex + 1).ToString() + "-" + GameManager.Instance.WaveNumberInBiome.ToString();
        }
        else
        {
            waveBiomeProgressText.text = (GameManager.Instance.BiomeIndex + 1).ToString() + "-" + GameManager.Instance.WaveNumberInBiome.ToString();
        }
    }
    #endregion

    #region Quit
    /// <summary>
    /// The host gets the BackToRaftport popup and other players get LeaveLobby; this screen's
    /// canvas group is passed to the popup in both cases.
    /// </summary>
    public void TryQuitGame()
    {
        if (Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetIsHost())
        {
            Singleton<MainManager>.Instance.QuitRunPopup(QuitRunType.BackToRaftport, GetCanvasGroup());
        }
        else
        {
            Singleton<MainManager>.Instance.QuitRunPopup(QuitRunType.LeaveLobby, GetCanvasGroup());
        }
    }
    #endregion

    #region Full Results
    /// <summary>
    /// Simple and full results are always shown as opposites of each other.
    /// </summary>
    public void ShowFullResults(bool _on)
    {
        cgFullResults.DisplayCanvasGroup(_on, true);
        cgSimpleResults.DisplayCanvasGroup(!_on, true);
    }

    /// <summary>
    /// Only in local single player; in local multiplayer the same cancel input feeds the
    /// hold-to-quit instead.
    /// </summary>
    private void CheckForCancel()
    {
        if (cgFullResults.interactable && Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer() &&
            Singleton<InputHandlerManager>.Instance.GetInputPressed_MenuCancel())
        {
            ShowFullResults(false);
        }
    }

    /// <summary>
    /// Local input index i is paired with game player slot i for i from 0 to GetLocalPlayerCount()
    /// - 1. Each player's confirm toggles that player's own ready flag, and any one player holding
    /// cancel is enough to advance the shared timer.
    /// </summary>
    private void CheckForLocalControls()
    {
        if (cgFullResults.interactable && Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
        {
            bool holdBackToHub = false;

            for (int i = 0; i < Singleton<MainManager>.Instance.GetLocalPlayerCount(); i++)
            {
                GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
                if (gamePlayer != null)
                {
                    if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Confirm(i))
                    {
                        bool value = !gamePlayer.GetRetryReadyUp();
                        gamePlayer.CmdSetRetryReadyUp(value);
                    }

                    if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Cancel(InputPressType.Hold, i))
                    {
                        holdBackToHub = true;
                    }
                }
            }

            // At 60 fps, 120 held frames reach 2.0 s; releasing drains the timer at the same rate
            // rather than resetting it.
            if (holdBackToHub)
            {
                backToHubHoldTimer += Time.deltaTime;
            }
            else
            {
                if (backToHubHoldTimer > 0.0f)
                {
                    backToHubHoldTimer -= Time.deltaTime;
                }
            }

            // Fires once; the timer is reset, but goingBackToHub keeps this block and the fill
            // update below from running again.
            if (holdBackToHub && !goingBackToHub && backToHubHoldTimer >= BACK_HUB_TIMER_MAX)
            {
                fullResultsBackFillCircle.fillAmount = 1.0f;
                goingBackToHub = true;
                backToHubHoldTimer = 0.0f;
                gameCanvasController.QuitGame();
            }

            // After the quit the circle stays at 1 instead of following the reset timer.
            if (!goingBackToHub)
            {
                fullResultsBackFillCircle.fillAmount = backToHubHoldTimer / BACK_HUB_TIMER_MAX;
            }
        }
    }

    private void CheckForScoreDetailSwap()
    {
        // Each ping flips the shared flag and redraws every registered panel; null entries are
        // skipped.
        if (cgFullResults.interactable && Singleton<InputHandlerManager>.Instance.GetInputPressed_AnyPing())
        {
            showScorePoints = !showScorePoints;

            for (int i = 0; i < gameOverPlayerDisplays.Count; i++)
            {
                if (gameOverPlayerDisplays[i] != null)
                {
                    gameOverPlayerDisplays[i].SetShowPoints(showScorePoints);
                }
            }
        }
    }
    #endregion

    #region Character Progression
    /// <summary>
    /// Draws the bar from the stored level and experience of the local character; does nothing
    /// without a local game player.
    /// </summary>
    public void SetStartingExperienceBar()
    {
        if (GameManager.Instance.GetLocalGamePlayer() != null)
        {
            CharacterType characterType = GameManager.Instance.GetLocalGamePlayer().GetCharacterContentObject().Character;
            punchCard.GetExperienceBar().Setup(characterType,
                Singleton<StatsManager>.Instance.GetCharacterLevel(characterType),
                Singleton<StatsManager>.Instance.GetCharacterExperience(characterType));
        }
    }

    /// <summary>
    /// _continue true passes -1 instead of the stored experience, while false passes the stored
    /// value, as GameOver does; the current level is passed either way.
    /// </summary>
    public void GainExperience(bool _continue)
    {
        CharacterType characterType = GameManager.Instance.GetLocalGamePlayer().GetCharacterContentObject().Character;
        int currentLevel = Singleton<StatsManager>.Instance.GetCharacterLevel(characterType);
        float currentExperience = _continue ? -1 : Singleton<StatsManager>.Instance.GetCharacterExperience(characterType);
        punchCard.GetExperienceBar().GainExperience(currentLevel, currentExperience);
    }
    #endregion

    #region Misc Controls

    /// <summary>
    /// When shown, focus goes to the ready button if it is active and otherwise to the
    /// return-to-lobby button.
    /// </summary>
    public void ToggleButtonControls(bool _on)
    {
        cgButtonControls.DisplayCanvasGroup(_on, true);

        if (_on)
        {
            if (readyButton.activeSelf)
            {
                Singleton<MainManager>.Instance.SetEventSystemButton(readyButton, true);
            }
            else
            {
                Singleton<MainManager>.Instance.SetEventSystemButton(returnToLobbyButton, true);
            }
        }
    }

    public void SetGameOverTextToReturning()
    {
        gameOverText.text = LocalizationManager.GetTermTranslation(TERM_RETURNING_TO_LOBBY);
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Stores the canvas controller and labels the lobby button: the server sees the back term and
    /// other clients see the leave term.
    /// </summary>
    public void Setup(GameCanvasController _gameCanvasDisplay, bool _server)
    {
        gameCanvasController = _gameCanvasDisplay;
        if (_server)
        {
            returnToLobbyButtonText.text = LocalizationManager.GetTermTranslation(TERM_LOBBY_BACK);
        }
        else
        {
            returnToLobbyButtonText.text = LocalizationManager.GetTermTranslation(TERM_LOBBY_LEAVE);
        }
    }

    public CanvasGroup GetCanvasGroup()
    {
        return cg;
    }
    #endregion
}
