/*
 * Keeps the match statistics for a networked run: shared squad totals and per-player lists that
 * clients receive from the server, which also drive achievements, missions, saved stats, analytics
 * and challenge leaderboard uploads. The server fills each per-player list once the game has
 * started, and every per-player read or write goes through CheckIfNotReady, so a missing entry
 * reads as zero and a write to it is dropped. During play, gameplay code adds to the counters;
 * [Server] methods change state only on the server. At the end of a run, RecordStats (or OnDestroy
 * as a fallback) calls RecordRunStats. That call saves the stats, grants experience and coins, and
 * uploads scores, and the recordedStats flag stops it from running twice.
 */
using UnityEngine;
using Mirror;
using Torrolin.Works;
using FMODUnity;
using System.Collections;

public class GameStatsManager : NetworkBehaviour
{
	/// <summary>
	/// Set in Awake to the first instance that wakes up; any later duplicate destroys its own
	/// GameObject.
	/// </summary>
	public static GameStatsManager Instance;
	/// <summary>
	/// Number of Update frames between refreshes of the cached local stat index, since
	/// GameStatRefresh takes one from refreshRate each frame.
	/// </summary>
	public const int REFRESH_TIME = 2400;
	public const float CHEAT_SCORE = 9.99999e+08f;

	/// <summary>
	/// setup turns true once TryToSetup finishes; until then CheckIfNotReady makes per-player
	/// getters return 0 and per-player setters do nothing.
	/// </summary>
	[Header("Misc Values")]
	[SerializeField]
	bool setup = false;
	/// <summary>
	/// Squad-wide totals that are shared by all players rather than kept per stat index.
	/// </summary>
	[SyncVar, SerializeField]
	int raftsLost = 0;
	[SyncVar, SerializeField]
	float eggAnimalDamageDealt = 0f;
	[SyncVar, SerializeField]
	float miscDamageDealt = 0f;
	[SyncVar, SerializeField]
	int bossKills = 0;

	[Header("Money")]
	[SyncVar, SerializeField]
	private int moneyTotal = 0;
	[SyncVar, SerializeField]
	private int coinsTotal = 0;
	/// <summary>
	/// eggsRescued and sailorsRescued are not SyncVars, so each peer only counts the calls it makes
	/// itself.
	/// </summary>
	[SerializeField]
	private int eggsRescued = 0;
	[SerializeField]
	private int sailorsRescued = 0;

	/// <summary>
	/// When true, RecordRunStats passes 500000 waves to GainExperience instead of the real count.
	/// </summary>
	private bool debugMaxExperience = false;

	/// <summary>
	/// Each list is indexed by a player's stat index and holds MainManager.MAX_PLAYER_COUNT entries
	/// once the server fills it in TryToSetup; clients get the contents by sync.
	/// </summary>
	[Header("Player Lists")]
	public readonly SyncList<float> playerDamageDealt = new SyncList<float>();
	public readonly SyncList<int> playerRaftsBuilt = new SyncList<int>();
	public readonly SyncList<int> playerSuperRaftsBuilt = new SyncList<int>();
	public readonly SyncList<int> playerDeaths = new SyncList<int>();
	public readonly SyncList<int> playerKills = new SyncList<int>();
	public readonly SyncList<int> playerMoneySpent = new SyncList<int>();
	public readonly SyncList<int> playerCoinsSpent = new SyncList<int>();

	/// <summary>
	/// recordedStats makes RecordRunStats run its body only once per instance, and didDaily
	/// (fetched in Start) stops challenge uploads when a daily is active.
	/// </summary>
	bool recordedStats;
	bool didDaily;


	/// <summary>
	/// Per-instance latches: once a threshold is met the flag is set, so CheckForAchievements stops
	/// asking AchievementManager about that achievement again.
	/// </summary>
	private bool achKillNovice;
	private bool achKillMaster;
	private bool achKillLegend;
	private bool achKillUnstoppable;

