/*
 * Builds short on-screen log entries for player events, settings toggles, pings and spam warnings,
 * and keeps the log panel sized and hidden as the options dictate. Each public Create method first
 * checks that the pool is ready, then takes a pooled entry through SpawnTextLogMessage. It
 * switches on its type to pick localized text, an icon and colors, applies them and starts the
 * entry's fade. Update runs every frame apart from those calls, toggling the panel's canvas group
 * and rescaling it from the options.
 */
using UnityEngine;
using UnityEngine.UI; using TMPro;
using Rewired; using Steamworks;
using DG.Tweening;
using Mirror;
using I2.Loc;

public class TextLogController : MonoBehaviour
{
    [Header("Images")]
    [SerializeField] private Sprite sprEgg;
    /// <summary>
    /// Icons for the non-ping entries, picked by message type in CreateTextLogMessage and
    /// CreateSettingsTextLogMessage; sprSpam is the icon of every spam warning.
    /// </summary>
    [SerializeField] private Sprite sprChest, sprSailor, sprMerc, sprBarrel, sprCapstan, sprPlayerDie, sprPlayerRevive, sprSpam, sprBuildIcon, sprSmartBuildIcon, sprDailyIcon, sprWeeklyIcon;
    [Header("Ping Images")]
    [SerializeField] private Sprite pingHelp;
    /// <summary>
    /// Ping icons, chosen per PingPopupType; their tint comes from the options' ping colors rather
    /// than from these sprites.
    /// </summary>
    [SerializeField] private Sprite pingBuild, pingEnemy, pingTarget, pingBottle, pingChest, pingHeart, pingEgg, pingMoney;

    [Header("Colors")]
    [SerializeField] private Color colorDefault = Color.white;
    /// <summary>
    /// Text color for the egg, sailor, chest and barrel spawn entries.
    /// </summary>
    [SerializeField] private Color colorDebug = Color.green;
    /// <summary>
    /// Used as the text color of death entries and as the icon tint of spam warnings.
    /// </summary>
    [SerializeField] private Color colorCritical = Color.red;
    [SerializeField] private Color colorSpam = Color.grey;
    /// <summary>
    /// Text color given to every settings toggle entry.
    /// </summary>
    [SerializeField] private Color colorOptions = Color.yellow;

    // Constant
    private const float BASE_SCALE = 0.5f;

    // Terms
    private const string TERM_PING_BOTTLE = "textlog_ping_bottle";
    /// <summary>
    /// Localization keys; the ones formatted through CoolFunctions get the player name, and
    /// TERM_OBTAINED and TERM_BOUGHT also get the trinket name.
    /// </summary>
    private const string TERM_PING_CHEST = "textlog_ping_chest";
    private const string TERM_PING_HEART = "textlog_ping_heart";
    private const string TERM_PING_MONEY = "textlog_ping_money";
    private const string TERM_PING_EGG = "textlog_ping_egg";
    private const string TERM_PING_HELP = "textlog_ping_help";
    private const string TERM_PING_BUILD = "textlog_ping_build";
    private const string TERM_PING_ENEMY = "textlog_ping_enemy";
    private const string TERM_PING_TARGET = "textlog_ping_target";
    private const string TERM_SOMEONE = "menu_someone";
    private const string TERM_SPAWN_EGG = "textlog_spawn_egg";
    private const string TERM_SPAWN_CHEST = "textlog_spawn_chest";
    private const string TERM_SPAWN_SAILOR = "textlog_spawn_sailor";
    private const string TERM_SPAWN_BARREL = "textlog_spawn_barrel";
    private const string TERM_PLAYER_DEAD = "textlog_player_dead";
    private const string TERM_PLAYER_SPAWNED = "textlog_player_spawned";
    private const string TERM_PLAYER_READY = "textlog_player_ready";
    private const string TERM_PLAYER_REVIVE = "textlog_player_revive";
    private const string TERM_OBTAINED = "textlog_obtained";
    private const string TERM_BOUGHT = "textlog_bought";
    private const string TERM_BOUGHT_EGG = "textlog_bought_egg";
    private const string TERM_HIRED = "textlog_hired";
    private const string TERM_HIRED_MERC = "textlog_hired_mercenary";
    private const string TERM_CAPSTAN = "textlog_capstan";
    private const string TERM_SMART_BUILD_ON = "textlog_smart_build_on";
    private const string TERM_SMART_BUILD_OFF = "textlog_smart_build_off";
    private const string TERM_DAILY_ON = "textlog_daily_on";
    private const string TERM_DAILY_OFF = "textlog_daily_off";
    private const string TERM_WEEKLY_ON = "textlog_weekly_on";
    private const string TERM_WEEKLY_OFF = "textlog_weekly_off";
    private const string TERM_PING_SPAM = "textlog_ping_spam";
    private const string TERM_EMOTE_SPAM = "textlog_emote_spam";

