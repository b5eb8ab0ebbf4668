/*
 * Drives the in-game HUD: it rebuilds counters, canvas-group visibility and bar wobble every frame
 * from manager singletons and the local host player. Gameplay code pushes cooldown and raft values
 * in through the Fill and Update methods, and those calls set shake amounts that Update turns into
 * random tilts and FixedUpdate decays. A boss intro coroutine shares a flip timer with Update to
 * mirror a white-line overlay while it fades in and out. Quitting goes through a Mirror command
 * and client RPC so that every client returns to the hub together when the server quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;
using Mirror;
using Torrolin.Works;
using UnityEngine.SceneManagement;

public class GameCanvasController : NetworkBehaviour
{
    /// <summary>
    /// The boss intro waits this long with the overlay transparent before snapping it to full
    /// opacity.
    /// </summary>
    private const float BOSS_ANIME_WHITE_LINE_SHOW_TIME = 3f;
    private const float BOSS_ANIME_WHITE_LINE_STAY_TIME = 1.5f;
    /// <summary>
    /// Seconds between horizontal mirror flips of the white-line overlay while the effect is
    /// enabled.
    /// </summary>
    private const float BOSS_ANIME_WHITE_LINE_FLIP_TIME = 0.1f;

    [SerializeField]
    private float barShakeDecay = 0.9f;

    [SerializeField]
    private float bossAnimeWhiteLinesFadeTime = 0.25f;

    [Header("Gameplay")]
    [SerializeField]
    private BiomePopupController biomePopupController;
    [SerializeField]
    private BossHealthBarController bossHealthBarController;
    [SerializeField]
    private GamePlayerDisplayHandlerController gamePlayerDisplayHandler;
    [SerializeField]
    private InfoPopupController infoPopup;
    [SerializeField]
    private Image bossAnimeWhiteLinesImage;

    [Header("Other Canvases")]
    [SerializeField]
    private GameOverDisplayController gameOverDisplayController;
    [SerializeField]
    private ChestTrinketScreenController chestTrinketScreen;

    [Header("Canvas Groups")]
    [SerializeField]
    private CanvasGroup gameplayCanvasGroup;
    [SerializeField]
    private CanvasGroup singlePlayerCornerUICanvasGroup;
    [SerializeField]
    private CanvasGroup localMultiplayerCanvasGroup;

    [Header("Stat Texts")]
    [SerializeField]
    private TMP_Text moneyText;
    [SerializeField]
    private TMP_Text coinText;

    [Header("Single Player UI")]
    [SerializeField]
    private PlayerEffectUIIconHandler playerEffectIconHandler;
    [SerializeField]
    private Image shootCooldownBar;
    [SerializeField]
    private RectTransform shootBarRectTrans;
    [SerializeField]
    private RectTransform shootIconRectTrans;

    [SerializeField]
    private Image buildCooldownBar;
    [SerializeField]
    private RectTransform buildBarRectTrans;
    [SerializeField]
    private RectTransform buildIconRectTrans;
    [SerializeField]
    private Image buildIconImage;

    [SerializeField]
    private TMP_Text raftsAvailableText;

    [Header("Score")]
    [SerializeField]
    private CanvasGroup arcadeCounterCanvasGroup;
    [SerializeField]
    private TMP_Text arcadeCounterText;

    [Header("Colors")]
    [SerializeField]
    private Color colorYellow = Color.yellow;
    [SerializeField]
    private Color colorOrange = Color.green;
    [SerializeField]
    private Color colorRed = Color.red;
    [SerializeField]
    private Color colorGreen = Color.green;

    [Header("Tweens")]
    [SerializeField]
    private float barShakeAmount;
    [SerializeField]
    private Ease bossAnimeWhiteLinesFadeEase;

    [Header("Sprites")]
    [SerializeField]
    private Sprite buildIcon;
    [SerializeField]
    private Sprite smartBuildIcon;

    /// <summary>
    /// Previous values let the shake trigger only on a rising edge instead of every call.
    /// </summary>
    private int lastRaftNum;
    private float lastShootPercent;
    private float currentBuildBarShake;
    private float currentShootBarShake;

    private Transform bossAnimeWhiteLinesTrans;
    private bool bossAnimeWhiteLineEnabled;
    private float bossAnimeWhiteLineTime;

    private GamePlayer localHostGamePlayer;

    private CanvasGroup cg;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        MainManager.Instance.SetInMenu(false);

        gameOverDisplayController.Setup(this, isServer);

        bossAnimeWhiteLinesTrans = bossAnimeWhiteLinesImage.transform;
        // Starts the overlay fully transparent so it only appears during the boss intro.
        bossAnimeWhiteLinesImage.color = CoolFunctions.ChangeColorAlpha(Color.white, 0f);
    }

    private void Update()
    {
        if (!MainManager.Instance.GetReturningToLobby())
        {
            // Money and coin texts are refreshed only for local single player with a host player
            // set; otherwise the multiplayer group is shown.
            if (localHostGamePlayer != null && MainManager.Instance.CheckIfLocalSinglePlayer())
            {
                moneyText.text = localHostGamePlayer.GetCurrentMoney().ToString();
                coinText.text = localHostGamePlayer.GetCurrentCoins().ToString();

                CoolFunctions.DisplayCanvasGroup(singlePlayerCornerUICanvasGroup, true);
                CoolFunctions.DisplayCanvasGroup(localMultiplayerCanvasGroup, false);
            }
            else
            {
                CoolFunctions.DisplayCanvasGroup(singlePlayerCornerUICanvasGroup, false);
                CoolFunctions.DisplayCanvasGroup(localMultiplayerCanvasGroup, true);
            }

            // Each frame picks a fresh random tilt within ±shake, with icons at twice the bar
            // range. For example, shake 4 gives bars up to ±4° and icons up to ±8°.
            if (!TimeManager.Instance.GetPaused())
            {
                buildBarRectTrans.localEulerAngles = new Vector3(0f, 0f, Random.Range(-currentBuildBarShake, currentBuildBarShake));
                buildIconRectTrans.localEulerAngles = new Vector3(0f, 0f, Random.Range(-currentBuildBarShake * 2f, currentBuildBarShake * 2f));
                
                shootBarRectTrans.localEulerAngles = new Vector3(0f, 0f, Random.Range(-currentShootBarShake, currentShootBarShake));
                shootIconRectTrans.localEulerAngles = new Vector3(0f, 0f, Random.Range(-currentShootBarShake * 2f, currentShootBarShake * 2f));
            }
        }

        // The whole gameplay HUD is hidden if any overlay or end state is active. The outer canvas
        // group follows only the display-UI option.
        bool hideAll = GameManager.Instance.GetGameOver() ||
                        chestTrinketScreen.GetOn() ||
                        PauseManager.Instance.Paused ||
                        MainManager.Instance.GetCharacterInfoScreenEnabled();

        CoolFunctions.DisplayCanvasGroup(gameplayCanvasGroup, !hideAll, true);
        CoolFunctions.DisplayCanvasGroup(cg, OptionsManager.Instance.GetDisplayUI(), true);

        // The arcade score is shown only in demo or showcase builds while the current biome is
        // BloodSea.
        if (MainManager.Instance.GetDemoOrShowcase() && GameManager.Instance.GetCurrentBiome().Biome == BiomeType.BloodSea)
        {
            CoolFunctions.DisplayCanvasGroup(arcadeCounterCanvasGroup, true, false);
            arcadeCounterText.text = GameManager.Instance.GetArcadeScore().ToString();
        }

        if (OptionsManager.Instance.GetSmartBuild())
        {
            buildIconImage.sprite = smartBuildIcon;
        }
        else
        {
            buildIconImage.sprite = buildIcon;
        }

        if (bossAnimeWhiteLineEnabled)
        {
            bossAnimeWhiteLineTime += Time.deltaTime;

            // When the timer passes 0.1s, the x scale changes sign to mirror the image. y and z
            // are forced back to 1 and the timer resets.
            if (bossAnimeWhiteLineTime >= BOSS_ANIME_WHITE_LINE_FLIP_TIME)
            {
                bossAnimeWhiteLinesTrans.localScale = new Vector3(bossAnimeWhiteLinesTrans.localScale.x * -1f, 1f, 1f);
                bossAnimeWhiteLineTime = 0f;
            }
        }
    }

    private void FixedUpdate()
    {
        // This runs per physics step, so decay is frame-rate independent. With amount 10 and decay
        // 0.9, shake is about 3.5 after ten steps.
        currentBuildBarShake *= barShakeDecay;
        currentShootBarShake *= barShakeDecay;
    }

    /// <summary>
    /// In overheat mode the input is inverted, so the bar shows remaining capacity. Its colour then
    /// runs red, orange, yellow, or green while recovering. Other modes use plain yellow.
    /// </summary>
    public void FillShootCooldownBar(bool _overheatShootBar, float _percentage, bool _recovering = false)
    {
        if (_overheatShootBar)
        {
            _percentage = 1f - _percentage;

            if (_recovering)
            {
                shootCooldownBar.color = colorGreen;
            }
            else
            {
                // The two halves each map onto a full lerp range. Input 0.2 becomes 0.8, which
                // takes the upper branch with t = 0.6 between orange and yellow.
                if (_percentage < 0.5f)
                {
                    shootCooldownBar.color = Color.Lerp(colorRed, colorOrange, _percentage * 2f);
                }
                else
                {
                    shootCooldownBar.color = Color.Lerp(colorOrange, colorYellow, _percentage * 2f - 1f);
                }
            }
        }
        else
        {
            shootCooldownBar.color = colorYellow;
        }

        // Shake fires once when the shown fill reaches 1 from below. In overheat mode the
        // comparison uses the inverted value.
        if(lastShootPercent < 1f && _percentage >= 1f)
        {
            currentShootBarShake = barShakeAmount;
        }
        lastShootPercent = _percentage;

        shootCooldownBar.fillAmount = _percentage;
    }

    public void FillBuildCooldownBar(float _percentage)
    {
        buildCooldownBar.fillAmount = _percentage;
    }

    public void UpdateRaftsAvailableText(int _num)
    {
        raftsAvailableText.text = "x" + _num.ToString();

        // Shakes the build bar only when the count rises. Since lastRaftNum starts at 0, the first
        // call with a positive count also shakes.
        if(lastRaftNum < _num)
        {
            currentBuildBarShake = barShakeAmount;
        }

        lastRaftNum = _num;
    }

    public ChestTrinketScreenController GetChestTrinketScreen()
    {
        return chestTrinketScreen;
    }

    /// <summary>
    /// In local single player the index is ignored and the one shared popup is returned. Otherwise
    /// the popup comes from that local player's display.
    /// </summary>
    public InfoPopupController GetInfoPopup(int _localIndex)
    {
        if (MainManager.Instance.CheckIfLocalSinglePlayer())
        {
            return infoPopup;
        }

        return gamePlayerDisplayHandler.GetLocalLocalPlayerDisplay(_localIndex).GetInfoPopupController();
    }

    public BiomePopupController GetBiomePopup()
    {
        return biomePopupController;
    }

    public GameOverDisplayController GetGameOverDisplay()
    {
        return gameOverDisplayController;
    }

    public BossHealthBarController GetBossHealthBarController()
    {
        return bossHealthBarController;
    }

    public GamePlayerDisplayHandlerController GetGamePlayerDisplayHandler()
    {
        return gamePlayerDisplayHandler;
    }

    public GamePlayer GetLocalHostGamePlayer()
    {
        return localHostGamePlayer;
    }

    public PlayerEffectUIIconHandler GetPlayerEffectIconHandler()
    {
        return playerEffectIconHandler;
    }

    public void SetLocalHostGamePlayer(GamePlayer _localGamePlayer)
    {
        localHostGamePlayer = _localGamePlayer;
    }

    /// <summary>
    /// Resetting the timer gives each enable a full 0.1s before its first flip.
    /// </summary>
    public void SetBossAnimeWhiteLineEnabled(bool _on)
    {
        bossAnimeWhiteLineTime = 0f;
        bossAnimeWhiteLineEnabled = _on;
    }

    /// <summary>
    /// Time is unpaused first, before any scene change begins. The server sends everyone back to
    /// the hub; a client leaves alone.
    /// </summary>
    public void QuitGame()
    {
        if(TimeManager.Instance.GetPaused())
        {
            TimeManager.Instance.Unpause();
        }

        if (isServer)
        {
            CmdBackToHubAll();
        }
        else
        {
            MainManager.Instance.CallBackToHubLeave();
        }
    }

    /// <summary>
    /// requiresAuthority is false so this object's command can be called without client ownership.
    /// In the shown code it is invoked only on the server path.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdBackToHubAll()
    {
        //Universally instruct players to leave
        RpcBackToHubAll();
    }

    [ClientRpc]
    private void RpcBackToHubAll()
    {
        // Runs on every client, including the host, so each one saves its own stats and updates
        // its game-over text before returning.
        StatsManager.Instance.TrySaveGameStats(false);

        gameOverDisplayController.SetGameOverTextToReturning();
        MainManager.Instance.CallBackToHubAll();
    }

    public void StartGameCanvas()
    {
        gamePlayerDisplayHandler.CallSetup();
    }

    public void CallBossAnimeWhiteLinesIntro()
    {
        StartCoroutine(BossAnimeWhiteLinesIntro());
    }

    /// <summary>
    /// The sequence runs for about 4.5s plus the fade. Flipping runs the whole time, even while the
    /// image is still transparent.
    /// </summary>
    private IEnumerator BossAnimeWhiteLinesIntro()
    {
        SetBossAnimeWhiteLineEnabled(true);

        yield return CoolFunctions.GetWait(BOSS_ANIME_WHITE_LINE_SHOW_TIME);

        bossAnimeWhiteLinesImage.color = CoolFunctions.ChangeColorAlpha(Color.white, 1f);

        yield return CoolFunctions.GetWait(BOSS_ANIME_WHITE_LINE_STAY_TIME);

        // Flipping is turned off only once the fade completes, so the overlay keeps mirroring
        // while it fades out.
        bossAnimeWhiteLinesImage.DOFade(0f, bossAnimeWhiteLinesFadeTime).SetEase(bossAnimeWhiteLinesFadeEase).OnComplete(delegate
        {
            SetBossAnimeWhiteLineEnabled(false);
        });
    }

    public void ClickTwitter()
    {
        MainManager.Instance.OpenTwitter();
    }

    public void ClickDiscord()
    {
        MainManager.Instance.OpenDiscord();
    }

    public void ClickSteam()
    {
        MainManager.Instance.OpenSteam();
    }
}