	private bool achRaftNovice;
	private bool achRaftMaster;
	private bool achRaftLegend;
	private bool achRaftMaestro;

	private bool achTrinketCollector;
	private bool achMoneySpender;

	private bool achSOS;
	private bool achEggs;
	private bool achSailor;

	/// <summary>
	/// Frame countdown used by GameStatRefresh; it starts at 0, so the index is cached on the first
	/// frame that has a local player.
	/// </summary>
	private float refreshRate;
	private int localStatIndex;

	void Awake()
	{
		// A second GameStatsManager is destroyed before it can replace Instance, so the first one
		// keeps all the stats.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}
    void Start()
    {
		// The setup coroutine waits for the game to start on the server, so it must be started
		// here rather than run inline.
		StartCoroutine(TryToSetup());
		// didDaily is read once for the starting player count and later checked by
		// UploadPlayerChallengeScores.
		didDaily = Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().GetDidDaily(GameManager.Instance.GetStartingGamePlayerCount());

    }

	void Update()
	{
		GameStatRefresh();
	}

	void GameStatRefresh()
	{
		// Refreshes only when the countdown has run out and a local player exists; otherwise it
		// keeps counting down, and it stays at zero until a player appears.
		if (refreshRate <= 0 && GameManager.Instance.GetLocalGamePlayer() != null)
		{
			localStatIndex = GameManager.Instance.GetLocalGamePlayer().GetStatIndex();
			refreshRate = REFRESH_TIME;
		}
		else if (refreshRate > 0)
		{
			refreshRate -= 1f;
		}
	}

	public float GetDamageDealt(int _index)
	{
		if (CheckIfNotReady(_index, playerDamageDealt.Count))
		{
			return 0;
		}
		return playerDamageDealt[_index];
	}

	public int GetRaftsBuilt(int _index = 0)
	{
		if (CheckIfNotReady(_index, playerRaftsBuilt.Count))
		{
			return 0;
		}
		return playerRaftsBuilt[_index];
	}
	public int GetSuperRaftsBuilt(int _index = 0)
	{
		if (CheckIfNotReady(_index, playerSuperRaftsBuilt.Count))
		{
			return 0;
		}
		return playerSuperRaftsBuilt[_index];
	}

	public int GetKills(int _index = 0)
	{
		if (CheckIfNotReady(_index, playerKills.Count))
		{
			return 0;
		}
		return playerKills[_index];
	}
	public int GetDeaths(int _index)
	{
		if (CheckIfNotReady(_index, playerDeaths.Count))
		{
			return 0;
		}
		return playerDeaths[_index];
	}

	public int GetMoneySpent(int _index)
	{
		if (CheckIfNotReady(_index, playerMoneySpent.Count))
		{
			return 0;
		}
		return playerMoneySpent[_index];
	}
	/// <summary>
	/// Money is one shared pool minus what this player spent; for example, a total of 500 with 120
	/// spent by index 1 gives 380 for that index.
	/// </summary>
	public int GetCurrentMoney(int _index)
	{
		return GetMoneyTotal() - GetMoneySpent(_index);
	}

	public int GetCoinsSpent(int _index)
	{
		if (CheckIfNotReady(_index, playerCoinsSpent.Count))
		{
			return 0;
		}
		return playerCoinsSpent[_index];
	}
	/// <summary>
	/// Same as GetCurrentMoney but for coins; when the index is not ready, the spent value reads 0
	/// and the full total is returned.
	/// </summary>
	public int GetCurrentCoins(int _index)
	{
		return GetCoinsTotal() - GetCoinsSpent(_index);
	}

	public int GetRaftsLost()
	{
		return raftsLost;
	}

	public float GetEggAnimalDamageDealt()
	{
		return eggAnimalDamageDealt;
	}

	public float GetMiscDamageDealt()
	{
		return miscDamageDealt;
	}

	public int GetMoneyTotal()
	{
		return moneyTotal;
	}

	public int GetCoinsTotal()
	{
		return coinsTotal;
	}
	public int GetBossKills()
	{
		return bossKills;
	}
	/// <summary>
	/// Scans every player slot and keeps the highest current money among players this peer owns;
	/// returns 0 when none are owned or none has a positive amount.
	/// </summary>
	public int GetLocalCurrentMoneyHighest()
	{
		int currentMoneyHighest = 0;
		for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
		{
			GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
			if (gamePlayer != null)
			{
				if (gamePlayer.GetIsOwned() && gamePlayer.GetCurrentMoney() > currentMoneyHighest)
				{
					currentMoneyHighest = gamePlayer.GetCurrentMoney();
				}
			}
		}
		return currentMoneyHighest;
	}
	public int GetLocalCurrentCoinHighest()
	{
		int currentMoneyHighest = 0;
		for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
		{
			GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
			if (gamePlayer != null)
			{
				if (gamePlayer.GetIsOwned() && gamePlayer.GetCurrentCoins() > currentMoneyHighest)
				{
					currentMoneyHighest = gamePlayer.GetCurrentCoins();
				}
			}
		}
		return currentMoneyHighest;
	}

	public bool GetDebugMaxExperience()
	{
		return debugMaxExperience;
	}

	/// <summary>
	/// Overwrites the stored value rather than adding to it, and it is not marked [Server] like the
	/// Add methods.
	/// </summary>
	public void SetRaftsBuilt(int _index, int _value)
	{
		if (CheckIfNotReady(_index, playerRaftsBuilt.Count))
		{
			return;
		}
		playerRaftsBuilt[_index] = _value;
	}
	public void SetSuperRaftsBuilt(int _index, int _value = 0)
	{
		if (CheckIfNotReady(_index, playerSuperRaftsBuilt.Count))
		{
			return;
		}
		playerSuperRaftsBuilt[_index] = _value;
	}
	public void SetKills(int _index, int _value = 0)
	{
		if (CheckIfNotReady(_index, playerKills.Count))
		{
			return;
		}
		playerKills[_index] = _value;
	}
	public void SetDebugMaxExperience(bool _on)
	{
		debugMaxExperience = _on;
	}

	/// <summary>
	/// These Add methods carry Mirror's [Server] attribute, so only the server changes the synced
	/// lists; calls for an index that is not ready are ignored.
	/// </summary>
	[Server]
	public void AddDamageDealt(int _index, float _damage)
	{
		if (CheckIfNotReady(_index, playerDamageDealt.Count))
		{
			return;
		}
		playerDamageDealt[_index] += _damage;
	}
	[Server]
	public void AddRaftsBuilt(int _index)
	{
		if (CheckIfNotReady(_index, playerRaftsBuilt.Count))
		{
			return;
		}
		playerRaftsBuilt[_index] += 1;
	}
	[Server]
	public void AddSuperRaftsBuilt(int _index)
	{
		if (CheckIfNotReady(_index, playerSuperRaftsBuilt.Count))
		{
			return;
		}
		playerSuperRaftsBuilt[_index] += 1;
	}

	[Server]
	public void AddKills(int _index)
	{
		if (CheckIfNotReady(_index, playerKills.Count))
		{
			return;
		}
		playerKills[_index] += 1;
	}
	[Server]
	public void AddDeaths(int _index)
	{
		if (CheckIfNotReady(_index, playerDeaths.Count))
		{
			return;
		}
		playerDeaths[_index] += 1;
	}

	[Server]
	public void AddMoneySpent(int _index, int _moneySpent)
	{
		if (CheckIfNotReady(_index, playerMoneySpent.Count))
		{
			return;
		}
		playerMoneySpent[_index] += _moneySpent;
	}
	[Server]
	public void AddCoinsSpent(int _index, int _moneySpent)
	{
		if (CheckIfNotReady(_index, playerCoinsSpent.Count))
		{
			return;
		}
		playerCoinsSpent[_index] += _moneySpent;
	}

	[Server]
	public void IncrementRaftsLost()
	{
		raftsLost += 1;
	}

	[Server]
	public void AddEggAnimalDamageDealt(float _damage)
	{
		eggAnimalDamageDealt += _damage;
	}

	[Server]
	public void AddMiscDamageDealt(float _damage)
	{
		miscDamageDealt += _damage;
	}

	/// <summary>
	/// Guarded by isServer instead of an attribute: a client call does nothing, and clients receive
	/// the total through the SyncVar.
	/// </summary>
	public void AddMoney(int _amount)
	{
		if (isServer)
		{
			moneyTotal += _amount;
		}
	}

	public void AddCoin(int _amount)
	{
		if(isServer)
        {
			coinsTotal += _amount;
		}
	}
	/// <summary>
	/// These three add with no server check; eggsRescued and sailorsRescued change only on the
	/// calling peer.
	/// </summary>
	public void AddEggsRescued(int _num)
	{
		eggsRescued += _num;
	}
	public void AddSailorsRescued(int _num)
	{
		sailorsRescued += _num;
	}
	public void AddBossKills(int _num)
	{
		bossKills += _num;
	}

	public void RecordStats(bool _finishedRun)
	{
		// The analytics name is the run mod's enum name. A tutorial run uses "Tutorial" or, if the
		// tutorial was already completed, "Tutorial_Done". A default run that left before looping
		// uses "BeatKraken_" plus the saved kraken swarm win count, giving for example
		// BeatKraken_3.
		RunModType runModType = Singleton<OptionsManager>.Instance.GetRunModType();
		string runModName = runModType.ToString();
		if (Singleton<OptionsManager>.Instance.GetTutorialRun())
		{
			if (Singleton<StatsManager>.Instance.GetGameTutorialCompleted())
			{
				runModName = "Tutorial_Done";
			}
			else
			{
				runModName = "Tutorial";
			}
		}
		else if (runModType == RunModType.Default && GameManager.Instance.GetLeaveBeforeLoop())
		{
			runModName = "BeatKraken_" + Singleton<StatsManager>.Instance.GetKrakenSwarmWins().ToString();
		}

		// Returns 0 if stats were already recorded, for example by OnDestroy, so PlayerRunEnd
		// would then get a zero score.
		int totalScore = RecordRunStats(_finishedRun);
		Singleton<AnalyticsManager>.Instance.PlayerRunEnd(GameManager.Instance.GetLocalGamePlayer(), totalScore);
		Singleton<AnalyticsManager>.Instance.EnemyDamageTracker(GameManager.Instance.GetLocalGamePlayer());
		// Only the host reports the squad-level run end, so it is sent once per squad rather than
		// once per player.
		if (Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetIsHost(0))
		{
			Singleton<AnalyticsManager>.Instance.SquadRunEnd(runModName);
		}
	}

	[ClientRpc]
	public void RpcCheckForAchievement_ReallyClearSkies()
    {
		// Runs on each client for its own local player: no rafts lost by the squad and full health
		// at this point unlock the achievement.
		GamePlayer gamePlayer = GameManager.Instance.GetLocalGamePlayer();
		if (gamePlayer != null)
		{
			if (GetRaftsLost() <= 0 && gamePlayer.GetHealth() >= gamePlayer.GetHealthMax())
			{
				if (!Singleton<AchievementManager>.Instance.HasAchievement("really_clear_skies"))
				{
					Singleton<AchievementManager>.Instance.UnlockAchievement("really_clear_skies");
				}
			}
		}
	}

	public void CheckForAchievements(int _index)
	{
		if (CheckIfNotReady(_index, playerRaftsBuilt.Count))
		{
			return;
		}
		// Cumulative thresholds add this run's count to the saved lifetime count; for example, 40
		// rafts this run plus 70 saved gives 110, which passes the 100 for builder_novice.
		// raft_maestro uses only this run's count.
		int raftsBuilt = GetRaftsBuilt(_index);
		int cumulativeRafts = (raftsBuilt + Singleton<StatsManager>.Instance.GetRaftsBuilt());
		if (!achRaftNovice && (cumulativeRafts >= 100))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("builder_novice"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("builder_novice");
			}
			achRaftNovice = true;
		}
		if (!achRaftMaster && (cumulativeRafts >= 1000))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("builder_master"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("builder_master");
			}
			achRaftMaster = true;
		}
		if (!achRaftLegend && (cumulativeRafts >= 3000))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("builder_legend"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("builder_legend");
			}
			achRaftLegend = true;
		}
		if (!achRaftMaestro && (raftsBuilt >= 200))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("raft_maestro"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("raft_maestro");
			}
			achRaftMaestro = true;
		}

		// Kill achievements follow the same pattern: three cumulative tiers at 100, 1000 and 3000,
		// and unstoppable_force at 300 kills in this run alone.
		int kills = GetKills(_index);
		int cumulativeKills = (kills + Singleton<StatsManager>.Instance.GetKills());
		if (!achKillNovice && (cumulativeKills >= 100))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("slayer_novice"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("slayer_novice");
			}
			achKillNovice = true;
		}
		if (!achKillMaster && (cumulativeKills >= 1000))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("slayer_master"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("slayer_master");
			}
			achKillMaster = true;
		}
		if (!achKillLegend && (cumulativeKills >= 3000))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("slayer_legend"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("slayer_legend");
			}
			achKillLegend = true;
		}
		if (!achKillUnstoppable && (kills >= 300))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("unstoppable_force"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("unstoppable_force");
			}
			achKillUnstoppable = true;
		}

		// sos uses the squad-wide raftsLost rather than a per-player value.
		if (!achSOS && (GetRaftsLost() >= 100))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("sos"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("sos");
			}
			achSOS = true;
		}
		if (!achTrinketCollector && (TrinketManager.Instance.GetTrinketTotalCount(_index) >= 20))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("trinket_collector"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("trinket_collector");
			}
			achTrinketCollector = true;
		}

		if (!achMoneySpender && (GetMoneySpent(_index) >= 1000))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("big_spender"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("big_spender");
			}
			achMoneySpender = true;
		}

		// Adds this peer's egg count for the run to the saved lifetime egg count, so 2 now plus 3
		// saved reaches the 5 needed.
		int cumulativeEggs = (eggsRescued + Singleton<StatsManager>.Instance.GetEggsRescued());
		if (!achEggs && (cumulativeEggs >= 5))
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("eggcellent"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("eggcellent");
			}
			achEggs = true;
		}
	}

	/// <summary>
	/// Unlocks at most once per instance, without checking any counter.
	/// </summary>
	public void TryUnlockSailorAchievement()
	{
		if (!achSailor)
		{
			if (!Singleton<AchievementManager>.Instance.HasAchievement("sailor_secured"))
			{
				Singleton<AchievementManager>.Instance.UnlockAchievement("sailor_secured");
			}
			achSailor = true;
		}
	}

	public int RecordRunStats(bool _finishedRun)
	{
		// Stays 0 when stats were already recorded; otherwise it holds the score of the last owned
		// player processed in the loop.
		int totalScore = 0;
		if (!recordedStats)
		{
			// Make sure the experience bar is filled in for everyone
			if (GameManager.Instance != null && _finishedRun)
			{
				GameManager.Instance.GetGameCanvas().GetGameOverDisplay().SetStartingExperienceBar();
			}

			SquadRunStatEntry squadEntry = GenerateSquadRunEntry();
			// Update player runs
			int wavesCompleted = GameManager.Instance.WaveNumber - 1;
			if (debugMaxExperience)
			{
				// Debug override that passes a very large wavesCompleted to GainExperience.
				wavesCompleted = 500000;
			}
			for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
			{
				GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
				if (gamePlayer != null)
				{
					// Only players this peer owns are saved, so each machine records its own
					// players' runs; experience, coins and leaderboard uploads follow the same
					// rule.
					if (gamePlayer.GetIsOwned())
					{
						// Run cumulative count mission & loop number mission updates
						MissionProgressValues runProgressValues = new MissionProgressValues(MissionTaskType.Run, gamePlayer.GetCharacterContentObject().Character, gamePlayer.GetChosenWeaponContentObject().Weapon, GameManager.Instance.GetCurrentBiome().Biome, GameManager.Instance.GetRealGamePlayersCount());
						MissionProgressValues loopProgressValues = new MissionProgressValues(MissionTaskType.LoopNumber, GameManager.Instance.LoopCount, gamePlayer.GetCharacterContentObject().Character, gamePlayer.GetChosenWeaponContentObject().Weapon);
						Singleton<MissionManager>.Instance.CallMissionUpdate(runProgressValues);
						Singleton<MissionManager>.Instance.CallMissionUpdate(loopProgressValues);

						PlayerRunStatEntry playerRunEntry = GeneratePlayerRunEntry(gamePlayer, gamePlayer.GetStatIndex());
						Singleton<StatsManager>.Instance.SavePlayerRunStats(playerRunEntry);
						totalScore = Singleton<StatsManager>.Instance.CalculateTotalScore(playerRunEntry, squadEntry);
						Singleton<StatsManager>.Instance.GainExperience(playerRunEntry.Character, wavesCompleted, playerRunEntry.Loops);
						Singleton<StatsManager>.Instance.GainCoins(gamePlayer.GetCurrentCoins());
						UploadPlayerChallengeScores(totalScore, true);
					}
				}
			}
			// The squad entry is built once before the loop and saved once after it, even when
			// this peer owns several players.
			Singleton<StatsManager>.Instance.SaveSquadRunStats(squadEntry);

			// Set only after everything is saved, so later calls, including the one from
			// OnDestroy, return 0 without saving again.
			recordedStats = true;
		}
		return totalScore;
	}

	/// <summary>
	/// Takes a snapshot of the squad-wide totals, using this peer's local egg and sailor counts.
	/// </summary>
	public SquadRunStatEntry GenerateSquadRunEntry()
	{
		return new SquadRunStatEntry
		{
			Loops = GameManager.Instance.LoopCount,
			MoneyCollected = GetMoneyTotal(),
			EggsRescued = eggsRescued,
			SailorsRescued = sailorsRescued,
			BossKills = bossKills,
			RaftsLost = raftsLost
		};
	}
	/// <summary>
	/// Reads go through the guarded getters, so a stat index that is not ready gives zeros instead
	/// of an exception.
	/// </summary>
	public PlayerRunStatEntry GeneratePlayerRunEntry(GamePlayer _gamePlayer, int _statIndex)
	{
		return new PlayerRunStatEntry
		{
			Character = _gamePlayer.GetCharacterContentObject().Character,
			Weapon = _gamePlayer.GetChosenWeaponContentObject().GetGameWeaponName(),
			Loops = GameManager.Instance.LoopCount,
			Kills = GetKills(_statIndex),
			Deaths = GetDeaths(_statIndex),
			DamageDealt = GetDamageDealt(_statIndex),
			RaftsBuilt = GetRaftsBuilt(_statIndex),
			SuperRaftsBuilt = GetSuperRaftsBuilt(_statIndex),
			MoneySpent = GetMoneySpent(_statIndex),
			TrinketsCollected = TrinketManager.Instance.GetTrinketTotalCount(_statIndex)
		};
	}

	public void UploadPlayerChallengeScores(int _totalScore, bool _finalScore)
	{
		// Uploads only during an active challenge, when the game is online and a local room player
		// exists.
		if(Singleton<OptionsManager>.Instance.GetIsChallengeActive() && !Singleton<RemoteConfigManager>.Instance.IsOffline() && Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
		{
			// With a daily active, a player who already did the daily gets no upload and no
			// mission update.
			if(!didDaily || !Singleton<OptionsManager>.Instance.GetDailyActive())
			{
				// Sent the score to the leaderboard
				ChallengeLeaderboardEntry entry = new ChallengeLeaderboardEntry();
				// Don't update the leaderboard if this file is not certified genuine as determined by Steam
				if (Singleton<OptionsManager>.Instance.GetBuildGenuineType() == BuildGenuineType.Genuine || _totalScore >= CHEAT_SCORE)
				{
					entry.Score = _totalScore;
				}
				else
				{
					entry.Score = 0;
				}
				// The rest of the entry describes where the run stopped and which character, skin,
				// weapon and super raft the local player used.
				entry.PlayerCount = GameManager.Instance.GetStartingGamePlayerCount();
				entry.Biome = (int)GameManager.Instance.GetCurrentBiome().Biome;
				entry.LevelIndex = GameManager.Instance.BiomeIndex;
				entry.WaveIndex = GameManager.Instance.WaveNumberInBiome;
				entry.LoopIndex = GameManager.Instance.LoopCount;
				entry.CharacterIndex = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetCharacterIndex(0);
				entry.SkinIndex = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetSkinIndex(0);
				entry.WeaponIndex = (int)GameManager.Instance.GetLocalGamePlayer().GetChosenWeaponContentObject().Weapon;
				entry.RaftIndex = (int)GameManager.Instance.GetLocalGamePlayer().GetSuperRaftContentObject().RaftType;

				Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().UploadChallengeScore(entry);

				// On final resolve, update weekly/daily mission if it is unlocked or active
				if (_finalScore)
				{
					if (Singleton<OptionsManager>.Instance.GetDailyActive())
					{
						Singleton<MissionManager>.Instance.CallMissionUpdate(MissionTaskType.Daily, 1);
						if (!Singleton<AchievementManager>.Instance.HasAchievement("daily"))
						{
							Singleton<AchievementManager>.Instance.UnlockAchievement("daily");
						}
					}
					else if (Singleton<OptionsManager>.Instance.GetWeeklyActive())
					{
						Singleton<MissionManager>.Instance.CallMissionUpdate(MissionTaskType.Weekly, 1);
					}

					// Reset the current run mod after final score resolve if you are not on weekly
					if (!Singleton<OptionsManager>.Instance.GetWeeklyActive())
					{
						Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the index is past the list's current size, equals -1, reaches the player
	/// limit, or when setup or game start has not happened; a client whose synced list is still
	/// empty sees every index as not ready.
	/// </summary>
	bool CheckIfNotReady(int _index, int _listCount)
	{
		return (_index >= _listCount || _index == -1 || _index >= MainManager.MAX_PLAYER_COUNT || !setup || !GameManager.Instance.GetStartGame());
	}

	private IEnumerator TryToSetup()
	{
		// Only the server fills the synced lists, polling every 0.05 seconds until the game has
		// started and the network server is active; clients skip straight to setting setup.
		if(isServer)
        {
			while (!GameManager.Instance.GetStartGame() || !NetworkServer.active)
			{
				yield return CoolFunctions.GetWait(0.05f);
			}

			for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
			{
				playerDamageDealt.Add(0);
				playerRaftsBuilt.Add(0);
				playerSuperRaftsBuilt.Add(0);
				playerKills.Add(0);
				playerDeaths.Add(0);
				playerMoneySpent.Add(0);
				playerCoinsSpent.Add(0);
			}
		}
		// A server reaches this line only after the lists are filled, so no per-player call goes
		// through before then.
		setup = true;
	}

    public void OnDestroy()
    {
		// Records stats as an unfinished run when the object goes away and SavingManager still
		// exists; the recordedStats flag makes this do nothing if the run was already recorded.
		if (Singleton<SavingManager>.Instance != null)
		{
			RecordRunStats(false);
		}
	}
}
