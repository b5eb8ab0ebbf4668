/*
 * Keeps the player's settings by reading and writing each option in a save file through the saving
 * manager under a fixed key, with each getter supplying its own default when nothing is stored.
 * Graphics options use the file from GetOptionsVideoSaveFile and the rest use GetOptionsSaveFile.
 * LoadSavedOptions must run first: it fills the language and resolution lists that GetLanguage and
 * the resolution methods read, then passes every stored value back through its setter so that
 * volumes, screen mode, vsync, language and outline colors take effect. Menus reach options by
 * type through GetToggleValue and SetSliderValue. Stepping the resolution only stores an index,
 * which ApplyGraphicsChanges later applies before it writes the video file with Save.
 * Inspector-set colors are served by lookup methods, and the online flag and run modifier live
 * only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrolin.Works;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Other code reaches it through Singleton&lt;OptionsManager&gt;.Instance. It keeps no cache of
/// saved values, so every getter reads the save data again and every setter hands its value
/// straight to SetData.
/// </summary>
public class OptionsManager : Singleton<OptionsManager>
{
	/// <summary>
	/// Changed only through SetIsOnline and never written to save data, so it starts at its
	/// inspector value on each launch.
	/// </summary>
	[Header("Online")]
	[SerializeField] private bool isOnline;
	/// <summary>
	/// Held only in memory and never saved; LoadSavedOptions resets it to Default through
	/// SetRunModType.
	/// </summary>
	[SerializeField] private RunModType runModType;

	/// <summary>
	/// Indexed by local player number in GetLocalPlayerColor, so only indexes 0 to 3 exist unless
	/// the inspector resizes the array.
	/// </summary>
	[SerializeField] private Color[] localPlayerColors = new Color[4];
	/// <summary>
	/// The player, ally and enemy outline colors start as inspector values. SetOutlinePlayer,
	/// SetOutlineAlly and SetOutlineEnemy overwrite them from colorChoices, and LoadSavedOptions
	/// always calls those setters.
	/// </summary>
	[Header("Entity Colors")]
	[SerializeField] private Color playerOutlineColor;
	[SerializeField] private Color allyOutlineColor;
	[SerializeField] private Color enemyOutlineColor;

	[Header("Rarity Colors")]
	[SerializeField] private Color colorRarityCommon;
	[SerializeField] private Color colorRarityRare;
	[SerializeField] private Color colorRarityEpic;
	[SerializeField] private Color colorRarityCursed;

	[Header("Status Effect Colors")]
	[SerializeField] private Color colorBurn;
	[SerializeField] private Color colorFreeze;
	[SerializeField] private Color colorShock;
	[SerializeField] private Color colorSlow;
	[SerializeField] private Color colorBlack;
	[SerializeField] private Color defaultShadowColor;
	[SerializeField] private Color defaultUIColor;

	[SerializeField] private Color dyingFlashColor;

	[Header("Ping Colors")]
	[SerializeField] private Color colorPingBottle;
	[SerializeField] private Color colorPingHeart;
	[SerializeField] private Color colorPingOffense;
	[SerializeField] private Color colorPingDefense;
	[SerializeField] private Color colorPingEgg;
	[SerializeField] private Color colorPingWater;
	[SerializeField] private Color colorPingMoney;

	[Header("Other Colors")]
	[SerializeField] private List<ColorChoice> colorChoices = new List<ColorChoice>();
	[SerializeField] private Color damageFlashColor = Color.white;
	[SerializeField] private Color iFrame1FlashColor = Color.white;
	[SerializeField] private Color iFrame2FlashColor = Color.white;

	/// <summary>
	/// availableLanguages and resolutions stay empty, and systemLanguage stays null, until
	/// LoadSavedOptions fills them.
	/// </summary>
	private List<string> availableLanguages = new List<string>();
	private string systemLanguage;
	private List<Resolution> resolutions = new List<Resolution>();

	#region Options
	// Load All Saved Options
	public void LoadSavedOptions()
    {
		// The lists are filled before any setter runs because GetLanguage defaults to
		// systemLanguage and the resolution methods index resolutions. The resolution list keeps
		// only width and height, so after Distinct, modes that differ only in refresh rate
		// collapse into one entry.
		var apiHandler = Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();

		// Get Available Languages
		availableLanguages = LocalizationManager.GetAllLanguages();
		systemLanguage = apiHandler.GetSystemLanguage();

		// Get Available Resolutions
		resolutions = Screen.resolutions.Select(resolution => new Resolution { width = resolution.width, height = resolution.height }).Distinct().ToList();

		// Set All Saved Options
		SetScreenshake(GetScreenshake());
		// Runs after systemLanguage is known, so with nothing saved the system language is
		// applied.
		SetLanguage(GetLanguage());
		SetDamageNumbers(GetDamageNumbers());
		SetDisplayFPS(GetDisplayFPS());
		SetDisplayTimer(GetDisplayTimer());
		SetDisplayUI(GetDisplayUI());
		SetFlashing(GetFlashing());
		SetShowPlayerUsernames(GetShowPlayerUsernames());
		SetShowHoverTextPlayerUsername(GetShowHoverTextPlayerUsername());
		SetShowHoverTextAllyUsernames(GetShowHoverTextAllyUsernames());
		SetSmartBuildKeyboard(GetSmartBuildKeyboard());
		SetSmartBuildController(GetSmartBuildController());
		SetShowControls(GetShowControls());
		SetEasySuperBuild(GetEasySuperBuild());
		SetPauseUnfocus(GetPauseUnfocus());
		SetTextLogSize(GetTextLogSize());
		SetShowNetworkPing(GetShowNetworkPing());
		SetLobbyGhosts(GetLobbyGhosts());

		// The volume setters clamp near-zero values and push them to FMOD, so the mixer matches
		// the saved levels from startup.
		SetMasterVolume(GetMasterVolume());
		SetMusicVolume(GetMusicVolume());
		SetEffectsVolume(GetEffectsVolume());
		SetAmbienceVolume(GetAmbienceVolume());
		SetWeaponVolume(GetWeaponVolume());
		SetEnemiesVolume(GetEnemiesVolume());
		SetUIVolume(GetUIVolume());
		SetPingVolume(GetPingVolume());

		// Graphics options are applied immediately here, but unlike ApplyGraphicsChanges no Save
		// of the video file follows.
		SetFullScreen(GetFullScreen(), true);
		SetVsync(GetVsync(), true);
		// Apply uses the stored index, clamped to the list, and sets the screen to that size.
		SetResolutionIndex(OptionChoiceType.Apply);
		SetMenuBlur(GetMenuBlur(), true);
		SetStatusParticles(GetStatusParticles());

		SetAllyBulletTransparency(GetAllyBulletTransparency());
		SetCursorSprite(GetCursorSpriteIndex());
		SetCursorSize(GetCursorSize());
		SetAutoCharge(GetAutoCharge());
		// These setters copy the chosen palette entry into the outline color fields; a saved index
		// outside colorChoices throws here.
		SetOutlinePlayer(GetOutlinePlayerIndex());
		SetOutlineAlly(GetOutlineAllyIndex());
		SetOutlineEnemy(GetOutlineEnemyIndex());
		SetOutlineInteractable(GetOutlineInteractableIndex());
		SetLaserPointer(GetLaserPointer());

		// The run modifier is not saved, so every load starts in Default. If the previous value
		// was Weekly and no game is running, the weekly build is regenerated.
		SetRunModType(RunModType.Default);
	}

	// Isonline
	public bool GetIsOnline()
	{
		return isOnline;
	}

	public void SetIsOnline(bool _online)
	{
		isOnline = _online;
	}

	// Personal Name
	private const string SAVE_PERSONAL_NAME = "options_personal_name";
	private const string SAVE_DATA_PROMPT_ACCEPTED = "options_data_prompt_accepted";

	/// <summary>
	/// Returns "Player" when no name has been stored.
	/// </summary>
	public string GetPersonalName()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsString(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PERSONAL_NAME, "Player");
	}

	public void SetPersonalName(string _name)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PERSONAL_NAME, _name);
	}

	// Data Prompt
	public bool GetAcceptedDataPrompt()
	{
		// Defaults to false, so a fresh options file reports the prompt as not accepted.
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DATA_PROMPT_ACCEPTED, false);
	}

	/// <summary>
	/// Unlike most setters, this one calls Save on the options file right away, so the answer is
	/// written without waiting for another Save call.
	/// </summary>
	public void SetAcceptedDataPrompt(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DATA_PROMPT_ACCEPTED, _on);
		Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetOptionsSaveFile());
	}

	#endregion

	#region Toggles

	/// <summary>
	/// Each key names one entry in the options save file. Renaming a key makes existing saves fall
	/// back to the getter's default.
	/// </summary>
	private const string SAVE_LANGUAGE = "options_language";
	private const string SAVE_SCREENSHAKE = "options_screenshake";
	private const string SAVE_DAMAGE_NUMBERS = "options_damage_numbers";
	private const string SAVE_DISPLAY_FPS = "options_display_fps";
	private const string SAVE_DISPLAY_PING = "options_display_ping";
	private const string SAVE_DISPLAY_TIMER = "options_display_timer";
	private const string SAVE_DISPLAY_UI = "options_display_ui";
	private const string SAVE_FLASHING = "options_flashing";
	private const string SAVE_SHOW_USERNAME_PLAYERS = "options_show_players_usernames";
	private const string SAVE_HOVER_TEXT_USERNAME_PLAYER = "options_hover_username_player";
	private const string SAVE_HOVER_TEXT_USERNAME_ALLIES = "options_hover_username_allies";
	private const string SAVE_SMART_BUILD_KEYBOARD = "options_smart_build_keyboard";
	private const string SAVE_SMART_BUILD_CONTROLLER = "options_smart_build_controller";
	private const string SAVE_SHOW_CONTROLS = "options_show_controls";
	private const string SAVE_EASY_SUPER_BUILD = "options_easy_super_build";
	private const string SAVE_PAUSE_UNFOCUS = "options_pause_unfocus";
	private const string SAVE_TEXTLOG_SIZE = "options_textlog_size";
	private const string SAVE_SHOW_NETWORK_PING = "options_show_network_ping";
	private const string SAVE_LOBBY_GHOSTS = "options_lobby_ghosts";

	/// <summary>
	/// Maps a menu toggle type to its current value. Daily and Weekly come from the in-memory run
	/// modifier rather than save data, and any type not listed returns false.
	/// </summary>
	public bool GetToggleValue(OptionType _type)
	{
		switch(_type)
		{
			case OptionType.DisplayFPS:
				return GetDisplayFPS();
			case OptionType.DisplayTimer:
				return GetDisplayTimer();
			case OptionType.DisplayUI:
				return GetDisplayUI();
			case OptionType.DamageNumbers:
				return GetDamageNumbers();
			case OptionType.ShowPlayerUsernames:
				return GetShowPlayerUsernames();
			case OptionType.HoverTextPlayerUsername:
				return GetShowHoverTextPlayerUsername();
			case OptionType.HoverTextAllyUsernames:
				return GetShowHoverTextAllyUsernames();
			case OptionType.Fullscreen:
				return GetFullScreen();
			case OptionType.Vsync:
				return GetVsync();
			case OptionType.MenuBlur:
				return GetMenuBlur();
			case OptionType.StatusParticles:
				return GetStatusParticles();
			case OptionType.ShowControls:
				return GetShowControls();
			case OptionType.EasySuperBuild:
				return GetEasySuperBuild();
			case OptionType.PauseUnfocus:
				return GetPauseUnfocus();
			case OptionType.AutoCharge:
				return GetAutoCharge();
			case OptionType.Daily:
				return GetDailyActive();
			case OptionType.Weekly:
				return GetWeeklyActive();
			case OptionType.ShowNetworkPing:
				return GetShowNetworkPing();
			case OptionType.LobbyGhosts:
				return GetLobbyGhosts();
			case OptionType.Flashing:
				return GetFlashing();
			default:
				return false;
		}
	}
	#endregion
	
	#region Sliders
	
	private const string SAVE_AUDIO_MASTER = "options_volume_master";
	private const string SAVE_AUDIO_MUSIC = "options_volume_music";
	private const string SAVE_AUDIO_EFFECTS = "options_volume_effects";
	private const string SAVE_AUDIO_AMBIENCE = "options_volume_ambience";
	private const string SAVE_AUDIO_WEAPONS = "options_volume_weapon";
	private const string SAVE_AUDIO_ENEMIES = "options_volume_enemies";
	private const string SAVE_AUDIO_PINGS = "options_volume_ping";
	private const string SAVE_AUDIO_UI = "options_volume_ui";

	/// <summary>
	/// Routes a slider change to its setter. Audio types are clamped by CheckVolumeValue before
	/// saving, the other types are stored as given, and unlisted types are ignored.
	/// </summary>
	public void SetSliderValue(OptionType _optionType, float _value)
	{
		switch(_optionType)
		{
			case OptionType.AllyBulletTransparency:
				SetAllyBulletTransparency(_value);
				break;
			case OptionType.Screenshake:
				SetScreenshake(_value);
				break;
			case OptionType.CursorSize:
				SetCursorSize(_value);
				break;
			case OptionType.AudioMaster:
				SetMasterVolume(_value);
				break;
			case OptionType.AudioMusic:
				SetMusicVolume(_value);
				break;
			case OptionType.AudioAmbience:
				SetAmbienceVolume(_value);
				break;
			case OptionType.AudioEnemies:
				SetEnemiesVolume(_value);
				break;
			case OptionType.AudioEffects:
				SetEffectsVolume(_value);
				break;
			case OptionType.AudioWeapon:
				SetWeaponVolume(_value);
				break;
			case OptionType.AudioUI:
				SetUIVolume(_value);
				break;
			case OptionType.AudioPings:
				SetPingVolume(_value);
				break;
			case OptionType.TextLogSize:
				SetTextLogSize(_value);
				break;
		}
	}
	#endregion

	#region Toggle Getters

	public float GetScreenshake()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SCREENSHAKE, 0.8f);
	}

	public bool GetDamageNumbers()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DAMAGE_NUMBERS, false);
	}

	public bool GetDisplayFPS()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_FPS, false);
	}

	public bool GetDisplayTimer()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_TIMER, true);
	}

	public bool GetDisplayUI()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_UI, true);
	}

	public bool GetFlashing()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_FLASHING, true);
	}

	public bool GetShowPlayerUsernames()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_USERNAME_PLAYERS, true);
	}

	public bool GetShowHoverTextPlayerUsername()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_HOVER_TEXT_USERNAME_PLAYER, false);
	}

	public bool GetShowHoverTextAllyUsernames()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_HOVER_TEXT_USERNAME_ALLIES, true);
	}

	public bool GetSmartBuildKeyboard()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SMART_BUILD_KEYBOARD, false);
	}

	public bool GetSmartBuildController()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SMART_BUILD_CONTROLLER, true);
	}

	/// <summary>
	/// Picks the keyboard or controller setting by whichever input the input handler reports
	/// active, so the answer can change when the player switches devices.
	/// </summary>
	public bool GetSmartBuild()
	{
		if(Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive())
			return GetSmartBuildKeyboard();

		return GetSmartBuildController();
	}

	public bool GetShowControls()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_CONTROLS, true);
	}

	public bool GetEasySuperBuild()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_EASY_SUPER_BUILD, false);
	}

	public bool GetPauseUnfocus()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PAUSE_UNFOCUS, false);
	}

	public float GetTextLogSize()
	{
		// Stored as a float and changed through SetSliderValue as TextLogSize, unlike the boolean
		// toggles around it.
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_TEXTLOG_SIZE, 1f);
	}

	public bool GetShowNetworkPing()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_NETWORK_PING, true);
	}

	public bool GetLobbyGhosts()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LOBBY_GHOSTS, true);
	}

	/// <summary>
	/// Ghosts show only when all four conditions hold: the option is on, the hub tutorial is
	/// completed, the session is not local multiplayer, and the room has at most one slot.
	/// </summary>
	public bool GetCanShowLobbyGhosts()
	{
		return GetLobbyGhosts() && Singleton<StatsManager>.Instance.GetHubTutorialCompleted() && !Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() && SRBTNetworkRoomManager.Instance.roomSlots.Count <= 1;
	}
	#endregion

	#region Toggle Setters

	public void SetScreenshake(float _screenshake)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SCREENSHAKE, _screenshake);
	}

	public void SetDamageNumbers(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DAMAGE_NUMBERS, _on);
	}

	public void SetDisplayFPS(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_FPS, _on);
	}

	public void SetDisplayPing(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_PING, _on);
	}

	public void SetDisplayTimer(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_TIMER, _on);
	}

	public void SetDisplayUI(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_DISPLAY_UI, _on);
	}

	public void SetFlashing(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_FLASHING, _on);
	}

	public void SetShowPlayerUsernames(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_USERNAME_PLAYERS, _on);
	}

	public void SetShowHoverTextPlayerUsername(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_HOVER_TEXT_USERNAME_PLAYER, _on);
	}

	public void SetShowHoverTextAllyUsernames(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_HOVER_TEXT_USERNAME_ALLIES, _on);
	}

	public void SetSmartBuildKeyboard(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SMART_BUILD_KEYBOARD, _on);
	}

	public void SetSmartBuildController(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SMART_BUILD_CONTROLLER, _on);
	}

	/// <summary>
	/// With two or more local players the call is ignored and nothing is stored. Otherwise it
	/// writes the setting for the active input, matching the choice GetSmartBuild makes when
	/// reading.
	/// </summary>
	public void SetSmartBuild(bool _on)
	{
		if(Singleton<InputHandlerManager>.Instance.GetLocalPlayerCount() <= 1)
		{
			if(Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive())
				SetSmartBuildKeyboard(_on);
			else
				SetSmartBuildController(_on);
		}
	}

	public void SetShowControls(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_CONTROLS, _on);
	}

	public void SetEasySuperBuild(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_EASY_SUPER_BUILD, _on);
	}

	public void SetPauseUnfocus(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_PAUSE_UNFOCUS, _on);
	}

	public void SetTextLogSize(float _size)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_TEXTLOG_SIZE, _size);
	}

	public void SetShowNetworkPing(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_SHOW_NETWORK_PING, _on);
	}

	public void SetLobbyGhosts(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LOBBY_GHOSTS, _on);

		// need to refresh the available lobbies to rebuild the cached messages
		if(Singleton<MainManager>.Instance.GetGameRoomStateIsRoom())
		{
			var apiHandler = Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();
			apiHandler.CallDisplayPublicLobbies();
		}
	}

	#endregion
	
	#region Language

	public string GetLanguage()
	{
		// systemLanguage is null until LoadSavedOptions runs, so an earlier call with nothing
		// saved passes a null default.
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsString(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LANGUAGE, systemLanguage);
	}

	/// <summary>
	/// Throws for an index outside availableLanguages, which is empty before LoadSavedOptions.
	/// </summary>
	public string GetLanguageFromList(int _i)
	{
		return availableLanguages[_i];
	}

	public int GetLanguageCount()
	{
		return availableLanguages.Count;
	}

	/// <summary>
	/// Compares against the live localization language rather than the saved string. If that
	/// language is not in the list, it switches to the first available language, which also saves
	/// it, and returns 0. With an empty list the fallback throws.
	/// </summary>
	public int GetLanguageIndex()
	{
		for(int i = 0; i < availableLanguages.Count; i ++)
		{
			if(availableLanguages[i] == LocalizationManager.CurrentLanguage)
				return i;
		}

		SetLanguage(availableLanguages[0]);
		return 0;
	}

	public void SetLanguage(string _language)
	{
		// Sets the localization language first, then saves the value read back from
		// CurrentLanguage rather than the argument, so the save holds whatever the localization
		// manager ended up using.
		LocalizationManager.CurrentLanguage = _language;
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LANGUAGE, LocalizationManager.CurrentLanguage);
	}

	#endregion

	#region Sliders Getters

	/// <summary>
	/// The volume getters default to 0.5 and return the stored value, which the setters have
	/// already clamped.
	/// </summary>
	public float GetMasterVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_MASTER, 0.5f);
	}

	public float GetMusicVolume()
    {
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_MUSIC, 0.5f);
	}

	public float GetEffectsVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_EFFECTS, 0.5f);
	}

	public float GetAmbienceVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_AMBIENCE, 0.5f);
	}

	public float GetWeaponVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_WEAPONS, 0.5f);
	}

	public float GetEnemiesVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_ENEMIES, 0.5f);
	}

	public float GetUIVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_UI, 0.5f);
	}

	public float GetPingVolume()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_PINGS, 0.5f);
	}

	#endregion

	#region Sliders Setters

	public void SetMasterVolume(float _volume)
	{
		// Clamping happens before both the FMOD call and the save, so the mixer and the stored
		// value agree; every volume setter below follows the same order.
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeMaster(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_MASTER, _volume);
	}

	public void SetMusicVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeMusic(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_MUSIC, _volume);
	}

	public void SetEffectsVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeEffects(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_EFFECTS, _volume);
	}

	public void SetAmbienceVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeAmbience(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_AMBIENCE, _volume);
	}

	public void SetWeaponVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeWeapons(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_WEAPONS, _volume);
	}

	public void SetEnemiesVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeEnemies(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_ENEMIES, _volume);
	}

	public void SetUIVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumeUI(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_UI, _volume);
	}

	public void SetPingVolume(float _volume)
	{
		_volume = CheckVolumeValue(_volume);
		Singleton<FMODManager>.Instance.SetVolumePings(_volume);
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUDIO_PINGS, _volume);
	}

	private float CheckVolumeValue(float _volume)
	{
		// Anything below 0.01, including negatives, becomes exactly 0; values above 1 pass
		// unchanged. For example, 0.004 returns 0, 0.01 returns 0.01 and 0.5 returns 0.5.
		if(Mathf.Approximately(_volume, 0) || _volume < .01f)
			return 0;

		return _volume;
	}

	#endregion

	#region Graphics

	/// <summary>
	/// These keys are read and written in the file from GetOptionsVideoSaveFile, which
	/// ApplyGraphicsChanges saves.
	/// </summary>
	private const string SAVE_VIDEO_FULLSCREEN = "options_video_fullscreen";
	private const string SAVE_VIDEO_VSYNC = "options_video_vsync";
	private const string SAVE_VIDEO_RESOLUTION_INDEX = "options_video_resolution_index";
	private const string SAVE_VIDEO_MENU_BLUR = "options_video_menu_blur";
	private const string SAVE_VIDEO_STATUS_PARTICLES = "options_status_particles";

	public bool GetFullScreen()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_FULLSCREEN, true);
	}

	public bool GetVsync()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_VSYNC, true);
	}

	public int GetResolutionIndex()
	{
		// With nothing saved, the default is the index of the monitor's native size. Only values
		// above the list count reset to 0; a value equal to the count passes through, and callers
		// bring it into range with GetAvailableResolutionIndex. With 5 entries, a stored 7 gives
		// 0, while a stored 5 gives 5 and becomes 4 after clamping.
		int res = Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_RESOLUTION_INDEX, GetNativeResolutionIndex());

		if(res > resolutions.Count)
			return 0;

		return res;
	}

	public Resolution GetCurrentResolution()
	{
		// Clamps the stored index and writes the clamped value back, so later reads agree with the
		// returned entry. If resolutions is empty, the clamp yields -1 and the lookup throws.
		var res = GetAvailableResolutionIndex(GetResolutionIndex());
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_RESOLUTION_INDEX, res);

		return resolutions[res];
	}

	/// <summary>
	/// Clamps into the range 0 to Count - 1. With 3 entries, 5 becomes 2, -2 becomes 0 and 1 stays
	/// 1. With an empty list, any non-negative index becomes -1.
	/// </summary>
	public int GetAvailableResolutionIndex(int _index)
	{
		if(_index >= resolutions.Count) // Index is too high, just lower it to the maximum allowed
			_index = resolutions.Count - 1;

		else if(_index < 0) // Index is too low, raise it to the minimum allowed
			_index = 0;

		return _index;
	}

	public int GetNativeResolutionIndex()
	{
		// Looks for the entry whose width and height both equal the main display's system size. If
		// none matches, 0 is used, the first distinct size Screen.resolutions listed.
		for(int i = 0; i < resolutions.Count; i ++)
		{
			if(resolutions[i].width == Display.main.systemWidth)
			{
				if(resolutions[i].height == Display.main.systemHeight)
					return i;
			}
		}

		return 0;
	}

	public bool GetMenuBlur()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_MENU_BLUR, false);
	}

	public bool GetStatusParticles()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_STATUS_PARTICLES, true);
	}

	/// <summary>
	/// Stores the value first. When _apply is set, it also asks the screen orchestrator to switch
	/// mode; passing false only records the choice.
	/// </summary>
	public void SetFullScreen(bool _value, bool _apply = true)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_FULLSCREEN, _value);

		if(_apply)
		{
			Kamgam.SettingsGenerator.ScreenOrchestrator.Instance.RequestFullScreen(_value);
		}
	}

	public void SetVsync(bool _value, bool _apply = true)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_VSYNC, _value);

		if(_apply)
		{
			// A vSyncCount of 1 waits for each display refresh, and 0 turns vsync off.
			if(_value)
				QualitySettings.vSyncCount = 1;
			else
				QualitySettings.vSyncCount = 0;
		}
	}

	public void SetResolutionIndex(OptionChoiceType _optionChoice)
	{
		// The stored index is clamped before use. Apply sets the screen to that entry and saves
		// the same index again. Right and Left only move the index with the list's wrapped-index
		// helpers and save it, without touching the screen. Any other choice just saves the
		// clamped index again.
		var index = GetAvailableResolutionIndex(GetResolutionIndex());

		if(_optionChoice == OptionChoiceType.Apply)
			ApplyResolution(resolutions[index]);

		else if(_optionChoice == OptionChoiceType.Right)
			index = resolutions.GetNextWrappedIndex(index);

		else if(_optionChoice == OptionChoiceType.Left)
			index = resolutions.GetPreviousWrappedIndex(index);

		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_RESOLUTION_INDEX, index);
	}

	private void ApplyResolution(Resolution _res)
	{
		// Passes the current Screen.fullScreen state, so changing the resolution keeps whatever
		// mode the screen is already in.
		Screen.SetResolution(_res.width, _res.height, Screen.fullScreen);
	}

	public void SetMenuBlur(bool _on, bool _apply = true)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_MENU_BLUR, _on);

		// Blur is pushed to the UI effect manager only when _apply is set.
		if(_apply)
			Singleton<UIEffectManager>.Instance.SetBlurOn(_on);
	}

	public void SetStatusParticles(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile(), SAVE_VIDEO_STATUS_PARTICLES, _on);
	}

	public void ApplyGraphicsChanges()
	{
		// Reapplies every stored video option, including a resolution reached only with Left or
		// Right, then writes the video save file with Save, which the individual setters never do.
		SetFullScreen(GetFullScreen(), true);
		SetVsync(GetVsync(), true);
		SetResolutionIndex(OptionChoiceType.Apply);
		SetMenuBlur(GetMenuBlur(), true);
		SetStatusParticles(GetStatusParticles());

		Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetOptionsVideoSaveFile());
	}

	#endregion

	#region Colors

	public Color GetColorChoice(int _index)
	{
		// Throws for an index outside colorChoices; GetColorChoiceCount gives the number of valid
		// indexes.
		return colorChoices[_index].Color;
	}

	public int GetColorChoiceCount()
	{
		return colorChoices.Count;
	}

	public string GetColorChoiceTerm(int _index)
	{
		// Returns the translation of the entry's localization term rather than the raw term.
		return LocalizationManager.GetTermTranslation(colorChoices[_index].Term, true, 0, true, false, null, null, true);
	}

	#region Palette

	#region Entity Outline
	
	private const string SAVE_OUTLINE_PLAYER = "options_outline_player";
	private const string SAVE_OUTLINE_ALLY = "options_outline_ally";
	private const string SAVE_OUTLINE_ENEMY = "options_outline_enemy";

	/// <summary>
	/// True returns the local player's outline color and false the ally color. Both reflect the
	/// latest SetOutlinePlayer or SetOutlineAlly choice.
	/// </summary>
	public Color GetOutlinePlayerColor(bool _local)
	{
		if(_local)
			return playerOutlineColor;

		else
			return allyOutlineColor;
	}

	public Color GetOutlineEnemyColor()
	{
		return enemyOutlineColor;
	}

	#endregion

	#region Rarity Colors

	public Color GetRarityColor(RarityType _rarity)
	{
		// Rare, Epic and Cursed have their own colors; any other value falls to the default branch
		// and gets the common color.
		switch(_rarity)
		{
			default:
				return colorRarityCommon;
			case RarityType.Rare:
				return colorRarityRare;
			case RarityType.Epic:
				return colorRarityEpic;
			case RarityType.Cursed:
				return colorRarityCursed;
		}
	}

	#endregion

	#region Status Colors

	public Color GetStatusEffectColor(StatusEffectState _status)
	{
		// Only Burn, Freeze, Shock and Slow have inspector colors; every other state returns plain
		// white.
		switch(_status)
		{
			case StatusEffectState.Burn:
				return colorBurn;
			case StatusEffectState.Freeze:
				return colorFreeze;
			case StatusEffectState.Shock:
				return colorShock;
			case StatusEffectState.Slow:
				return colorSlow;
			default:
				return Color.white;
		}
	}

	#endregion

	#region Ping Colors

	public Color GetPingColor(PingPopupType _pingType)
	{
		// Several types share colors: Bottle and Chest use the bottle color, Enemy and Target use
		// the offense color, and any type not listed falls back to the defense color.
		switch(_pingType)
		{
			default:
				return colorPingDefense;
			case PingPopupType.Bottle:
				return colorPingBottle;
			case PingPopupType.Chest:
				return colorPingBottle;
			case PingPopupType.Money:
				return colorPingMoney;
			case PingPopupType.Egg:
				return colorPingEgg;
			case PingPopupType.Enemy:
				return colorPingOffense;
			case PingPopupType.Target:
				return colorPingOffense;
			case PingPopupType.Heart:
				return colorPingHeart;
			case PingPopupType.Water:
				return colorPingWater;
		}
	}

	#endregion

	#region Other

	public Color GetColorBlack()
	{
		return colorBlack;
	}

	public Color GetColorWhite()
	{
		return Color.white;
	}

	public Color GetDefaultShadowColor()
    {
		return defaultShadowColor;
    }

	public Color GetDefaultUIColor()
	{
		return defaultUIColor;
	}

	/// <summary>
	/// Phase 1 returns the iFrame1 color and phase 2 the iFrame2 color. Phase 0 and any other
	/// value, negative or above 2, return the damage flash color.
	/// </summary>
	public Color GetFlashColor(int _phase = 0)
	{
		switch(_phase)
		{
			default:
				return damageFlashColor;
			case 1:
				return iFrame1FlashColor;
			case 2:
				return iFrame2FlashColor;
		}
	}

	public Color GetDyingFlashColor()
	{
		return dyingFlashColor;
	}

	#endregion

	#region Local Player

	public Color GetLocalPlayerColor(int _localIndex)
	{
		// Throws for an index outside localPlayerColors, normally 0 to 3.
		return localPlayerColors[_localIndex];
	}

	#endregion

	#endregion

	#endregion

	#region Gameplay

	/// <summary>
	/// These gameplay keys are stored in the general options file, not the video file.
	/// </summary>
	private const string SAVE_ALLY_BULLET_TRANSPARENCY = "options_ally_bullet_transparency";
	private const string SAVE_CURSOR_SPRITE = "options_cursor_sprite";
	private const string SAVE_CURSOR_SIZE = "options_cursor_size";
	private const string SAVE_AUTO_CHARGE = "options_auto_weapon_charge";
	private const string SAVE_LASER_POINTER = "options_laser_pointer";
	private const string SAVE_OUTLINE_INTERACTABLE = "options_outline_interactable";

	public float GetAllyBulletTransparency()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_ALLY_BULLET_TRANSPARENCY, 1f);
	}

	public int GetCursorSpriteIndex()
	{
		// The cursor sprite and laser pointer indexes are stored and returned as given, with no
		// range check in this class.
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_CURSOR_SPRITE, 0);
	}

	public float GetCursorSize()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsFloat(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_CURSOR_SIZE, 1f);
	}

	public bool GetAutoCharge()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUTO_CHARGE, false);
	}

	public int GetOutlinePlayerIndex()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_PLAYER, 0);
	}

	public int GetOutlineAllyIndex()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_ALLY, 0);
	}

	public int GetOutlineEnemyIndex()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_ENEMY, 0);
	}

	public int GetLaserPointer()
	{
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LASER_POINTER, 0);
	}

	public int GetOutlineInteractableIndex()
	{
		// The interactable outline defaults to 6 rather than 0. Unlike the other outline setters,
		// its setter only stores the index and copies no color.
		return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_INTERACTABLE, 6);
	}

	public void SetCursorSprite(int _index)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_CURSOR_SPRITE, _index);
	}

	public void SetCursorSize(float _value)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_CURSOR_SIZE, _value);
	}

	public void SetAllyBulletTransparency(float _value)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_ALLY_BULLET_TRANSPARENCY, _value);
	}

	public void SetAutoCharge(bool _on)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_AUTO_CHARGE, _on);
	}

	public void SetOutlinePlayer(int _index)
	{
		// Copies the palette color into the field that GetOutlinePlayerColor reads, then saves the
		// index. An out-of-range index throws before anything is saved; the ally and enemy setters
		// behave the same way.
		playerOutlineColor = colorChoices[_index].Color;
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_PLAYER, _index);
	}

	public void SetOutlineAlly(int _index)
	{
		allyOutlineColor = colorChoices[_index].Color;
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_ALLY, _index);
	}

	public void SetOutlineEnemy(int _index)
	{
		enemyOutlineColor = colorChoices[_index].Color;
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_ENEMY, _index);
	}

	public void SetLaserPointer(int _index)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_LASER_POINTER, _index);
	}

	public void SetOutlineInteractable(int _index)
	{
		Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetOptionsSaveFile(), SAVE_OUTLINE_INTERACTABLE, _index);
	}

    #endregion

    #region Run Modifiers

    /// <summary>
    /// Reads the in-memory modifier, which LoadSavedOptions resets to Default.
    /// </summary>
    public RunModType GetRunModType()
	{
		return runModType;
	}

	public bool GetChallengeActive(ChallengeType _challengeType)
	{
		// Any type other than Daily is answered by the weekly check.
		if(_challengeType == ChallengeType.Daily)
			return GetDailyActive();

		return GetWeeklyActive();
	}

	/// <summary>
	/// True for either challenge modifier; Default and Tutorial count as no challenge.
	/// </summary>
	public bool GetIsChallengeActive()
	{
		return GetDailyActive() || GetWeeklyActive();
	}

	public bool GetDailyActive()
	{
		return (runModType == RunModType.Daily);
	}

	public bool GetWeeklyActive()
	{
		return (runModType == RunModType.Weekly);
	}

	public bool GetTutorialActive()
	{
		return (runModType == RunModType.Tutorial);
	}

	/// <summary>
	/// Progression is ignored exactly when the daily modifier is active, so weekly runs still
	/// count.
	/// </summary>
	public bool GetIgnoreProgression()
	{
		return GetDailyActive();
	}

	public bool GetTutorialRun()
	{
		// True in two cases: the tutorial modifier is set and the game tutorial is not yet
		// completed, or a running game reports a tutorial run. GameManager is checked for null
		// first so the call also works outside a game.
		return (GetTutorialActive() && !Singleton<StatsManager>.Instance.GetGameTutorialCompleted()) || (GameManager.Instance != null && GameManager.Instance.GetTutorialRun());
	}

	public void SetRunModType(RunModType _runModType)
	{
		// The old value is kept so that leaving Weekly also triggers generation. Default to Weekly
		// regenerates, Weekly to Daily regenerates, and Daily to Default does not. Nothing is
		// generated while a GameManager exists, so changing the mode during a game leaves the
		// build as it was.
		var oldValue = runModType;
		runModType = _runModType;

		if(GameManager.Instance == null)
		{
			if(runModType == RunModType.Weekly || oldValue == RunModType.Weekly)
				Singleton<ContentManager>.Instance.GenerateWeeklyBuild(Singleton<MainManager>.Instance.GetPlayerCount());
		}
	}

	#endregion

	#region Build Type
	public BuildGenuineType GetBuildGenuineType()
	{
		// Maps Unity's Application.genuine flag onto the build type enum.
		if(Application.genuine)
			return BuildGenuineType.Genuine;
		else
			return BuildGenuineType.NotGenuine;
	}

	#endregion
}