    // Components
    private Transform trans;
    /// <summary>
    /// Canvas group that Update shows or hides each frame to control the whole log.
    /// </summary>
    private CanvasGroup cg;


    private void Awake()
    {
        trans = transform;
        cg = GetComponent<CanvasGroup>();
    }
    private void Update()
    {
        // Visibility
        bool visible = true;
        // The log is hidden while the game is over; when no GameManager exists this check is
        // skipped and only the others apply.
        if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
        {
            visible = false;
        }
        // With more than two local players the log is hidden as well, so it shows only for one or
        // two.
        if (Singleton<MainManager>.Instance.GetLocalPlayerCount() > 2)
        {
            visible = false;
        }
        // Visibility needs both the options' display-UI flag and the checks above. The scale line
        // after this multiplies BASE_SCALE by the options' text-log size, so a size of 1.5 gives a
        // local scale of 0.75.
        CoolFunctions.DisplayCanvasGroup(cg, Singleton<OptionsManager>.Instance.GetDisplayUI() && visible, false);

        // Scale
        trans.localScale = Vector3.one * BASE_SCALE * Singleton<OptionsManager>.Instance.GetTextLogSize();
    }


    /// <summary>
    /// Logs a player-related event. _playerIndex defaults to -1 and _trinketType to BLANK; if
    /// TryGetPlayer returns null for the index, nothing is spawned. Trinket entries take both their
    /// name and icon from the content lookup below.
    /// </summary>
    public void CreateTextLogMessage(TextLogMessageType _textLogMessageType, int _playerIndex = -1, TrinketType _trinketType = TrinketType.BLANK)
    {
        // Returns before PoolManager is touched when it is missing or not yet set up.
        if (!CanSpawnTextLogs())
        {
            return;
        }

        PlayerBase player = Singleton<MainManager>.Instance.TryGetPlayer(_playerIndex);
        if (player == null)
        {
            return;
        }

        string playerName = player.GetPlayerName();
        // Spawned only after the player check, so an early return never leaves an unfilled entry
        // behind.
        TextLogMessageController message = SpawnTextLogMessage();
        Sprite icon = null;
        Color textColor = colorDefault;

        // Trinket
        string trinketName = "";
        // The trinket is looked up only when it is not BLANK and a TrinketManager exists.
        // Otherwise the name stays empty and the icon stays null, and the pickup and
        // purchase-trinket cases keep them because they set no icon of their own.
        if (_trinketType != TrinketType.BLANK && TrinketManager.Instance != null)
        {
            TrinketContentObject trinketContent = Singleton<ContentManager>.Instance.GetTrinketOfType(_trinketType);
            if (trinketContent != null)
            {
                trinketName = trinketContent.GetName();
                icon = Singleton<ContentManager>.Instance.GetTrinketImage(_trinketType);
            }
        }

        // Each case sets the text and usually overrides the icon. A type with no case here leaves
        // SetText uncalled but still gets the icon, colors and fade below.
        switch (_textLogMessageType)
        {
            case TextLogMessageType.PlayerRevive:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PLAYER_REVIVE, playerName));
                icon = sprPlayerRevive;
                break;
            case TextLogMessageType.PlayerDie:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PLAYER_DEAD, playerName));
                icon = sprPlayerDie;
                textColor = colorCritical;
                break;
            case TextLogMessageType.PlayerSpawn:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PLAYER_SPAWNED, playerName));
                textColor = colorDefault;
                // Spawn and ready entries show the player's skin icon instead of a fixed sprite.
                icon = player.GetSkinContentObject().Icon;
                break;
            case TextLogMessageType.PlayerReady:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PLAYER_READY, playerName));
                textColor = colorDefault;
                icon = player.GetSkinContentObject().Icon;
                break;
            case TextLogMessageType.SpawnEgg:
                // Spawn entries carry no player name and use colorDebug for their text.
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SPAWN_EGG));
                icon = sprEgg;
                textColor = colorDebug;
                break;
            case TextLogMessageType.SpawnSailor:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SPAWN_SAILOR));
                icon = sprSailor;
                textColor = colorDebug;
                break;
            case TextLogMessageType.SpawnChest:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SPAWN_CHEST));
                icon = sprChest;
                textColor = colorDebug;
                break;
            case TextLogMessageType.SpawnBarrel:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SPAWN_BARREL));
                icon = sprBarrel;
                textColor = colorDebug;
                break;
            case TextLogMessageType.TrinketPickup:
                // Both placeholders are filled, and the trinket name may be empty when the lookup
                // above was skipped.
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_OBTAINED, playerName, trinketName));
                break;
            case TextLogMessageType.ShopPurchaseTrinket:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_BOUGHT, playerName, trinketName));
                break;
            case TextLogMessageType.ShopPurchaseEgg:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_BOUGHT_EGG, playerName));
                icon = sprEgg;
                break;
            case TextLogMessageType.ShopPurchaseMerc:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_HIRED_MERC, playerName));
                icon = sprMerc;
                break;
            case TextLogMessageType.Capstan:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_CAPSTAN, playerName));
                icon = sprCapstan;
                break;
        }

        // Non-ping entries draw the icon untinted and clear the settings icon. Fading starts last,
        // after all content is set.
        message.SetIcon(icon);
        message.SetIconColor(Color.white);
        message.SetTextColor(textColor);
        message.SetSettingsIcon(null);
        message.CallFade();
    }
    /// <summary>
    /// Logs a settings toggle. No player is involved, so only the pool check can stop it, and every
    /// entry gets colorOptions text.
    /// </summary>
    public void CreateSettingsTextLogMessage(TextLogMessageType _textLogMessageType)
    {
        if (!CanSpawnTextLogs())
        {
            return;
        }

        TextLogMessageController message = SpawnTextLogMessage();
        Sprite icon = null;

        switch (_textLogMessageType)
        {
            case TextLogMessageType.SmartBuildOn:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SMART_BUILD_ON));
                // Smart build on and off use different icons, while daily and weekly each use one
                // icon for both states.
                icon = sprSmartBuildIcon;
                break;
            case TextLogMessageType.SmartBuildOff:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_SMART_BUILD_OFF));
                icon = sprBuildIcon;
                break;
            case TextLogMessageType.DailyOn:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_DAILY_ON));
                icon = sprDailyIcon;
                break;
            case TextLogMessageType.DailyOff:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_DAILY_OFF));
                icon = sprDailyIcon;
                break;
            case TextLogMessageType.WeeklyOn:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_WEEKLY_ON));
                icon = sprWeeklyIcon;
                break;
            case TextLogMessageType.WeeklyOff:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_WEEKLY_OFF));
                icon = sprWeeklyIcon;
                break;
        }

        message.SetIcon(icon);
        message.SetIconColor(Color.white);
        message.SetTextColor(colorOptions);
        message.SetSettingsIcon(null);
        message.CallFade();
    }
    /// <summary>
    /// Logs a ping made by a player. The icon is tinted with the ping color from the options and
    /// the text stays white, the reverse of CreateTextLogMessage, where the icon is white.
    /// </summary>
    public void CreatePingLogMessage(PingPopupType _pingType, int _playerIndex = -1)
    {
        if (!CanSpawnTextLogs())
        {
            return;
        }

        PlayerBase player = Singleton<MainManager>.Instance.TryGetPlayer(_playerIndex);
        if (player == null)
        {
            return;
        }

        string playerName = player.GetPlayerName();
        TextLogMessageController message = SpawnTextLogMessage();
        Sprite icon = null;
        // Fetched before the switch, so a ping type without a case still gets this tint on a null
        // icon.
        Color iconColor = Singleton<OptionsManager>.Instance.GetPingColor(_pingType);

        switch (_pingType)
        {
            case PingPopupType.Bottle:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_BOTTLE, playerName));
                icon = pingBottle;
                break;
            case PingPopupType.Chest:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_CHEST, playerName));
                icon = pingChest;
                break;
            case PingPopupType.Heart:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_HEART, playerName));
                icon = pingHeart;
                break;
            case PingPopupType.Build:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_BUILD, playerName));
                icon = pingBuild;
                break;
            case PingPopupType.Help:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_HELP, playerName));
                icon = pingHelp;
                break;
            case PingPopupType.Target:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_TARGET, playerName));
                icon = pingTarget;
                break;
            case PingPopupType.Enemy:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_ENEMY, playerName));
                icon = pingEnemy;
                break;
            case PingPopupType.Egg:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_EGG, playerName));
                icon = pingEgg;
                break;
            case PingPopupType.Money:
                message.SetText(CoolFunctions.GetFormatedLocalizedText(TERM_PING_MONEY, playerName));
                icon = pingMoney;
                break;
        }

        message.SetIcon(icon);
        message.SetIconColor(iconColor);
        message.SetTextColor(Color.white);
        message.SetSettingsIcon(null);
        message.CallFade();
    }
    /// <summary>
    /// Warns about ping or emote spam with the spam icon tinted colorCritical and grey text; no
    /// player index is taken.
    /// </summary>
    public void CreateSpamLogMessage(TextLogMessageType _spamType)
    {
        if (!CanSpawnTextLogs())
        {
            return;
        }

        TextLogMessageController message = SpawnTextLogMessage();

        switch (_spamType)
        {
            case TextLogMessageType.PingSpam:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_PING_SPAM));
                break;
            case TextLogMessageType.EmoteSpam:
                message.SetText(LocalizationManager.GetTermTranslation(TERM_EMOTE_SPAM));
                break;
        }

        message.SetIcon(sprSpam);
        message.SetIconColor(colorCritical);
        message.SetTextColor(colorSpam);
        message.SetSettingsIcon(null);
        message.CallFade();
    }

    /// <summary>
    /// Takes an entry from the pool and moves it under this panel. Local scale is reset to one
    /// after parenting because SetParent keeps world position and scale by default. Without the
    /// reset, the entry would be sized relative to the panel's current scale.
    /// </summary>
    private TextLogMessageController SpawnTextLogMessage()
    {
        TextLogMessageController message = PoolManager.Instance.GetTextLogMessagePool().Spawn().GetComponent<TextLogMessageController>();
        message.transform.SetParent(trans);
        message.transform.localScale = Vector3.one;
        return message;
    }
    /// <summary>
    /// Every Create method relies on this; it is true only when the pool manager exists and reports
    /// Setup.
    /// </summary>
    private bool CanSpawnTextLogs()
    {
        return PoolManager.Instance != null && PoolManager.Instance.Setup;
    }
}
