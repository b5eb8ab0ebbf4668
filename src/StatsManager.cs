/*
 * Keeps the player's lasting progress as key/value entries in a save file held by SavingManager:
 * lifetime totals, per-character and per-weapon counters, currencies, tutorial and dialogue flags,
 * and character experience and levels. It also turns run stats into scores and experience into
 * levels. Every getter and setter first resolves the active file through GetGameSaveFile, so beta
 * and demo/showcase modes use separate files under the same keys. After a run, per-player entries
 * go through SavePlayerRunStats and the squad entry through SaveSquadRunStats, which writes the
 * file and checks run-count achievements. Most setters only call SetData; the file is written only
 * where Save is called.
 */
using System.Collections;
using Torrolin.Works;
using UnityEngine;

public class StatsManager : Singleton<StatsManager>
{
	private const string SAVE_GAME_FILE_NAME = "save";

	private const string SAVE_BETA_GAME_FILE_NAME = "beta_save";

	private const string SAVE_DEMO_GAME_FILE_NAME = "demo_save";

	private const string SAVE_OPTIONS_FILE_NAME = "options";

	private const string SAVE_OPTIONS_VIDEO_FILE_NAME = "options_video";

	private const string SAVE_OPTIONS_ACHIEVEMENTS_FILE_NAME = "achievements";

	private const string SAVE_FILE_VERSION_CREATED = "save_file_version_created";

	private const string SAVE_COINS = "stats_coins";

	private const string SAVE_BOTTLES = "stats_bottles";

	private const string SAVE_RUNS = "stats_runs";

	private const string SAVE_LOOPS = "stats_loops";

	private const string SAVE_TOTAL_TIME = "stats_total_time";

	private const string SAVE_KILLS = "stats_kills";

	private const string SAVE_DEATHS = "stats_deaths";

	private const string SAVE_RAFTS_BUILT = "stats_rafts_built";

	private const string SAVE_SUPER_RAFTS_BUILT = "stats_super_rafts_built";

	private const string SAVE_DAMAGE_DEALT = "stats_damage_dealt";

	private const string SAVE_MONEY_COLLECTED = "stats_money_collected";

	private const string SAVE_MONEY_SPENT = "stats_money_spent";

	private const string SAVE_TRINKETS_COLLECTED = "stats_trinkets_collected";

	private const string SAVE_EGG_ANIMALS_RESCUED = "stats_egg_animals_rescued";

	private const string SAVE_SAILORS_RESCUED = "stats_sailors_rescued";

	private const string SAVE_BOSS_KILLS = "stats_boss_kills";

	private const string SAVE_CHARACTER_LEVEL = "stats_character_level";

	private const string SAVE_CHARACTER_EXPERIENCE = "stats_character_experience";

	private const string SAVE_GAME_TUTORIAL_COMPLETED = "stats_game_tutorial_completed";

	private const string SAVE_HUB_TUTORIAL_COMPLETED = "stats_hub_tutorial_completed";

	private const string SAVE_HUB_RESCUE_INTRO_SHOWN = "stats_hub_rescue_intro_shown";

	private const string SAVE_KRAKEN_FIRST_WIN_DIALOGUE_SHOWN = "stats_kraken_first_win_dialogue_shown";

	private const string SAVE_KRAKEN_LAST_WIN_DIALOGUE_SHOWN = "stats_kraken_last_win_dialogue_shown";

	private const string SAVE_KRAKEN_SWARM_WINS = "stats_kraken_swarm_wins";

	private const string SAVE_KRAKEN_SUPER_BEAT = "stats_kraken_super_beat";

	private const string SAVE_LAST_LOCAL_DATE_LOADED = "stats_last_local_date_loaded";

	private const string SAVE_MISSION_DATE = "stats_mission_date";

	public const int POINTS_KILLS = 10;

	public const int POINTS_DEATHS = 0;

	public const int POINTS_RAFTS_BUILT = 2;

