/*
 * Runs server-side spawning of wave enemies, hazards, lightning-rod bonus enemies and souls, using
 * one pool per enemy name built in Start. On the server, Start launches three endless coroutines,
 * and Update drives spawn-time scaling and a stall speed-up. Wave enemies and hazards are tracked
 * in enemyDictionary under an int index from GenerateNewEnemyIndex. Index lookups, random
 * targeting, the stall check and the wave-alive check all read that dictionary. Spawn positions
 * come from four corner transforms plus boss and wind-apex points, with most random draws taken
 * from RandomSeedManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JamesFrowen.Spawning;
using Mirror;
using UnityEngine;

public class EnemySpawnController : NetworkBehaviour
{
    /// <summary>
    /// Indices run from 0 up to and including this value, then wrap back to 0, so 800001 values are
    /// handed out before any repeats.
    /// </summary>
    private const int ENEMY_INDEX_MAX = 800000;
    /// <summary>
    /// The stall speed-up only advances while enemyDictionary holds this many entries or fewer.
    /// </summary>
    private const int MAX_ENEMIES_BEFORE_SPEED_UP = 5;
    private const float MAX_ENEMY_MULTIPLIER_SPEED = 5.0f;
    private const float MIN_SPAWN_TIME = 0.05f;
    private const float TIME_UNTIL_SPEED_UP = 36f;
    /// <summary>
    /// Gap between later speed-up steps. It is also the numerator of the lightning-rod spawn
    /// interval.
    /// </summary>
    private const float TIME_UNTIL_SPEED_UP_AFTER = 10.0f;
    private const float TIME_TO_SPEED_UP = 1.2f;
    /// <summary>
    /// Multiplies the corner y values for LeftOrRight spawns, which pulls the range toward world y
    /// 0. For example, corners at y -10 and 10 give a range of -6.7 to 6.7.
    /// </summary>
    private const float LEFT_RIGHT_SPAWN_POS_TIGHTENER = 0.67f;

    [Header("Offsets")]
    [SerializeField]
    private float wallSpawnOffset = 1;
    [SerializeField]
    private Vector2 waveApexSpawnOffset = new Vector2(9, 1.5f);
    [SerializeField]
    private float waveApexDistanceY = 25;

    [Header("Values")]
    [SerializeField]
    private bool active = true;
    [SerializeField]
    private float timeToSpawn = 2.0f;
    [SerializeField]
    private float decreaseSpawnPerWave = 0.15f;
    /// <summary>
    /// The next index GenerateNewEnemyIndex will return.
    /// </summary>
    private int lastEnemyIndex;

    [Header("Spawn Points")]
    [SerializeField]
    private Transform topRightSpawnPoint;
    [SerializeField]
    private Transform topLeftSpawnPoint;
    [SerializeField]
    private Transform botRightSpawnPoint;
    [SerializeField]
    private Transform botLeftSpawnPoint;
    [SerializeField]
    private Transform windApexPoint;
    [SerializeField]
    private Transform topCenterBossSpawnPoint;
    [SerializeField]
    private Transform topCenterBossEntranceSpawnPoint;
    /// <summary>
    /// Seconds counted by the stall logic. It is reset to 0 on every spawn tick where wave enemies
    /// may spawn, and after each speed-up step.
    /// </summary>
    [SerializeField]
    private float timeUntilSpeedMultiplier;

    /// <summary>
    /// Successful spawns for the current wave content, reset when the wave changes.
    /// CreateBossSpawnPosition reads it to pick each boss's slot.
    /// </summary>
    [SerializeField]
    private int enemySpawnCount;

    /// <summary>
    /// Set once SetupEnemyPools has run, so OnDisable only disposes pools that exist.
    /// </summary>
    private bool poolsSetup;

    [Header("Enemies")]
    [SerializeField]
    private EnemyContentObject lightningEnemyContent;
    [SerializeField]
    private List<EnemyContentObject> enemyContentObjects = new List<EnemyContentObject>();
    /// <summary>
    /// Filled in Start with one pool per TypeName from enemyContentObjects.
    /// </summary>
    private Dictionary<EnemyName, MirrorPrefabPool> enemyPools = new Dictionary<EnemyName, MirrorPrefabPool>();
    /// <summary>
    /// Only the first SpawnEnemy overload adds entries here, and RemoveEnemyFromDictionary takes
    /// them out. Indices must be unique among tracked enemies because Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    private Dictionary<int, EnemyController> enemyDictionary = new Dictionary<int, EnemyController>();
    [SerializeField]
    private List<int> randomEnemyLookerList = new List<int>();

    /// <summary>
    /// First delay before the lightning-rod loop. Later it is reassigned to 10 divided by the rod
    /// count.
    /// </summary>
    private float lightningRodSpawnTimer = 10.0f;
    private float soulSpawnTimer = 10.0f;

    /// <summary>
    /// Both SpawnEnemy overloads write the TryGetValue result here, which is null when the name has
    /// no pool.
    /// </summary>
    private MirrorPrefabPool spawnPool;
    /// <summary>
    /// Multiplies the wave's SpawnTime in ScaledValue waves. It is reset to 1 only when the current
    /// wave isn't ScaledValue, so it keeps compounding across consecutive ScaledValue waves.
    /// </summary>
    private float waveScalingMultiplier = 1;
    private float waveScalingTime;

    /// <summary>
    /// Last wave reference the spawn loop saw. A different reference marks new wave content.
    /// </summary>
    private WaveContentObject currentWaveContent;

    private void Start()
    {
        // Pools are built on every instance, client or server, before the server coroutines start
        // drawing from them.
        SetupEnemyPools();

        if (isServer)
        {
            StartCoroutine(EnemySpawnCoroutine());
            StartCoroutine(LightningRodSpawnCoroutine());
            StartCoroutine(SoulsSpawnCoroutine());
        }

        // For example, corners 20 units apart horizontally and 12 apart vertically pass 400 and
        // 144.
        GameManager.Instance.SetSpawnScreenDimensions( //Square Distance between left and right and top and bot for spawn points for an Oval cutoff.
            Mathf.Pow(CoolFunctions.SmartDistance(topLeftSpawnPoint.position, topRightSpawnPoint.position),2),
            Mathf.Pow(CoolFunctions.SmartDistance(topLeftSpawnPoint.position, botLeftSpawnPoint.position), 2));

        if (OptionsManager.Instance.GetTutorialActive())
        {
            // The coroutines keep running, but the enemy and lightning loops check active and skip
            // spawning. The soul loop does not check active.
            SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (poolsSetup)
        {
            DisposePools();
        }
    }

    private void Update()
    {
        if (isServer)
        {
            // Both run every frame, and only on the server.
            WaveScaleLogic();
            EnemySpeedMultiplierLogic();
        }
    }

    [Server]
    private IEnumerator EnemySpawnCoroutine()
    {
        //Wait to fix spawn editor bug
        yield return CoolFunctions.GetWait(2f);

        // The loop never ends. The wait at the bottom runs every iteration, so while spawning is
        // blocked the loop polls at the current spawn interval.
        while (true)
        {
            if (NetworkServer.active && active && GameManager.Instance.CanSpawnWaveEnemies())
            {
                // Because this resets every spawnable tick, stall time only builds up once wave
                // enemies can no longer spawn.
                timeUntilSpeedMultiplier = 0;
                bool newContent = false;
                if (currentWaveContent != GameManager.Instance.GetCurrentWave())
                {
                    enemySpawnCount = 0;
                    currentWaveContent = GameManager.Instance.GetCurrentWave();
                    newContent = true; //This is for if a wave is a boss, and to wait for all the minions to spawn in first.
                }

                //New content needed due to client wave match sometimes taking too long and the players count would be wrong.
                int spawnLoopMax = GameManager.Instance.GetGamePlayersAlive();
                // Non-boss waves spawn one per living player each tick. A boss wave spawns
                // StartingEnemies on the tick the wave changed (for example 3 minions), then one
                // per tick.
                if (currentWaveContent.waveType == WaveType.Boss)
                {
                    if (currentWaveContent.StartingEnemies > 0 && newContent)
                    {
                        spawnLoopMax = currentWaveContent.StartingEnemies;
                    }
                    else
                    {
                        spawnLoopMax = 1;
                    }
                }

                //Loop for the users alive
                for (int i = 0; i < spawnLoopMax; i++)
                {
                    //Decide what to spawn
                    EnemyContentObject enemyContent;
                    EnemyTokenType tokenType = DecideTokenToSpawn();
                    // A Hazard draw falls back to a regular enemy when the wave lists no hazards.
                    // The type is then forced to Enemy so the token accounting matches what
                    // spawned.
                    if (tokenType == EnemyTokenType.Hazard && GameManager.Instance.GetCurrentWave().hazards.Count > 0)
                    {
                        enemyContent = GameManager.Instance.GetRandomHazardToSpawn();
                    }
                    else
                    {
                        enemyContent = GameManager.Instance.GetRandomEnemyToSpawn();
                        tokenType = EnemyTokenType.Enemy;
                    }
                    int enemyIndex = GenerateNewEnemyIndex();
                    if (enemyContent != null)
                    {
                        // Each iteration draws a fresh position, and boss slots depend on
                        // enemySpawnCount, which goes up only after a spawn.
                        Vector3 spawnPos = CreateEnemySpawnPosition(enemyContent.SpawnType); //New Random After Each.
                        SpawnEnemy(tokenType, enemyContent.TypeName, spawnPos, false, enemyIndex);
                        enemySpawnCount++;
                    }
                }
            }
            
            // Recomputed each tick so that wave changes and scaling take effect right away.
            float spawnTime = GetSpawnTime();
            yield return CoolFunctions.GetWait(spawnTime);
        }
    }

    /// <summary>
    /// Tracked spawn. It pulls the object from the pool and spawns it on the network, then sets up
    /// index, wave number and token type. It then records the enemy in enemyDictionary and reports
    /// its token cost to GameManager. It returns null when the name has no pool.
    /// </summary>
    [Server]
    public EnemyController SpawnEnemy(EnemyTokenType _tokenType, EnemyName _enemyName, Vector3 _spawnPos, bool _bossMinion = false, int _enemyIndex = -1)
    {
        enemyPools.TryGetValue(_enemyName, out spawnPool);
        if (spawnPool != null)
        {
            EnemyController sEnemyObject = spawnPool.Spawn(_spawnPos).GetComponent<EnemyController>();
            NetworkServer.Spawn(sEnemyObject.gameObject);

            // -1 means the caller did not reserve an index.
            if (_enemyIndex == -1)
            {
                _enemyIndex = GenerateNewEnemyIndex();
            }
            sEnemyObject.SetupSpawnValues(_enemyIndex, GameManager.Instance.WaveNumber, _bossMinion);
            sEnemyObject.SetEnemyTokenType(_tokenType);
            enemyDictionary.Add(_enemyIndex, sEnemyObject);

            GameManager.Instance.EnemySpawned(_tokenType, sEnemyObject.GetEnemyContentObject().TokenCost);
            return sEnemyObject;
        }
        return null;
    }

    /// <summary>
    /// Bonus spawn. The token type is fixed to Bonus, the enemy is not added to enemyDictionary,
    /// and nothing is reported to GameManager. These enemies therefore never count toward
    /// GetEnemyDictionaryCount, the stall check or index lookups.
    /// </summary>
    [Server]
    public EnemyController SpawnEnemy(EnemyName _enemyName, Vector3 _spawnPos, int _enemyIndex = -1)
    {
        enemyPools.TryGetValue(_enemyName, out spawnPool);
        if (spawnPool != null)
        {
            if (_enemyIndex == -1)
            {
                _enemyIndex = GenerateNewEnemyIndex();
            }

            EnemyController sEnemyObject = spawnPool.Spawn(_spawnPos).GetComponent<EnemyController>();
            NetworkServer.Spawn(sEnemyObject.gameObject);
            sEnemyObject.SetupSpawnValues(_enemyIndex, GameManager.Instance.WaveNumber, false);
            sEnemyObject.SetEnemyTokenType(EnemyTokenType.Bonus);
            return sEnemyObject;
        }
        return null;
    }

    [Server]
    public void RemoveEnemyFromDictionary(int _enemyIndex) {
        // Removing an unknown index changes nothing.
        enemyDictionary.Remove(_enemyIndex);
    }

    /// <summary>
    /// Only matters for Equation waves, through GetSpawnTime. Starting from 2.0, thirteen calls
    /// reach the 0.05 floor.
    /// </summary>
    public void DecreaseSpawnTime()
    {
        timeToSpawn -= decreaseSpawnPerWave;
        if(timeToSpawn < MIN_SPAWN_TIME)
        {
            timeToSpawn = MIN_SPAWN_TIME;
        }
    }

    [Server]
    private void WaveScaleLogic()
    {
        if (GameManager.Instance != null)
        {
            // Any other spawn type clears the timer and multiplier.
            if (GameManager.Instance.GetCurrentWave().SpawnType == WaveSpawnType.ScaledValue)
            {
                waveScalingTime += Time.deltaTime;

                // The threshold shrinks with players. For a 10 s change time, 3 players give 3 ×
                // 0.66 = 1.98, so about 5.05 s; 1 player gives 0.66, raised to 1, so 10 s.
                if (waveScalingTime >= GameManager.Instance.GetCurrentWave().SpawnTimeUntilChange / Mathf.Max(GameManager.Instance.GetRealGamePlayersCount() *0.66f,1) )
                {
                    // Compounds. A SpawnTimeMultiplier of 0.9 gives 0.9 after the first change and
                    // 0.81 after the second.
                    waveScalingMultiplier *= GameManager.Instance.GetCurrentWave().SpawnTimeMultiplier;
                    waveScalingTime = 0;
                }

            }
            else
            {
                waveScalingTime = 0;
                waveScalingMultiplier = 1f;
            }
        }
    }

    [Server]
    private IEnumerator LightningRodSpawnCoroutine()
    {
        // The first spawn waits the initial 10 s.
        yield return CoolFunctions.GetWait(lightningRodSpawnTimer);

        while (true)
        {
            if(TrinketManager.Instance.GetTrinketSquadCount(TrinketType.LightningRod) > 0)
            {
                // More rods mean faster spawns. For example, 2 rods give 10 / 2 = 5 s.
                lightningRodSpawnTimer = TIME_UNTIL_SPEED_UP_AFTER / TrinketManager.Instance.GetTrinketSquadCount(TrinketType.LightningRod);

                int enemyIndex = GenerateNewEnemyIndex();
                // Skipped during game over, during biome events, or while the controller is
                // inactive.
                if (NetworkServer.active && active && !GameManager.Instance.GetGameOver() && GameManager.Instance.GetCurrentBiomeEventType() == BiomeEventType.None)
                {
                    Vector3 spawnPos = CreateEnemySpawnPosition(lightningEnemyContent.SpawnType); //New Random After Each.
                    SpawnEnemy(lightningEnemyContent.TypeName, spawnPos, enemyIndex);
                }
            }
            // When no rods are held, the last interval is kept, so the loop keeps polling at that
            // rate.
            yield return CoolFunctions.GetWait(lightningRodSpawnTimer);
        }
    }

    [Server]
    private IEnumerator SoulsSpawnCoroutine()
    {
        yield return CoolFunctions.GetWait(soulSpawnTimer);

        while (true)
        {
            // Unlike the other loops, this one ignores the active flag.
            if (NetworkServer.active && !GameManager.Instance.GetGameOver() && GameManager.Instance.GetCurrentBiomeEventType() == BiomeEventType.None)
            {
                SpawnSoul();
            }
            yield return CoolFunctions.GetWait(soulSpawnTimer);
        }
    }

    [Server]
    public void SpawnSoul()
    {
        // Picks a point in a rectangle the size of the raft screen, centred on the origin, with
        // separate draws for x and y.
        Vector3 spawnPos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Soul, -GameManager.Instance.GetRaftScreenWidth() / 2, GameManager.Instance.GetRaftScreenWidth() / 2), //New Random After Each.
            RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Soul, -GameManager.Instance.GetRaftScreenHeight() / 2, GameManager.Instance.GetRaftScreenHeight() / 2))
            ;
        // The position goes to clients by RPC. No networked object is spawned here.
        PoolManager.Instance.RpcSpawnSoul(spawnPos);
    }

    [Server]
    private void EnemySpeedMultiplierLogic()
    {
        // Stall handling only applies to Default (enemy) waves that have finished spawning and have at most
        // 5 tracked enemies left.
        if (!GameManager.Instance.CanSpawnWaveEnemies() && GameManager.Instance.GetCurrentWave().waveType == WaveType.Default)
        {
            if (GetEnemyDictionaryCount() <= MAX_ENEMIES_BEFORE_SPEED_UP)
            {
                timeUntilSpeedMultiplier += Time.deltaTime;
                // The first step only happens when the multiplier is exactly 1.
                if (GameManager.Instance.GetEnemySpeedMultiplier() == 1f)
                {
                    if (timeUntilSpeedMultiplier >= TIME_UNTIL_SPEED_UP)
                    {
                        GameManager.Instance.SetPlayersStalling(true);
                        // After 36 s, players are flagged as stalling and the multiplier goes from
                        // 1 to 1.2.
                        GameManager.Instance.SetEnemySpeedMultiplier(GameManager.Instance.GetEnemySpeedMultiplier() * TIME_TO_SPEED_UP);
                        timeUntilSpeedMultiplier = 0;
                    }
                }
                else
                {
                    if (timeUntilSpeedMultiplier >= TIME_UNTIL_SPEED_UP_AFTER)
                    {
                        // Every 10 s afterwards: 1.44, 1.728, 2.07, 2.49, 2.99, 3.58, 4.30, then
                        // capped at 5.
                        GameManager.Instance.SetEnemySpeedMultiplier(Mathf.Min(MAX_ENEMY_MULTIPLIER_SPEED, GameManager.Instance.GetEnemySpeedMultiplier() * TIME_TO_SPEED_UP));
                        timeUntilSpeedMultiplier = 0;
                    }
                }
            }
        }
    }

    private void NewWindApexPosition(float _multiplyOffset = 1.0f)
    {
        // With a multiplier of 2, x falls in ±18 and y in 22 to 28. This uses UnityEngine.Random,
        // not RandomSeedManager.
        windApexPoint.localPosition = new Vector3(
            UnityEngine.Random.Range(-waveApexSpawnOffset.x * _multiplyOffset, waveApexSpawnOffset.x * _multiplyOffset),
            UnityEngine.Random.Range(-waveApexSpawnOffset.y * _multiplyOffset, waveApexSpawnOffset.y * _multiplyOffset) + waveApexDistanceY,
            0);
    }

    /// <summary>
    /// Every caller gets the same Transform, so a later call also moves the apex for anyone still
    /// holding it.
    /// </summary>
    public Transform GetWindApexSpawnTransform(float _multiplyOffset = 1.0f)
    {
        NewWindApexPosition(_multiplyOffset);
        return windApexPoint;
    }

    [Server]
    public Vector3 CreateEnemySpawnPosition(EnemySpawnType _enemySpawnType)
    {
        Vector3 pos;
        // Boss types use fixed points. RandomSpot uses the raft rectangle, and WindApex uses a
        // fresh apex. The remaining types place the enemy just outside the corner-defined edges.
        if (_enemySpawnType == EnemySpawnType.TopCenterBoss)
        {
            //Handled
            pos = CreateBossSpawnPosition();
        }
        else if (_enemySpawnType == EnemySpawnType.TopCenterBossEntrance)
        {
            //Handled
            pos = topCenterBossEntranceSpawnPoint.position;
        }

        else if (_enemySpawnType == EnemySpawnType.RandomSpot)
        {
            //Handled
            pos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, -GameManager.Instance.GetRaftScreenWidth() / 2, GameManager.Instance.GetRaftScreenWidth() / 2), //New Random After Each.
            RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, -GameManager.Instance.GetRaftScreenHeight() / 2, GameManager.Instance.GetRaftScreenHeight() / 2),
            0);
        }
        else if (_enemySpawnType == EnemySpawnType.WindApex)
        {
            NewWindApexPosition();
            //Handled
            pos = windApexPoint.position;
        }
        else if (_enemySpawnType == EnemySpawnType.LeftOrRight)
        {
            //Randomizer
            int randomizer = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, 2);
            // 0 picks the left edge, anything else the right; y is drawn across the tightened
            // range.
            if (randomizer == 0)
            {
                pos = new Vector3(topLeftSpawnPoint.position.x - wallSpawnOffset,
                RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botLeftSpawnPoint.position.y * LEFT_RIGHT_SPAWN_POS_TIGHTENER, topLeftSpawnPoint.position.y * LEFT_RIGHT_SPAWN_POS_TIGHTENER), 0);
            }
            else
            {
                pos = new Vector3(topRightSpawnPoint.position.x + wallSpawnOffset, //New Random After Each.
                RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botRightSpawnPoint.position.y * LEFT_RIGHT_SPAWN_POS_TIGHTENER, topRightSpawnPoint.position.y * LEFT_RIGHT_SPAWN_POS_TIGHTENER), 0);
            }
        }
        else if (_enemySpawnType == EnemySpawnType.TopOrBot)
        {
            //Randomizer
            int randomizer = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, 2);
            // 0 picks the bottom edge, anything else the top; x is drawn between the matching
            // corners.
            if (randomizer == 0)
            {
                pos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botLeftSpawnPoint.position.x, botRightSpawnPoint.position.x), botLeftSpawnPoint.position.y - wallSpawnOffset,
                    0);
            }
            else
            {
                pos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, topLeftSpawnPoint.position.x, topRightSpawnPoint.position.x), topLeftSpawnPoint.position.y + wallSpawnOffset,
                0);
            }
        }
        else //WholeWall
        {
            //Randomizer
            int randomizer = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, 4);
            // 0 picks the left edge, 1 the right, 2 the bottom, and anything else the top. The
            // ranges here use the full corner span without tightening.
            if (randomizer == 0)
            {
                pos = new Vector3(topLeftSpawnPoint.position.x - wallSpawnOffset,
                RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botLeftSpawnPoint.position.y, topLeftSpawnPoint.position.y), 0);
            }
            else if (randomizer == 1)
            {
                pos = new Vector3(topRightSpawnPoint.position.x + wallSpawnOffset, //New Random After Each.
                RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botRightSpawnPoint.position.y, topRightSpawnPoint.position.y), 0);
            }
            else if (randomizer == 2)
            {
                pos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, botLeftSpawnPoint.position.x, botRightSpawnPoint.position.x), botLeftSpawnPoint.position.y - wallSpawnOffset,
                0);
            }
            else
            {
                pos = new Vector3(RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, topLeftSpawnPoint.position.x, topRightSpawnPoint.position.x), topLeftSpawnPoint.position.y + wallSpawnOffset,
                0);
            }
        }
        return pos;
    }

    [Server]
    private Vector3 CreateBossSpawnPosition()
    {
        // Slots are taken from enemySpawnCount. In a Duo, the first boss goes +4 x and the second
        // -4 x. A Quartet adds a back row at y +5. Counts past the squad size, and the Solo type,
        // use the centre point.
        Vector3 bossSpawnPos = topCenterBossSpawnPoint.position;
        switch (GameManager.Instance.GetCurrentWave().BossSquadType)
        {
            case WaveSquadType.Solo:
                break;
            case WaveSquadType.Duo:
                if (enemySpawnCount == 0)
                {
                    bossSpawnPos += new Vector3(4, 0, 0);
                }
                else if (enemySpawnCount == 1)
                {
                    bossSpawnPos += new Vector3(-4, 0, 0);
                }
                break;
            case WaveSquadType.Trio:
                if (enemySpawnCount == 0)
                {
                    bossSpawnPos += new Vector3(4, 0, 0);
                }
                else if (enemySpawnCount == 1)
                {
                    bossSpawnPos += new Vector3(-4, 0, 0);
                }
                else if (enemySpawnCount == 2)
                {
                    bossSpawnPos += new Vector3(0, 5, 0);
                }
                break;
            case WaveSquadType.Quartet:
                if (enemySpawnCount == 0)
                {
                    bossSpawnPos += new Vector3(4, 0, 0);
                }
                else if (enemySpawnCount == 1)
                {
                    bossSpawnPos += new Vector3(-4, 0, 0);
                }
                else if (enemySpawnCount == 2)
                {
                    bossSpawnPos += new Vector3(4, 5, 0);
                }
                else if (enemySpawnCount == 3)
                {
                    bossSpawnPos += new Vector3(-4, 5, 0);
                }
                break;
        }
        return bossSpawnPos;
    }

    private void SetupEnemyPools()
    {
        for (int i = 0; i < enemyContentObjects.Count; i++)
        {
            // Each pool gets its prefab, maximum size and warmup count from the content entry.
            MirrorPrefabPool eMirrorPrefabPool = new MirrorPrefabPool(enemyContentObjects[i].EnemyPrefab, enemyContentObjects[i].PoolMax, enemyContentObjects[i].PoolWarmup);
            // Add throws if two content entries share a TypeName.
            enemyPools.Add(enemyContentObjects[i].TypeName, eMirrorPrefabPool);
        }
        poolsSetup = true;
    }

    private void DisposePools()
    {
        for (int i = 0; i < enemyContentObjects.Count; i++)
        {
            // Looks pools up through the content list, so that list must still match the pool
            // keys.
            enemyPools[enemyContentObjects[i].TypeName].Dispose();
        }
    }

    public void SetActive(bool _on)
    {
        active = _on;
    }

    [Server]
    public bool CheckIfWaveEnemiesStillExit()
    {
        // With no tracked enemies this returns false. Bonus spawns are never in the dictionary, so
        // they never count here.
        foreach (EnemyController enemy in enemyDictionary.Values) {
            // Only Enemy-type enemies from the current wave number keep the wave counted as alive.
            if (enemy.GetBasicEnemyType() == BasicEnemyType.Enemy  && enemy.GetWaveIndex() == GameManager.Instance.WaveNumber)
            {
                return true;
            }
        }
        return false;
    }

    [Server]
    public int GetRandomExistingEnemyIndex(int _notThisEnemyIndex = -1)
    {
        // Returns -1 when nothing is tracked or the only tracked index is the excluded one.
        if (enemyDictionary.Keys.Count > 0)
        {
            randomEnemyLookerList.Clear();
            foreach (int index in enemyDictionary.Keys)
            {
                if (index != _notThisEnemyIndex)
                {
                    randomEnemyLookerList.Add(index);
                }
            }
            if (randomEnemyLookerList.Count > 0)
            {
                // The int Random.Range excludes its maximum, so every list entry can be picked.
                // This uses UnityEngine.Random, not the seeded source.
                return randomEnemyLookerList[UnityEngine.Random.Range(0, randomEnemyLookerList.Count)];
            }
        }
        return -1;
    }

    public EnemyController GetEnemyFromIndex(int _index)
    {
        if (enemyDictionary.TryGetValue(_index, out EnemyController enemyController))
        {
            return enemyController;
        }
        return null;
    }

    public bool GetActive()
    {
        return active;
    }

    public int GetEnemyDictionaryCount()
    {
        return enemyDictionary.Count;
    }

    public bool GetEnemyExistsInDictionary(EnemyController _enemy)
    {
        // ContainsValue scans every entry.
        return enemyDictionary.ContainsValue(_enemy);
    }

    [Server]
    private float GetSpawnTime()
    {
        // Equation waves use the adjustable timeToSpawn, ScaledValue waves use the compounding
        // multiplier, and any other type uses the raw SpawnTime.
        if (GameManager.Instance.GetCurrentWave().SpawnType == WaveSpawnType.Equation)
        {
            return timeToSpawn * GameManager.Instance.GetCurrentWave().MasterSpawnTimeMultiplier;
        }
        if (GameManager.Instance.GetCurrentWave().SpawnType == WaveSpawnType.ScaledValue)
        {
            return GameManager.Instance.GetCurrentWave().SpawnTime * waveScalingMultiplier;
        }
        return GameManager.Instance.GetCurrentWave().SpawnTime;
    }

    [Server]
    private EnemyTokenType DecideTokenToSpawn()
    {
        EnemyTokenType tokenType = EnemyTokenType.Enemy;
        // The draw is in the range 0 to 9. Results of 3 or more favour enemies, and lower results
        // favour hazards.
        float randomDecider = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemySpawn, 0, 9);
        bool hasEnemyTokensLeft = GameManager.Instance.GetEnemyWaveTokensLeftToSpawn() > 0;
        bool hasHazardTokensLeft = GameManager.Instance.GetHazardWaveTokensLeftToSpawn() > 0;
        // A draw of 5 with enemy tokens left gives Enemy. A draw of 2.5 with hazard tokens left
        // gives Hazard. With no tokens of either kind, Enemy is returned.
        if (hasEnemyTokensLeft && randomDecider >= 3)
        {
            tokenType = EnemyTokenType.Enemy;
        }
        else if (hasHazardTokensLeft)
        {
            tokenType = EnemyTokenType.Hazard;
        }
        return tokenType;
    }

    public Transform GetTopCenterBossSpawnPoint()
    {
        return topCenterBossSpawnPoint;
    }

    public Transform GetTopCenterBossEntranceSpawnPoint()
    {
        return topCenterBossEntranceSpawnPoint;
    }

    public List<EnemyContentObject> GetAllEnemies()
    {
        return enemyContentObjects;
    }

    private void IncrementLastEnemyIndex()
    {
        lastEnemyIndex++;
        // The sequence runs 799999, 800000, 0.
        if (lastEnemyIndex > ENEMY_INDEX_MAX)
        {
            lastEnemyIndex = 0;
        }
    }

    public int GenerateNewEnemyIndex()
    {
        // Returns the value before incrementing, so the first index is 0.
        int newIndex = lastEnemyIndex;
        IncrementLastEnemyIndex();
        return newIndex;
    }

    public void TeleportEnemiesToMiddleScreen()
    {
        foreach (EnemyController enemyController in enemyDictionary.Values)
        {
            // Destroyed Unity objects compare equal to null, so stale entries are skipped.
            if(enemyController != null)
            {
                enemyController.SetPosition(Vector2.zero);
            }
        }
    }

    public void DestroyEnemiesOfType(EnemyName _enemyName)
    {
    }
}
