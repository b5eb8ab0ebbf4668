/*
 * Runs a Unity options screen: one master CanvasGroup that holds a main options page and sub-pages
 * for gameplay, audio, video, accessibility, keybindings and credits. Each Toggle...CanvasGroup
 * method shows its own page and then calls TurnOffOtherCanvasGroups to hide the rest, so only the
 * requested page stays up. When a page opens, it selects a first button, sets the localized header
 * and fills its rows from OptionsManager. Left/right and toggle handlers change one stored setting
 * through OptionsManager and then rewrite that row's text. Update polls cancel input and the
 * character info screen every frame, and it returns to the main page once the Rewired control
 * mapper has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;
using Torrolin.Works;

/// <summary>
/// Screen controller that reads and writes settings only through OptionsManager.Instance and holds
/// no setting values of its own. The fields it owns are scene references and one flag. Most public
/// methods are meant to be called from UI buttons; each left/right handler takes true for a step
/// right and false for a step left.
/// </summary>
public class OptionsScreenController : MonoBehaviour
{
    // Terms
    private const string TERM_OPTIONS = "menu_options";
    /// <summary>
    /// Page header terms. Together with TERM_OPTIONS above, each is passed to I2
    /// LocalizationManager.GetTermTranslation and the result is written into headerText when its
    /// page opens. TERM_CONTROLLER and TERM_CREDITS are used the same way for the keybindings and
    /// credits pages.
    /// </summary>
    private const string TERM_GAMEPLAY = "menu_options_gameplay";
    private const string TERM_AUDIO = "menu_options_audio";
    private const string TERM_VIDEO = "menu_options_video";
    private const string TERM_ACCESSIBILITY = "menu_options_accessibility";
    private const string TERM_CONTROLLER = "keybindings_keybindings";
    private const string TERM_CREDITS = "menu_credits";

    /// <summary>
    /// Row header terms for the gameplay page. Each one is translated again every time its row is
    /// refreshed, so a language change shows up on the next refresh without a separate cache.
    /// </summary>
    private const string TERM_LANGUAGE = "menu_options_language";
    private const string TERM_SCREENSHAKE = "menu_options_screenshake";
    private const string TERM_DAMAGE_NUMBERS = "menu_options_damage_numbers";
    private const string TERM_FPS = "menu_options_display_fps";
    private const string TERM_PING = "menu_options_display_ping";
    private const string TERM_TIMER = "menu_options_display_timer";
    private const string TERM_UI = "menu_options_display_ui";
    private const string TERM_FLASHING = "menu_toggle_flashes";
    private const string TERM_SHOW_PLAYER_USERNAMES = "menu_options_display_player_usernames";
    private const string TERM_USERNAME_PLAYER = "menu_options_username_player";
    private const string TERM_USERNAME_ALLIES = "menu_options_username_allies";
    private const string TERM_SHOW_CONTROLS = "menu_options_show_controls";
    private const string TERM_EASY_SUPER_BUILD = "menu_options_easy_super_build";
    private const string TERM_PAUSE_UNFOCUS = "menu_options_pause_unfocus";
    private const string TERM_TEXTLOG_SIZE = "menu_options_textlog_size";
    private const string TERM_SHOW_NETWORK_PING = "menu_options_show_network_ping";
    private const string TERM_LOBBY_GHOSTS = "menu_option_lobby_ghosts";

    /// <summary>
    /// Row header terms for the audio page, one for each volume channel handled further down.
    /// </summary>
    private const string TERM_AUDIO_MASTER = "menu_options_audio_master";
    private const string TERM_AUDIO_MUSIC = "menu_options_audio_music";
    private const string TERM_AUDIO_AMBIENCE = "menu_options_audio_ambience";
    private const string TERM_AUDIO_EFFECTS = "menu_options_audio_effects";
    private const string TERM_AUDIO_WEAPONS = "menu_options_audio_weapons";
    private const string TERM_AUDIO_ENEMIES = "menu_options_audio_enemies";
    private const string TERM_AUDIO_PINGS = "menu_options_audio_pings";  
    private const string TERM_AUDIO_UI = "menu_options_audio_ui";

    /// <summary>
    /// Row header terms for the video page rows: fullscreen, vsync, resolution, menu blur and
    /// status particles.
    /// </summary>
    private const string TERM_VIDEO_FULLSCREEN = "menu_options_fullscreen";
    private const string TERM_VIDEO_VSYNC = "menu_options_vsync";
    private const string TERM_VIDEO_RESOLUTIONS = "menu_options_resolutions";
    private const string TERM_VIDEO_MENU_BLUR = "menu_options_menu_blur";
    private const string TERM_VIDEO_STATUS_PARTICLES = "menu_option_status_particles";

    /// <summary>
    /// Row header terms for the accessibility page. The four outline rows and the laser pointer row
    /// all draw from the same color choice list in OptionsManager.
    /// </summary>
    private const string TERM_ALLY_BULLET_TRANSPARENCY = "menu_options_ally_bullet_transparency";
    private const string TERM_CURSOR_SPRITE = "menu_options_cursor_sprite";
    private const string TERM_CURSOR_SIZE = "menu_options_cursor_size";
    private const string TERM_OUTLINE_PLAYER = "menu_options_outline_player";
    private const string TERM_OUTLINE_ALLY = "menu_options_outline_ally";
    private const string TERM_OUTLINE_ENEMY = "menu_options_outline_enemy";
    private const string TERM_LASER_POINTER = "menu_options_laser_pointer";
    private const string TERM_OUTLINE_INTERACTABLE = "menu_options_outline_interactable";
    private const string TERM_AUTO_CHARGE = "menu_options_auto_weapon_charge";

    /// <summary>
    /// Page containers. GetMasterEnabled and Back read the interactable flag of masterCanvasGroup
    /// and optionsCanvasGroup, and Update reads the flag of controllerCanvasGroup, so that flag
    /// acts as the record of which page is currently active.
    /// </summary>
    [Header("Canvas Groups")]
    [SerializeField]
    private TMP_Text headerText = null;
    [SerializeField]
    private CanvasGroup masterCanvasGroup = null;
    [SerializeField]
    private CanvasGroup optionsCanvasGroup = null;
    [SerializeField]
    private CanvasGroup gameplayCanvasGroup = null;
    [SerializeField]
    private CanvasGroup audioCanvasGroup = null;
    [SerializeField]
    private CanvasGroup videoCanvasGroup = null;
    [SerializeField]
    private CanvasGroup accessibilityCanvasGroup = null;
    [SerializeField]
    private CanvasGroup controllerCanvasGroup = null;
    [SerializeField]
    private CreditsPanelController creditsPanelController = null;

    /// <summary>
    /// Cached in Awake from creditsPanelController instead of being serialized. It has to be set
    /// before the first TurnOffOtherCanvasGroups call, because a null here would equal a null
    /// argument and the credits group would then be skipped.
    /// </summary>
    private CanvasGroup creditsCanvasGroup = null;
    /// <summary>
    /// True while the character info screen is open on top of this menu. It lets Update keep
    /// polling after the master group has been made non-interactable, and it is cleared whenever
    /// the master group is hidden.
    /// </summary>
    private bool masterBlockedByInfo = false;

    [Header("Buttons")]
    [SerializeField]
    private GameObject firstOptionsButton = null;
    [SerializeField]
    private GameObject firstGameplayButton = null;
    [SerializeField]
    private GameObject firstAudioButton = null;
    [SerializeField]
    private GameObject firstVideoButton = null;
    [SerializeField]
    private GameObject firstAccesibilityButton = null;
    [SerializeField]
    private GameObject firstCreditsButton = null;
    [SerializeField]
    private GameObject backButton = null;
    /// <summary>
    /// Shown only while MainManager reports the title room state. The same holds for
    /// resetSaveDataButton. Both are re-evaluated on every ToggleMasterCanvasGroup call, which
    /// includes the one Update makes each frame.
    /// </summary>
    [SerializeField]
    private GameObject titleQuitButton = null;
    [SerializeField]
    private GameObject resetSaveDataButton = null;

    [Header("Scroll Parents")]
    [SerializeField]
    private OptionScrollParentController gameplayScroller = null;
    [SerializeField]
    private OptionScrollParentController audioScroller = null;
    [SerializeField]
    private OptionScrollParentController videoScroller = null;
    [SerializeField]
    private OptionScrollParentController accessibilityScroller = null;

    [Header("Gameplay Options")]
    [SerializeField]
    private OptionButtonController languageOption = null;
    [SerializeField]
    private OptionButtonController screenshakeOption = null;
    [SerializeField]
    private OptionButtonController displayDamageNumberOption = null;
    [SerializeField]
    private OptionButtonController displayFPSOption = null;
    [SerializeField]
    private OptionButtonController displayTimerOption = null;
    [SerializeField]
    private OptionButtonController displayUIOption = null;
    [SerializeField]
    private OptionButtonController displayFlashOption = null;
    [SerializeField]
    private OptionButtonController showPlayerUsernamesOption = null;
    [SerializeField]
    private OptionButtonController playerUsernameHoverTextOption = null;
    [SerializeField]
    private OptionButtonController allyUsernameHoverTextOption = null;
    [SerializeField]
    private OptionButtonController showControlsOption = null;
    [SerializeField]
    private OptionButtonController easySuperBuildOption = null;
    [SerializeField]
    private OptionButtonController pauseUnfocusOption = null;
    [SerializeField]
    private OptionButtonController textlogSizeOption = null;
    [SerializeField]
    private OptionButtonController showNetworkPingOption = null;
    [SerializeField]
    private OptionButtonController lobbyGhostsOption = null;

    [Header("Audio Options")]
    [SerializeField]
    private OptionButtonController audioMasterOption = null;
    [SerializeField]
    private OptionButtonController audioMusicOption = null;
    [SerializeField]
    private OptionButtonController audioEffectsOption = null;
    [SerializeField]
    private OptionButtonController audioAmbienceOption = null;
    [SerializeField]
    private OptionButtonController audioWeaponOption = null;
    [SerializeField]
    private OptionButtonController audioEnemyOption = null;
    [SerializeField]
    private OptionButtonController audioUIOption = null;
    [SerializeField]
    private OptionButtonController audioPingOption = null;

    [Header("Video Options")]
    [SerializeField]
    private OptionButtonController fullscreenOption = null;
    [SerializeField]
    private OptionButtonController vsyncOption = null;
    [SerializeField]
    private OptionButtonController resolutionsOption = null;
    [SerializeField]
    private OptionButtonController menuBlurOption = null;
    [SerializeField]
    private OptionButtonController menuStatusParticles = null;

    [Header("Accessibility Options")]
    [SerializeField]
    private OptionButtonController allyBulletTransparencyOption = null;
    [SerializeField]
    private OptionButtonController cursorSpriteOption = null;
    [SerializeField]
    private OptionButtonController cursorSizeOption = null;
    [SerializeField]
    private OptionButtonController autoChargeOption = null;
    [SerializeField]
    private OptionButtonController outlineColorPlayerOption = null;
    [SerializeField]
    private OptionButtonController outlineColorAllyOption = null;
    [SerializeField]
    private OptionButtonController outlineColorEnemyOption = null;
    [SerializeField]
    private OptionButtonController outlineColorInteractableOption = null;
    [SerializeField]
    private OptionButtonController laserPointerOption = null;

    [Header("Audio")]
    [SerializeField]
    private FMODAudio audioEffect = null;
    [SerializeField]
    private FMODAudio audioShoot = null;
    [SerializeField]
    private FMODAudio audioBirdScreech = null;
    [SerializeField]
    private FMODAudio audioUI = null;
    [SerializeField]
    private FMODAudio audioPing = null;

    [Header("Other")]
    [SerializeField]
    private GameObject menuHeader = null;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject resetSaveDataPopupPrefab = null;

    /// <summary>
    /// Caches the credits group and then hides everything. Passing null to TurnOffOtherCanvasGroups
    /// hides every page, because no group field equals null once creditsCanvasGroup is set. onStart
    /// true keeps creditsPanelController.Close from running here.
    /// </summary>
    private void Awake()
    {
        creditsCanvasGroup = creditsPanelController.GetComponent<CanvasGroup>();

        // ToggleMasterCanvasGroup(false) also reads MainManager.Instance and
        // RewiredInputManager.Instance, so both singletons must already exist when this Awake
        // runs.
        ToggleMasterCanvasGroup(false);
        TurnOffOtherCanvasGroups(null, true);
    }

    /// <summary>
    /// Each frame, cancel input is checked first. The rest runs only while the master group is
    /// interactable or was blocked by the info screen on a previous frame; without the flag,
    /// polling would stop after the info screen made the group non-interactable, and the menu would
    /// never come back.
    /// </summary>
    private void Update()
    {
        CheckForCancel();

        if (GetMasterEnabled() == true || masterBlockedByInfo == true)
        {
            // While the character info screen is open, the master group takes no event system
            // input but stays shown, and comes back when it closes. updateChange is true so the
            // page under it is not reset to the main options page every frame.
            masterBlockedByInfo = MainManager.Instance.GetCharacterInfoScreenEnabled();

            if (masterBlockedByInfo == false)
            {
                // updateChange true re-shows the master group without calling
                // ToggleOptionsCanvasGroup, so the open sub-page survives. This call also
                // refreshes the title-only buttons every frame.
                ToggleMasterCanvasGroup(true, true);
            }
            else
            {
                CoolFunctions.ToggleInteractableCanvasGroup(masterCanvasGroup, false);
            }

            // The Rewired mapper can be closed by its own UI, which never calls into this class.
            // When the keybindings page is still interactable but the mapper is shut, this hides
            // that page and uses Back, which brings up the main options page unless that page is
            // already interactable.
            if (controllerCanvasGroup.interactable == true && RewiredInputManager.Instance.GetControlMapper().isOpen == false)
            {
                ToggleControllerCanvasGroup(false);
                Back();
            }
        }
    }

    /// <summary>
    /// Cancel works only while the master group is interactable, so it does nothing while the info
    /// screen blocks the menu or the menu is hidden.
    /// </summary>
    private void CheckForCancel()
    {
        if (GetMasterEnabled() == true && InputHandlerManager.Instance.GetInputPressed_MenuCancel() == true) // From rewired
        {
            Back();
        }
    }

    /// <summary>
    /// Reports whether the options screen accepts input, based on the master group's interactable
    /// flag, not on whether it is visible.
    /// </summary>
    public bool GetMasterEnabled()
    {
        return masterCanvasGroup.interactable;
    }
    
    /// <summary>
    /// on shows or hides the master group. updateChange true skips opening the main options page,
    /// which Update relies on to avoid resetting the page every frame. Turning off also clears the
    /// info-screen block and closes the Rewired mapper with saving, so no mapper is left open
    /// behind a hidden menu.
    /// </summary>
    public void ToggleMasterCanvasGroup(bool on, bool updateChange = false)
    {
        titleQuitButton.SetActive(MainManager.Instance.GetGameRoomStateIsTitle());
        resetSaveDataButton.SetActive(MainManager.Instance.GetGameRoomStateIsTitle());
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, on);

        if (on == true && updateChange == false)
        {
            ToggleOptionsCanvasGroup(true);
        }

        if (on == false)
        {
            masterBlockedByInfo = false;
            CloseKeybindingsMenu(true);
        }
    }

    /// <summary>
    /// Opens or closes the main options page. Opening it also restores the header and back button,
    /// which the keybindings page hides, so returning here from the mapper always brings them back.
    /// </summary>
    public void ToggleOptionsCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(optionsCanvasGroup, on);

        // Called with the group just shown, so that group survives while every other page is
        // hidden. With on false, the group itself is also hidden and no page is left up inside the
        // master group.
        TurnOffOtherCanvasGroups(optionsCanvasGroup);

        if (on == true)
        {
            MainManager.Instance.SetEventSystemButton(firstOptionsButton);
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_OPTIONS);
            menuHeader.SetActive(true);
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Opens or closes the gameplay page. The rows are filled before the scroller's Setup, and
    /// closing resets the scroller. The same order is used by the audio, video and accessibility
    /// pages.
    /// </summary>
    public void ToggleGameplayCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(gameplayCanvasGroup, on);

        TurnOffOtherCanvasGroups(gameplayCanvasGroup);

        if (on == true)
        {
            MainManager.Instance.SetEventSystemButton(firstGameplayButton);
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_GAMEPLAY);
            // Rows are refreshed every time the page opens, so changes made elsewhere, for example
            // a language switch, show up without a separate update path.
            LoadGameplayTexts();

            gameplayScroller.Setup(InputHandlerManager.Instance.GetMenuPlayerInControl());
        }
        else
        {
            gameplayScroller.Reset();
        }
    }

    public void ToggleAudioCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(audioCanvasGroup, on);

        TurnOffOtherCanvasGroups(audioCanvasGroup);

        if (on == true)
        {
            MainManager.Instance.SetEventSystemButton(firstAudioButton);
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO);
            LoadAudioTexts();

            audioScroller.Setup(InputHandlerManager.Instance.GetMenuPlayerInControl());
        }
        else
        {
            audioScroller.Reset();
        }
    }

    /// <summary>
    /// Opens or closes the video page. Opening fills its rows through LoadVideoTexts, which reloads
    /// the video save file before reading values from OptionsManager.
    /// </summary>
    public void ToggleVideoCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(videoCanvasGroup, on);

        TurnOffOtherCanvasGroups(videoCanvasGroup);

        if (on == true)
        {
            LoadVideoTexts();
            MainManager.Instance.SetEventSystemButton(firstVideoButton);
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO);
            LoadVideoTexts();

            videoScroller.Setup(InputHandlerManager.Instance.GetMenuPlayerInControl());
        }
        else
        {
            videoScroller.Reset();
        }
    }

    public void ToggleAccessibilityCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(accessibilityCanvasGroup, on);

        TurnOffOtherCanvasGroups(accessibilityCanvasGroup);

        if (on == true)
        {
            MainManager.Instance.SetEventSystemButton(firstAccesibilityButton);
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_ACCESSIBILITY);
            LoadAccessibilityTexts();

            accessibilityScroller.Setup(InputHandlerManager.Instance.GetMenuPlayerInControl());
        }
        else
        {
            accessibilityScroller.Reset();
        }
    }

    /// <summary>
    /// Opens or closes the keybindings page, which is drawn by the Rewired control mapper instead
    /// of by rows in this class. The header and back button are hidden while the mapper is open,
    /// and Update closes this page again once the mapper reports isOpen false.
    /// </summary>
    public void ToggleControllerCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(controllerCanvasGroup, on);

        // controllerCanvasGroup is excluded here, so the mapper is not closed by
        // TurnOffOtherCanvasGroups just before Open is called below.
        TurnOffOtherCanvasGroups(controllerCanvasGroup);

        if (on == true)
        {
            backButton.SetActive(false);
            menuHeader.SetActive(false);

            RewiredInputManager.Instance.GetControlMapper().Open();
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_CONTROLLER);
        }
        else
        {
            menuHeader.SetActive(true);
            backButton.SetActive(true);
            // Closes the mapper with saving. Because TurnOffOtherCanvasGroups above skipped the
            // controller branch, this is the only close call on this path.
            CloseKeybindingsMenu(true);
        }
    }

    /// <summary>
    /// Opens the credits page. There is no close branch: calling this with false only hides the
    /// group, and creditsPanelController.Close runs only when TurnOffOtherCanvasGroups later hides
    /// credits for another page.
    /// </summary>
    public void ToggleCreditsCanvasGroup(bool on)
    {
        CoolFunctions.DisplayCanvasGroup(creditsCanvasGroup, on);

        TurnOffOtherCanvasGroups(creditsCanvasGroup);

        if (on == true)
        {
            // The first credits button is activated before it is made the event system selection.
            firstCreditsButton.SetActive(true);

            MainManager.Instance.SetEventSystemButton(firstCreditsButton);

            creditsPanelController.Open();
            headerText.text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_CREDITS);
        }
    }

    /// <summary>
    /// Hides every page group except cg, and passing null hides them all. Hiding the keybindings
    /// page also closes the Rewired mapper with saving. Hiding credits calls
    /// creditsPanelController.Close unless onStart is true, which Awake uses at startup.
    /// </summary>
    public void TurnOffOtherCanvasGroups(CanvasGroup cg, bool onStart = false)       // Great for general submenu screens
    {
        if (cg != accessibilityCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(accessibilityCanvasGroup, false);
        }
        if (cg != videoCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(videoCanvasGroup, false);
        }
        if (cg != audioCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(audioCanvasGroup, false);
        }
        if (cg != gameplayCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(gameplayCanvasGroup, false);
        }
        if (cg != optionsCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(optionsCanvasGroup, false);
        }
        if (cg != controllerCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(controllerCanvasGroup, false);
            // Runs on every page change that does not target the keybindings page.
            // CloseKeybindingsMenu does nothing when the mapper is not open, so repeated calls
            // have no effect.
            CloseKeybindingsMenu(true);
        }
        if (cg != creditsCanvasGroup)
        {
            CoolFunctions.DisplayCanvasGroup(creditsCanvasGroup, false);

            if (onStart == false)
            {
                creditsPanelController.Close();
            }
        }
    }

    // Gameplay
    public void SetLanguage(bool right)
    {
        int index = OptionsManager.Instance.GetLanguageIndex();

        if (right == true)
        {
            if (index + 1 >= OptionsManager.Instance.GetLanguageCount())
            {
                index = 0;
            }
            else
            {
                index += 1;
            }
        }
        else if (right == false)
        {
            if (index - 1 < 0)
            {
                index = (OptionsManager.Instance.GetLanguageCount() - 1);
            }
            else
            {
                index -= 1;
            }
        }

        // Update Language changes
        OptionsManager.Instance.SetLanguage(OptionsManager.Instance.GetLanguageFromList(index));
        // The header is translated after SetLanguage, so it already uses the language just chosen.
        languageOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LANGUAGE));
        languageOption.SetValueText(OptionsManager.Instance.GetLanguage());

        LoadGameplayTexts(); // Maybe a slow down here, but want immediate notif to player
    }

    /// <summary>
    /// Steps screenshake by 0.1 while it is below 3.0 going right or above 0.0 going left, so 1.0
    /// stepped right is stored as 1.1. At a limit nothing is stored, but the row is still redrawn
    /// with the unchanged value.
    /// </summary>
    public void SetScreenshake(bool right)
    {
        float value = OptionsManager.Instance.GetScreenshake();

        if (right == true && value < 3.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetScreenshake(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetScreenshake(value);
        }

        screenshakeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SCREENSHAKE));
        screenshakeOption.SetValueText(value);
    }

    /// <summary>
    /// Flips the damage numbers flag, then reads it back from OptionsManager to draw the row, so
    /// the text shows whatever was actually stored. Every toggle handler below follows this same
    /// flip-then-read pattern.
    /// </summary>
    public void ToggleDamageNumbers()
    {
        OptionsManager.Instance.SetDamageNumbers(!OptionsManager.Instance.GetDamageNumbers());

        displayDamageNumberOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_DAMAGE_NUMBERS));
        displayDamageNumberOption.SetValueText(GetOnText(OptionsManager.Instance.GetDamageNumbers()));
    }

    public void ToggleDisplayFPS()
    {
        OptionsManager.Instance.SetDisplayFPS(!OptionsManager.Instance.GetDisplayFPS());

        displayFPSOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_FPS));
        displayFPSOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayFPS()));
    }

    public void ToggleDisplayTimer()
    {
        OptionsManager.Instance.SetDisplayTimer(!OptionsManager.Instance.GetDisplayTimer());

        displayTimerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_TIMER));
        displayTimerOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayTimer()));
    }

    public void ToggleDisplayUI()
    {
        OptionsManager.Instance.SetDisplayUI(!OptionsManager.Instance.GetDisplayUI());

        displayUIOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_UI));
        displayUIOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayUI()));
    }
    public void ToggleFlashing()
    {
        OptionsManager.Instance.SetFlashing(!OptionsManager.Instance.GetFlashing());

        displayFlashOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_FLASHING));
        displayFlashOption.SetValueText(GetOnText(OptionsManager.Instance.GetFlashing()));
    }

    /// <summary>
    /// Flips the setting for showing player usernames. The two hover-text rows below are separate
    /// flags and are not changed by this one.
    /// </summary>
    public void ToggleShowPlayerUsernames()
    {
        OptionsManager.Instance.SetShowPlayerUsernames(!OptionsManager.Instance.GetShowPlayerUsernames());

        showPlayerUsernamesOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_PLAYER_USERNAMES));
        showPlayerUsernamesOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowPlayerUsernames()));
    }

    public void ToggleHoverTextUsernamePlayer()
    {
        OptionsManager.Instance.SetShowHoverTextPlayerUsername(!OptionsManager.Instance.GetShowHoverTextPlayerUsername());

        playerUsernameHoverTextOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_USERNAME_PLAYER));
        playerUsernameHoverTextOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowHoverTextPlayerUsername()));
    }

    public void ToggleHoverTextUsernameAlly()
    {
        OptionsManager.Instance.SetShowHoverTextAllyUsernames(!OptionsManager.Instance.GetShowHoverTextAllyUsernames());

        allyUsernameHoverTextOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_USERNAME_ALLIES));
        allyUsernameHoverTextOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowHoverTextAllyUsernames()));
    }


    public void ToggleShowControls()
    {
        OptionsManager.Instance.SetShowControls(!OptionsManager.Instance.GetShowControls());

        showControlsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_CONTROLS));
        showControlsOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowControls()));
    }

    public void ToggleEasySuperBuild()
    {
        OptionsManager.Instance.SetEasySuperBuild(!OptionsManager.Instance.GetEasySuperBuild());

        easySuperBuildOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_EASY_SUPER_BUILD));
        easySuperBuildOption.SetValueText(GetOnText(OptionsManager.Instance.GetEasySuperBuild()));
    }

    public void TogglePauseUnfocus()
    {
        OptionsManager.Instance.SetPauseUnfocus(!OptionsManager.Instance.GetPauseUnfocus());

        pauseUnfocusOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_PAUSE_UNFOCUS));
        pauseUnfocusOption.SetValueText(GetOnText(OptionsManager.Instance.GetPauseUnfocus()));
    }

    /// <summary>
    /// Steps the text log size by 0.25 within the same 0.0 to 3.0 bounds that screenshake uses, so
    /// 1.0 stepped right becomes 1.25.
    /// </summary>
    public void SetTextLogSize(bool right)
    {
        float value = OptionsManager.Instance.GetTextLogSize();

        if (right == true && value < 3.0f)
        {
            value += 0.25f;

            OptionsManager.Instance.SetTextLogSize(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.25f;

            OptionsManager.Instance.SetTextLogSize(value);
        }

        textlogSizeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_TEXTLOG_SIZE));
        textlogSizeOption.SetValueText(value);
    }

    public void ToggleShowNetworkPing()
    {
        OptionsManager.Instance.SetShowNetworkPing(!OptionsManager.Instance.GetShowNetworkPing());

        showNetworkPingOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_NETWORK_PING));
        showNetworkPingOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowNetworkPing()));
    }

    public void ToggleLobbyGhosts()
    {
        OptionsManager.Instance.SetLobbyGhosts(!OptionsManager.Instance.GetLobbyGhosts());

        lobbyGhostsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LOBBY_GHOSTS));
        lobbyGhostsOption.SetValueText(GetOnText(OptionsManager.Instance.GetLobbyGhosts()));
    }

    // Audio
    public void SetAudioMaster(bool right)
    {
        float value = OptionsManager.Instance.GetMasterVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetMasterVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetMasterVolume(value);
        }

        audioMasterOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_MASTER));
        audioMasterOption.SetValueText(value);
    }

    public void SetAudioMusic(bool right)
    {
        float value = OptionsManager.Instance.GetMusicVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetMusicVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetMusicVolume(value);
        }

        audioMusicOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_MUSIC));
        audioMusicOption.SetValueText(value);
    }

    public void SetAudioEffects(bool right)
    {
        float value = OptionsManager.Instance.GetEffectsVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetEffectsVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetEffectsVolume(value);
        }

        audioEffectsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_EFFECTS));
        audioEffectsOption.SetValueText(value);

        // The effects sample plays on every press, including presses at a limit that change
        // nothing, so it always reflects the current level.
        audioEffect.PlayOneShot();
    }

    public void SetAudioAmbience(bool right)
    {
        float value = OptionsManager.Instance.GetAmbienceVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetAmbienceVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetAmbienceVolume(value);
        }

        audioAmbienceOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_AMBIENCE));
        audioAmbienceOption.SetValueText(value);
    }
    public void SetAudioWeapon(bool right)
    {
        float value = OptionsManager.Instance.GetWeaponVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetWeaponVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetWeaponVolume(value);
        }

        audioWeaponOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_WEAPONS));
        audioWeaponOption.SetValueText(value);

        // Plays the shooting sample as a sound check for the weapon channel after the row is
        // updated.
        audioShoot.PlayOneShot();
    }

    public void SetAudioEnemies(bool right)
    {
        float value = OptionsManager.Instance.GetEnemiesVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetEnemiesVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetEnemiesVolume(value);
        }

        audioEnemyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_ENEMIES));
        audioEnemyOption.SetValueText(value);

        // The enemy channel is checked with the bird screech sample.
        audioBirdScreech.PlayOneShot();
    }

    public void SetAudioUI(bool right)
    {
        float value = OptionsManager.Instance.GetUIVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetUIVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetUIVolume(value);
        }

        audioUIOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_UI));
        audioUIOption.SetValueText(value);

        audioUI.PlayOneShot();
    }

    public void SetAudioPing(bool right)
    {
        float value = OptionsManager.Instance.GetPingVolume();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetPingVolume(value);
        }
        else if (right == false && value > 0.0f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetPingVolume(value);
        }

        audioPingOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_PINGS));
        audioPingOption.SetValueText(value);

        // The ping channel is checked with its own ping sample after the row is redrawn.
        audioPing.PlayOneShot();
    }
    
    // Video

    public void ToggleFullscreen()
    {
        OptionsManager.Instance.SetFullScreen(!OptionsManager.Instance.GetFullScreen());

        fullscreenOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_FULLSCREEN));
        fullscreenOption.SetValueText(GetOnText(OptionsManager.Instance.GetFullScreen()));
    }

    public void ToggleVsync()
    {
        OptionsManager.Instance.SetVsync(!OptionsManager.Instance.GetVsync());

        vsyncOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_VSYNC));
        vsyncOption.SetValueText(GetOnText(OptionsManager.Instance.GetVsync()));
    }

    /// <summary>
    /// The step and any wrap of the resolution index are left to OptionsManager, which receives the
    /// direction as an OptionChoiceType. The row is then drawn from the resolution OptionsManager
    /// reports as current.
    /// </summary>
    public void SetResolution(bool right)
    {
        OptionsManager.Instance.SetResolutionIndex(right ? OptionChoiceType.Right : OptionChoiceType.Left);

        SetResolutionText(OptionsManager.Instance.GetCurrentResolution());
    }

    /// <summary>
    /// Formats a resolution as width, the letter x, then height, so 1920 by 1080 shows as
    /// 1920x1080. LoadVideoTexts uses this too.
    /// </summary>
    public void SetResolutionText(Resolution res)
    {
        resolutionsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_RESOLUTIONS));
        resolutionsOption.SetValueText(res.width + "x" + res.height);
    }

    public void ToggleMenuBlur()
    {
        OptionsManager.Instance.SetMenuBlur(!OptionsManager.Instance.GetMenuBlur());

        menuBlurOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_MENU_BLUR));
        menuBlurOption.SetValueText(GetOnText(OptionsManager.Instance.GetMenuBlur()));
    }

    public void ToggleStatusParticles()
    {
        OptionsManager.Instance.SetStatusParticles(!OptionsManager.Instance.GetStatusParticles());

        menuStatusParticles.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_STATUS_PARTICLES));
        menuStatusParticles.SetValueText(GetOnText(OptionsManager.Instance.GetStatusParticles()));
    }

    /// <summary>
    /// Passes the request on to OptionsManager. It is a separate step from the video toggles above,
    /// which only update the stored values and their rows.
    /// </summary>
    public void ApplyGraphicsChanges()
    {
        OptionsManager.Instance.ApplyGraphicsChanges();
    }

    // Accessibility
    public bool GetAccessibilityScreenEnabled()
    {
        return accessibilityCanvasGroup.interactable;
    }

    /// <summary>
    /// Steps ally bullet transparency by 0.1. The floor here is 0.1 instead of 0.0: stepping left
    /// is only allowed while the value is above 0.1, and stepping right while it is below 1.0, so
    /// 0.5 goes to 0.4 or 0.6.
    /// </summary>
    public void SetAllyBulletTransparency(bool right)
    {
        float value = OptionsManager.Instance.GetAllyBulletTransparency();

        if (right == true && value < 1.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetAllyBulletTransparency(value);
        }
        else if (right == false && value > 0.1f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetAllyBulletTransparency(value);
        }

        allyBulletTransparencyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_ALLY_BULLET_TRANSPARENCY));
        allyBulletTransparencyOption.SetValueText(value);
    }

    /// <summary>
    /// Cycles the cursor sprite with wrap-around, using the sprite count from CursorManager. With a
    /// count of 3, index 2 stepped right becomes 0. The number text is one-based, so that new index
    /// shows as 1/3.
    /// </summary>
    public void SetCursorSprite(bool right)
    {
        int index = OptionsManager.Instance.GetCursorSpriteIndex();
        int count = CursorManager.Instance.GetCursorSpriteCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetCursorSprite(index);

        cursorSpriteOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_CURSOR_SPRITE));
        cursorSpriteOption.SetValueSprite(CursorManager.Instance.GetCursorSprite(index));
        cursorSpriteOption.SetNumberText((index + 1) + "/" + count);
    }

    /// <summary>
    /// Steps cursor size by 0.1 within 0.2 to 2.0, so 1.0 stepped right becomes 1.1. Stepping left
    /// stops once the value is no longer above 0.2.
    /// </summary>
    public void SetCursorSize(bool right)
    {
        float value = OptionsManager.Instance.GetCursorSize();
    
        if (right == true && value < 2.0f)
        {
            value += 0.1f;

            OptionsManager.Instance.SetCursorSize(value);
        }
        else if (right == false && value > 0.2f)
        {
            value -= 0.1f;

            OptionsManager.Instance.SetCursorSize(value);
        }

        cursorSizeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_CURSOR_SIZE));
        cursorSizeOption.SetValueText(value);
    }

    public void ToggleAutoCharge()
    {
        OptionsManager.Instance.SetAutoCharge(!OptionsManager.Instance.GetAutoCharge());

        autoChargeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUTO_CHARGE));
        autoChargeOption.SetValueText(GetOnText(OptionsManager.Instance.GetAutoCharge()));
    }

    /// <summary>
    /// Cycles the player outline through OptionsManager's shared color choice list with
    /// wrap-around. With a count of 4, index 3 stepped right becomes 0. The row shows that choice's
    /// term as text and its color on the image.
    /// </summary>
    public void SetOutlinePlayer(bool right)
    {
        int index = OptionsManager.Instance.GetOutlinePlayerIndex();
        int count = OptionsManager.Instance.GetColorChoiceCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetOutlinePlayer(index);

        outlineColorPlayerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_PLAYER));
        outlineColorPlayerOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(index));
        outlineColorPlayerOption.SetColorImage((OptionsManager.Instance.GetColorChoice(index)));
    }

    /// <summary>
    /// Same wrap-around cycle as the player outline, but stored as the ally outline index.
    /// </summary>
    public void SetOutlineAlly(bool right)
    {
        int index = OptionsManager.Instance.GetOutlineAllyIndex();
        int count = OptionsManager.Instance.GetColorChoiceCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetOutlineAlly(index);

        outlineColorAllyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_ALLY));
        outlineColorAllyOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(index));
        outlineColorAllyOption.SetColorImage(OptionsManager.Instance.GetColorChoice(index));
    }

    /// <summary>
    /// Same wrap-around cycle, stored as the enemy outline index.
    /// </summary>
    public void SetOutlineEnemy(bool right)
    {
        int index = OptionsManager.Instance.GetOutlineEnemyIndex();
        int count = OptionsManager.Instance.GetColorChoiceCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetOutlineEnemy(index);

        outlineColorEnemyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_ENEMY));
        outlineColorEnemyOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(index));
        outlineColorEnemyOption.SetColorImage(OptionsManager.Instance.GetColorChoice(index));
    }

    /// <summary>
    /// Cycles the laser pointer color through the same color choice list the outline rows use,
    /// reading and writing it with GetLaserPointer and SetLaserPointer.
    /// </summary>
    public void SetLineHelper(bool right)
    {
        int index = OptionsManager.Instance.GetLaserPointer();
        int count = OptionsManager.Instance.GetColorChoiceCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetLaserPointer(index);

        laserPointerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LASER_POINTER));
        laserPointerOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(index));
        laserPointerOption.SetColorImage(OptionsManager.Instance.GetColorChoice(index));
    }

    /// <summary>
    /// Same wrap-around cycle, stored as the interactable outline index.
    /// </summary>
    public void SetOutlineInteractable(bool right)
    {
        int index = OptionsManager.Instance.GetOutlineInteractableIndex();
        int count = OptionsManager.Instance.GetColorChoiceCount();

        if (right)
        {
            index += 1;

            if (index >= count)
            {
                index = 0;
            }
        }
        else if (!right)
        {
            index -= 1;

            if (index < 0)
            {
                index = count - 1;
            }
        }

        OptionsManager.Instance.SetOutlineInteractable(index);

        outlineColorInteractableOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_INTERACTABLE));
        outlineColorInteractableOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(index));
        outlineColorInteractableOption.SetColorImage(OptionsManager.Instance.GetColorChoice(index));
    }

    // Controller
    public void CloseKeybindingsMenu(bool save = true)
    {
        if (RewiredInputManager.Instance.GetControlMapper().isOpen == true)
        {
            RewiredInputManager.Instance.GetControlMapper().Close(save);
        }
    }

    // Utilities
    public void LoadButtonTexts(bool turnOffGameObject)
    {
        LoadGameplayTexts();
        LoadAudioTexts();
        LoadVideoTexts();
        LoadAccessibilityTexts();

        if (turnOffGameObject == true)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rewrites every gameplay row from the current OptionsManager values, translating each header
    /// again. SetLanguage and opening the gameplay page both rely on this.
    /// </summary>
    private void LoadGameplayTexts()
    {
        screenshakeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SCREENSHAKE));
        screenshakeOption.SetValueText(OptionsManager.Instance.GetScreenshake());
        languageOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LANGUAGE));
        languageOption.SetValueText(OptionsManager.Instance.GetLanguage());
        allyUsernameHoverTextOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_USERNAME_ALLIES));
        allyUsernameHoverTextOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowHoverTextAllyUsernames()));
        playerUsernameHoverTextOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_USERNAME_PLAYER));
        playerUsernameHoverTextOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowHoverTextPlayerUsername()));
        showPlayerUsernamesOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_PLAYER_USERNAMES));
        showPlayerUsernamesOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowPlayerUsernames()));
        displayUIOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_UI));
        displayUIOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayUI()));
        displayTimerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_TIMER));
        displayTimerOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayTimer()));
        displayFPSOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_FPS));
        displayFPSOption.SetValueText(GetOnText(OptionsManager.Instance.GetDisplayFPS()));
        displayDamageNumberOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_DAMAGE_NUMBERS));
        displayDamageNumberOption.SetValueText(GetOnText(OptionsManager.Instance.GetDamageNumbers()));
        displayFlashOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_FLASHING));
        displayFlashOption.SetValueText(GetOnText(OptionsManager.Instance.GetFlashing()));
        showControlsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_CONTROLS));
        showControlsOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowControls()));
        easySuperBuildOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_EASY_SUPER_BUILD));
        easySuperBuildOption.SetValueText(GetOnText(OptionsManager.Instance.GetEasySuperBuild()));
        pauseUnfocusOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_PAUSE_UNFOCUS));
        pauseUnfocusOption.SetValueText(GetOnText(OptionsManager.Instance.GetPauseUnfocus()));
        textlogSizeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_TEXTLOG_SIZE));
        textlogSizeOption.SetValueText(OptionsManager.Instance.GetTextLogSize());
        showNetworkPingOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_SHOW_NETWORK_PING));
        showNetworkPingOption.SetValueText(GetOnText(OptionsManager.Instance.GetShowNetworkPing()));
        lobbyGhostsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LOBBY_GHOSTS));
        lobbyGhostsOption.SetValueText(GetOnText(OptionsManager.Instance.GetLobbyGhosts()));
    }

    /// <summary>
    /// Rewrites every audio row from the stored volumes. No sample sounds play here; only the step
    /// handlers play them.
    /// </summary>
    private void LoadAudioTexts()
    {
        audioMasterOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_MASTER));
        audioMasterOption.SetValueText(OptionsManager.Instance.GetMasterVolume());
        audioMusicOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_MUSIC));
        audioMusicOption.SetValueText(OptionsManager.Instance.GetMusicVolume());
        audioEffectsOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_EFFECTS));
        audioEffectsOption.SetValueText(OptionsManager.Instance.GetEffectsVolume());
        audioAmbienceOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_AMBIENCE));
        audioAmbienceOption.SetValueText(OptionsManager.Instance.GetAmbienceVolume());
        audioWeaponOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_WEAPONS));
        audioWeaponOption.SetValueText(OptionsManager.Instance.GetWeaponVolume());
        audioEnemyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_ENEMIES));
        audioEnemyOption.SetValueText(OptionsManager.Instance.GetEnemiesVolume());
        audioPingOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_PINGS));
        audioPingOption.SetValueText(OptionsManager.Instance.GetPingVolume());
        audioUIOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUDIO_UI));
        audioUIOption.SetValueText(OptionsManager.Instance.GetUIVolume());
    }

    private void LoadVideoTexts()
    {
        // Loads the video options save file before any value is read, so the rows below show
        // values from after that load.
        SavingManager.Instance.Load(StatsManager.Instance.GetOptionsVideoSaveFile());

        fullscreenOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_FULLSCREEN));
        fullscreenOption.SetValueText(GetOnText(OptionsManager.Instance.GetFullScreen()));
        vsyncOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_VSYNC));
        vsyncOption.SetValueText(GetOnText(OptionsManager.Instance.GetVsync()));
        SetResolutionText(OptionsManager.Instance.GetCurrentResolution());
        menuBlurOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_MENU_BLUR));
        menuBlurOption.SetValueText(GetOnText(OptionsManager.Instance.GetMenuBlur()));
        menuStatusParticles.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_VIDEO_STATUS_PARTICLES));
        menuStatusParticles.SetValueText(GetOnText(OptionsManager.Instance.GetStatusParticles()));
    }

    /// <summary>
    /// Rewrites every accessibility row. The cursor and color rows take their index from
    /// OptionsManager and look up the sprite, term and color the same way their step handlers do.
    /// </summary>
    private void LoadAccessibilityTexts()
    {
        allyBulletTransparencyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_ALLY_BULLET_TRANSPARENCY));
        allyBulletTransparencyOption.SetValueText(OptionsManager.Instance.GetAllyBulletTransparency());

        cursorSpriteOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_CURSOR_SPRITE));
        cursorSpriteOption.SetValueSprite(CursorManager.Instance.GetCursorSprite(OptionsManager.Instance.GetCursorSpriteIndex()));
        cursorSpriteOption.SetNumberText((OptionsManager.Instance.GetCursorSpriteIndex() + 1) + "/" + CursorManager.Instance.GetCursorSpriteCount());
        cursorSizeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_CURSOR_SIZE));
        cursorSizeOption.SetValueText(OptionsManager.Instance.GetCursorSize());
        autoChargeOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_AUTO_CHARGE));
        autoChargeOption.SetValueText(GetOnText(OptionsManager.Instance.GetAutoCharge()));

        outlineColorPlayerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_PLAYER));
        outlineColorPlayerOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(OptionsManager.Instance.GetOutlinePlayerIndex()));
        outlineColorPlayerOption.SetColorImage(OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetOutlinePlayerIndex()));
        outlineColorAllyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_ALLY));
        outlineColorAllyOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(OptionsManager.Instance.GetOutlineAllyIndex()));
        outlineColorAllyOption.SetColorImage(OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetOutlineAllyIndex()));
        outlineColorEnemyOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_ENEMY));
        outlineColorEnemyOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(OptionsManager.Instance.GetOutlineEnemyIndex()));
        outlineColorEnemyOption.SetColorImage(OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetOutlineEnemyIndex()));
        outlineColorInteractableOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_OUTLINE_INTERACTABLE));
        outlineColorInteractableOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(OptionsManager.Instance.GetOutlineInteractableIndex()));
        outlineColorInteractableOption.SetColorImage(OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetOutlineInteractableIndex()));
        laserPointerOption.SetHeaderText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_LASER_POINTER));
        laserPointerOption.SetValueText(OptionsManager.Instance.GetColorChoiceTerm(OptionsManager.Instance.GetLaserPointer()));
        laserPointerOption.SetColorImage(OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetLaserPointer()));
    }

    // On/Off
    private string GetOnText(bool on)
    {
        return on ? "On" : "Off";
    }

    /// <summary>
    /// On the main options page this closes the whole screen through MainManager and asks
    /// PauseManager to restore its default selection. From any sub-page it returns to the main
    /// options page instead. Cancel input and the mapper-closed check in Update both go through
    /// here.
    /// </summary>
    public void Back()
    {
        if (optionsCanvasGroup.interactable == true)
        {
            MainManager.Instance.ToggleOptionsScreen(false);
            PauseManager.Instance.CallSetEventSystemDefaultButton();
        }
        else
        {
            ToggleOptionsCanvasGroup(true);
        }
    }

    /// <summary>
    /// Creates the popup parented to the master group, then fetches it back as PopupManager's
    /// current popup to call Setup. This expects CreatePopup to leave the new popup as the current
    /// one.
    /// </summary>
    public void ResetSaveDataPopup()
    {
        MainManager.Instance.CreatePopup(resetSaveDataPopupPrefab, masterCanvasGroup);
        PopupManager.Instance.GetCurrentPopup().GetComponent<ResetSaveDataPopupController>().Setup();
    }

    /// <summary>
    /// Works only when MainManager has a title screen controller. Otherwise the call does nothing.
    /// When it works, it closes the options screen and calls ShowTitleScreen with false and true
    /// before asking MainManager to attempt the game exit with the master group.
    /// </summary>
    public void CallQuit()
    {
        if (MainManager.Instance.GetTitleScreenController() != null) // Null check coming from TitleScene
        {
            MainManager.Instance.ToggleOptionsScreen(false);
            MainManager.Instance.GetTitleScreenController().ShowTitleScreen(false, true);
            MainManager.Instance.AttemptExitGame(masterCanvasGroup);
        }
    }
}
