/*
 * Runs one networked co-op run: the server drives wave and biome progression, counts enemy and
 * hazard tokens, picks biome events and decides game over and retry, while ClientRpc calls push
 * popups, music, missions and player updates to every client. Start selects the first biome,
 * TryToStartGame waits until every room player has registered through AddGamePlayer, and
 * RpcStartGame sets startGame, which enables Update. On the server, Update calls WaveOver whenever
 * CanGoToNextWave reports spent tokens and no wave enemies left. WaveOver leads either to NextWave
 * or to BiomeEvent, then to a ship or to NewBiome, CmdSetCurrentBiome and NextWave again.
 * SetTotalEnemiesInWave sets the token counters, and EnemySpawned and KilledEnemy reduce them.
 * Wave, biome and loop counters are SyncVars, so every peer derives the same current biome and
 * wave.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
using Mirror;
using System.Linq;
using Torrolin.Works;

/// <summary>
/// Singleton network behaviour; other code reaches it through Instance, and the static
/// RealPlayerIndexCheck relies on Instance being set.
/// </summary>
public class GameManager : NetworkBehaviour
{

	/// <summary>
	/// Hard cap on live enemies in CanSpawnWaveEnemies; GenerateAlternateBiomeChance also returns
	/// this value as the alternate-biome percentage for non-Rare rarities.
	/// </summary>
	private const int MAX_ENEMIES = 50;
	public static GameManager Instance = null;
	public const float ENEMY_LOOP_HEALTH_INCREASE = 1.33f;
	public const float BOSS_LOOP_HEALTH_INCREASE = 2.25f;
	public const float ENEMY_LOOP_SPEED_INCREASE = 0.20f;
	/// <summary>
	/// Upper bound returned by GetSpawnLoopChance; WaveEvent also uses it as the roll threshold for
	/// the barrel branch.
	/// </summary>
	public const float MAX_LOOP_ENEMY_SPAWN_CHANCE = 0.4f;
	private GamePlayer localGamePlayer;
	/// <summary>
	/// Stays -1 until SetLocalGamePlayer copies the local player's index.
	/// </summary>
	private int localRoomPlayerIndex = -1;
	/// <summary>
	/// Last non-null player count seen by GamePlayerCountChecker; GetGamePlayerCount reads it
	/// clamped to 1..4.
	/// </summary>
	private int gamePlayerCountChecker;
	/// <summary>
	/// Set in RpcStartGame; while it is still zero, GetStartingGamePlayerCount falls back to the
	/// live count.
	/// </summary>
	private int startingGamePlayerCount;

	/// <summary>
	/// Seconds of grace after a wave starts, during which CanSpawnWaveEnemies refuses most spawns;
	/// after it, overspent swarm tokens in EnemySpawned turn into boss health.
	/// </summary>
	private const int WAVE_TIME_ENEMY_SPAWN = 8;
	/// <summary>
	/// Base and per-loop terms of TotalEnemiesInWaveEquation; LOOP_ADDER_ENEMY_COUNT is also the
	/// alternate-biome percentage for Rare.
	/// </summary>
	private const int STARTING_ENEMY_TOKEN_COUNT = 35;
	private const int LOOP_ADDER_ENEMY_COUNT = 40;
	/// <summary>
	/// TryWaveEvent adds the modifier after each missed roll; the two chances are the thresholds
	/// for in-biome waves 1 and 2.
	/// </summary>
	private const float WAVE_EVENT_CHANCE_MODIFIER = 0.25f;
	private const float WAVE_EVENT_CHANCE_1 = 0.6f;
	private const float WAVE_EVENT_CHANCE_2 = 0.8f;
	/// <summary>
	/// Half-extents of the play box around playerMaxDistanceOffset; they are handed to the camera
	/// and read by CheckIfInPlaySpace and GetOffscreenDistance.
	/// </summary>
	private Vector2 playerMaxDistanceSize = new Vector2(20, 20);
	private Vector2 playerMaxDistanceOffset = new Vector2(0, 0);

	[Header("References")]
	[SerializeField] private CameraController mainCamera;
	[SerializeField] private GameCanvasController gameCanvas;
	[SerializeField] private EnemySpawnController enemySpawnController;
	[SerializeField] private LoopEnemyHolderController loopEnemyHolderController;
	[SerializeField] private BossWaveHolderController bossWaveHolderController;
	[SerializeField] private LineRenderer playerZoneBox;
	[SerializeField] private EnemyWiperController enemyWiper;

	[Header("Biomes")]
	[SerializeField] private BiomeContentObject currentBiome;
	[SerializeField] private WaveContentObject currentWave;
	/// <summary>
	/// None during normal waves, Debug after a debug jump, or a ship type while a ship event runs;
	/// it is a SyncVar so IsSafeBiome gives the same answer on clients.
	/// </summary>
	[SerializeField][SyncVar] private BiomeEventType currentBiomeEventType = BiomeEventType.None;
	[SerializeField] private List <BiomeChoice> biomeChoiceList;
	/// <summary>
	/// Written by CmdSetCompassChoice and reset to None by the next CmdSetCurrentBiome, so one
	/// compass affects exactly one biome choice.
	/// </summary>
	[SerializeField] private CompassChoiceState compassChoice = CompassChoiceState.None;

	[Header("Wave Values")]
	[SyncVar] public int WaveNumber = 0;
	[SyncVar] public int WaveNumberInBiome = 0;
	[SyncVar] public int LoopCount = 0;
	/// <summary>
	/// Together with BiomeAlternate, this decides GetCurrentBiome on every peer.
	/// </summary>
	[SyncVar] public int BiomeIndex = 0;
	[SyncVar] public bool BiomeAlternate = false;
	[SyncVar] public int ArcadeScore = 0;
	/// <summary>
	/// Server-only seconds since NextWave; it does not advance during ship events.
	/// </summary>
	[SerializeField] private float waveTime;

	[Header("Enemy Tokens")]
	[SyncVar][SerializeField] private int waveEnemyTokens_Total;
	[SyncVar][SerializeField] private int waveEnemyTokens_LeftToKill;
	[SerializeField] private int waveEnemyTokens_LeftToSpawn;
	[SyncVar][SerializeField] private int waveHazardTokens_Total;
	[SyncVar][SerializeField] private int waveHazardTokens_LeftToKill;
	[SerializeField] private int waveHazardTokens_LeftToSpawn;
	/// <summary>
	/// Sum over all waves of the biome, set by SetTotalEnemiesInBiome and reduced by every
	/// non-bonus kill.
	/// </summary>
	[SerializeField] private int biomeEnemyTokens_Total;
	[SerializeField] private int biomeEnemyTokens_LeftToKill;

	[Header("Values")]
	[SyncVar][SerializeField] private string runID = "";
	[SyncVar][SerializeField] private bool gameOver;

	/// <summary>
	/// Mirror runs OnCameraTargetType on clients when the server changes this value.
	/// </summary>
	[SyncVar(hook = nameof(OnCameraTargetType))][SerializeField] private CameraTargetType cameraTargetType;
	[SerializeField] private bool startGame = false;
	/// <summary>
	/// -1 means no local player holds the chest; see GetLocalPlayerInChestValid.
	/// </summary>
	[SerializeField] private int localPlayerInChestIndex = -1;

	/// <summary>
	/// Sum of SpawnChance weights in the current wave, used as the upper bound of the weighted
	/// rolls in GetRandomEnemyToSpawn and GetRandomHazardToSpawn.
	/// </summary>
	[SerializeField] private int enemySpawnTotalChance = 0;
	[SerializeField] private int hazardSpawnTotalChance = 0;

	[Header("Game Players")]
	[SerializeField] private List<GamePlayer> gamePlayers = new List<GamePlayer>();
	/// <summary>
	/// Indexed by player stat index and rebuilt every 8 seconds by SlowUpdate.
	/// </summary>
	private bool[] gamePlayersActive = new bool[4];

	/// <summary>
	/// Incremented by AddGamePlayer; TryToStartGame waits until it reaches the room's player count.
	/// </summary>
	[SerializeField] private int readyCount = 0;
	[SerializeField] private Transform[] tutorialDummySpawnPoints = new Transform[6];

	[Header("Wind Direction")]
	[SerializeField] private WindZone windZone;
	[SerializeField] private ParticleSystem windParticle;
	/// <summary>
	/// The server drifts it each frame in WindDirectionFlow; the SyncVar carries it to clients.
	/// </summary>
	[SerializeField][SyncVar] private float windDirection;
	[SerializeField][SyncVar] private float windSpeed;

	[Header("Boss")]
	[SerializeField] private EnemyController currentBoss;
	/// <summary>
	/// For swarm waves, starts at the wave's total tokens and grows with overspent spawns;
	/// LoseBossHealth lowers only the current value.
	/// </summary>
	[SyncVar] [SerializeField] private float bossHealth;
	[SyncVar][SerializeField] private float bossHealthMax;

	[Header("Events")]
	[SerializeField] private ShopShipController shopShipController;
	[SerializeField] private GearShipController gearShipController;
	[SerializeField] private LoopShipController loopShipController;
	[SerializeField] private SailorRescueShipController sailorRescueShipController;
	[SerializeField] private GameObject debugTrainingDummies;

	[SerializeField] private Transform cameraLookAtTopTrans;
	[SerializeField] private Dialogue endTutorialDialogue;
	/// <summary>
	/// The server toggles it; each peer adds up its own gameTimer while it is on.
	/// </summary>
	[SyncVar] private bool gameTimerActive = false;
	private float gameTimer = 0f;

	private Transform windParticleTrans;
	/// <summary>
	/// Cached module handles; setting their properties changes the particle system itself.
	/// </summary>
	private ParticleSystem.VelocityOverLifetimeModule windParticleVelocity;
	private ParticleSystem.EmissionModule windParticleEmitter;

	/// <summary>
	/// Biome a rescued sailor points to, or Blank; CmdSetCurrentBiome matches it and resets it once
	/// the rescue ship is set up.
	/// </summary>
	[SerializeField] private BiomeType sailorChoice = BiomeType.Blank;

	/// <summary>
	/// Index into the boss wave pool used for in-biome wave 3; -1 means the biome's own third wave.
	/// </summary>
	[SyncVar] public int RandomBossIndex = -1;
	/// <summary>
	/// Overwritten by RpcSetupHazardLevel at start; the initial value only holds until then.
	/// </summary>
	[SyncVar][SerializeField] private int hazardLevel = 5;
	[SyncVar][SerializeField] private float enemySpeedMultiplier = 1;

	/// <summary>
	/// Last wave number passed to CallWaveOverMissions, so a repeated call for the same wave does
	/// not count missions twice.
	/// </summary>
	private int lastWaveMissionIndex = -1;

	private bool tutorialRun = false;
	private bool tutorialEnded = false;
	/// <summary>
	/// Set on every peer by RpcFinishRunBeforeLoop; once set, WaveOver does nothing.
	/// </summary>
	private bool leaveBeforeLoop = false;
	/// <summary>
	/// Set when an ending dialogue closes; CheckIfGameOver on the server then ends the run.
	/// </summary>
	private bool earlyGameOver = false;

	[Header("Dialogue")]
	[SerializeField] private List<Dialogue> endBeforeLoopDialogue = new List<Dialogue>();
	/// <summary>
	/// Updated only when an event is really chosen, which lets ChooseRandomBiomeEvent avoid two
	/// gear ships in a row.
	/// </summary>
	private BiomeEventType lastBiomeEventType;
	/// <summary>
	/// The biome trinket is allowed once per biome (SetTotalEnemiesInBiome clears it); the barrel
	/// is allowed once per run.
	/// </summary>
	private bool biomeTrinketSpawned = false;
	private bool barrelSpawnedThisRun = false;

	private Vector2 spawnScreenWidth_Multi = new Vector2(30, 0);
	private Vector2 spawnScreenHeight_Multi = new Vector2(0, 30);
	private float spawnScreenWidth = 5;
	private float spawnScreenHeight = 5;
	private float raftScreenWidth = 5;
	private float raftScreenHeight = 5;

	/// <summary>
	/// Grows by 0.25 after each missed wave-event roll and returns to 0 when an event spawns.
	/// </summary>
	private float waveEventChanceModifier = 0;
	private bool playersStalling = false;

	public Action OnEnemyProjectileWipe;
	
	private void Awake()
	{
		// The first instance keeps Instance; any later one destroys its own GameObject.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
		}

		// Clears counters before any network callback reads them.
		ResetValues();
		RandomSeedManager.Instance.SetBaseRandomSeed();
		// Caches the particle transform and modules that WindDirectionFlow writes every frame.
		windParticleTrans = windParticle.transform;
		windParticleVelocity = windParticle.velocityOverLifetime;
		windParticleEmitter = windParticle.emission;
	}

	private void Start()
	{
		// Server only: seeded wind direction in 0..360, a fresh GUID as run ID, and the run mod
		// and hazard level pushed to clients.
		if (isServer)
		{
			windDirection = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Wind, 0f, 360f);
			runID = Guid.NewGuid().ToString();
			Debug.Log("Run ID: " + runID);

			RpcSetRunModType(OptionsManager.Instance.GetRunModType());

			SetupHazardLevel();
		}

		// Local UI and audio cleanup, run on every peer.
		MainManager.Instance.CloseCurrentPopup();
		CutsceneManager.Instance.ResetValues();
		FMODManager.Instance.StopSoundEffects(true);

		MainManager.Instance.CloseAllHubScreens();
		UIEffectManager.Instance.ToggleFade(UIEffectActivate.Off);
		UIEffectManager.Instance.ToggleBlur(UIEffectActivate.Off, 10);

		SetupPlayerZoneBox();

		// A first call keeps BiomeIndex at 0 and, on the server, picks the biome without starting
		// a wave; wave 1 starts later from Update.
		NewBiome(true);

		MainManager.Instance.SetGameRoomState(GameRoomState.Game);
		MainManager.Instance.ReadyUp(false);
		mainCamera.SetMaxDistanceSize(playerMaxDistanceSize);
		mainCamera.SetMaxDistanceOffset(playerMaxDistanceOffset);

		tutorialRun = OptionsManager.Instance.GetTutorialActive();

		// SlowUpdate rebuilds gamePlayersActive in the background for the rest of the scene.
		StartCoroutine(SlowUpdate());
	}

	public override void OnStartServer()
	{
		base.OnStartServer();
		// Both coroutines wait: one for players to be ready, the other for startGame.
		StartCoroutine(TryToStartGame());
		StartCoroutine(CheckIfGameOver());
	}

	public override void OnStartClient()
	{
		base.OnStartClient();
		SetupPlayerStuffAtStart();
	}

	void Update()
	{
		// Nothing below runs until RpcStartGame sets startGame.
		if (startGame)
		{
			WindDirectionFlow();
			GamePlayerCountChecker();
			debugTrainingDummies.SetActive(DebugPlusManager.Instance.GetTrainingDummiesInGame());

			if (isServer)
			{
				// First wave: after Start every token counter is zero, so CanGoToNextWave is true,
				// WaveOver finds WaveNumberInBiome 0 below the wave count, and NextWave makes it
				// wave 1.
				if (CanGoToNextWave())
				{
					WaveOver();
				}

				if (gameOver)
				{
					CheckIfRetry();
				}

				// waveTime is frozen while a ship event runs, so the spawn grace period and the
				// swarm rules only count combat time.
				if (!IsSafeBiome())
				{
					waveTime += Time.deltaTime;
				}
			}

			if (!IsSafeBiome() && gameTimerActive)
			{
				gameTimer += Time.deltaTime;
			}
		}
	}

	private IEnumerator SlowUpdate()
    {
		yield return CoolFunctions.GetWait(8);

		while (true)
        {
			// Clears every flag and sets only the ones for players present now, so a departed
			// player's flag drops within 8 seconds.
			for (int i = 0; i < gamePlayersActive.Length; i++)
            {
				gamePlayersActive[i] = false;
            }

			for (int i = 0; i < gamePlayersActive.Length; i++)
			{
				if (TryGetGamePlayer(i) != null)
                {
					// Indexed by the player's stat index, not the slot i.
					gamePlayersActive[TryGetGamePlayer(i).GetStatIndex()] = true;
				}
			}

			yield return CoolFunctions.GetWait(8);
		}
    }

	[Server]
	private void WaveOver()
	{
		// Same guard as the Server attribute: a call made off the server only logs a warning and
		// does nothing.
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::WaveOver()' called when server was not active");
		}
		else if (!leaveBeforeLoop)
		{
			// Sends the number of the wave that just ended, before NextWave increments it.
			RpcNewWavePlayers(WaveNumberInBiome);

			// When the hazard level is below the kraken wins needed and the last BloodSea wave
			// ends, the run finishes early instead of opening a ship; for example, needed 3 with
			// hazard level 2.
			if (GetHazardLevel() < StatsManager.Instance.GetPathToKrakenWinsNeeded() && GetCurrentBiome().Biome == BiomeType.BloodSea && WaveNumberInBiome == GetCurrentBiome().GetWavesCount())
			{
				RpcFinishRunBeforeLoop();
			}
			else if (WaveNumberInBiome >= GetCurrentBiome().GetWavesCount())
			{
				// The last wave of the biome has ended, so a biome event or the next biome
				// follows.
				BiomeEvent();
			}
			else
			{
				NextWave();
			}
		}
	}

	[Server]
	private void NextWave()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::NextWave()' called when server was not active");
		}
		else
		{
			// The counters are raised first because every call below reads the new wave.
			waveTime = 0;
			WaveNumber = WaveNumber + 1;
			WaveNumberInBiome = WaveNumberInBiome + 1;

			// Must run before token setup, since GetCurrentWave returns the pool boss wave once
			// RandomBossIndex is set.
			GenerateRandomBossWaveIndex();
			SetTotalEnemiesInWave();
			SetEnemySpawnTotalChance();
			SetPlayersStalling(false);

			PoolManager.Instance.ResetWaveSpawnChances();
			StartCoroutine(DelayCallBiomeDisplay());

			// For swarm waves the boss bar is the wave's token total; for example, 60 enemy plus
			// 20 hazard tokens gives 80 health and max.
			ResetBossHealth();
			if (GetCurrentWave().waveType == WaveType.Swarm)
			{
				AddBossHealth(GetTotalWaveTokensToSpawn());
			}

			currentWave = GetCurrentWave();
			// Clears Debug or leftover ship state so CanSpawnWaveEnemies allows spawns again.
			SetCurrentBiomeEventType(BiomeEventType.None);
			TryWaveEvent();
		}
	}

	[ClientRpc]
	private void RpcNewWavePlayers(int _waveNumberBeforeNext)
	{
		CallWaveOverMissions(_waveNumberBeforeNext);

		// Slots below the real count are the packed non-null players, so the loop reaches every
		// player.
		for (int i = 0; i < GetRealGamePlayersCount(); i++)
		{
			if (TryGetGamePlayer(i) != null)
			{
				TryGetGamePlayer(i).NewWave();
			}
		}
	}

	private void CallWaveOverMissions(int _waveNumberBeforeNext)
    {
		// Ignores a second report for the same wave number.
		if (_waveNumberBeforeNext != lastWaveMissionIndex)
		{
			lastWaveMissionIndex = _waveNumberBeforeNext;

			//mission checking stuff
			WaveContentObject currentWaveContentObject = GetWaveFromInBiomeIndex(_waveNumberBeforeNext);

			if (currentWaveContentObject != null)
			{
				if (currentWaveContentObject.waveType == WaveType.Swarm)
				{
					MissionManager.Instance.CallMissionUpdate(MissionTaskType.DefeatSwarm, 1);
					MissionProgressValues missionTemp = new MissionProgressValues(MissionTaskType.DefeatSwarmType, currentWaveContentObject.MainEnemyName);
					MissionManager.Instance.CallMissionUpdate(missionTemp);
				}
				else if (currentWaveContentObject.waveType == WaveType.Boss)
				{
					MissionManager.Instance.CallMissionUpdate(MissionTaskType.DefeatAnyBoss, 1);
				}
			}
		}
	}

	[Server]
	private void SetTotalEnemiesInWave()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetTotalEnemiesInWave()' called when server was not active");
		}
		else
		{
			int totalCount = 0;
			float hazardPercent = GetCurrentWave().HazardTokenPercentage;

			if (GetCurrentWave().TokenType == WaveTokenType.Manual)
			{
				// Manual waves scale with extra players; for example, limit 30 plus 5 per player
				// with 3 players gives 30 + 5*2 = 40.
				totalCount = GetCurrentWave().TokenLimit + GetCurrentWave().TokenAddPerPlayer * (GetRealGamePlayersCount() - 1);
			}
			else if (GetCurrentWave().TokenType == WaveTokenType.Equation)
			{
				totalCount = TotalEnemiesInWaveEquation();
			}
			else if (GetCurrentWave().TokenType == WaveTokenType.Infinite)
			{
				// Infinite waves get a large budget; KilledEnemy does not reduce their counters.
				totalCount = 10000;
			}

			// With no hazards listed, every token goes to enemies.
			if (GetCurrentWave().hazards.Count <= 0)
			{
				hazardPercent = 0;
			}

			// Splits the total; for example, 100 tokens at 0.25 gives 75 enemy and 25 hazard
			// tokens, with fractions truncated.
			waveEnemyTokens_Total = (int)(totalCount * (1 - hazardPercent));
			waveHazardTokens_Total = (int)(totalCount * hazardPercent);
			// Each wave starts at normal enemy speed.
			enemySpeedMultiplier = 1;

			waveEnemyTokens_LeftToKill = waveEnemyTokens_Total;
			waveEnemyTokens_LeftToSpawn = waveEnemyTokens_Total;

			waveHazardTokens_LeftToKill = waveHazardTokens_Total;
			waveHazardTokens_LeftToSpawn = waveHazardTokens_Total;
		}
	}

	[Server]
	private void TryWaveEvent()
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::TryWaveEvent()' called when server was not active");
		}
		else if (WaveNumber > 1)
		{
			if (WaveNumberInBiome == 1 || WaveNumberInBiome == 2)
			{
				// The modifier lowers the roll; for example, after one miss (0.25), a roll of 0.8
				// becomes 0.55, which beats 0.6 on wave 1.
				if ((WaveNumberInBiome == 1 && RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.WaveBiomeEvents, 0, 1) - waveEventChanceModifier < WAVE_EVENT_CHANCE_1) ||
					(WaveNumberInBiome == 2 && RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.WaveBiomeEvents, 0, 1) - waveEventChanceModifier < WAVE_EVENT_CHANCE_2))
				{
					// If no branch of WaveEvent applies, the modifier is kept as it is.
					if (WaveEvent())
					{
						waveEventChanceModifier = 0;
					}
				}
				else
				{
					waveEventChanceModifier += WAVE_EVENT_CHANCE_MODIFIER;
				}
			}
		}
	}

	[Server]
	private bool WaveEvent()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean GameManager::WaveEvent()' called when server was not active");
			return false;
		}
		else
		{
			if (!OptionsManager.Instance.GetTutorialActive())
			{
				// One roll feeds every branch, so the order of the branches sets the priority.
				float randomFloat = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.WaveBiomeEvents, 0, 1);

				// The sailor branch is blocked while a sailor already exists, or in BloodSea
				// before the super kraken is unlocked.
				bool sailorLocked = (PoolManager.Instance.GetSailorCount() > 0 || 
					(GetCurrentBiome().Biome == BiomeType.BloodSea && !GetSuperKrakenUnlocked()));

				// Barrel: once per run, outside demo, progression and BloodSea, and only when
				// rescues are available.
				if (!MainManager.Instance.GetDemoOrShowcase() && !OptionsManager.Instance.GetIgnoreProgression() && 
					randomFloat > MAX_LOOP_ENEMY_SPAWN_CHANCE && !barrelSpawnedThisRun && 
					WaveNumber > 1 && GetCurrentBiome().Biome != BiomeType.BloodSea && ContentManager.Instance.GetRescuesAvailable())
				{
					//barrel spawn
					PoolManager.Instance.CmdSpawnBarrel(true);
					barrelSpawnedThisRun = true;
					return true;
				}
				else if (!biomeTrinketSpawned && randomFloat > 0.15f)
				{
					//biome trinket
					SpawnBiomeRandomChest();
					return true;
				}
				else if (!MainManager.Instance.GetDemoOrShowcase() && !sailorLocked && randomFloat > 0.5f)
				{
					//sailor
					PoolManager.Instance.CmdSpawnSailor(true);
					return true;
				}
				else if (randomFloat > 0.3f)
				{
					//egg
					PoolManager.Instance.CmdSpawnEgg(true);
					return true;
				}
			}

			return false;
		}
	}

	[Server]
	private void SpawnBiomeRandomChest()
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SpawnBiomeRandomChest()' called when server was not active");
		}
		else
		{
			// Set before the spawn so the biome gets only one trinket.
			biomeTrinketSpawned = true;
			PoolManager.Instance.CmdSpawnChestTrinket(true);
		}
	}

	public void NewBiome(bool _firstCall = false)
	{
		// A new biome always restarts its wave count; NextWave later raises it to 1.
		WaveNumberInBiome = 0;

		if (!_firstCall)
		{
			// Advances to the next choice; past the end of biomeChoiceList, NewLoop wraps it back
			// to 0, so with 5 choices index 5 becomes 0.
			BiomeIndex = BiomeIndex + 1;
			enemySpawnController.DecreaseSpawnTime();
			if (BiomeIndex >= biomeChoiceList.Count)
			{
				NewLoop();
			}
		}

		if (isServer)
		{
			SetCurrentBiomeEventType(BiomeEventType.None);
			// A first call selects the biome without starting a wave; later calls let
			// CmdSetCurrentBiome run NextWave.
			CmdSetCurrentBiome(BiomeIndex, !_firstCall);
		}
	}

	[Command(requiresAuthority = false)]
	public void CmdSetCurrentBiome(int _biomeIndex, bool _waveCall)
	{
		// Rare alternates get a 40% chance and others 50%, compared against a seeded roll of
		// 0..100.
		RarityType alternateRarity = biomeChoiceList[_biomeIndex].biomeAlternate.UnlockRarity;
		int alternateChance = GenerateAlternateBiomeChance(alternateRarity);
		bool fromSailor = false;

		BiomeAlternate = (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 100) < alternateChance);
		// Demo, showcase and tutorial runs always use the default biome.
		if (MainManager.Instance.GetDemoOrShowcase() || OptionsManager.Instance.GetTutorialActive())
		{
			BiomeAlternate = false;
		}

		// A living sailor counts the biome change and makes the sailor's chosen biome eligible
		// below.
		if (PoolManager.Instance.GetCurrentSailor() != null)
		{
			PoolManager.Instance.GetCurrentSailor().NewBiomeTraveled();
			fromSailor = true;
		}

		// Priority: a compass choice, then the sailor's biome (default or alternate), then the
		// random roll.
		if (compassChoice != CompassChoiceState.None)
		{
			ChooseBiome(_biomeIndex, compassChoice == CompassChoiceState.Alternate);
		}
		else if (fromSailor && sailorChoice == biomeChoiceList[_biomeIndex].biomeDefault.Biome)
		{
			ChooseBiome(_biomeIndex, false);
		}
		else if (fromSailor && sailorChoice == biomeChoiceList[_biomeIndex].biomeAlternate.Biome)
		{
			ChooseBiome(_biomeIndex, true);
		}
		else
		{
			ChooseBiome(_biomeIndex, BiomeAlternate);
		}

		//sailor on ship
		if (sailorChoice == currentBiome.Biome && PoolManager.Instance.GetCurrentSailor() != null)
		{
			// The sailor's biome has been reached, so the rescue ship is set up and the choice
			// cleared to avoid setting it up again.
			sailorRescueShipController.Setup();
			SetSailorChoice(BiomeType.Blank);
		}

		windSpeed = MainManager.Instance.GetWindSpeed();
		// Biome totals must exist before NextWave starts the first wave of the biome.
		SetTotalEnemiesInBiome();

		compassChoice = CompassChoiceState.None;

		if (_waveCall)
		{
			NextWave();
		}

		// Music, ambience and presence update after 0.25 seconds, on every client.
		StartCoroutine(DelayCallBiomeRefresh());
	}

	[Server]
	private IEnumerator DelayCallBiomeRefresh()
	{
		yield return CoolFunctions.GetWait(0.25f);
		RpcBiomeRefresh();
	}

	[ClientRpc]
	private void RpcBiomeRefresh()
	{
		// Clients resolve the biome through GetCurrentBiome from the BiomeIndex and BiomeAlternate
		// SyncVars.
		GetCurrentBiome().GetSong().PlayMusic();

		if (!(GetCurrentBiome().GetAmbience().IsEmpty()))
		{
			GetCurrentBiome().GetAmbience().PlayAmbience();
		}

		// Loop achievements are checked whenever a biome starts.
		CheckForLoopAchievements();
		APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().RichUpdatePresenceArea(GetCurrentBiome().CodeName);
	}

	[Server]
	private void ChooseBiome(int _biomeIndex, bool _alternate)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::ChooseBiome(System.Int32,System.Boolean)' called when server was not active");
			return;
		}

		// A locked alternate falls back to the default biome unless progression is ignored, and
		// BiomeAlternate is rewritten to match the real choice.
		if (_alternate && (biomeChoiceList[_biomeIndex].biomeAlternate.GetUnlocked() || OptionsManager.Instance.GetIgnoreProgression()))
		{
			currentBiome = biomeChoiceList[_biomeIndex].biomeAlternate;
			BiomeAlternate = true;
		}
		else
		{
			currentBiome = biomeChoiceList[_biomeIndex].biomeDefault;
			BiomeAlternate = false;
		}
		RpcChooseBiome(currentBiome.Biome);
	}

	[ClientRpc]
	private void RpcChooseBiome(BiomeType _biome)
	{
		// Each client counts reaching the chosen biome for its missions.
		MissionProgressValues missionTemp = new MissionProgressValues(MissionTaskType.ReachBiome, _biome);
		MissionManager.Instance.CallMissionUpdate(missionTemp);
	}

	[Server]
	private void BiomeEvent()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::BiomeEvent()' called when server was not active");
		}
		else
		{
			RpcToggleBossHealth(false);
			// Every finished biome counts as one boss kill.
			GameStatsManager.Instance.AddBossKills(1);

			// A Debug event turns into None here, so the chain below ends in NewBiome and the ship
			// is skipped.
			if (currentBiomeEventType == BiomeEventType.Debug)
			{
				SetCurrentBiomeEventType(BiomeEventType.None);
			}
			else
			{
				SetCurrentBiomeEventType(ChooseRandomBiomeEvent(), true);
			}

			if (!MainManager.Instance.GetDemoOrShowcase() && currentBiome.Biome == BiomeType.ClearSkies)
			{
				GameStatsManager.Instance.RpcCheckForAchievement_ReallyClearSkies();
			}

			if (tutorialRun)
			{
				// In a tutorial run, finishing the biome ends the tutorial and no ship or biome
				// follows.
				EndTutorial();
			}
			else if (currentBiomeEventType != BiomeEventType.Debug && !Singleton<ConfigManager>.Instance.GetDebug() && MainManager.Instance.GetDemoOrShowcase())
			{
				// In demo or showcase runs without debug config, the shop ship is always used.
				SetCurrentBiomeEventType(BiomeEventType.ShipOfDeals);
				shopShipController.CallShipSceneEnter();
			}
			else if (currentBiomeEventType == BiomeEventType.ShipOfDeals)
			{
				shopShipController.CallShipSceneEnter();
			}
			else if (currentBiomeEventType == BiomeEventType.ShipOfGear)
			{
				gearShipController.CallShipSceneEnter();
			}
			else if (currentBiomeEventType == BiomeEventType.ShipOfDreams)
			{
				loopShipController.CallShipSceneEnter();
			}
			else if (currentBiomeEventType == BiomeEventType.None)
			{
				// No ship, so the next biome starts at once.
				NewBiome();
			}
		}
	}

	[Server]
	private BiomeEventType ChooseRandomBiomeEvent()
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'BiomeEventType GameManager::ChooseRandomBiomeEvent()' called when server was not active");
			return default;
		}
		else
		{
			if (GetCurrentBiome().Biome == BiomeType.BloodSea)
			{
				// BloodSea always leads to ShipOfDreams in the first loop; in later loops only a
				// roll of 0..10 above 6 does.
				if (LoopCount == 0 || RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 10) > 6)
				{
					return BiomeEventType.ShipOfDreams;
				}
			}

			// Weekly runs need a roll above 8 instead of above 6 for the gear ship.
			bool GearShipAvailable = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WaveBiomeEvents, 0, 10) > (OptionsManager.Instance.GetWeeklyActive() ? 8 : 6);

			// Never gives two gear ships in a row; otherwise the shop ship is the default.
			if (lastBiomeEventType != BiomeEventType.ShipOfGear && GearShipAvailable)
			{
				return BiomeEventType.ShipOfGear;
			}
			else
			{
				return BiomeEventType.ShipOfDeals;
			}
		}
	}

	[Server]
	private void SetTotalEnemiesInBiome()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetTotalEnemiesInBiome()' called when server was not active");
		}
		else
		{
			// Allows one trinket event in the new biome.
			biomeTrinketSpawned = false;
			biomeEnemyTokens_Total = 0;

			for (int i = 0; i < GetCurrentBiome().GetWavesCount(); i++)
			{
				// Waves with a fixed limit use the per-player formula; the others use the
				// equation, offset by the wave's index in the biome.
				if (GetCurrentBiome().GetWaves()[i].TokenLimit != -1)
				{
					biomeEnemyTokens_Total += (GetCurrentBiome().GetWaves()[i].TokenLimit + GetCurrentBiome().GetWaves()[i].TokenAddPerPlayer * (GetRealGamePlayersCount() - 1));
				}
				else
				{
					biomeEnemyTokens_Total += TotalEnemiesInWaveEquation(i);
				}
			}

			biomeEnemyTokens_LeftToKill = biomeEnemyTokens_Total;
		}
	}

	private IEnumerator DelayCallBiomeDisplay()
	{
		yield return CoolFunctions.GetWait(0.20f);
		// Sent 0.2 seconds after NextWave with the new in-biome wave number.
		RpcBiomeDisplay(currentBiome.GetName(), WaveNumberInBiome);
	}

	[ClientRpc]
	private void RpcBiomeDisplay(string _biomeName, int _waveNumber)
	{
		if (gameCanvas != null && !OptionsManager.Instance.GetTutorialActive())
		{
			// Boss and swarm waves show the boss name instead of the biome and start the boss
			// song.
			if (GetCurrentWave().waveType == WaveType.Boss || GetCurrentWave().waveType == WaveType.Swarm)
			{
				_biomeName = GetCurrentWave().GetBossName();
				ContentManager.Instance.PlayBossSong(currentBiome.Biome, GetCurrentWave().waveType);
			}

			// Single-wave biomes show no counter; otherwise biome 2, wave 3 shows "2-3", or "L1
			// 2-3" from loop 1 on.
			if (currentBiome.GetWavesCount() <= 1)
			{
				gameCanvas.GetBiomePopup().BiomePopup(_biomeName, "");
			}
			else if (LoopCount <= 0)
			{
				gameCanvas.GetBiomePopup().BiomePopup(_biomeName, (BiomeIndex + 1).ToString() + "-" + _waveNumber.ToString());
			}
			else
			{
				gameCanvas.GetBiomePopup().BiomePopup(_biomeName, "L" + LoopCount.ToString() + " " + (BiomeIndex + 1).ToString() + "-" + _waveNumber.ToString());
			}
		}
	}

	[ClientRpc]
	public void RpcShipDisplay(BiomeEventType _biomeEventType)
	{
		if (gameCanvas != null)
		{
			string currentInformationString;
			string letter;

			// Each ship starts its music and gets a letter for the label, for example "3-S"; an
			// unknown type gets "X".
			switch (_biomeEventType)
			{
				case BiomeEventType.ShipOfDeals:
					shopShipController.StartMusic();
					letter = "S";
					break;
				case BiomeEventType.ShipOfGear:
					gearShipController.StartMusic();
					letter = "G";
					break;
				case BiomeEventType.ShipOfDreams:
					loopShipController.StartMusic();
					letter = "D";
					break;
				default:
					letter = "X";
					break;
			}

			if (LoopCount <= 0)
			{
				currentInformationString = (BiomeIndex + 1).ToString() + "-" + letter;
			}
			else
			{
				currentInformationString = "L" + LoopCount.ToString() + " " + (BiomeIndex + 1).ToString() + "-" + letter;
			}

			gameCanvas.GetBiomePopup().ShipPopup(_biomeEventType, currentInformationString);
		}
	}

	/// <summary>
	/// Returns the percentage that CmdSetCurrentBiome compares with a 0..100 roll: 40 for Rare, 50
	/// otherwise.
	/// </summary>
	private int GenerateAlternateBiomeChance(RarityType _alternateRarity)
	{
		int returnInt;

		if (_alternateRarity == RarityType.Rare)
		{
			returnInt = LOOP_ADDER_ENEMY_COUNT;
		}
		else
		{
			returnInt = MAX_ENEMIES;
		}

		return returnInt;
	}

	private void NewLoop()
	{
		LoopCount = LoopCount + 1;
		BiomeIndex = 0;

		if (isServer)
		{
			// Only the server adds the trinkets for the new loop to the pool.
			TrinketManager.Instance.AddLoopTrinketsToPool(LoopCount);
		}
	}

	[Command(requiresAuthority = false)]
	public void CmdSetCompassChoice(CompassChoiceState _choice)
	{
		AnalyticsManager.Instance.PassengerShopPurchaseCall(localGamePlayer, "CompassBird", _choice.ToString(), "OtherBiome");
		// Stored until the next CmdSetCurrentBiome uses it.
		compassChoice = _choice;
		RpcSetCompassActivated();
	}

	[ClientRpc]
	private void RpcSetCompassActivated()
	{
		// A local single player has only info popup 0; otherwise popup 0 is marked with true and
		// popups 1 to 3 with false.
		if (MainManager.Instance.CheckIfLocalSinglePlayer())
		{
			gameCanvas.GetInfoPopup(0).CompassUsed(true);
		}
		else
		{
			gameCanvas.GetInfoPopup(0).CompassUsed(true);
			gameCanvas.GetInfoPopup(1).CompassUsed(false);
			gameCanvas.GetInfoPopup(2).CompassUsed(false);
			gameCanvas.GetInfoPopup(3).CompassUsed(false);
		}
	}

	[Server]
	public void SetSailorChoice(BiomeType _biomeType)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetSailorChoice(BiomeType)' called when server was not active");
		}
		else
		{
			sailorChoice = _biomeType;
		}
	}

	public void DebugPreviousWave()
	{
		// The Debug event type keeps CanGoToNextWave open and stops the wave counters being
		// treated as a normal wave.
		if (isServer && WaveNumber > 1 && currentBiomeEventType == BiomeEventType.None)
		{
			SetCurrentBiomeEventType(BiomeEventType.Debug);

			// At the start of a later loop, it steps back into the last biome of the previous
			// loop: BiomeIndex count-2 becomes count-1 through NewBiome.
			if (LoopCount > 0 && WaveNumberInBiome <= 1 && BiomeIndex == 0)
			{
				LoopCount = LoopCount - 1;
				BiomeIndex = biomeChoiceList.Count - 2;
				NewBiome();
				WaveNumber = WaveNumber - 2;
				WaveNumberInBiome = currentBiome.GetWavesCount() - 1;
			}
			else if (WaveNumberInBiome <= 1 && BiomeIndex > 0)
			{
				// For example, BiomeIndex 2 becomes 0, NewBiome raises it to 1, and the wave is
				// set one below that biome's last wave.
				BiomeIndex = BiomeIndex - 2;
				NewBiome();
				WaveNumber = WaveNumber - 2;
				WaveNumberInBiome = currentBiome.GetWavesCount() - 1;
			}
			else
			{
				// Counters are set two back because the wipe lets WaveOver run NextWave, which
				// adds one; wave 5 (in-biome 3) ends up as wave 4 (in-biome 2).
				WaveNumber = WaveNumber - 2;
				WaveNumberInBiome = WaveNumberInBiome - 2;
			}

			CallEnemyTotalWipe(EnemyName.Debug);
		}
	}

	public void DebugNextWave()
	{
		if (isServer && currentBiomeEventType == BiomeEventType.None)
		{
			// Zeroing the tokens lets the normal WaveOver path advance one wave.
			CallEnemyTotalWipe(EnemyName.Debug);
		}
	}

	public void DebugPreviousBiome()
	{
		if (isServer && WaveNumber > 1 && currentBiomeEventType == BiomeEventType.None)
		{
			SetCurrentBiomeEventType(BiomeEventType.Debug);

			if (LoopCount > 0 && BiomeIndex == 0)
			{
				LoopCount = LoopCount - 1;
				// Goes to the last biome of the previous loop and restarts its waves.
				BiomeIndex = biomeChoiceList.Count - 2;

				NewBiome();

				WaveNumber = WaveNumber - (WaveNumberInBiome + currentBiome.GetWavesCount());
				WaveNumberInBiome = 0;

				CallEnemyTotalWipe(EnemyName.Debug);
			}
			else if (BiomeIndex > 0)
			{
				// Without NewBiome: WaveNumberInBiome at the wave count makes WaveOver call
				// BiomeEvent, which turns Debug into None and calls NewBiome, for a net step of
				// one biome back.
				BiomeIndex = BiomeIndex - 2;

				WaveNumber = WaveNumber - (WaveNumberInBiome + currentBiome.GetWavesCount());
				WaveNumberInBiome = currentBiome.GetWavesCount();

				CallEnemyTotalWipe(EnemyName.Debug);
			}
		}
	}

	public void DebugNextBiome()
	{
		if (isServer && currentBiomeEventType == BiomeEventType.None)
		{
			SetCurrentBiomeEventType(BiomeEventType.Debug);
			// WaveNumber jumps by the waves left; with WaveNumberInBiome at the count, WaveOver
			// reaches BiomeEvent, where Debug skips the ship and goes straight to NewBiome.
			WaveNumber = WaveNumber + (currentBiome.GetWavesCount() - WaveNumberInBiome);
			WaveNumberInBiome = currentBiome.GetWavesCount();
			CallEnemyTotalWipe(EnemyName.Debug);
		}
	}

	public void DebugSkipShop()
    {
		// Only during a ship event; every active ship is told to leave.
		if (isServer && IsSafeBiome())
        {
            if (shopShipController.GetActive())
            {
				shopShipController.ShipSceneLeave();
			}

			if (gearShipController.GetActive())
			{
				gearShipController.ShipSceneLeave();
			}

			if (loopShipController.GetActive())
			{
				loopShipController.ShipSceneLeave();
			}
		}
	}

	public void CallEnemyTotalWipe(EnemyName _wiperName, float _stayTime = 0.7f)
    {
		// Names the wiper as the killer before its collider turns on.
		enemyWiper.SetWiperName(_wiperName);
		StartCoroutine(EnemyTotalWipe(_stayTime));
    }

	private IEnumerator EnemyTotalWipe(float _stayTime)
	{
		// The collider is on for 0.1 seconds before the counters are cleared, then stays on for
		// _stayTime.
		enemyWiper.SetCircleCollider(true);

		yield return CoolFunctions.GetWait(0.1f);
		// Zeroing all counters makes GetEnemiesAreDead_HazardsHaveSpawned true, so the wave ends
		// once the enemy spawn controller reports no wave enemies.
		waveEnemyTokens_LeftToKill = 0;
		waveEnemyTokens_LeftToSpawn = 0;

		waveHazardTokens_LeftToKill = 0;
		waveHazardTokens_LeftToSpawn = 0;

		yield return CoolFunctions.GetWait(_stayTime);

		enemyWiper.SetCircleCollider(false);
	}

	[Server]
	private IEnumerator TryToStartGame()
	{
		yield return CoolFunctions.GetWait(0.5f);

		// Polls every 0.5 seconds until every room player has called AddGamePlayer.
		while (readyCount < SRBTNetworkRoomManager.Instance.numPlayers)
		{
			yield return CoolFunctions.GetWait(0.5f);
		}

		if (isServer)
		{
			RpcSetupPlayers();
			ToggleGameTimer(true);
		}

		// The trinket dictionary is set up on the server before clients start.
		TrinketManager.Instance.SetupTrinketDictionary();
		// RpcStartGame sets startGame on every peer, which enables Update and the game-over loop.
		RpcStartGame();
	}

	public bool GetStartGame()
	{
		return startGame;
	}

	[ClientRpc]
	private void RpcStartGame()
	{
		if (gameCanvas != null)
		{
			gameCanvas.StartGameCanvas();
		}

		if (OptionsManager.Instance.GetTutorialActive())
		{
			MainManager.Instance.GetTutorialInfoController().TutorialPrompt_Aim();
			StartCoroutine(TutorialShowBuilding());
		}
		APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().GameManagerStart();

		// Records the player count at start for later GetStartingGamePlayerCount calls.
		startingGamePlayerCount = GetRealGamePlayersCount();
		startGame = true;
	}

	[Server]
	private IEnumerator CheckIfGameOver()
	{
		if (isServer)
		{
			while (!startGame)
			{
				yield return CoolFunctions.GetWait(0.5f);
			}

			while (!gameOver)
			{
				yield return CoolFunctions.GetWait(0.25f);
				int playerDeadCount = 0;

				// Counts any player whose living state is not Normal as down.
				for (int i = 0; i < gamePlayers.Count; i++)
				{
					if (gamePlayers[i] != null && gamePlayers[i].GetLivingState() != LivingState.Normal)
					{
						playerDeadCount = playerDeadCount + 1;
					}
				}

				// Ends the run when down players reach GetGamePlayerCount; for example, 2 of 2
				// down. It also ends on earlyGameOver, with a tutorial or ToBeContinued type.
				if (playerDeadCount >= GetGamePlayerCount() || earlyGameOver)
				{
					GameOverType gameOverType = GameOverType.Default;

					if (earlyGameOver)
	                {
						if (tutorialRun)
	                    {
							gameOverType = GameOverType.Tutorial;
	                    }
						else
	                    {
							gameOverType = GameOverType.ToBeContinued;
	                    }
	                }

					// The loop stops once the gameOver SyncVar is true.
					CmdGameOver(gameOverType);
					ToggleGameTimer(false);
				}
			}
		}
	}

	[Server]
	private void CheckIfRetry()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::CheckIfRetry()' called when server was not active");
		}
		else
		{
			int playerRetryCount = 0;

			for (int i = 0; i < gamePlayers.Count; i++)
			{
				if (gamePlayers[i] != null && gamePlayers[i].GetRetryReadyUp())
				{
					playerRetryCount += 1;
				}
			}

			// Restarts only when every player has readied up and no scene is loading.
			if (playerRetryCount >= GetGamePlayerCount() && !NetworkServer.isLoadingScene)
			{
				SRBTNetworkRoomManager.Instance.SRBTRestartGame();
			}
		}
	}

	[Command(requiresAuthority = false)]
	private void CmdGameOver(GameOverType _gameOverType)
	{
		// Setting gameOver makes Update call CheckIfRetry every frame from then on.
		gameOver = true;
		RpcGameOver(_gameOverType);
	}

	[ClientRpc]
	private void RpcGameOver(GameOverType _gameOverType)
	{
		// Each client records its stats, then plays the game-over display for the given type.
		GameStatsManager.Instance.RecordStats(true);
		StartCoroutine(gameCanvas.GetGameOverDisplay().GameOver(_gameOverType));
	}

	private void ResetValues()
	{
		startGame = false;
		gameOver = false;

		WaveNumber = 0;
		WaveNumberInBiome = 0;

		waveEnemyTokens_Total = 0;
		waveEnemyTokens_LeftToSpawn = 0;
		waveEnemyTokens_LeftToKill = 0;

		waveHazardTokens_Total = 0;
		waveHazardTokens_LeftToSpawn = 0;
		waveHazardTokens_LeftToKill = 0;

		biomeEnemyTokens_Total = 0;
		biomeEnemyTokens_LeftToKill = 0;
		biomeTrinketSpawned = false;

		LoopCount = 0;
		BiomeIndex = 0;

		readyCount = 0;
		ArcadeScore = 0;
		enemySpeedMultiplier = 1;
		playersStalling = false;

		// Clears each active flag through the guarded setter.
		for (int i = 0; i < gamePlayersActive.Length; i++)
        {
			SetGamePlayerActive(i, false);
		}
	}

	[ClientRpc]
	private void RpcSetupPlayers()
	{
		// Walks every slot, including null padding, and sets up only real players.
		for (int i = 0; i < GetFullGamePlayersCount(); i++)
		{
			GamePlayer currentGamePlayer = gamePlayers[i];

			if (currentGamePlayer != null)
			{
				currentGamePlayer.SetupGamePlayer();
			}
		}
	}

	[Command(requiresAuthority = false)]
	public void CmdReSortGamePlayers()
	{
		RpcReSortGamePlayers();
	}

	[ClientRpc]
	private void RpcReSortGamePlayers()
	{
		List<GamePlayer> sorted = gamePlayers.Where(player => player != null).ToList();

		// Exchange sort by player index over the non-null players only.
		for (int i = 0; i < sorted.Count - 1; i++)
		{
			for (int j = i + 1; j < sorted.Count; j++)
			{
				if (sorted[i].GetPlayerIndex() > sorted[j].GetPlayerIndex())
				{
					GamePlayer temp = sorted[i];
					sorted[i] = sorted[j];
					sorted[j] = temp;
				}
			}
		}

		List<GamePlayer> returnList = new List<GamePlayer>(sorted);
		// Appends the slots left over; Except returns distinct items, so several null slots come
		// back as one null.
		returnList.AddRange(gamePlayers.Except(sorted));
		gamePlayers = returnList;

		Debug.Log("Game players have been sorted properly!");
	}

	private void GamePlayerCountChecker()
	{
		// Runs only when the real count no longer matches the last recorded count.
		if (GetGamePlayerCount() != GetRealGamePlayersCount())
		{
			gamePlayerCountChecker = GetRealGamePlayersCount();

			// When the player count changes after game over in a weekly run, the run mod goes back
			// to Default.
			if (GetGameOver() && OptionsManager.Instance.GetWeeklyActive())
			{
				OptionsManager.Instance.SetRunModType(RunModType.Default);
			}

			RemoveBlankGamePlayers();
		}
	}

	/// <summary>
	/// Removes one null per recursive call until none are left, then pads with nulls to
	/// MainManager.MAX_PLAYER_COUNT; for example, [A, null, B] becomes [A, B] and then gains
	/// trailing nulls.
	/// </summary>
	private void RemoveBlankGamePlayers()
	{
		int gamePlayerIndexOfBlank = -1;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i] == null)
			{
				gamePlayerIndexOfBlank = i;
				break;
			}
		}

		if (gamePlayerIndexOfBlank != -1)
		{
			gamePlayers.RemoveAt(gamePlayerIndexOfBlank);
			RemoveBlankGamePlayers();
		}
		else
		{
			if (gamePlayers.Count < MainManager.MAX_PLAYER_COUNT)
			{
				int total = MainManager.MAX_PLAYER_COUNT - gamePlayers.Count;

				for (int i = 0; i < total; i++)
				{
					gamePlayers.Add(null);
				}
			}
		}
	}

	[Server]
	public void EnemySpawned(EnemyTokenType _tokenType, int _tokenCost)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::EnemySpawned(EnemyTokenType,System.Int32)' called when server was not active");
		}
		else
		{
			if (_tokenType == EnemyTokenType.Enemy)
			{
				waveEnemyTokens_LeftToSpawn = waveEnemyTokens_LeftToSpawn - _tokenCost;
			}
			else if (_tokenType == EnemyTokenType.Hazard)
			{
				waveHazardTokens_LeftToSpawn = waveHazardTokens_LeftToSpawn - _tokenCost;
			}

			// After the grace period in swarm waves, overspent tokens go to the boss bar; with 2
			// left and a cost of 5, left-to-spawn becomes -3, the boss gains 3 and the counter
			// resets to 0.
			if (GetCurrentWave().waveType == WaveType.Swarm && waveTime > WAVE_TIME_ENEMY_SPAWN)
			{
				if (waveEnemyTokens_LeftToSpawn < 0)
				{
					AddBossHealth(-waveEnemyTokens_LeftToSpawn);
					waveEnemyTokens_LeftToSpawn = 0;
				}

				if (waveHazardTokens_LeftToSpawn < 0)
				{
					AddBossHealth(-waveHazardTokens_LeftToSpawn);
					waveHazardTokens_LeftToSpawn = 0;
				}
			}
		}
	}

	[Server]
	public void KilledEnemy(bool _scoreCount, Vector2 _pos, EnemyDeathValues _deathValues)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::KilledEnemy(System.Boolean,UnityEngine.Vector2,EnemyDeathValues)' called when server was not active");
		}
		else
		{
			// Infinite waves never reduce their counters.
			if (GetCurrentWave().TokenType != WaveTokenType.Infinite)
			{
				if (_deathValues.TokenType == EnemyTokenType.Enemy)
				{
					waveEnemyTokens_LeftToKill = waveEnemyTokens_LeftToKill - _deathValues.TokenCost;
				}
				else if (_deathValues.TokenType == EnemyTokenType.Hazard)
				{
					waveHazardTokens_LeftToKill = waveHazardTokens_LeftToKill - _deathValues.TokenCost;
				}

				// Bonus kills leave the biome total untouched.
				if (_deathValues.TokenType != EnemyTokenType.Bonus)
				{
					biomeEnemyTokens_LeftToKill = biomeEnemyTokens_LeftToKill - _deathValues.TokenCost;
				}
			}

			// In demo or showcase runs, every BloodSea kill adds one arcade point.
			if (MainManager.Instance.GetDemoOrShowcase() && GetCurrentBiome().Biome == BiomeType.BloodSea)
			{
				ArcadeScore = ArcadeScore + 1;
			}

			enemySpawnController.RemoveEnemyFromDictionary(_deathValues.EnemyIndex);

			// Only kills credited to a real player slot index, and flagged to count, reach that
			// player.
			if (RealPlayerIndexCheck(_deathValues.KillerIndex))
			{
				if (_scoreCount)
				{
					IncrementPlayerKillCount(_deathValues.KillerIndex, _deathValues.RaftBuildFill, _pos);
				}
			}
		}
	}

	[Server]
	private void IncrementPlayerKillCount(int _playerIndex, float _enemyBuildFill, Vector2 _pos)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::IncrementPlayerKillCount(System.Int32,System.Single,UnityEngine.Vector2)' called when server was not active");
		}
		else
		{
			for (int i = 0; i < gamePlayers.Count; i++)
			{
				// Matches by player index rather than slot, so after a re-sort the effect still
				// reaches the right player.
				if (gamePlayers[i] != null && gamePlayers[i].GetPlayerIndex() == _playerIndex)
				{
					gamePlayers[i].TRpcKillEnemyEffect(_enemyBuildFill, _pos);
					GameStatsManager.Instance.AddKills(_playerIndex);
				}
			}
		}
	}

	[Server]
	public EnemyContentObject GetRandomEnemyToSpawn()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'EnemyContentObject GameManager::GetRandomEnemyToSpawn()' called when server was not active");
			return default;
		}
		else
		{
			float randomFloat;
			int currentChance = 0;
			EnemyContentObject currentEnemy = null;

			// In looped swarm waves, a seeded 0..10 roll at or below GetSpawnLoopChance takes a
			// loop enemy instead of a wave enemy.
			if (LoopCount > 0 && GetCurrentWave().waveType == WaveType.Swarm && RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, 0, 10) <= GetSpawnLoopChance())
			{
				currentEnemy = loopEnemyHolderController.GetRandomLoopEnemyToSpawn();
			}
			else
			{
				// Weighted pick: with chances 10 and 30 (total 40), a roll of 25 passes the first
				// running sum of 10 and stops at 40, the second enemy.
				randomFloat = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, 0, enemySpawnTotalChance);

				foreach (EnemyContentObject tempEnemy in GetCurrentWave().enemies)
				{
					currentChance = currentChance + tempEnemy.SpawnChance;

					if (randomFloat <= currentChance)
					{
						currentEnemy = tempEnemy;
						break;
					}
				}
			}

			// An inactive or missing pick starts a fresh roll through recursion.
			if (currentEnemy != null && currentEnemy.IsActive())
			{
				return currentEnemy;
			}
			else
			{
				return GetRandomEnemyToSpawn();
			}
		}
	}

	[Server]
	public EnemyContentObject GetRandomHazardToSpawn()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'EnemyContentObject GameManager::GetRandomHazardToSpawn()' called when server was not active");
			return default;
		}
		else
		{
			float randomFloat;
			int currentChance = 0;
			EnemyContentObject currentEnemy = null;

			randomFloat = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, 0, hazardSpawnTotalChance);

			// Same weighted pick over hazards; an active pick can still be swapped for a rare
			// variant.
			foreach (EnemyContentObject tempEnemy in GetCurrentWave().hazards)
			{
				currentChance = currentChance + tempEnemy.SpawnChance;

				if (randomFloat <= currentChance)
				{
					currentEnemy = tempEnemy;
					break;
				}
			}

			if (currentEnemy.IsActive())
			{
				return CheckForEnemyVariants(currentEnemy);
			}
			else
			{
				return GetRandomHazardToSpawn();
			}
		}
	}

	[Server]
	private EnemyContentObject CheckForEnemyVariants(EnemyContentObject _enemy)
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'EnemyContentObject GameManager::CheckForEnemyVariants(EnemyContentObject)' called when server was not active");
			return default;
		}
		else
		{
			// Gold is checked before money; each gets its own seeded roll that must equal 1, and
			// if neither hits, the base hazard is returned.
			if (_enemy.GoldEnemyVariant != null && _enemy.GoldEnemyVariant.IsActive())
			{
				if (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemyVariant, 0, 1000) == 1)
				{
					return _enemy.GoldEnemyVariant;
				}
			}

			if (_enemy.MoneyEnemyVariant != null && _enemy.MoneyEnemyVariant.IsActive())
			{
				if (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemyVariant, 0, 1000) == 1)
				{
					return _enemy.MoneyEnemyVariant;
				}
			}

			return _enemy;
		}
	}

	[Server]
	public void AddEnemyTokensLeftToKill(int _num)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::AddEnemyTokensLeftToKill(System.Int32)' called when server was not active");
		}
		else
		{
			// Raises the wave and biome kill counts together, for enemies added outside the wave
			// budget.
			waveEnemyTokens_LeftToKill = waveEnemyTokens_LeftToKill + _num;
			biomeEnemyTokens_LeftToKill = biomeEnemyTokens_LeftToKill + _num;
		}
	}

	public int GetTotalWaveTokensToSpawn()
    {
        return waveEnemyTokens_Total + waveHazardTokens_Total;
    }

    public int GetTotalWaveTokensLeftToKill()
	{
		return GetEnemyWaveTokensLeftToKill() + GetHazardWaveTokensLeftToKill();
	}

	/// <summary>
	/// Negative counters read as zero, which keeps the sums and checks below at zero or more.
	/// </summary>
	public int GetEnemyWaveTokensLeftToKill()
    {
		return Mathf.Max(0, waveEnemyTokens_LeftToKill);
    }

	public int GetHazardWaveTokensLeftToKill()
	{
		return Mathf.Max(0, waveHazardTokens_LeftToKill);
	}

	[Server]
	public int GetTotalWaveTokensLeftToSpawn()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Int32 GameManager::GetTotalWaveTokensLeftToSpawn()' called when server was not active");
			return default;
		}
		else
		{
			return GetEnemyWaveTokensLeftToSpawn() + GetHazardWaveTokensLeftToSpawn();
		}
	}

	public int GetEnemyWaveTokensLeftToSpawn()
	{
		return Mathf.Max(0, waveEnemyTokens_LeftToSpawn);
	}

	public int GetHazardWaveTokensLeftToSpawn()
	{
		return Mathf.Max(0, waveHazardTokens_LeftToSpawn);
	}

	[Server]
	public bool GetEnemiesAreDead_HazardsHaveSpawned()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean GameManager::GetEnemiesAreDead_HazardsHaveSpawned()' called when server was not active");
			return default;
		}
		else
		{
			// Hazards only need to have spawned, not to be killed, for the wave to count as
			// cleared.
			return (GetEnemyWaveTokensLeftToKill() <= 0 && GetHazardWaveTokensLeftToSpawn() <= 0);
		}
	}

	public float GetSpawnLoopChance()
	{
		// Capped at MAX_LOOP_ENEMY_SPAWN_CHANCE.
		return Mathf.Min((WaveNumber - StatsManager.WAVES_PER_LOOP) / StatsManager.WAVES_PER_LOOP * MAX_LOOP_ENEMY_SPAWN_CHANCE, MAX_LOOP_ENEMY_SPAWN_CHANCE);
	}

	[Server]
	private int TotalEnemiesInWaveEquation(int _add = 0)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Int32 GameManager::TotalEnemiesInWaveEquation(System.Int32)' called when server was not active");
			return default;

		}
		else
		{
			// For example, WaveNumber 2 with 1 player in loop 0: 2*0.8*6 = 9.6 truncates to 9, so
			// 35 + 9 + 0 = 44.
			return (STARTING_ENEMY_TOKEN_COUNT + (int)((WaveNumber + _add) * (GetRealGamePlayersCount() * 0.8f) * 6) + LoopCount * LOOP_ADDER_ENEMY_COUNT);
		}
	}

	[Server]
	private void SetEnemySpawnTotalChance()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetEnemySpawnTotalChance()' called when server was not active");
		}
		else
		{
			// Recomputed per wave from the new wave's enemies and hazards.
			enemySpawnTotalChance = 0;
			for (int i = 0; i < GetCurrentWave().enemies.Count; i++)
			{
				enemySpawnTotalChance = enemySpawnTotalChance + GetCurrentWave().enemies[i].SpawnChance;
			}

			hazardSpawnTotalChance = 0;
			for (int i = 0; i < GetCurrentWave().hazards.Count; i++)
			{
				hazardSpawnTotalChance = hazardSpawnTotalChance + GetCurrentWave().hazards[i].SpawnChance;
			}
		}
	}

	public string GetCurrentBiomeWaveCombo()
	{
		if (LoopCount <= 0)
		{
			// For example, "2-3", or "L1 2-3" once LoopCount is positive.
			return (BiomeIndex + 1).ToString() + "-" + WaveNumberInBiome.ToString();
		}
		else
		{
			return "L" + LoopCount.ToString() + " " + (BiomeIndex + 1).ToString() + "-" + WaveNumberInBiome.ToString();
		}
	}

	public float GetSpawnScreenWidth()
	{
		return spawnScreenWidth;
	}

	public float GetSpawnScreenHeight()
	{
		return spawnScreenHeight;

	}

	public float GetRaftScreenWidth()
	{
		return raftScreenWidth;

	}

	public float GetRaftScreenHeight()
	{
		return raftScreenHeight;

	}

	public List<GamePlayer> GetGamePlayers()
	{
		return gamePlayers;
	}

	public GamePlayer TryGetGamePlayer(int _index)
	{
		// Valid only because non-null players are packed below the real count.
		if (RealPlayerIndexCheck(_index))
		{
			return gamePlayers[_index];
		}

		return null;
	}

	public bool GetGamePlayerActive(int _index)
    {
		return RealPlayerIndexCheck(_index) && gamePlayersActive[_index];
	}

	public int GetFullGamePlayersCount()
	{
		return gamePlayers.Count;
	}

	public int GetGamePlayerCount()
	{
		// Never below 1, so a game-over check never passes with zero players required.
		return Mathf.Clamp(gamePlayerCountChecker, 1, 4);
	}

	public int GetRealGamePlayersCount()
	{
		int returnInt = 0;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i] != null)
			{
				returnInt = returnInt + 1;
			}
		}

		return returnInt;
	}

	public bool IsSinglePlayer()
    {
		return GetRealGamePlayersCount() <= 1;
	}

	public int GetGamePlayersAlive()
	{
		int returnInt = 0;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i] != null)
			{
				if (gamePlayers[i].GetLivingState() == LivingState.Normal)
				{
					returnInt = returnInt + 1;
				}
			}
		}

		return returnInt;
	}

	public int GetGamePlayersOnEventShip()
    {
		int returnInt = 0;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i] != null)
			{
				if (gamePlayers[i].GetOnEventShip())
				{
					returnInt = returnInt + 1;
				}
			}
		}

		return returnInt;
	}

	public BiomeContentObject GetCurrentBiome()
	{
		if (BiomeAlternate)
		{
			// Max(0) keeps a briefly negative BiomeIndex during debug jumps on the first choice.
			return biomeChoiceList[Mathf.Max(0, BiomeIndex)].biomeAlternate;
		}
		else
		{
			return biomeChoiceList[Mathf.Max(0, BiomeIndex)].biomeDefault;
		}
	}

	public WaveContentObject GetCurrentWave(int _offset = 0)
	{
		// In-biome wave 3 is swapped for the pool boss wave when one has been picked.
		if (WaveNumberInBiome == 3 && RandomBossIndex != -1)
		{
			return bossWaveHolderController.GetBossWaveFromIndex(RandomBossIndex);
		}

		if (GetCurrentBiome() != null && GetCurrentBiome().GetWaves() != null)
		{
			return GetWaveFromInBiomeIndex(WaveNumberInBiome, _offset);
		}

		return null;
	}

	public WaveContentObject GetWaveFromInBiomeIndex(int _waveNumber, int _offset = 0)
    {
		// Converts the 1-based wave number to an index clamped to the list; with 4 waves, wave 0
		// maps to 0 and wave 6 to 3.
		int waveIndex = Mathf.Min(_waveNumber - 1 + _offset, GetCurrentBiome().GetWaves().Count - 1);
		return GetCurrentBiome().GetWaves()[Mathf.Max(0, waveIndex)];
	}

	public bool GetGameOver()
	{
		return gameOver;
	}

	public float GetWindSpeed(bool _overrideSafeBiome = false)
	{
		// Ships report no wind unless the caller overrides it.
		if (IsSafeBiome() && !_overrideSafeBiome)
		{
			return 0;
		}
		else
		{
			return windSpeed;
		}
	}

	public float GetWindDirection()
	{
		return windDirection;
	}

	public Vector2 GetWindDirectionVector(float _offset)
    {
		// Rotates (1,1,1) about z, normalizes it and drops z on conversion, so 0 degrees points
		// along the x = y diagonal.
		return (Quaternion.Euler(new Vector3(0, 0, windDirection + _offset)) * Vector3.one).normalized;
	}

	public CameraController GetMainCamera()
	{
		return mainCamera;
	}

	public GamePlayer GetLocalGamePlayer()
	{
		return localGamePlayer;
	}

	public int GetLocalRoomPlayerIndex()
	{
		return localRoomPlayerIndex;
	}

	public EnemySpawnController GetEnemySpawnController()
	{
		return enemySpawnController;
	}

	public Vector2 GetPlayerMaxDistanceSize()
	{
		return playerMaxDistanceSize;
	}

	public Vector2 GetPlayerMaxDistanceOffset()
	{
		return playerMaxDistanceOffset;
	}

	public Vector2 GetOffscreenDistance()
	{
		// For example, (20,20) gives (24,24).
		return playerMaxDistanceSize * 1.2f;
	}

	[Server]
	public bool CanSpawnWaveEnemies()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean GameManager::CanSpawnWaveEnemies()' called when server was not active");
			return default;
		}
		else
		{
			if (GetGameOver())
			{
				return false;
			}
			else
			{
				// Per-wave cap with extras per player; 0 or less means no wave cap, but the global
				// MAX_ENEMIES still applies.
				int localSpawnMax = GetCurrentWave().MaxEnemies + GetCurrentWave().MaxEnemiesAddPerPlayer * (GetRealGamePlayersCount() - 1);
				if (enemySpawnController.GetEnemyDictionaryCount() > MAX_ENEMIES ||
					(localSpawnMax > 0 && enemySpawnController.GetEnemyDictionaryCount() > localSpawnMax))
				{
					return false;
				}
				else if (waveTime < WAVE_TIME_ENEMY_SPAWN && WaveNumber != 1 && WaveNumberInBiome != 3 && WaveNumberInBiome != 4)
				{
					return false;
				}

				// Infinite waves keep spawning without tokens; any biome event stops spawns.
				return (GetTotalWaveTokensLeftToSpawn() > 0 || GetCurrentWave().TokenType == WaveTokenType.Infinite) && currentBiomeEventType == BiomeEventType.None;
			}
		}
	}

	[Server]
	public bool CanGoToNextWave()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean GameManager::CanGoToNextWave()' called when server was not active");
			return default;

		}
		else
		{
			if (!GetGameOver())
			{
				if (GetEnemiesAreDead_HazardsHaveSpawned())
				{
					if (currentBiomeEventType == BiomeEventType.None || currentBiomeEventType == BiomeEventType.Debug)
					{
						// Tokens alone are not enough; live wave enemies also block the next wave.
						return !enemySpawnController.CheckIfWaveEnemiesStillExit();
					}
				}
			}

			return false;
		}
	}

	public BiomeEventType GetCurrentBiomeEventType()
	{
		return currentBiomeEventType;
	}

	public bool IsShopEvent()
	{
		// Shop events are the deals and gear ships; IsSafeBiome adds the dreams ship.
		return (currentBiomeEventType == BiomeEventType.ShipOfDeals || currentBiomeEventType == BiomeEventType.ShipOfGear);
	}

	public bool IsSafeBiome()
    {
		return (currentBiomeEventType == BiomeEventType.ShipOfDeals || currentBiomeEventType == BiomeEventType.ShipOfDreams || currentBiomeEventType == BiomeEventType.ShipOfGear);
    }
	
	//1 = next biome, 2 = biome after that
	public BiomeChoice GetBiomeChoice(int _offset = 1)
	{
		// Wraps around the list; with 5 choices, BiomeIndex 4 and offset 2 give index 1.
		int index = BiomeIndex + _offset;

		while (index >= biomeChoiceList.Count)
		{
			index = index - biomeChoiceList.Count;
		}

		if (index < 0)
		{
			index = 0;
		}

		return biomeChoiceList[index];
	}

	public BiomeContentObject GetBiomeFromType(BiomeType _biomeType)
	{
		// Returns the first match, checking the default before the alternate of each choice; null
		// when none match.
		foreach (BiomeChoice bC in biomeChoiceList)
		{
			if (bC.biomeDefault.Biome == _biomeType)
			{
				return bC.biomeDefault;
			}
			else if (bC.biomeAlternate.Biome == _biomeType)
			{
				return bC.biomeAlternate;
			}
		}

		return null;
	}

	public SailorRescueShipController GetSailorRescueShip()
    {
		return sailorRescueShipController;
	}

	public CameraTargetType GetCameraTargetType()
	{
		return cameraTargetType;
	}

	public Vector3 GetCameraLookAtTopPosition()
    {
		return cameraLookAtTopTrans.position;
	}

	public ShopShipController GetShopShipController()
	{
		return shopShipController;
	}

	public GearShipController GetGearShipController()
	{
		return gearShipController;
	}

	public LoopShipController GetLoopShipController()
	{
		return loopShipController;
	}

	public EventShipController GetEventShipController()
	{
		// Any other event type falls back to the shop ship.
		if (GetCurrentBiomeEventType() == BiomeEventType.ShipOfDreams)
        {
			return GetLoopShipController();
		}
		else if (GetCurrentBiomeEventType() == BiomeEventType.ShipOfGear)
		{
			return GetGearShipController();
		}
		else
		{
			return GetShopShipController();
		}
	}

	public GameCanvasController GetGameCanvas()
	{
		return gameCanvas;
	}

	public int GetArcadeScore()
	{
		return ArcadeScore;
	}

	public string GetRunID()
	{
		return runID;
	}

	public float GetBossHealth()
	{
		return bossHealth;
	}

	public float GetBossHealthMax()
	{
		return bossHealthMax;
	}

	public float GetEnemySpeedMultiplier()
	{
		return enemySpeedMultiplier;
	}

	public EnemyController GetCurrentBoss()
	{
		return currentBoss;
	}

	public Vector3 GetTutorialDummySpawnPoint(int _index)
    {
		// Out-of-range indices give Vector3.zero.
		if (_index < tutorialDummySpawnPoints.Length && _index >= 0)
        {
			return tutorialDummySpawnPoints[_index].position;
		}

		return Vector3.zero;
    }

	[Server]
	public void GenerateRandomBossWaveIndex()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::GenerateRandomBossWaveIndex()' called when server was not active");
		}
		else
		{
			// The boss pool is refreshed for the current loop first.
			bossWaveHolderController.CheckIfNewLoop();

			if (GetHazardLevelDefault() && GetCurrentBiome().Biome != BiomeType.BloodSea && WaveNumberInBiome == 3)
			{
				// On wave 3, RandomBossIndex is still -1 from wave 2, so GetCurrentWave gives the
				// biome's own third wave; if its boss already appeared, or a roll passes the
				// biome's pool chance, a pool boss replaces it.
				if (bossWaveHolderController.GetBossIsInList(GetCurrentWave().MainEnemyType) || 
					RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.BossWave, 0, 1) <= GetCurrentBiome().GetBossWavePoolChance())
				{
					RandomBossIndex = bossWaveHolderController.GetRandomBossWaveIndex();
				}
				else
				{
					UseDefaultBoss();
				}
			}
			else
			{
				UseDefaultBoss();
			}
		}
	}

	private void UseDefaultBoss()
    {
		RandomBossIndex = -1;

		if (WaveNumberInBiome == 3)
		{
			// Records the default boss so a later third wave with the same main enemy is replaced
			// from the pool.
			bossWaveHolderController.AddBossSpawned(GetCurrentWave().MainEnemyType);
		}
	}

	public void SetLocalPlayerInChestIndex(int _index)
    {
		localPlayerInChestIndex = _index;
		Debug.Log("LOCAL PLAYER IN CHEST: " + _index);
	}

	public bool GetLocalPlayerInChestValid(int _localIndex)
	{
		// -1 means no one holds the chest, so every local index is valid.
		return localPlayerInChestIndex == -1 || localPlayerInChestIndex == _localIndex;
	}

	public int GetStartingGamePlayerCount()
    {
		if (startingGamePlayerCount <= 0)
		{
			return GetRealGamePlayersCount();
		}

		return startingGamePlayerCount;
	}

	public bool GetTutorialRun()
	{
		return tutorialRun;
	}

	public int GetHazardLevel()
    {
		return hazardLevel;
    }

	public bool GetHazardLevelDefault()
	{
		// True at the maximum hazard level or in any loop.
		return GetHazardLevel() >= StatsManager.Instance.GetPathToKrakenWinsNeeded() + 1 || LoopCount > 0;
	}

	public int GetBiomeChoiceListCount()
    {
		return biomeChoiceList.Count;
    }

	public WeaponType GetSinglePlayerWeapon()
    {
		WeaponType weaponTemp = WeaponType.Blank;
		GamePlayer singlePlayer = TryGetGamePlayer(0);

		// Returns Blank unless exactly one real player exists in slot 0.
		if (IsSinglePlayer() && singlePlayer != null)
        {
			weaponTemp = singlePlayer.GetCurrentWeaponContentObject().Weapon;
		}

		return weaponTemp;
	}

	public RaftType GetSinglePlayerRaft()
	{
		RaftType raftTemp = RaftType.Null;
		GamePlayer singlePlayer = TryGetGamePlayer(0);

		if (IsSinglePlayer() && singlePlayer != null)
		{
			raftTemp = singlePlayer.GetSuperRaftContentObject().RaftType;
		}

		return raftTemp;
	}

	public bool GetLeaveBeforeLoop()
    {
		return leaveBeforeLoop;
	}

	[Server]
	public bool GetPlayersStalling()
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean GameManager::GetPlayersStalling()' called when server was not active");
			return default;
		}
		else
		{
			return playersStalling;
		}
	}

	public void SetSpawnScreenDimensions(float _width, float _height)
	{
		spawnScreenWidth = _width;
		spawnScreenHeight = _height;
	}

	public void SetRaftScreenDimensions(float _width, float _height)
	{
		raftScreenWidth = _width;
		raftScreenHeight = _height;
	}

	public void AddGamePlayer(GamePlayer _player)
	{
		gamePlayers.Add(_player);
		// Each registration counts toward the ready total TryToStartGame waits for.
		readyCount = readyCount + 1;
	}

	public void SetLocalGamePlayer(GamePlayer _gamePlayer)
	{
		localGamePlayer = _gamePlayer;
		// Requires a non-null player, whose index becomes localRoomPlayerIndex.
		localRoomPlayerIndex = _gamePlayer.GetPlayerIndex();
	}

	[Server]
	private void SetCurrentBiomeEventType(BiomeEventType _biomeEventType, bool _actualEvent = false)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetCurrentBiomeEventType(BiomeEventType,System.Boolean)' called when server was not active");
		}
		else
		{
			currentBiomeEventType = _biomeEventType;
			// Only real events update lastBiomeEventType; None and Debug resets do not.
			if (_actualEvent)
            {
				lastBiomeEventType = _biomeEventType;
			}
		}
	}

	public void SetCameraTargetType(CameraTargetType _cameraTarget)
	{
		// Only the server writes it; clients follow through the SyncVar hook.
		if (isServer)
		{
			cameraTargetType = _cameraTarget;
		}
	}

	[Server]
	public void SetEnemySpeedMultiplier(float _speed)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetEnemySpeedMultiplier(System.Single)' called when server was not active");
		}
		else
		{
			enemySpeedMultiplier = _speed;
		}
	}

	[Server]
	public void SetPlayersStalling(bool _on)
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetPlayersStalling(System.Boolean)' called when server was not active");
		}
		else
		{
			playersStalling = _on;
		}
	}

	public void SetGamePlayerActive(int _statIndex, bool _on = true)
    {
		// Ignores indices outside the real player count.
		if (RealPlayerIndexCheck(_statIndex))
		{
			gamePlayersActive[_statIndex] = _on;
		}
	}

	public void OnCameraTargetType(CameraTargetType _oldTarget, CameraTargetType _newTarget)
	{
		// ChestMenu is not passed on to the camera.
		if (_newTarget != CameraTargetType.ChestMenu)
		{
			mainCamera.SetCameraTargetType(_newTarget);
		}
	}

	private void ToggleGameTimer(bool _on)
    {
		gameTimerActive = _on;
	}

	public string GetGameTime()
	{
		return FormatTime(gameTimer);
	}

	public static string FormatTime(float _time)
	{
		// For example, 75.5 seconds: 75 gives 01:15, then 500 ms out of 1000 becomes 50
		// hundredths, so "01:15:50".
		int sec = (int)_time;

		int minutes = sec / 60;
		int seconds = sec % 60;
		float milliseconds = _time * 1000;

		milliseconds = milliseconds % 1000;
		milliseconds = (int)System.Math.Round(milliseconds / 10);

		// A fraction that rounds up to 100 hundredths is shown as 00, without carrying into the
		// seconds.
		if (milliseconds == 100f)
        {
			milliseconds = 0;
		}

		return $"{minutes:00}:{seconds:00}:{milliseconds:00}";
	}

	public static string FormatTime_Hours(float _time)
	{
		int sec = (int)_time;

		// For example, 3725 seconds gives "01:02:05".
		int hours = sec / 3600;
		int remainder = sec % 3600;
		int minutes = remainder / 60;
		int seconds = remainder % 60;

		return $"{hours:00}:{minutes:00}:{seconds:00}";
	}

	[Server]
	public void AddBossHealth(float _health)
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::AddBossHealth(System.Single)' called when server was not active");
		}
		else
		{
			// Raises both current and max, so the bar's ratio stays meaningful as swarm tokens are
			// added.
			bossHealth = bossHealth + _health;
			bossHealthMax = bossHealthMax + _health;
		}
	}

	[Server]
	private void ResetBossHealth()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::ResetBossHealth()' called when server was not active");
		}
		else
		{
			bossHealth = 0;
			bossHealthMax = 0;
		}
	}

	[Server]
	public void LoseBossHealth(float _damage)
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::LoseBossHealth(System.Single)' called when server was not active");
		}
		else
		{
			bossHealth = bossHealth - _damage;
		}
	}

	[ClientRpc]
	private void RpcToggleBossHealth(bool _on)
    {
		// Runs on each client using that client's current wave for the name.
		gameCanvas.GetBossHealthBarController().ToggleBossHealthBar(_on, GetCurrentWave().GetBossName());
	}

	public void BossIntroStart(EnemyController _enemy, float _time, CameraTargetType _cameraTargetType = CameraTargetType.BossSpawnPoint, bool _useAnimeWhiteLines = false)
	{
		currentBoss = _enemy;

		// Points the camera and enters a cutscene; BossIntroFinish restores both after _time.
		SetCameraTargetType(_cameraTargetType);
		CutsceneManager.Instance.SetInCutscene(true);

		if (_useAnimeWhiteLines)
        {
			gameCanvas.CallBossAnimeWhiteLinesIntro();
        }

		StartCoroutine(BossIntroFinish(_time));
	}

	public IEnumerator BossIntroFinish(float _time)
	{
		yield return CoolFunctions.GetWait(_time);

		SetCameraTargetType(CameraTargetType.Players);
		CutsceneManager.Instance.SetInCutscene(false);
	}

	public void BossOuttroStart(EnemyController _enemy, bool _scoreCount, int _playerIndex, float _time, CameraTargetType _cameraTargetType = CameraTargetType.BossSpawnPoint)
	{
		// Hides the bar locally before the outro camera move.
		gameCanvas.GetBossHealthBarController().ToggleBossHealthBar(false, GetCurrentWave().GetBossName());
		currentBoss = _enemy;

		SetCameraTargetType(_cameraTargetType);
		CutsceneManager.Instance.SetInCutscene(true);

		StartCoroutine(BossOutroFinish(_time, _scoreCount, _playerIndex));
	}

	public IEnumerator BossOutroFinish(float _time, bool _scoreCount, int _playerIndex)
	{
		yield return CoolFunctions.GetWait(_time);

		SetCameraTargetType(CameraTargetType.Players);
		CutsceneManager.Instance.SetInCutscene(false);

		// Death effects fire only after the outro, then the boss reference is cleared.
		if (currentBoss != null)
        {
			currentBoss.EnemyDeathEffects(_scoreCount, _playerIndex);
		}

		currentBoss = null;
	}

	[ClientRpc]
	private void RpcFinishRunBeforeLoop()
    {
		// Runs once per peer even if WaveOver reported more than once.
		if (!leaveBeforeLoop)
        {
			leaveBeforeLoop = true;
			StartCoroutine(FinishRunBeforeLoopDialogue());
		}
    }

	private IEnumerator FinishRunBeforeLoopDialogue()
    {
		CutsceneManager.Instance.SetInCutscene(true);

		// Picks the dialogue by past wins, capped at the last entry; with 3 dialogues and 5 wins,
		// index 2 is used. Wins are then incremented.
		int _dialogueIndex = Mathf.Min(endBeforeLoopDialogue.Count - 1, StatsManager.Instance.GetKrakenSwarmWins());
		StatsManager.Instance.GainKrakenSwarmWins(1);

		yield return CoolFunctions.GetWait(0.75f);
		MainManager.Instance.QuickDialoguePopup(PortraitDialogueType.Tutorial, endBeforeLoopDialogue[_dialogueIndex],
			ContentManager.Instance.GetNPC(NPCType.Buffle), ContentManager.Instance.GetNPC(NPCType.Crecia), MainManager.Instance.GetPlayerDialogueName());

		// Waits until no pause or popup is open, so the game over follows the dialogue.
		while (PauseManager.Instance.Paused || PopupManager.Instance.GetCurrentPopup() != null)
		{
			yield return CoolFunctions.GetWait(0.1f);
		}

		earlyGameOver = true;
	}

	[Server]
	private void SetupHazardLevel()
    {
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameManager::SetupHazardLevel()' called when server was not active");
		}
		else
		{
			// The hazard level is the kraken wins, capped at one above the wins needed; for
			// example, 7 wins with 3 needed gives 4.
			int _hazardLevel = Mathf.Min(StatsManager.Instance.GetKrakenSwarmWins(), StatsManager.Instance.GetPathToKrakenWinsNeeded() + 1);

			if (OptionsManager.Instance.GetIgnoreProgression())
            {
				_hazardLevel = StatsManager.Instance.GetPathToKrakenWinsNeeded() + 1;
			}

			RpcSetupHazardLevel(_hazardLevel);
		}
    }

	[ClientRpc]
	private void RpcSetupHazardLevel(int _hazardLevel)
    {
		hazardLevel = _hazardLevel;
	}

	public bool GetSuperKrakenUnlocked()
    {
		return StatsManager.Instance.UnlockedSuperKraken() || OptionsManager.Instance.GetIgnoreProgression();
    }

	public void EndTutorial()
	{
		// Marks completion once and plays the ending dialogue, which sets earlyGameOver with the
		// Tutorial type.
		if (!tutorialEnded)
		{
			tutorialEnded = true;
			StatsManager.Instance.SetGameTutorialCompleted(true);
			StartCoroutine(EndTutorialDialogue());
		}
	}

	private IEnumerator EndTutorialDialogue()
	{
		yield return CoolFunctions.GetWait(0.75f);
		MainManager.Instance.QuickDialoguePopup(PortraitDialogueType.Tutorial, endTutorialDialogue,
			ContentManager.Instance.GetNPC(NPCType.Buffle), ContentManager.Instance.GetNPC(NPCType.Crecia), "");

		while (PauseManager.Instance.Paused || PopupManager.Instance.GetCurrentPopup() != null)
		{
			yield return CoolFunctions.GetWait(0.1f);
		}

		earlyGameOver = true;
	}

	private IEnumerator TutorialShowBuilding()
	{
		yield return CoolFunctions.GetWait(5f);
		MainManager.Instance.GetTutorialInfoController().Event_Build();
	}

	protected void CheckForLoopAchievements()
    {
		// At most one unlock per call, the highest missing; LoopCount 3 with none earned unlocks
		// loop_3 only.
		if (LoopCount >= 3 && !AchievementManager.Instance.HasAchievement("loop_3"))
        {
			AchievementManager.Instance.UnlockAchievement("loop_3");
		}
		else if (LoopCount >= 2 && !AchievementManager.Instance.HasAchievement("loop_2"))
		{
			AchievementManager.Instance.UnlockAchievement("loop_2");
		}
		else if (LoopCount >= 1 && !AchievementManager.Instance.HasAchievement("loop_1"))
		{
			AchievementManager.Instance.UnlockAchievement("loop_1");
		}
	}

	[Command(requiresAuthority = false)]
	public void CmdTextLogMessage(TextLogMessageType _textLogMessageType, int _playerIndex, TrinketType _trinketType)
	{
		RpcTextLogMessage(_textLogMessageType, _playerIndex, _trinketType);
	}

	[ClientRpc]
	public void RpcTextLogMessage(TextLogMessageType _textLogMessageType, int _playerIndex = -1, TrinketType _trinketType = TrinketType.BLANK)
	{
		MainManager.Instance.GetTextLogController().CreateTextLogMessage(_textLogMessageType, _playerIndex, _trinketType);
	}

	private void WindDirectionFlow()
	{
		if (isServer)
		{
			// Integer Random.Range(-2, 2) yields -2..1, so the server drifts the direction by up
			// to about 2 degrees per second.
			windDirection = windDirection + UnityEngine.Random.Range(-2, 2) * Time.deltaTime;
		}

		// Every peer applies the synced direction and speed to the wind zone and particles.
		windZone.transform.localEulerAngles = new Vector3(windDirection + 90, 270, 0);

		windParticleVelocity.speedModifier = windSpeed;
		windParticleEmitter.rateOverTime = 0.5f * windSpeed;
		windParticleTrans.localEulerAngles = new Vector3(0, 0, windDirection - 90);

		windZone.windMain = windSpeed * 5f;
	}

	public void RemoveDisconnectedPlayer(GamePlayer _player)
	{
		if (gamePlayers.Contains(_player))
		{
			gamePlayers.Remove(_player);
		}
	}

	public static IEnumerator DestroyObjectCallCommand(GameObject _object, float _time)
	{
		yield return CoolFunctions.GetWait(_time);
		// Sends the destroy request through the singleton after the delay.
		Instance.CmdDestroyObject(_object);
	}

	[Command(requiresAuthority = false)]
	public void CmdDestroyObject(GameObject _object)
	{
		NetworkServer.Destroy(_object);
	}

	private void SetupPlayerZoneBox()
	{
		playerZoneBox.enabled = false;
	}

	public bool CheckIfInPlaySpace(Vector2 _pos, float _offset = 0f)
    {
		// Each bound is moved by _offset; with size 20, offset 0 and _offset 2, x must lie between
		// -22 and 18.
		if (_pos.x < playerMaxDistanceSize.x + playerMaxDistanceOffset.x - _offset && _pos.x > -playerMaxDistanceSize.x + playerMaxDistanceOffset.x - _offset &&
			_pos.y < playerMaxDistanceSize.y + playerMaxDistanceOffset.y - _offset && _pos.y > -playerMaxDistanceSize.y + playerMaxDistanceOffset.y - _offset)
        {
			return true;
        }

		return false;
    }

	public static bool RealPlayerIndexCheck(int _index)
    {
		// Static check against the singleton's non-null count; it is valid because players are
		// packed first.
		return (_index >= 0 && _index < Instance.GetRealGamePlayersCount());
	}

	public bool DoesLocalGhostPlayerExist()
    {
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			// True if a locally owned player is not in the Normal living state.
			if (gamePlayers[i] != null && gamePlayers[i].GetLivingState() != LivingState.Normal && gamePlayers[i].GetIsOwned())
			{
				return true;
			}
		}

		return false;
	}

	[ClientRpc]
	private void RpcSetRunModType(RunModType _runModType)
	{
		OptionsManager.Instance.SetRunModType(_runModType);
	}

	private void SetupPlayerStuffAtStart()
	{
		for (int i = 0; i < 4; i++)
		{
			// All four slots are refreshed; weekly runs override character and weapon but keep
			// each slot's skin.
			if (OptionsManager.Instance.GetWeeklyActive())
			{
				MainManager.Instance.RefreshCharacterAppearance(i, ContentManager.Instance.GetWeeklyCharacter().CharacterOrder, MainManager.Instance.GetSkinIndex(i));
				MainManager.Instance.RefreshWeaponAppearance(i, ContentManager.Instance.GetWeeklyWeapon().WeaponOrder);
			}
			else
			{
				MainManager.Instance.RefreshCharacterAppearance(i, MainManager.Instance.GetEquippedCharacterIndex(i), MainManager.Instance.GetSkinIndex(i));
				MainManager.Instance.RefreshWeaponAppearance(i, MainManager.Instance.GetEquippedWeaponIndex(i));
			}
		}
	}
}