	public const int POINTS_SUPER_RAFTS_BUILT = 2;

	public const float POINTS_DAMAGE_DEALT = 0.01f;

	public const int POINTS_MONEY_COLLECTED = 1;

	public const int POINTS_MONEY_SPENT = 1;

	public const int POINTS_TRINKETS_COLLECTED = 100;

	public const int POINTS_BOSS_KILLS = 1000;

	/// <summary>
	/// Caps the stored level both when it is read back and in the level-up loop of GainExperience.
	/// </summary>
	public const int MAX_CHARACTER_LEVEL = 30;

	/// <summary>
	/// Experience for the next level from level L is this times (1 + 0.025 L). It is also the
	/// experience a full loop of waves is worth before the loop bonus.
	/// </summary>
	public const float BASE_EXP_TO_LEVEL = 1000f;

	/// <summary>
	/// Waves completed are divided by this, so 18 waves earn one loop's worth of experience.
	/// </summary>
	public const float WAVES_PER_LOOP = 18f;

	private const float EXP_LEVEL_MAX_INCREASE = 0.025f;

	/// <summary>
	/// Each character's level counts a quarter toward the account level. For example, four
	/// characters at level 10 give 10.
	/// </summary>
	private const float CHARACTER_TO_ACCOUNT_LEVEL_VALUE = 0.25f;

	/// <summary>
	/// Each loop adds 5% to the experience earned in GainExperience. For example, 3 loops give a
	/// multiplier of 1.15.
	/// </summary>
	private const float EXP_MODIFIER_PER_LOOP = 0.05f;

	/// <summary>
	/// Upper limit on experience from one GainExperience call, applied before level-ups are worked
	/// out.
	/// </summary>
	private const float MAX_EXP_PER_RUN = 7500f;

	/// <summary>
	/// Swarm wins at which UnlockedSuperKraken turns true.
	/// </summary>
	private const int PATH_TO_KRAKEN_WINS_TO_SUPER = 4;

	/// <summary>
	/// Loading comes first so that the timer's read-add-write starts from the saved total.
	/// </summary>
	private void Start()
	{
		LoadSavedStats();
		StartCoroutine(TotalTimeUpdate());
	}

	/// <summary>
	/// The three files are loaded before OptionsManager and MainManager read values out of them.
	/// Coins and bottles are then written back under their keys, and the game file is stamped with
	/// the current compiled version on every load.
	/// </summary>
	public void LoadSavedStats()
	{
		SavingManager.Instance.Load(GetGameSaveFile());
		SavingManager.Instance.Load(GetOptionsSaveFile());
		SavingManager.Instance.Load(GetOptionsVideoSaveFile());
		OptionsManager.Instance.LoadSavedOptions();
		MainManager.Instance.ReadSaveLoadoutValues();
		SetCoins(GetCoins());
		SetBottles(GetBottles());
		SavingManager.Instance.SetData(GetGameSaveFile(), "save_file_version_created", Telrifen.GetCompiledVersion());
	}

	/// <summary>
	/// Loops for as long as the coroutine runs. Each pass adds 15 seconds after a 15-second wait,
	/// so up to 15 seconds played since the last tick are never counted. The new total reaches disk
	/// only on a later Save of the game file.
	/// </summary>
	private IEnumerator TotalTimeUpdate()
	{
		while (true)
		{
			yield return CoolFunctions.GetWaitReal(15f);
			SetTotalTime(GetTotalTime() + 15f);
		}
	}

	/// <summary>
	/// Beta is checked before demo, so beta mode uses beta_save even when demo/showcase is on. All
	/// stat keys are the same in every file.
	/// </summary>
	public string GetGameSaveFile()
	{
		if (ConfigManager.Instance.GetMode() == ConfigManager.ConfigMode.Beta)
		{
			return "beta_save";
		}
		if (MainManager.Instance.GetDemoOrShowcase())
		{
			return "demo_save";
		}
		return "save";
	}

