/*
 * Runs the title screen. Start registers this controller with the queue and main managers, sets
 * the room state to Title, and shows the title canvas without clearing effects. It also schedules
 * menu music and a language presence update, hides the Discord button in showcase mode, and raises
 * the data prompt popup if it has not been accepted. Starting flows from AttemptStart to
 * GoToOfflineScene to StartGame; GoToOfflineScene gates entry behind remote-config version and
 * connectivity checks. Each check either shows a popup and returns false, or hands the start type
 * to the queue manager. The options and back buttons swap the title canvas against the options
 * screen and the blur and fade effects.
 */
using UnityEngine;
using Torrolin.Works;
using Rewired;
using Mirror;
using I2.Loc;

public class TitleScreenController : MonoBehaviour {
    private const string TERM_OUTDATED_ALLOW_MESSAGE = "menu_popup_outdated_version_allow";
    private const string TERM_OUTDATED_DENY_MESSAGE = "menu_popup_outdated_version_deny";
    private const string TERM_NO_INTERNET = "menu_popup_no_internet";
    private const string TERM_NO_STEAM = "menu_popup_no_steam";
    private const string TERM_DEMO_OFFLINE = "menu_popup_demo_offline";

    [Header("References")]
    [SerializeField] private Camera cam;
    [SerializeField] private CanvasGroup titleUICanvasGroup;
    [SerializeField] private GameObject firstSelectedButton;
    [SerializeField] private GameObject discordCornerButton;

    [Header("Popups")]
    [SerializeField] private GameObject messagePopupPrefab;
    [SerializeField] private GameObject approveMessagePopupPrefab;
    [SerializeField] private GameObject dataPromptPopupPrefab;

    [Header("FMOD Sounds")]
    [SerializeField] private FMODAudio ambienceOcean;
    [SerializeField] private FMODAudio audioClick;

    private void Start() {
        //Call Room To this Script
        Singleton<QueueManager>.Instance.ConnectTitleScreenController(this);
        Singleton<MainManager>.Instance.ConnectTitleScreenController(this);

        //Set into Title Screen
        Singleton<MainManager>.Instance.SetGameRoomState(GameRoomState.Title);
        Singleton<CursorManager>.Instance.SetCamera(cam);

        //Show Title Screen
        ShowTitleScreen(true, false);

        //Start Music
        Invoke("StartMusic", 1f / 40f);
        // Both methods run 1/40 second (0.025 s) after Start through Invoke by name, so renaming
        // either method breaks the call with no compile error.
        Invoke("UpdateLanguagePresence", 1f / 40f);

        //Turn Off Discord Button if is Showcase
        if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetMode() == Torrolin.Works.ConfigManager.ConfigMode.Showcase) {
            // In showcase mode the Discord button is hidden, and GoToOfflineScene also skips all
            // its checks.
            this.discordCornerButton.SetActive(false);
        }

        //Check if accepted prompt
        if (!Singleton<OptionsManager>.Instance.GetAcceptedDataPrompt()) {
            // AttemptStart checks the same flag and does nothing while it is false.
            Singleton<MainManager>.Instance.CreatePopup(this.dataPromptPopupPrefab, this.titleUICanvasGroup);
        }
    }

    private void Update() {

    }

    private void StartMusic() {
        Singleton<ContentManager>.Instance.PlayMenuSong();
        this.ambienceOcean.PlayAmbience();
    }

    /// <summary>
    /// Only this path fetches internet time and sets player one for the title before entering as
    /// Host; nothing at all happens while the data prompt is unaccepted.
    /// </summary>
    public void AttemptStart() {
        if (Singleton<OptionsManager>.Instance.GetAcceptedDataPrompt()) {
            Singleton<TimeManager>.Instance.FetchInternetDateTime();
            Singleton<InputHandlerManager>.Instance.SetPlayerOneTitle();
            GoToOfflineScene(StartGameType.Host);
        }
    }

    /// <summary>
    /// Returns true only when StartGame was called. While any popup is open it does nothing and
    /// returns false, which also stops repeated clicks from stacking popups.
    /// </summary>
    public bool GoToOfflineScene(StartGameType _startGameType = StartGameType.Join) {
        if (Singleton<PopupManager>.Instance.GetCurrentPopup() == null) {
            audioClick.PlayOneShot();

            // The checks run in priority order and the first match shows its popup and returns.
            // Four of them deny with a message popup; offline mode and an outdated release only
            // warn through an approve popup.
            if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetMode() != Torrolin.Works.ConfigManager.ConfigMode.Showcase) {
                //ONLY DEMO -> Check if allowed demo to play offline
                if (Singleton<MainManager>.Instance.GetDemoOrShowcase() && !(bool)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("demo_online", true)) {
                    // Reached when a demo or showcase build finds remote "demo_online" false. The
                    // default of true means a missing value lets the demo go online.
                    string denyMessage = LocalizationManager.GetTermTranslation(TERM_DEMO_OFFLINE);
                    Singleton<MainManager>.Instance.CreatePopup(this.messagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(denyMessage);
                    return false;
                }
                //Check if still demo and is outdated
                else if (Singleton<MainManager>.Instance.GetDemoOrShowcase() && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_demo_version", "null") != Application.version && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_demo_version", "null") != "null") {
                    string denyMessage = LocalizationManager.GetTermTranslation(TERM_OUTDATED_DENY_MESSAGE);
                    Singleton<MainManager>.Instance.CreatePopup(this.messagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(denyMessage);
                    return false;
                }
                //Check if still beta
                else if (Singleton<ConfigManager>.Instance.GetMode() == Torrolin.Works.ConfigManager.ConfigMode.Beta && (string)Singleton<RemoteConfigManager>.Instance.GetData("latest_beta_version", "null") != Application.version && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_beta_version", "null") != "null") {
                    string denyMessage = LocalizationManager.GetTermTranslation(TERM_OUTDATED_DENY_MESSAGE);
                    Singleton<MainManager>.Instance.CreatePopup(this.messagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(denyMessage);
                    return false;
                }
                //Check if not Beta or Demo
                else if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetMode() != Torrolin.Works.ConfigManager.ConfigMode.Beta && !Singleton<MainManager>.Instance.GetDemoOrShowcase() && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_version", "null") != Application.version && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_version", "null") != "null") {
                    string denyMessage = LocalizationManager.GetTermTranslation(TERM_OUTDATED_DENY_MESSAGE);
                    Singleton<MainManager>.Instance.CreatePopup(this.messagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<MessagePopupController>().SetText(denyMessage);
                    return false;
                }
                //If Offline
                else if (Singleton<RemoteConfigManager>.Instance.IsOffline()) {
                    _startGameType = StartGameType.Offline;
                    string denyMessage = LocalizationManager.GetTermTranslation(TERM_NO_INTERNET);
                    Singleton<MainManager>.Instance.CreatePopup(this.approveMessagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<TitleMessagePopupController>().TitleSetup(this, _startGameType, denyMessage);
                    return false;
                }
                //Check if released version
                else if (Singleton<ConfigManager>.Instance.GetMode() != Torrolin.Works.ConfigManager.ConfigMode.Beta && !Singleton<MainManager>.Instance.GetDemoOrShowcase() && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_release_version", "null") != Application.version && (string)Singleton<Torrolin.Works.RemoteConfigManager>.Instance.GetData("latest_release_version", "null") != "null") {
                    // A build that differs from "latest_release_version" is only warned, and the
                    // popup keeps the requested start type; any deny check above takes precedence.
                    string approveMessage = LocalizationManager.GetTermTranslation(TERM_OUTDATED_ALLOW_MESSAGE);
                    Singleton<MainManager>.Instance.CreatePopup(this.approveMessagePopupPrefab, this.titleUICanvasGroup);
                    Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<TitleMessagePopupController>().TitleSetup(this, _startGameType, approveMessage);
                    return false;
                }
            }

            // Reached when no check matched, or always in showcase mode.
            StartGame(_startGameType);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Public and unchecked: it closes the options screen, then hands this GameObject and the start
    /// type to the queue manager.
    /// </summary>
    public void StartGame(StartGameType _startGameType) {
        Singleton<MainManager>.Instance.ToggleOptionsScreen(false);
        Singleton<QueueManager>.Instance.EnterGame(this.gameObject, _startGameType);
    }

    private void UpdateLanguagePresence() {
        Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().RichUpdatePresenceLanguage();
    }

    /// <summary>
    /// ShowTitleScreen(false) turns blur and fade off by default, so when _uiEffects is true they
    /// are switched back on right after. That order matters.
    /// </summary>
    public void ClickOptionsButton(bool _uiEffects) {
        ShowTitleScreen(false);
        Singleton<MainManager>.Instance.ToggleOptionsScreen(true);

        if (_uiEffects) {
            Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.On, 10f);
            Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.On);
        }
    }

    public void ClickDiscordButton() {
        Singleton<MainManager>.Instance.OpenDiscord();
    }

    public void BackToTitle() {
        ShowTitleScreen(true);
    }

    /// <summary>
    /// The event system is pointed at the first selected button even when hiding. Blur and fade are
    /// turned off unless _uiEffectsOff is false, as in Start.
    /// </summary>
    public void ShowTitleScreen(bool _on = true, bool _uiEffectsOff = true) {
        CoolFunctions.DisplayCanvasGroup(this.titleUICanvasGroup, _on);
        Singleton<MainManager>.Instance.SetEventSystemButton(this.firstSelectedButton);

        if (_uiEffectsOff) {
            Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.Off, 10f);
            Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.Off);
        }
    }
}