	public string GetAchievementsSaveFile()
	{
		return "achievements";
	}

	public string GetOptionsSaveFile()
	{
		return "options";
	}

	public string GetOptionsVideoSaveFile()
	{
		return "options_video";
	}

	/// <summary>
	/// Builds a per-local-player key prefix. For example, index 2 gives "LocalPlayer2_".
	/// </summary>
	public static string GetSaveLocalIndex(int _localIndex)
	{
		return "LocalPlayer" + _localIndex + "_";
	}

	public int GetKills()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_kills");
	}

	public int GetDeaths()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_deaths");
	}

	public int GetRaftsBuilt()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_rafts_built");
	}

	public int GetSuperRaftsBuilt()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_super_rafts_built");
	}

	public float GetDamageDealt()
	{
		return SavingManager.Instance.GetDataAsFloat(GetGameSaveFile(), "stats_damage_dealt");
	}

	public int GetMoneySpent()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_money_spent");
	}

	public int GetTrinketsCollected()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_trinkets_collected");
	}

	public int GetRuns()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_runs");
	}

	public int GetLoops()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_loops");
	}

	public int GetMoneyCollected()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_money_collected");
	}

	public int GetEggsRescued()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_egg_animals_rescued");
	}

	public int GetSailorsRescued()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_sailors_rescued");
	}

	public int GetBossKills()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_boss_kills");
	}

	/// <summary>
	/// Per-character keys append the upper-cased character name from GetCharacterName. For example,
	/// a character named "Ana" is stored under "stats_runs_ANA".
	/// </summary>
	public int GetCharacterRuns(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_runs_" + GetCharacterName(_character));
	}

	public int GetCharacterLoops(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_loops_" + GetCharacterName(_character));
	}

	public int GetCharacterKills(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_kills_" + GetCharacterName(_character));
	}

	public int GetCharacterDeaths(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_deaths_" + GetCharacterName(_character));
	}

	public float GetCharacterDamageDealt(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsFloat(GetGameSaveFile(), "stats_damage_dealt_" + GetCharacterName(_character));
	}

	public int GetCharacterRaftsBuilt(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_rafts_built_" + GetCharacterName(_character));
	}

	public int GetCharacterSuperRaftsBuilt(CharacterType _character)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_super_rafts_built_" + GetCharacterName(_character));
	}

	/// <summary>
	/// Weapon keys share the stats_runs_ prefix with character keys. The caller passes the name
	/// already upper-cased, as SavePlayerRunStats does.
	/// </summary>
	public int GetWeaponRuns(string _weapon)
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_runs_" + _weapon);
	}

	/// <summary>
	/// The key suffix comes from the content data, so renaming a character there changes its keys
	/// and leaves its older saved stats under the old name.
	/// </summary>
	public string GetCharacterName(CharacterType _character)
	{
		return ContentManager.Instance.GetCharacter((int)_character).CharacterName.ToUpper();
	}

	public string GetWeaponName(WeaponType _weapon)
	{
		return ContentManager.Instance.GetWeapon((int)_weapon).GetName().ToUpper();
	}

	/// <summary>
	/// Any currency other than Bottles reads the coin total.
	/// </summary>
	public int GetMoneyOfType(CurrencyType _moneyType)
	{
		if (_moneyType == CurrencyType.Bottles)
		{
			return GetBottles();
		}
		return GetCoins();
	}

	public int GetCoins()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_coins");
	}

	public int GetBottles()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_bottles");
	}

	public int GetCharacterExperience(CharacterType _character)
	{
		string characterName = ContentManager.Instance.GetCharacter((int)_character).CharacterName.ToUpper();
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_character_experience_" + characterName);
	}

	/// <summary>
	/// The saved level is clamped to MAX_CHARACTER_LEVEL when read, even if a larger value was
	/// stored.
	/// </summary>
	public int GetCharacterLevel(CharacterType _character)
	{
		string characterName = ContentManager.Instance.GetCharacter((int)_character).CharacterName.ToUpper();
		return Mathf.Min(MAX_CHARACTER_LEVEL, SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_character_level_" + characterName));
	}

	/// <summary>
	/// Index-based overload used by GetAccountLevel to walk every character in content order.
	/// </summary>
	public int GetCharacterLevel(int _characterIndex)
	{
		string characterName = ContentManager.Instance.GetCharacter(_characterIndex).CharacterName.ToUpper();
		return Mathf.Min(MAX_CHARACTER_LEVEL, SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_character_level_" + characterName));
	}

	/// <summary>
	/// Sums each clamped character level times 0.25, so the result can be fractional. For example,
	/// levels 3 and 6 give 2.25.
	/// </summary>
	public float GetAccountLevel()
	{
		float accountLevel = 0f;
		for (int i = 0; i < ContentManager.Instance.GetAllCharactersCount(); i++)
		{
			accountLevel += (float)GetCharacterLevel(i) * CHARACTER_TO_ACCOUNT_LEVEL_VALUE;
		}
		return accountLevel;
	}

	/// <summary>
	/// Grows linearly with level. Level 0 needs 1000, level 10 needs 1250 and level 30 needs 1750.
	/// </summary>
	public static float GetLevelToExp(int _currentLevel)
	{
		return BASE_EXP_TO_LEVEL * (1f + ((float)_currentLevel * EXP_LEVEL_MAX_INCREASE));
	}

	public bool GetGameTutorialCompleted()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_game_tutorial_completed");
	}

	public bool GetHubTutorialCompleted()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_hub_tutorial_completed");
	}

	public bool GetHubRescueIntroShown()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_hub_rescue_intro_shown");
	}

	public bool GetKrakenFirstWinDialogueShown()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_kraken_first_win_dialogue_shown");
	}

	public bool GetKrakenLastWinDialogueShown()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_kraken_last_win_dialogue_shown");
	}

	public int GetPathToKrakenWinsNeeded()
	{
		return PATH_TO_KRAKEN_WINS_TO_SUPER;
	}

	public bool UnlockedSuperKraken()
	{
		return GetKrakenSwarmWins() >= PATH_TO_KRAKEN_WINS_TO_SUPER;
	}

	public int GetKrakenSwarmWins()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_kraken_swarm_wins");
	}

	public bool GetBeatSuperKraken()
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), "stats_kraken_super_beat");
	}

	public float GetTotalTime()
	{
		return SavingManager.Instance.GetDataAsFloat(GetGameSaveFile(), "stats_total_time");
	}

	/// <summary>
	/// The caller supplies the full key; it is read from the game save file like the fixed flags.
	/// </summary>
	public bool GetHubRescueDialogueShown(string _saveTerm)
	{
		return SavingManager.Instance.GetDataAsBool(GetGameSaveFile(), _saveTerm);
	}

	public int GetLastLocalDateLoaded()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_last_local_date_loaded");
	}

	public int GetMissionDate()
	{
		return SavingManager.Instance.GetDataAsInt(GetGameSaveFile(), "stats_mission_date");
	}

	/// <summary>
	/// Counted from the content's trinket list and each trinket's unlocked state, not from a stored
	/// counter.
	/// </summary>
	public int GetTrinketsUnlocked()
	{
		int result = 0;
		foreach (TrinketContentObject allTrinket in ContentManager.Instance.GetAllTrinketList())
		{
			if (allTrinket.GetUnlocked())
			{
				result++;
			}
		}
		return result;
	}

	public void SetKills(int _kills)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kills", _kills);
	}

	public void SetDeaths(int _deaths)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_deaths", _deaths);
	}

	public void SetDamageDealt(float _damage)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_damage_dealt", _damage);
	}

	public void SetRaftsBuilt(int _rafts)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_rafts_built", _rafts);
	}

	public void SetSuperRaftsBuilt(int _superRafts)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_super_rafts_built", _superRafts);
	}

	public void SetMoneySpent(int _moneySpent)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_money_spent", _moneySpent);
	}

	public void SetTrinketsCollected(int _trinkets)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_trinkets_collected", _trinkets);
	}

	public void SetRuns(int _runs)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_runs", _runs);
	}

	public void SetLoops(int _loops)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_loops", _loops);
	}

	public void SetMoneyCollected(int _moneyCollected)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_money_collected", _moneyCollected);
	}

	public void SetEggsRescued(int _eggs)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_egg_animals_rescued", _eggs);
	}

	public void SetSailorsRescued(int _sailors)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_sailors_rescued", _sailors);
	}

	public void SetBossKills(int _bossKills)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_boss_kills", _bossKills);
	}

	public void SetCharacterRuns(CharacterType _character, int _runs)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_runs_" + GetCharacterName(_character), _runs);
	}

	/// <summary>
	/// Despite the name, this adds _loops to the stored value, so callers pass one run's amount.
	/// The run amount is reported to MissionManager before the total is written. Kills, rafts and
	/// super rafts below work the same way.
	/// </summary>
	public void SetCharacterLoops(CharacterType _character, int _loops)
	{
		MissionProgressValues progressValues = new MissionProgressValues(_loops, MissionTaskType.Loop, _character);
		MissionManager.Instance.CallMissionUpdate(progressValues);
		int prevValues = GetCharacterLoops(_character);
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_loops_" + GetCharacterName(_character), _loops + prevValues);
	}

	public void SetCharacterKills(CharacterType _character, int _kills)
	{
		MissionProgressValues progressValues = new MissionProgressValues(_kills, MissionTaskType.Kill, _character);
		MissionManager.Instance.CallMissionUpdate(progressValues);
		int prevValues = GetCharacterKills(_character);
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kills_" + GetCharacterName(_character), _kills + prevValues);
	}

	/// <summary>
	/// Unlike loops, kills and rafts, this replaces the stored value, so callers pass the new
	/// total. SaveCharacterRunStats sums it first, and damage dealt is handled the same way.
	/// </summary>
	public void SetCharacterDeaths(CharacterType _character, int _deaths)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_deaths_" + GetCharacterName(_character), _deaths);
	}

	public void SetCharacterDamageDealt(CharacterType _character, float _damageDealt)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_damage_dealt_" + GetCharacterName(_character), _damageDealt);
	}

	public void SetCharacterRaftsBuilt(CharacterType _character, int _rafts)
	{
		MissionProgressValues progressValues = new MissionProgressValues(_rafts, MissionTaskType.Build, _character);
		MissionManager.Instance.CallMissionUpdate(progressValues);
		int prevValues = GetCharacterRaftsBuilt(_character);
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_rafts_built_" + GetCharacterName(_character), _rafts + prevValues);
	}

	public void SetCharacterSuperRaftsBuilt(CharacterType _character, int _superRafts)
	{
		MissionProgressValues progressValues = new MissionProgressValues(_superRafts, MissionTaskType.SuperBuild, _character);
		MissionManager.Instance.CallMissionUpdate(progressValues);
		int prevValues = GetCharacterSuperRaftsBuilt(_character);
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_super_rafts_built_" + GetCharacterName(_character), _superRafts + prevValues);
	}

	public void SetWeaponRuns(string _weapon, int _runs)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_runs_" + _weapon, _runs);
	}

	/// <summary>
	/// Unlike GainCoins and GainBottles alone, this writes the game file to disk after adding.
	/// </summary>
	public void GainCurrency(CurrencyType _currencyType, int _amount)
	{
		if (_currencyType == CurrencyType.Bottles)
		{
			GainBottles(_amount);
		}
		else
		{
			GainCoins(_amount);
		}
		SavingManager.Instance.Save(GetGameSaveFile());
	}

	public void SetCoins(int _coins)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_coins", _coins);
	}

	public void GainCoins(int _coins)
	{
		SetCoins(GetCoins() + _coins);
	}

	public void SpendCoins(int _coins)
	{
		SetCoins(GetCoins() - _coins);
	}

	public void SetBottles(int _bottles)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_bottles", _bottles);
	}

	public void GainBottles(int _bottles)
	{
		SetBottles(GetBottles() + _bottles);
	}

	public void SetCharacterExperience(CharacterType _character, int _exp)
	{
		string characterName = ContentManager.Instance.GetCharacter((int)_character).CharacterName.ToUpper();
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_character_experience_" + characterName, _exp);
	}

	public void SetCharacterLevel(CharacterType _character, int _level)
	{
		string characterName = ContentManager.Instance.GetCharacter((int)_character).CharacterName.ToUpper();
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_character_level_" + characterName, _level);
	}

	public void SetGameTutorialCompleted(bool _on)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_game_tutorial_completed", _on);
	}

	/// <summary>
	/// Also marks the rescue intro as shown, passing false so that only the single Save at the end
	/// runs.
	/// </summary>
	public void SetHubTutorialCompleted(bool _on)
	{
		SetHubRescueIntroCompleted(true, false);
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_hub_tutorial_completed", _on);
		SavingManager.Instance.Save(GetGameSaveFile());
	}

	/// <summary>
	/// Pass false for _save when a Save follows right after, as SetHubTutorialCompleted does.
	/// </summary>
	public void SetHubRescueIntroCompleted(bool _on, bool _save = true)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_hub_rescue_intro_shown", _on);
		if (_save)
		{
			SavingManager.Instance.Save(GetGameSaveFile());
		}
	}

	public void SetKrakenFirstWinDialogueShown(bool _on)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kraken_first_win_dialogue_shown", _on);
		SavingManager.Instance.Save(GetGameSaveFile());
	}

	public void SetKrakenLastWinDialogueShown(bool _on)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kraken_last_win_dialogue_shown", _on);
		SavingManager.Instance.Save(GetGameSaveFile());
	}

	public void SetKrakenSwarmWins(int _wins)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kraken_swarm_wins", _wins);
	}

	public void SetBeatSuperKraken(bool _beat)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_kraken_super_beat", _beat);
	}

	public void GainKrakenSwarmWins(int _win)
	{
		SetKrakenSwarmWins(GetKrakenSwarmWins() + _win);
	}

	public void SetTotalTime(float _time)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_total_time", _time);
	}

	public void SetLastLocalDateLoaded(int _date)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_last_local_date_loaded", _date);
	}

	public void SetMissionDate(int _date)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), "stats_mission_date", _date);
	}

	public void SetHubRescueDialogueShown(string _saveTerm, bool _on)
	{
		SavingManager.Instance.SetData(GetGameSaveFile(), _saveTerm, _on);
		SavingManager.Instance.Save(GetGameSaveFile());
	}

	/// <summary>
	/// Recording happens only when a GameStatsManager instance exists; otherwise the call does
	/// nothing.
	/// </summary>
	public void TrySaveGameStats(bool _finishedRun)
	{
		if (GameStatsManager.Instance != null)
		{
			GameStatsManager.Instance.RecordRunStats(_finishedRun);
		}
	}

	/// <summary>
	/// Updates per-character stats first, then adds one run to the weapon used, then folds the
	/// entry into the lifetime totals. Bottles are granted equal to trinkets collected. Nothing
	/// here calls Save, so these values reach disk with the next Save of the game file, such as the
	/// one in SaveSquadRunStats.
	/// </summary>
	public void SavePlayerRunStats(PlayerRunStatEntry _entry)
	{
		SaveCharacterRunStats(_entry);
		string weaponName = _entry.Weapon.ToUpper();
		SetWeaponRuns(weaponName, GetWeaponRuns(weaponName) + 1);
		SetKills(GetKills() + _entry.Kills);
		SetDeaths(GetDeaths() + _entry.Deaths);
		SetDamageDealt(GetDamageDealt() + _entry.DamageDealt);
		SetRaftsBuilt(GetRaftsBuilt() + _entry.RaftsBuilt);
		SetSuperRaftsBuilt(GetSuperRaftsBuilt() + _entry.SuperRaftsBuilt);
		SetMoneySpent(GetMoneySpent() + _entry.MoneySpent);
		SetTrinketsCollected(GetTrinketsCollected() + _entry.TrinketsCollected);
		GainBottles(_entry.TrinketsCollected);
	}

	/// <summary>
	/// Loops, kills, rafts and super rafts are passed as this run's amounts because their setters
	/// add to the stored value. Runs, deaths and damage are summed here because their setters
	/// replace the stored value.
	/// </summary>
	public void SaveCharacterRunStats(PlayerRunStatEntry _entry)
	{
		CharacterType character = _entry.Character;
		SetCharacterRuns(character, GetCharacterRuns(character) + 1);
		SetCharacterLoops(character, _entry.Loops);
		SetCharacterKills(character, _entry.Kills);
		SetCharacterDeaths(character, GetCharacterDeaths(character) + _entry.Deaths);
		SetCharacterDamageDealt(character, GetCharacterDamageDealt(character) + _entry.DamageDealt);
		SetCharacterRaftsBuilt(character, _entry.RaftsBuilt);
		SetCharacterSuperRaftsBuilt(character, _entry.SuperRaftsBuilt);
	}

	/// <summary>
	/// Adds one run and the squad's totals for each entry, writes the game file, and then checks
	/// run achievements against the updated run count.
	/// </summary>
	public void SaveSquadRunStats(SquadRunStatEntry _entry)
	{
		SetRuns(GetRuns() + 1);
		SetLoops(GetLoops() + _entry.Loops);
		SetMoneyCollected(GetMoneyCollected() + _entry.MoneyCollected);
		SetEggsRescued(GetEggsRescued() + _entry.EggsRescued);
		SetSailorsRescued(GetSailorsRescued() + _entry.SailorsRescued);
		SetBossKills(GetBossKills() + _entry.BossKills);
		SavingManager.Instance.Save(GetGameSaveFile());
		CheckForAchievements_SquadRun(_entry);
	}

	/// <summary>
	/// Each stat is weighted and summed. For example, 20 kills, 1500 damage and 2 trinkets give 200
	/// + 15 + 200 = 415. Deaths add nothing because their weight is 0, and damage points are
	/// truncated to an integer.
	/// </summary>
	public int CalculatePlayerScore(PlayerRunStatEntry _playerStats)
	{
		return 0 + GetPointsKills(_playerStats.Kills) + GetPointsDeaths(_playerStats.Deaths) + GetPointsRaftsBuilt(_playerStats.RaftsBuilt) + GetPointsSuperRaftsBuilt(_playerStats.SuperRaftsBuilt) + GetPointsDamageDealt(_playerStats.DamageDealt) + GetPointsMoneySpent(_playerStats.MoneySpent) + GetPointsTrinketsCollected(_playerStats.TrinketsCollected);
	}

	/// <summary>
	/// Squad-wide part of the score. For example, 300 money collected and 1 boss kill give 300 +
	/// 1000 = 1300.
	/// </summary>
	public int CalculateRunScore(SquadRunStatEntry _runStats)
	{
		return 0 + GetPointsMoneyCollected(_runStats.MoneyCollected) + GetPointsBossKills(_runStats.BossKills);
	}

	/// <summary>
	/// Adds the player's score and the squad's score for one run.
	/// </summary>
	public int CalculateTotalScore(PlayerRunStatEntry _playerStats, SquadRunStatEntry _runStats)
	{
		return 0 + CalculatePlayerScore(_playerStats) + CalculateRunScore(_runStats);
	}

	public int GetPointsKills(int _kills)
	{
		return _kills * POINTS_KILLS;
	}

	public int GetPointsDeaths(int _deaths)
	{
		return POINTS_DEATHS * _deaths;
	}

	public int GetPointsRaftsBuilt(int _rafts)
	{
		return _rafts * POINTS_RAFTS_BUILT;
	}

	public int GetPointsSuperRaftsBuilt(int _rafts)
	{
		return _rafts * POINTS_SUPER_RAFTS_BUILT;
	}

	/// <summary>
	/// The cast truncates, so damage below 100 scores 0 and 1599 scores 15.
	/// </summary>
	public int GetPointsDamageDealt(float _damageDealt)
	{
		return (int)(_damageDealt * POINTS_DAMAGE_DEALT);
	}

	public int GetPointsMoneyCollected(int _money)
	{
		return POINTS_MONEY_COLLECTED * _money;
	}

	public int GetPointsMoneySpent(int _money)
	{
		return POINTS_MONEY_SPENT * _money;
	}

	public int GetPointsBossKills(int _bossKills)
	{
		return _bossKills * POINTS_BOSS_KILLS;
	}

	public int GetPointsTrinketsCollected(int _trinketsCollected)
	{
		return _trinketsCollected * POINTS_TRINKETS_COLLECTED;
	}

	/// <summary>
	/// The thresholds are checked independently. A save that is already past 50 runs but has none
	/// of the three achievements unlocks all three in one call.
	/// </summary>
	private void CheckForAchievements_SquadRun(SquadRunStatEntry _entry)
	{
		if (AchievementManager.Instance != null)
		{
			if (GetRuns() >= 1 && !AchievementManager.Instance.HasAchievement("run_first"))
			{
				AchievementManager.Instance.UnlockAchievement("run_first");
			}
			if (GetRuns() >= 10 && !AchievementManager.Instance.HasAchievement("run_novice"))
			{
				AchievementManager.Instance.UnlockAchievement("run_novice");
			}
			if (GetRuns() >= 50 && !AchievementManager.Instance.HasAchievement("run_master"))
			{
				AchievementManager.Instance.UnlockAchievement("run_master");
			}
		}
	}

	/// <summary>
	/// Experience earned is waves divided by 18, times 1000, times the loop multiplier, capped at
	/// 7500. The leftover experience is then spent level by level. For example, at level 0 with 0
	/// experience, 18 waves and 2 loops earn 1100. The first 1000 buys level 1 and leaves 100
	/// toward the 1025 needed next. The remaining experience is stored truncated to an integer.
	/// </summary>
	public void GainExperience(CharacterType _character, int _wavesCompleted, int _loops)
	{
		int level = GetCharacterLevel(_character);
		float exp = GetCharacterExperience(_character);
		float loopMultiplier = EXP_MODIFIER_PER_LOOP * (float)_loops + 1f;
		float expGained = (float)_wavesCompleted / WAVES_PER_LOOP * BASE_EXP_TO_LEVEL * loopMultiplier;
		expGained = Mathf.Min(expGained, MAX_EXP_PER_RUN);
		float expToNext = GetLevelToExp(level);
		float totalExp = exp + expGained;
		Debug.Log("Waves Completed: " + _wavesCompleted + ". New EXP Gained: " + expGained);
		// Stops at MAX_CHARACTER_LEVEL, so experience earned at the cap keeps piling up in the
		// stored value instead of being spent.
		while (totalExp >= expToNext && level < MAX_CHARACTER_LEVEL)
		{
			totalExp -= expToNext;
			level++;
			expToNext = GetLevelToExp(level);
		}
		exp = totalExp;
		SetCharacterExperience(_character, (int)exp);
		SetCharacterLevel(_character, level);
	}
}
