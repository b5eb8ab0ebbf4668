/*
 * Central object pool and spawn hub for a networked Mirror game: it builds every reusable effect,
 * attack, UI and pickup pool once per scene, hands those pools out through getters, and spawns
 * pooled objects for callers. Most server-driven spawns follow one path: a client-callable Command
 * starts a timed coroutine on the server, the coroutine fires a ClientRpc, and inside it only the
 * server instance takes the branch that spawns from a MirrorPrefabPool and calls
 * NetworkServer.Spawn. Shared counters (eggs, sailors, chests, drops, portals) cap how many of
 * each thing may exist and must be adjusted by callers as objects leave play. Pools exist only
 * after Start has run SetupPools, and the same InGame and debug flags decide which pools are
 * created and later disposed.
 */
#pragma warning disable 618
using System;
using System.Collections;
using System.Collections.Generic;
using JamesFrowen.Spawning;
using Mirror;
using Rewired;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene singleton; other scripts reach it through Instance. Pool fields stay null until SetupPools
/// runs, and the InGame-only and debug-only pools stay null for the whole scene when those flags
/// are off.
/// </summary>
public class PoolManager : NetworkBehaviour
{
    /// <summary>
    /// Set to the first PoolManager that wakes; a later duplicate destroys its own GameObject and
    /// leaves this reference unchanged.
    /// </summary>
    public static PoolManager Instance;
    /// <summary>
    /// CmdSpawnEgg and FishingRaftSpawn refuse new eggs once eggAnimalCount reaches 5.
    /// </summary>
    private const int MAX_EGG_ANIMALS = 5;
    /// <summary>
    /// With a cap of 1, sailor and barrel spawn commands only start their timer when sailorCount is
    /// 0.
    /// </summary>
    private const int MAX_SAILORS = 1;
    /// <summary>
    /// SpawnRaftWood spawns nothing once raftWoodDropCount reaches 15.
    /// </summary>
    private const int MAX_RAFT_WOOD_DROPS = 15;
    /// <summary>
    /// SpawnHeart spawns nothing once heartDropCount reaches 11.
    /// </summary>
    private const int MAX_HEARTS = 11;
    /// <summary>
    /// CmdSpawnBottleTrinketAirDrop ignores requests once bottleDropCount reaches 6.
    /// </summary>
    private const int MAX_BOTTLES = 6;
    
    /// <summary>
    /// Public so callers can compare against thirdEyePortalCount; nothing in this class enforces
    /// it.
    /// </summary>
    public const int MAX_THIRD_EYE_PORTAL = 20;
    
    /// <summary>
    /// Per-wave limits for FishingRaftSpawn; the matching fishingRaftDrop counters are cleared by
    /// ResetWaveSpawnChances.
    /// </summary>
    private const int FISHING_RAFT_DROP_CHESTS_MAX = 1;
    private const int FISHING_RAFT_DROP_BOTTLES_MAX = 1;
    private const int FISHING_RAFT_DROP_HEARTS_MAX = 3;
    private const int FISHING_RAFT_DROP_EGGS_MAX = 1;
    
    /// <summary>
    /// Gates creation and disposal of every gameplay-only pool; it must hold the same value in
    /// SetupPools and DisposePools, or DisposePools will call Dispose on a null pool.
    /// </summary>
    public bool InGame = true;
    
    /// <summary>
    /// Becomes true one frame after SetupPools; OnDisable disposes only when it is set.
    /// </summary>
    public bool Setup;

    [Header("Player Attacks")] 
    [SerializeField] private GameObject playerBulletPrefab;
    [SerializeField] private GameObject playerExplosionPrefab;
    [SerializeField] private GameObject playerGhostPortalPrefab;
    [SerializeField] private GameObject raftRobotoShockPrefab;
    [SerializeField] private GameObject robotoDeathExplosionPrefab;
    [SerializeField] private GameObject betaHiFiveHitsparkPrefab;
    
    [Header("Enemy Attacks")]
    [SerializeField] private EnemyContentObject enemyBulletContent;
    [SerializeField] private EnemyContentObject enemyMissileBulletContent;
    [SerializeField] private EnemyContentObject coconutContent;
    [SerializeField] private EnemyContentObject dolphinRockContent;
    [SerializeField] private EnemyContentObject fridgeIceCubeContent;
    [SerializeField] private EnemyContentObject electricBulletContent;
    [SerializeField] private EnemyContentObject sodaBottleContent;
    [SerializeField] private EnemyContentObject strongSodaBottleContent;
    
    [Header("Boss Attacks")]
    [SerializeField] private EnemyContentObject krakenSpitContent;
    [SerializeField] private EnemyContentObject krakenBiteContent;
    [SerializeField] private EnemyContentObject krakenSmallLaserContent;
    [SerializeField] private EnemyContentObject krakenBigLaserContent;
    [SerializeField] private EnemyContentObject krakenBigTentacleContent;
    [SerializeField] private EnemyContentObject nuclearBallContent;

    [Header("Networked Prefabs")]
    [SerializeField] private GameObject trinketBottlePrefab;
    [SerializeField] private GameObject trinketChestPrefab;
    [SerializeField] private GameObject eggAnimalPrefab;
    [SerializeField] private GameObject sailorPrefab;
    [SerializeField] private GameObject mercenaryPrefab;
    [SerializeField] private GameObject barrelPrefab;

    [Header("Pickup Drops")]
    [SerializeField] private GameObject heartPrefab;
    [SerializeField] private GameObject raftWoodPrefab;
    [SerializeField] private GameObject dollarPrefab;
    [SerializeField] private GameObject smallMoneyBagPrefab;
    [SerializeField] private GameObject bigMoneyBagPrefab;
    [SerializeField] private GameObject epicMoneyBagPrefab;
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject soulPrefab;
    
    [Header("Status Effects")] 
    [SerializeField] private GameObject statusParticleBurn;
    [SerializeField] private GameObject statusParticleFreeze;
    [SerializeField] private GameObject statusParticleShock;
    [SerializeField] private GameObject statusParticleSlow;
    
    [Header("Trinket Prefabs")]
    [SerializeField] private GameObject trinketObtainedPrefab;
    [SerializeField] private GameObject trinketPlasticFangProc;
    [SerializeField] private GameObject trinketSniperScope;
    [SerializeField] private GameObject rustyNailPrefab;
    [SerializeField] private GameObject luckyNailPrefab;
    [SerializeField] private GameObject boomFishExplosionPrefab;
    [SerializeField] private GameObject torrolinCreditSwipePrefab;
    [SerializeField] private GameObject boomBloomPrefab;
    [SerializeField] private GameObject thirdEyePrefab;
    
    [Header("UI Prefabs")]
    [SerializeField] private GameObject lockerInventoryButtonPrefab;
    [SerializeField] private GameObject hubShopButtonPrefab;
    [SerializeField] private GameObject textLogMessagePrefab;
    [SerializeField] private GameObject trinketsObtainedDisplayPrefab;
    
    [Header("Debug Prefabs")]
    [SerializeField] private GameObject debugTrinketButtonPrefab;
    [SerializeField] private GameObject debugSuperRaftButtonPrefab;
    [SerializeField] private GameObject debugEnemySpawnButtonPrefab;
    
    [Header("Other Prefabs")]
    [SerializeField] private GameObject pingPrefab;
    [SerializeField] private GameObject shockSparkPrefab;
    [SerializeField] private GameObject shockExplosionPrefab;
    [SerializeField] private GameObject oceanPropPrefab;
    [SerializeField] private GameObject shootWarningLinePrefab;
    [SerializeField] private GameObject bossExplosionParticlePrefab;
    [SerializeField] private GameObject sodaExplosionPrefab;
    [SerializeField] private GameObject miniSodaExplosionPrefab;
    
    [Header("Particles")]
    [SerializeField] private GameObject deathPoof;
    [SerializeField] private GameObject raftDestroyEffect;
    [SerializeField] private GameObject rockShardParticle;
    [SerializeField] private GameObject palmTreeDestroyParticle;
    [SerializeField] private GameObject sharkRaftDestroyEffect;
    [SerializeField] private GameObject pirateRaftDestroyEffect;
    [SerializeField] private GameObject bulletImpactEffect;
    [SerializeField] private GameObject criticalImpactEffect;
    [SerializeField] private GameObject raftBuildEffect;
    [SerializeField] private GameObject damageNumberEffect;
    [SerializeField] private GameObject buildPoofEffect;
    [SerializeField] private GameObject bigBuildPoofEffect;
    [SerializeField] private GameObject barrelBreakEffect;

    [Header("Poof Materials")] 
    [SerializeField] private Material defaultBuildPoofMaterial;
    [SerializeField] private Material superBuildPoofMaterial;
    [SerializeField] private Material ghostBuildPoofMaterial;
    [SerializeField] private Material blueGhostBuildPoofMaterial;
    [SerializeField] private Material deluxeBuildPoofMaterial;
    [SerializeField] private Material mysteryBuildPoofMaterial;
    
    [Header("Bullet Impact Materials")]
    [SerializeField] private Material bulletImpactYellow;
    [SerializeField] private Material bulletImpactRed;
    [SerializeField] private Material bulletImpactGreen;
    [SerializeField] private Material bulletImpactOrange;
    [SerializeField] private Material bulletImpactFire;
    [SerializeField] private Material bulletImpactIce;
    [SerializeField] private Material bulletImpactElectric;
    [SerializeField] private Material bulletImpactFriendlyFire;
    
    [Header("Critical Bullet Impact Materials")]
    [SerializeField] private Material criticalImpactYellow;
    [SerializeField] private Material criticalImpactRed;
    [SerializeField] private Material criticalImpactGreen;
    [SerializeField] private Material criticalImpactOrange;
    [SerializeField] private Material criticalImpactFire;
    [SerializeField] private Material criticalImpactIce;
    [SerializeField] private Material criticalImpactElectric;

    [Header("Rock Materials")]
    [SerializeField] private Material rockShardMaterial;
    [SerializeField] private Material icebergShardMaterial;
    [SerializeField] private Material shipRockShardMaterial;
    [SerializeField] private Material goldRockShardMaterial;
    [SerializeField] private Material batteryRockShardMaterial;
    [SerializeField] private Material boneRockShardMaterial;
    [SerializeField] private Material potatoRockShardMaterial;
    
    [Header("Enemy Content Objects")]
    [SerializeField] private EnemyContentObject pufferfishBulletContentObject;
    [SerializeField] private EnemyContentObject bigPufferfishBulletContentObject;
    
    [Header("FMOD Audio")] 
    [SerializeField] private List<FMODAudio> audioRaftDestroys;
    
    //Player Attacks
    private PrefabPool playerBullet_Pool;
    private PrefabPool playerExplosion_Pool;
    private PrefabPool playerGhostPortal_Pool;
    private PrefabPool raftRobotoShock_Pool;
    private PrefabPool robotoDeathExplosion_Pool;
    private PrefabPool betaHiFiveHitspark_Pool;
    
    //Enemy Attacks
    private PrefabPool enemyBullet_Pool;
    private PrefabPool enemyMissileBullet_Pool;
    private PrefabPool coconut_Pool;
    private PrefabPool dolphinRock_Pool;
    private PrefabPool fridgeIceCube_Pool;
    private PrefabPool electricBullet_Pool;
    private PrefabPool sodaBottle_Pool;
    private PrefabPool strongSodaBottle_Pool;
    
    //Kraken Attacks
    private PrefabPool krakenSpit_Pool;
    private PrefabPool krakenBite_Pool;
    private PrefabPool krakenSmallLaser_Pool;
    private PrefabPool krakenBigLaser_Pool;
    
    //Effects
    private PrefabPool deathPoof_Pool;
    private PrefabPool rockShardParticle_Pool;
    private PrefabPool palmTreeDestroyParticle_Pool;
    private PrefabPool sharkRaftDestroyEffect_Pool;
    private PrefabPool pirateRaftDestroyEffect_Pool;
    private PrefabPool raftDestroyEffect_Pool;
    private PrefabPool bulletImpactEffect_Pool;
    private PrefabPool criticalImpactEffect_Pool;
    private PrefabPool raftBuildEffect_Pool;
    private PrefabPool damageNumberEffect_Pool;
    private PrefabPool buildPoofEffect_Pool;
    private PrefabPool bigBuildPoofEffect_Pool;
    private PrefabPool barrelBreakEffect_Pool;
    
    //Status Effects
    private PrefabPool statusParticleBurn_Pool;
    private PrefabPool statusParticleFreeze_Pool;
    private PrefabPool statusParticleShock_Pool;
    private PrefabPool statusParticleSlow_Pool;
    
    //Trinkets
    private PrefabPool trinketObtained_Pool;
    private PrefabPool trinketPlasticFangProc_Pool;
    private PrefabPool trinketSniperScope_Pool;
    private PrefabPool rustyNail_Pool;
    private PrefabPool luckyNail_Pool;
    private PrefabPool boomFishExplosion_Pool;
    private PrefabPool torrolinCreditSwipe_Pool;
    private PrefabPool boomBloom_Pool;
    private PrefabPool thirdEye_Pool;

    //UI
    private PrefabPool lockerInventoryButton_Pool;
    private PrefabPool hubShopButton_Pool;
    private PrefabPool textLogMessage_Pool;
    private PrefabPool debugTrinketButton_Pool;
    private PrefabPool debugSuperRaftButton_Pool;
    private PrefabPool debugEnemySpawnButton_Pool;
    private PrefabPool trinketsObtainedDisplay_Pool;
    
    //Other
    private PrefabPool ping_Pool;
    private PrefabPool shockSpark_Pool;
    private PrefabPool shockExplosion_Pool;
    private PrefabPool oceanProp_Pool;
    private PrefabPool shootWarningLine_Pool;
    private PrefabPool bossExplosionParticle_Pool;
    private PrefabPool sodaExplosion_Pool;
    private PrefabPool miniSodaExplosion_Pool;
    
    //Pickups
    private MirrorPrefabPool trinketBottle_Pool;
    private MirrorPrefabPool trinketChest_Pool;
    private MirrorPrefabPool eggAnimal_Pool;
    private MirrorPrefabPool sailor_Pool;
    private MirrorPrefabPool mercenary_Pool;
    private MirrorPrefabPool barrel_Pool;

    private MirrorPrefabPool krakenBigTentacle_Pool;
    private MirrorPrefabPool nuclearBall_Pool;
    
    private MirrorPrefabPool heart_Pool;
    private MirrorPrefabPool raftWood_Pool;
    private PrefabPool dollar_Pool;
    private PrefabPool smallMoneyBag_Pool;
    private PrefabPool bigMoneyBag_Pool;
    private PrefabPool epicMoneyBag_Pool;
    private PrefabPool coin_Pool;
    private PrefabPool soul_Pool;
    
    /// <summary>
    /// Keyed by the chestCount value at registration, which equals the ChestIndex stored in that
    /// chest's ChestValues.
    /// </summary>
    private Dictionary<int, ChestTrinketController> chestDictionary = new Dictionary<int, ChestTrinketController>();
    
    [Header("Values")]
    [SerializeField] private int eggAnimalCount = 0;
    [SerializeField] private int sailorCount = 0;
    [SerializeField] private int bulletCount = 0;
    [SerializeField] private int mercenaryCount = 0;
    [SerializeField] private int chestCount = 0;
    [SerializeField] private int chestsDestroyedCount = 0;
    [SerializeField] private int raftWoodDropCount = 0;
    [SerializeField] private int heartDropCount = 0;
    [SerializeField] private int bottleDropCount = 0;
    [SerializeField] private int thirdEyePortalCount = 0;
    
    /// <summary>
    /// Drops already given by fishing rafts this wave, checked against the FISHING_RAFT_DROP
    /// limits.
    /// </summary>
    private int fishingRaftDrop_Chests = 0;
    private int fishingRaftDrop_Bottles = 0;
    private int fishingRaftDrop_Hearts = 0;
    private int fishingRaftDrop_Eggs = 0;
    
    /// <summary>
    /// Incremented only on the server before each explosion spawn and passed into
    /// PlayerAttackActivationValues, giving each server-created attack a running number.
    /// </summary>
    private int enemyCreatedAttackCount = 0;

    /// <summary>
    /// Tracked sailor; SetCurrentSailor also hands a non-null one to the rescue ship.
    /// </summary>
    private SailorController currentSailor;
    private BarrelRescueController currentBarrel;
    
    private void Awake()
    {
        // Keeps exactly one live manager: a second instance in a loaded scene removes itself.
        if (Instance != null && Instance != this) 
        {
            Destroy(gameObject);
        } 
        else 
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Pools are built from Start, not Awake, so other singletons used during setup
        // (ConfigManager for the debug flag) have finished their own Awake.
        StartCoroutine(LoadPools());
    }

    private void OnDisable()
    {
        // Skipping disposal when Setup is false avoids calling Dispose on pools that were never
        // created; if the object is disabled before LoadPools passes its yield, disposal is
        // skipped.
        if (Setup)
        {
            DisposePools();    
        }
    }
    
    /// <summary>
    /// Builds all pools synchronously, then waits one frame before marking Setup, so anything
    /// polling Setup sees it only after a full frame with pools in place.
    /// </summary>
    private IEnumerator LoadPools()
    {
        SetupPools();

        yield return null;
        
        Setup = true;
    }

    /// <summary>
    /// Creates every pool in three tiers: always-present pools, debug-only UI pools, and gameplay
    /// pools behind InGame. Each PrefabPool takes the prefab, then the maximum size, then the
    /// warmup count, the same order as the content objects' PoolMax and PoolWarmup; for example the
    /// player bullet pool allows 4000 and prewarms 500.
    /// </summary>
    private void SetupPools()
    {
        //Create chest dictionary
        chestDictionary = new Dictionary<int, ChestTrinketController>();
        
        playerBullet_Pool = new PrefabPool(playerBulletPrefab, 4000, 500);
        playerExplosion_Pool = new PrefabPool(playerExplosionPrefab, 100, 25);
        playerGhostPortal_Pool = new PrefabPool(playerGhostPortalPrefab, 12, 6);
        raftRobotoShock_Pool = new PrefabPool(raftRobotoShockPrefab, 100, 10);
        robotoDeathExplosion_Pool = new PrefabPool(robotoDeathExplosionPrefab, 8, 2);
        betaHiFiveHitspark_Pool = new PrefabPool(betaHiFiveHitsparkPrefab, 20, 5);
        
        ping_Pool = new PrefabPool(pingPrefab, 200, 30);
        oceanProp_Pool = new PrefabPool(oceanPropPrefab, 500, 100);
        shootWarningLine_Pool = new PrefabPool(shootWarningLinePrefab, 300, 20);
        
        bulletImpactEffect_Pool = new PrefabPool(bulletImpactEffect, 500, 100);
        criticalImpactEffect_Pool = new PrefabPool(criticalImpactEffect, 500, 80);
        damageNumberEffect_Pool = new PrefabPool(damageNumberEffect, 400, 50);
        raftBuildEffect_Pool = new PrefabPool(raftBuildEffect, 300, 30);
        buildPoofEffect_Pool = new PrefabPool(buildPoofEffect, 300, 20);
        bigBuildPoofEffect_Pool = new PrefabPool(bigBuildPoofEffect, 300, 20);
        deathPoof_Pool = new PrefabPool(deathPoof, 150, 80);
        raftDestroyEffect_Pool = new PrefabPool(raftDestroyEffect, 150, 80);
        
        lockerInventoryButton_Pool = new PrefabPool(lockerInventoryButtonPrefab, 200, 32);
        hubShopButton_Pool = new PrefabPool(hubShopButtonPrefab, 200, 32);
        textLogMessage_Pool = new PrefabPool(textLogMessagePrefab, 200, 32);
        trinketsObtainedDisplay_Pool = new PrefabPool(trinketsObtainedDisplayPrefab, 100, 20);
        
        statusParticleBurn_Pool = new PrefabPool(statusParticleBurn, 300, 20);
        statusParticleFreeze_Pool = new PrefabPool(statusParticleFreeze, 300, 20);
        statusParticleShock_Pool = new PrefabPool(statusParticleShock, 300, 20);
        statusParticleSlow_Pool = new PrefabPool(statusParticleSlow, 300, 20);
        
        //Debug Prefab Pools
        if (ConfigManager.Instance.GetDebug())
        {
            debugTrinketButton_Pool = new PrefabPool(debugTrinketButtonPrefab, 200, 50);
            debugSuperRaftButton_Pool = new PrefabPool(debugSuperRaftButtonPrefab, 50, 20);
            debugEnemySpawnButton_Pool = new PrefabPool(debugEnemySpawnButtonPrefab, 150, 50);
        }
        
        // Everything below needs gameplay content; in a non-game scene these pools and their
        // getters stay null.
        if (InGame)
        {
            enemyBullet_Pool = new PrefabPool(enemyBulletContent.EnemyPrefab, enemyBulletContent.PoolMax, enemyBulletContent.PoolWarmup);
            enemyMissileBullet_Pool = new PrefabPool(enemyMissileBulletContent.EnemyPrefab, enemyMissileBulletContent.PoolMax, enemyMissileBulletContent.PoolWarmup);
            coconut_Pool = new PrefabPool(coconutContent.EnemyPrefab, coconutContent.PoolMax, coconutContent.PoolWarmup);
            dolphinRock_Pool = new PrefabPool(dolphinRockContent.EnemyPrefab, dolphinRockContent.PoolMax, dolphinRockContent.PoolWarmup);
            fridgeIceCube_Pool = new PrefabPool(fridgeIceCubeContent.EnemyPrefab, fridgeIceCubeContent.PoolMax, fridgeIceCubeContent.PoolWarmup);
            electricBullet_Pool = new PrefabPool(electricBulletContent.EnemyPrefab, electricBulletContent.PoolMax, electricBulletContent.PoolWarmup);
            sodaBottle_Pool = new PrefabPool(sodaBottleContent.EnemyPrefab, sodaBottleContent.PoolMax, sodaBottleContent.PoolWarmup);
            strongSodaBottle_Pool = new PrefabPool(strongSodaBottleContent.EnemyPrefab, strongSodaBottleContent.PoolMax, strongSodaBottleContent.PoolWarmup);
            krakenSpit_Pool = new PrefabPool(krakenSpitContent.EnemyPrefab, krakenSpitContent.PoolMax, krakenSpitContent.PoolWarmup);
            krakenBite_Pool = new PrefabPool(krakenBiteContent.EnemyPrefab, krakenBiteContent.PoolMax, krakenBiteContent.PoolWarmup);
            krakenSmallLaser_Pool = new PrefabPool(krakenSmallLaserContent.EnemyPrefab, krakenSmallLaserContent.PoolMax, krakenSmallLaserContent.PoolWarmup);
            krakenBigLaser_Pool = new PrefabPool(krakenBigLaserContent.EnemyPrefab, krakenBigLaserContent.PoolMax, krakenBigLaserContent.PoolWarmup);
            
            rockShardParticle_Pool = new PrefabPool(rockShardParticle, 50, 20);
            palmTreeDestroyParticle_Pool = new PrefabPool(palmTreeDestroyParticle, 50, 20);
            sharkRaftDestroyEffect_Pool = new PrefabPool(sharkRaftDestroyEffect, 75, 20);
            pirateRaftDestroyEffect_Pool = new PrefabPool(pirateRaftDestroyEffect, 50, 20);
            bossExplosionParticle_Pool = new PrefabPool(bossExplosionParticlePrefab, 20, 3);
            sodaExplosion_Pool = new PrefabPool(sodaExplosionPrefab, 25, 3);
            miniSodaExplosion_Pool = new PrefabPool(miniSodaExplosionPrefab, 25, 3);
            barrelBreakEffect_Pool = new PrefabPool(barrelBreakEffect, 25, 2);
            
            trinketObtained_Pool = new PrefabPool(trinketObtainedPrefab, 300, 20);
            trinketPlasticFangProc_Pool = new PrefabPool(trinketPlasticFangProc, 30, 10);
            trinketSniperScope_Pool = new PrefabPool(trinketSniperScope, 30, 10);
            rustyNail_Pool = new PrefabPool(rustyNailPrefab, 500, 48);
            luckyNail_Pool = new PrefabPool(luckyNailPrefab, 500, 48);
            boomFishExplosion_Pool = new PrefabPool(boomFishExplosionPrefab, 500, 25);
            torrolinCreditSwipe_Pool = new PrefabPool(torrolinCreditSwipePrefab, 50, 3);
            boomBloom_Pool = new PrefabPool(boomBloomPrefab, 200, 10);
            thirdEye_Pool = new PrefabPool(thirdEyePrefab, 200, 10);
            shockSpark_Pool = new PrefabPool(shockSparkPrefab, 200, 10);
            shockExplosion_Pool = new PrefabPool(shockExplosionPrefab, 200, 10);
            
            // Networked pickups and NPCs use MirrorPrefabPool so pooled instances can be
            // registered with NetworkServer.Spawn.
            trinketBottle_Pool = new MirrorPrefabPool(trinketBottlePrefab, 50, 4);
            trinketChest_Pool = new MirrorPrefabPool(trinketChestPrefab, 50, 4);
            eggAnimal_Pool = new MirrorPrefabPool(eggAnimalPrefab, 100, 5);
            sailor_Pool = new MirrorPrefabPool(sailorPrefab, 100, 5);
            mercenary_Pool = new MirrorPrefabPool(mercenaryPrefab, 100, 5);
            barrel_Pool = new MirrorPrefabPool(barrelPrefab, 10, 2);
            
            heart_Pool = new MirrorPrefabPool(heartPrefab, 200, 12);
            raftWood_Pool = new MirrorPrefabPool(raftWoodPrefab, 200, 12);
            // The tentacle and nuclear ball are attacks but live in Mirror pools, sized from their
            // content assets like the other enemy attacks.
            krakenBigTentacle_Pool = new MirrorPrefabPool(krakenBigTentacleContent.EnemyPrefab, krakenBigTentacleContent.PoolMax, krakenBigTentacleContent.PoolWarmup);
            nuclearBall_Pool = new MirrorPrefabPool(nuclearBallContent.EnemyPrefab, nuclearBallContent.PoolMax, nuclearBallContent.PoolWarmup);
            
            // Money, coin and soul pickups are local-only PrefabPools; every client spawns its own
            // copies through the money, coin and soul Rpcs.
            dollar_Pool = new PrefabPool(dollarPrefab, 1000, 100);
            smallMoneyBag_Pool = new PrefabPool(smallMoneyBagPrefab, 100, 10);
            bigMoneyBag_Pool = new PrefabPool(bigMoneyBagPrefab, 100, 5);
            epicMoneyBag_Pool = new PrefabPool(epicMoneyBagPrefab, 100, 5);
            coin_Pool = new PrefabPool(coinPrefab, 100, 5);
            soul_Pool = new PrefabPool(soulPrefab, 100, 5);
        }
    }

    /// <summary>
    /// Mirrors SetupPools tier by tier: always-present pools first, then debug and InGame pools
    /// under the same conditions used to create them, so each created pool is disposed exactly
    /// once.
    /// </summary>
    private void DisposePools()
    {
        //Player Attacks
        playerBullet_Pool.Dispose();
        playerExplosion_Pool.Dispose();
        playerGhostPortal_Pool.Dispose();
        raftRobotoShock_Pool.Dispose();
        robotoDeathExplosion_Pool.Dispose();
        betaHiFiveHitspark_Pool.Dispose();
        
        //Other
        ping_Pool.Dispose();
        oceanProp_Pool.Dispose();
        shootWarningLine_Pool.Dispose();
        
        //Effects
        damageNumberEffect_Pool.Dispose();
        bulletImpactEffect_Pool.Dispose();
        criticalImpactEffect_Pool.Dispose();
        raftBuildEffect_Pool.Dispose();
        buildPoofEffect_Pool.Dispose();
        bigBuildPoofEffect_Pool.Dispose();
        deathPoof_Pool.Dispose();
        raftDestroyEffect_Pool.Dispose();
        
        //Status Effects
        statusParticleBurn_Pool.Dispose();
        statusParticleFreeze_Pool.Dispose();
        statusParticleShock_Pool.Dispose();
        statusParticleSlow_Pool.Dispose();
        
        //UI
        lockerInventoryButton_Pool.Dispose();
        hubShopButton_Pool.Dispose();
        textLogMessage_Pool.Dispose();
        trinketsObtainedDisplay_Pool.Dispose();
        
        //Debug
        if (ConfigManager.Instance.GetDebug())
        {
            debugTrinketButton_Pool.Dispose();
            debugSuperRaftButton_Pool.Dispose();
            debugEnemySpawnButton_Pool.Dispose();
        }

        if (InGame)
        {
            //Enemy Attacks
            enemyBullet_Pool.Dispose();
            enemyMissileBullet_Pool.Dispose();
            coconut_Pool.Dispose();
            dolphinRock_Pool.Dispose();
            fridgeIceCube_Pool.Dispose();
            electricBullet_Pool.Dispose();
            sodaBottle_Pool.Dispose();
            strongSodaBottle_Pool.Dispose();
            
            //Kraken Attacks
            krakenSpit_Pool.Dispose();
            krakenBite_Pool.Dispose();
            krakenSmallLaser_Pool.Dispose();  
            krakenBigLaser_Pool.Dispose();
            
            //Effects
            rockShardParticle_Pool.Dispose();
            palmTreeDestroyParticle_Pool.Dispose();
            sharkRaftDestroyEffect_Pool.Dispose();
            pirateRaftDestroyEffect_Pool.Dispose();
            
            //Other
            bossExplosionParticle_Pool.Dispose();
            sodaExplosion_Pool.Dispose();
            miniSodaExplosion_Pool.Dispose();
            barrelBreakEffect_Pool.Dispose();
            
            //Trinkets
            trinketObtained_Pool.Dispose();
            trinketPlasticFangProc_Pool.Dispose();
            trinketSniperScope_Pool.Dispose();
            rustyNail_Pool.Dispose();
            luckyNail_Pool.Dispose();
            boomFishExplosion_Pool.Dispose();
            torrolinCreditSwipe_Pool.Dispose();
            boomBloom_Pool.Dispose();
            thirdEye_Pool.Dispose();
            shockSpark_Pool.Dispose();
            shockExplosion_Pool.Dispose();
            
            //Pickups
            trinketBottle_Pool.Dispose();
            trinketChest_Pool.Dispose();
            eggAnimal_Pool.Dispose();
            sailor_Pool.Dispose();
            mercenary_Pool.Dispose();
            barrel_Pool.Dispose();
            
            heart_Pool.Dispose();
            raftWood_Pool.Dispose();
            krakenBigTentacle_Pool.Dispose();
            nuclearBall_Pool.Dispose();
            dollar_Pool.Dispose();
            smallMoneyBag_Pool.Dispose();
            bigMoneyBag_Pool.Dispose();
            epicMoneyBag_Pool.Dispose();
            coin_Pool.Dispose();
            soul_Pool.Dispose();
        }
    }
    
    #region Public Methods
    #region Enemy Death
    /// <summary>
    /// Runs on every client; each one shows its own pooled death poof for three seconds, tagged
    /// DeathPoof so UnspawnEffect resets it before returning it.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnPoofEffect(Vector3 _pos, bool _showSkull, float _scale)
    {
        SpawnDeathPoofEffect(_pos, 3f, _showSkull, _scale, ExtraDestroyEffectType.DeathPoof);
    }

    [ClientRpc]
    public void RpcEnemyDeathEffects(EnemyName _enemyName, EnemyType _enemyType, Vector3 _pos, float _scale, ExtraDestroyEffectType _extraDestroyEffectType)
    {
        bool showSkull = true;
        
        MissionProgressValues missionValues = new MissionProgressValues(MissionTaskType.DefeatEnemy, _enemyName, _enemyType);
        // Runs on every receiving client, so each client updates its own mission progress from
        // this single Rpc.
        MissionManager.Instance.CallMissionUpdate(missionValues);

        SpawnDeathPoofEffect(_pos, 3f, showSkull, _scale, ExtraDestroyEffectType.DeathPoof);

        // Rock-like types reuse one shard pool and differ only in material; PalmTree has its own
        // pool; None, DeathPoof and any unlisted type add nothing.
        switch (_extraDestroyEffectType)
        {
            case ExtraDestroyEffectType.Rock:
                SpawnRockShardEffect(rockShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.Iceberg:
                SpawnRockShardEffect(icebergShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.PalmTree:
                SpawnEffect(palmTreeDestroyParticle_Pool, _pos, 3f);
                break;
            case ExtraDestroyEffectType.ShipRock:
                SpawnRockShardEffect(shipRockShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.GoldRock:
                SpawnRockShardEffect(goldRockShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.Battery:
                SpawnRockShardEffect(batteryRockShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.Bone:
                SpawnRockShardEffect(boneRockShardMaterial, _pos, 3f);
                break;
            case ExtraDestroyEffectType.Potato:
                SpawnRockShardEffect(potatoRockShardMaterial, _pos, 3f);
                break;
        }
    }

    /// <summary>
    /// Generic timed spawn from any pool passed in. A _destroyTime of -1 means no unspawn is
    /// scheduled and the caller owns returning the object; any other value schedules UnspawnEffect
    /// after that many seconds.
    /// </summary>
    public void SpawnEffect(PrefabPool _pool, Vector3 _pos, float _destroyTime, float _scale = 1f, ExtraDestroyEffectType _extraDestroyEffect = ExtraDestroyEffectType.None)
    {
        PrefabPoolBehaviour effectObj = _pool.Spawn(_pos);
        
        if (_destroyTime != -1)
        {
            StartCoroutine(UnspawnEffect(effectObj, _destroyTime, _extraDestroyEffect));
        }
    }

    /// <summary>
    /// Waits the given time, then returns the object to its pool. Death poofs are reset first so
    /// the next spawn from that pool starts from fresh state.
    /// </summary>
    private IEnumerator UnspawnEffect(PrefabPoolBehaviour _behav, float _destroyTime, ExtraDestroyEffectType _extraDestroyEffect = ExtraDestroyEffectType.None)
    {
        yield return CoolFunctions.GetWait(_destroyTime);
        
        if (_extraDestroyEffect == ExtraDestroyEffectType.DeathPoof)
        {
            _behav.GetComponent<EnemyDeathPoof>().ResetValues();
        }
        
        _behav.Unspawn();
    }

    /// <summary>
    /// Shard particles share one pool; the material set on each spawn decides how they look, so
    /// every spawn must set it before the particles play.
    /// </summary>
    public void SpawnRockShardEffect(Material _mat, Vector3 _pos, float _destroyTime)
    {
        PrefabPoolBehaviour effectObj = rockShardParticle_Pool.Spawn(_pos);
        effectObj.GetComponent<ParticleMaterialEditController>().SetParticleSystemMaterial(_mat);
        StartCoroutine(UnspawnEffect(effectObj, _destroyTime));
    }

    /// <summary>
    /// Spawns a poof, activates it with scale and skull choice, and uses the same -1 rule as
    /// SpawnEffect to skip the timed unspawn. Callers pass DeathPoof as the extra type so
    /// UnspawnEffect calls ResetValues on it.
    /// </summary>
    public void SpawnDeathPoofEffect(Vector3 _pos, float _destroyTime, bool _showSkull = false, float _scale = 1f, ExtraDestroyEffectType _extraDestroyEffect = ExtraDestroyEffectType.None)
    {
        PrefabPoolBehaviour effectObj = deathPoof_Pool.Spawn(_pos);
        effectObj.GetComponent<EnemyDeathPoof>().Activate(_scale, _showSkull);
        if (_destroyTime != -1)
        {
            StartCoroutine(UnspawnEffect(effectObj, _destroyTime, _extraDestroyEffect));
        }
    }

    /// <summary>
    /// Uses the barrel break pool, which SetupPools only creates when InGame is true.
    /// </summary>
    public void SpawnBarrelBreakEffect(Vector3 _pos, float _destroyTime)
    {
        PrefabPoolBehaviour effectObj = barrelBreakEffect_Pool.Spawn(_pos);
        if (_destroyTime != -1)
        {
            StartCoroutine(UnspawnEffect(effectObj, _destroyTime));
        }
    }
    
    #endregion
    
    #region Build Raft Effect

    /// <summary>
    /// Does nothing when the player has damage numbers turned off.
    /// </summary>
    public void DamageNumberEffect(DamageNumberType _damageNumberType, Vector3 _pos, float _damage)
    {
        if (OptionsManager.Instance.GetDamageNumbers())
        {
            // Shown value is damage times ten, truncated toward zero: 1.25 becomes 12 and 0.05
            // becomes 0.
            int displayDamageValue = (int)(_damage * 10);
            // Jitters the number up to 0.75 units on x and y so hits in one spot do not stack
            // exactly.
            _pos += new Vector3(UnityEngine.Random.Range(-0.75f, 0.75f), UnityEngine.Random.Range(-0.75f, 0.75f), 0);
        
            PrefabPoolBehaviour damageNumber = damageNumberEffect_Pool.Spawn(_pos);
            damageNumber.GetComponent<DamageNumberController>().Activate(_damageNumberType, displayDamageValue.ToString());
        
            // Damage numbers always return to the pool after one second.
            StartCoroutine(UnspawnEffect(damageNumber, 1f));
        }
    }

    /// <summary>
    /// Chooses the big or normal poof pool, then tints it by build type; any type without its own
    /// material, including the default, uses the default poof material.
    /// </summary>
    public void SpawnBuildPoofEffect(RaftBuildPoofType _raftBuildPoofType, Vector3 _pos, float _destroyTime, bool _bigVersion = false)
    {
        PrefabPoolBehaviour buildPoof;

        if (_bigVersion)
        {
            buildPoof = bigBuildPoofEffect_Pool.Spawn(_pos);
        }
        else
        {
            buildPoof = buildPoofEffect_Pool.Spawn(_pos);
        }
        
        Material mat = _raftBuildPoofType switch
        {
            RaftBuildPoofType.Super => superBuildPoofMaterial,
            RaftBuildPoofType.Deluxe => deluxeBuildPoofMaterial,
            RaftBuildPoofType.Mystery => mysteryBuildPoofMaterial,
            RaftBuildPoofType.Ghost => ghostBuildPoofMaterial,
            RaftBuildPoofType.BlueGhost => blueGhostBuildPoofMaterial,
            _ => defaultBuildPoofMaterial
        };
        
        buildPoof.GetComponent<ParticleMaterialEditController>().SetParticleSystemMaterial(mat);

        StartCoroutine(UnspawnEffect(buildPoof, _destroyTime));
    }
    
    #endregion
    
    #region Raft Destroy Effect

    /// <summary>
    /// Raft break particles get their material from the destroyed raft's content, set per spawn
    /// because the pooled object is shared by all raft types.
    /// </summary>
    public void SpawnRaftDestructionEffect(Material _mat, Vector3 _pos, float _destroyTime)
    {
        PrefabPoolBehaviour destructionObj = raftDestroyEffect_Pool.Spawn(_pos);
        destructionObj.GetComponent<ParticleMaterialEditController>().SetParticleSystemMaterial(_mat);
        StartCoroutine(UnspawnEffect(destructionObj, _destroyTime));
    }
    
    [ClientRpc]
    public void RpcRaftDestroyEffects(RaftType _raftType, EnemyType _type, Vector3 _pos)
    {
        switch (_type)
        {
            case EnemyType.Shark:
                SpawnEffect(sharkRaftDestroyEffect_Pool, _pos, 0.75f);
                break;
            case EnemyType.Pirate:
                SpawnEffect(pirateRaftDestroyEffect_Pool, _pos, 0.75f);
                break;
        }

        RaftContentObject raft = ContentManager.Instance.GetRaftOfType(_raftType);

        // A raft type with no content entry still gets the enemy extra and the sound, only without
        // break particles.
        if (raft != null)
        {
            SpawnRaftDestructionEffect(raft.GetRaftBreakMaterial(), _pos, 3f);
        }
        
        // Random.Range with int bounds excludes the upper bound, so every list entry can be
        // picked.
        audioRaftDestroys[UnityEngine.Random.Range(0, audioRaftDestroys.Count)].PlayOneShot();
    }
    
    #endregion
    
    #region Trinket Drops

    /// <summary>
    /// requiresAuthority is false, so any client may ask the server to broadcast the popup to
    /// everyone.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdTrinketObtainedPopup(TrinketType _trinket, float _angle, Vector3 _pos)
    {
        RpcTrinketObtainedPopup(_trinket, _angle, _pos);
    }

    [ClientRpc]
    private void RpcTrinketObtainedPopup(TrinketType _trinket, float _angle, Vector3 _pos)
    {
        Sprite _sprite = ContentManager.Instance.GetTrinketImage(_trinket);
        
        PrefabPoolBehaviour trinketProcPopup = trinketObtained_Pool.Spawn(_pos);
        trinketProcPopup.GetComponent<TrinketProcObjectController>().Activate(_sprite, _angle);

        StartCoroutine(UnspawnEffect(trinketProcPopup, 1f));
    }

    /// <summary>
    /// Local-only helper; the plastic fang effect shows only on the machine that calls it.
    /// </summary>
    public void TrinketProcPlasticFangs(Vector3 _pos)
    {
        SpawnEffect(trinketPlasticFangProc_Pool, _pos, 3f);
    }

    [ClientRpc]
    public void RpcTrinketSniperScope(Vector3 _spawnPos, int _enemyIndex)
    {
        PrefabPoolBehaviour sniperScopeGameObject = trinketSniperScope_Pool.Spawn(_spawnPos);
        SniperScopeController sniperScope = sniperScopeGameObject.GetComponent<SniperScopeController>();
        
        sniperScope.Setup(_enemyIndex);
    }

    [ClientRpc]
    public void RpcSpawnTorrolinCreditCardProc(Vector3 _spawnPos)
    {
        ContentManager.Instance.PlayAudioTorrolinCreditSwipe();
        
        PrefabPoolBehaviour torrolinCreditSwipe = torrolinCreditSwipe_Pool.Spawn(_spawnPos);
        torrolinCreditSwipe.GetComponent<TorrolinCreditCardAnimatorController>().TorrolinSetup();

        StartCoroutine(UnspawnEffect(torrolinCreditSwipe, 1.5f));
    }
    
    /// <summary>
    /// Forwards any client's ping to all clients through RpcPing.
    /// </summary>
    [Command(requiresAuthority = false)] 
    public void CmdPing(Vector2 _pos)
    {
        RpcPing(_pos);
    }

    [ClientRpc]
    public void RpcPing(Vector2 _pos)
    {
    }
    
    #endregion
    
    #region Spawning Pickup Objects

    /// <summary>
    /// Any client may request a bottle. With _override the spawn happens at once; otherwise after a
    /// seeded 30 to 60 second delay.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSpawnBottleTrinket(bool _override)
    {
        StartCoroutine(BottleTrinketSpawnTimer(_override ? 0f : RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.BottleSpawn, 30f, 60f)));
    }

    /// <summary>
    /// Server-side wait before broadcasting the spawn Rpc; the Rpc is what actually spawns the
    /// bottle.
    /// </summary>
    private IEnumerator BottleTrinketSpawnTimer(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        
        RpcSpawnBottleTrinket();
    }
    
    [ClientRpc]
    public void RpcSpawnBottleTrinket()
    {
        if (isServer)
        {
            Transform randomSpawn = GameManager.Instance.GetEnemySpawnController().GetWindApexSpawnTransform(0.5f);
            // Position is the wind apex spawn point plus a seeded offset of up to 3 units on x and
            // y, with z forced to 0.
            Vector3 randomPos = new Vector3(randomSpawn.position.x + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.BottleSpawn, -3f, 3f), randomSpawn.position.y + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.BottleSpawn, -3f, 3f), 0);
            
            PrefabPoolBehaviour tempBottle = trinketBottle_Pool.Spawn(randomPos);
            NetworkServer.Spawn(tempBottle.gameObject);

            BottleTrinketController bottle = tempBottle.GetComponent<BottleTrinketController>();
            
            if (isServer)
            {
                // Rarity and trinket both come from the BottleType seeded stream, so a given seed
                // yields the same bottle contents.
                RarityType chance = Singleton<ContentManager>.Instance.RarityChance(RandomSeedOffsetType.BottleType);
                bottle.RpcSetTrinketContent(TrinketManager.Instance.GetRandomTrinketByRarity(chance, RandomSeedOffsetType.BottleType));
            }
        }
    }
    
    /// <summary>
    /// Air-dropped bottles count against MAX_BOTTLES; at 5 the request passes and the count becomes
    /// 6, after which further requests are ignored until the count is lowered.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSpawnBottleTrinketAirDrop(TrinketType _trinket, SpawnValues _spawnValues)
    {
        if (bottleDropCount < MAX_BOTTLES)
        {
            RpcSpawnBottleTrinketAirDrop(_trinket, _spawnValues);
            AddBottleDropCount(1);    
        }
    }

    [ClientRpc]
    public void RpcSpawnBottleTrinketAirDrop(TrinketType _trinket, SpawnValues _spawnValues)
    {
        if (isServer)
        {
            PrefabPoolBehaviour tempBottle = trinketBottle_Pool.Spawn(_spawnValues.SpawnPoint);
            NetworkServer.Spawn(tempBottle.gameObject);

            var bottle = tempBottle.GetComponent<BottleTrinketController>();

            if (isServer)
            {
                bottle.RpcSetTrinketContent(_trinket);
                bottle.RpcAirDrop(_spawnValues.DropStyle, _spawnValues.SpawnPoint, _spawnValues.DropSpeedType);
            }   
        }
    }

    #region Chests
    
    /// <summary>
    /// Same request flow as bottles: immediate with _override, otherwise a seeded 30 to 60 second
    /// delay on the ChestSpawn stream.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSpawnChestTrinket(bool _override)
    {
        StartCoroutine(ChestTrinketSpawnTimer(_override ? 0f : RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.ChestSpawn, 30f, 60f)));
    }

    private IEnumerator ChestTrinketSpawnTimer(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        
        RpcSpawnChestTrinket();
    }
    
    [ClientRpc]
    public void RpcSpawnChestTrinket()
    {
        if (isServer)
        {
            Transform randomSpawn = GameManager.Instance.GetEnemySpawnController().GetWindApexSpawnTransform(0.5f);
            Vector3 randomPos = new Vector3(randomSpawn.position.x + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.ChestSpawn, -3f, 3f), randomSpawn.position.y + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.ChestSpawn, -3f, 3f), 0);
            
            var tempChest = trinketChest_Pool.Spawn(randomPos);
            NetworkServer.Spawn(tempChest.gameObject);

            ChestTrinketController chest = tempChest.GetComponent<ChestTrinketController>();

            if (isServer)
            {
                if (ConfigManager.Instance.GetDebug())
                {
                    GameManager.Instance.RpcTextLogMessage(TextLogMessageType.SpawnChest);
                }
                
                RarityType chance = ContentManager.Instance.RarityChance(RandomSeedOffsetType.ChestType);
                chest.ServerSetTrinketContent(GenerateChestValues(chance, true));
                AddChestToDictionary(chest);
            }
        }
    }

    [ClientRpc]
    public void RpcSpawnLoopChest(Vector3 _spawnPos, RarityType _rarity, int _chestIndex)
    {
        if (isServer)
        {
            var tempChest = trinketChest_Pool.Spawn(_spawnPos);
            NetworkServer.Spawn(tempChest.gameObject);

            ChestTrinketController chest = tempChest.GetComponent<ChestTrinketController>();

            if (isServer)
            {
                chest.ServerSetTrinketContent(GenerateChestValues(_rarity, false));
                AddChestToDictionary(chest);
                GameManager.Instance.GetLoopShipController().SetChest(chest, _chestIndex);
            }   
        }
    }

    /// <summary>
    /// Builds chest contents: three distinct trinkets, each with its own rarity roll, a trinket
    /// amount equal to the real player count, and ChestIndex read from chestCount before the chest
    /// is registered. Example: with chestCount 4 the chest gets ChestIndex 4, is stored under key
    /// 4, and chestCount becomes 5.
    /// </summary>
    [Server]
    private ChestValues GenerateChestValues(RarityType _rarity, bool _depspawnAfterTime)
    {
        int maxTrinkets = 3;

        ChestValues values = new ChestValues();
        values.Rarity = _rarity;
        values.TrinketAmount = GameManager.Instance.GetRealGamePlayersCount();
        values.TrinketsToShow = maxTrinkets;
        values.Trinkets = new TrinketType[maxTrinkets];
        values.ChestIndex = GetChestCount();
        values.DespawnAfterTime = _depspawnAfterTime;
        
        List<TrinketType> trinketListAlreadyTaken = new List<TrinketType>();
            
        for (int i = 0; i < values.TrinketsToShow; i++)
        {
            // Rarity is rolled per slot, so a Rare chest can show a mix of Rare, Epic and Cursed
            // trinkets, while Epic and Cursed chests stay uniform.
            RarityType rarity = GetRarityChestChance(_rarity);
            TrinketType tempTrinket = TrinketManager.Instance.GetRandomTrinketByRarity(rarity, RandomSeedOffsetType.ChestType);
            
            // A duplicate draw steps i back so the same slot is rolled again; only unique trinkets
            // fill the array.
            if (!trinketListAlreadyTaken.Contains(tempTrinket))
            {
                trinketListAlreadyTaken.Add(tempTrinket);                
                values.Trinkets[i] = tempTrinket;
            }
            else
            {
                i--;
            }
        }
        
        return values;
    }
    
    /// <summary>
    /// Per-slot rarity for a chest. Epic and Cursed chests return their own rarity. Rare chests
    /// give Cursed above 0.975 (2.5%), Epic above 0.925 (5%), otherwise Rare. Every other chest
    /// rarity uses the common table: Cursed above 0.99 (1%), Epic above 0.98 (1%), Rare above 0.88
    /// (10%), otherwise Common (88%). A roll of 0.95 gives Epic from a Rare chest but Rare from a
    /// Common one.
    /// </summary>
    public RarityType GetRarityChestChance(RarityType _chestRarity)
    {
        if (_chestRarity == RarityType.Epic || _chestRarity == RarityType.Cursed)
        {
            return _chestRarity;
        }

        float chance;
        if (_chestRarity == RarityType.Rare)
        {
            chance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.ChestType, 0.000f, 1.000f);

            if (chance > 0.975f)
            {
                return RarityType.Cursed;
            }

            if (chance > 0.925f)
            {
                return RarityType.Epic;
            }
            
            return RarityType.Rare;
        }

        chance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.ChestType, 0.000f, 1.000f);
                    
        if (chance > 0.99f)
        {
            return RarityType.Cursed;
        }
                    
        if (chance > 0.98f)
        {
            return RarityType.Epic;
        }
                    
        if (chance > 0.88f)
        {
            return RarityType.Rare;
        }
                    
        return RarityType.Common;
    }
    #endregion

    [ClientRpc]
    public void RpcSpawnChestTrinketAirDrop(RarityType _chestRarity, Vector3 _pos, float _speedMultiplier)
    {
        if (isServer)
        {
            var tempChest = trinketChest_Pool.Spawn(_pos);
            NetworkServer.Spawn(tempChest.gameObject);

            var chest = tempChest.GetComponent<ChestTrinketController>();

            if (isServer)
            {
                chest.ServerSetTrinketContent(GenerateChestValues(_chestRarity, true));
                chest.RpcAirDrop(SpawnDropStyle.AvailableRaft, Vector3.zero, SpawnDropObjectStyle.Pickup);
                AddChestToDictionary(chest);
            }   
        }
    }

    //Controlled my a timer.  Server only.
    [Command(requiresAuthority = false)]
    public void CmdSpawnEgg(bool _instant)
    {
        // The egg cap is checked when the timer starts; RpcSpawnEgg itself does not check it.
        if (eggAnimalCount < MAX_EGG_ANIMALS)
        {
            //Player passing or other events
            StartCoroutine(EggSpawnTimer(_instant ? 0f : RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 10f, 40f)));
        }
    }
    
    /// <summary>
    /// Delay before the egg Rpc; an instant request passes 0 here.
    /// </summary>
    [Server]
    private IEnumerator EggSpawnTimer(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        
        RpcSpawnEgg();
    }
    
    [ClientRpc]
    public void RpcSpawnEgg()
    {
        if (isServer)
        {
            Transform randomSpawn = GameManager.Instance.GetEnemySpawnController().GetWindApexSpawnTransform(0.5f);
            Vector3 randomPos = new Vector3(randomSpawn.position.x + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), randomSpawn.position.y + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), 0);
            
            var tempAnimal = eggAnimal_Pool.Spawn(randomPos);
            NetworkServer.Spawn(tempAnimal.gameObject);

            var animal = tempAnimal.GetComponent<EggAnimalController>();
            
            if (isServer)
            {
                if (ConfigManager.Instance.GetDebug())
                {
                    GameManager.Instance.RpcTextLogMessage(TextLogMessageType.SpawnEgg);
                }
            
                int animalIndex = ContentManager.Instance.GetRandomEggAnimalIndex();
                EggAnimalContentObject animalContent = ContentManager.Instance.GetEggAnimal(animalIndex);
                // Weapon choice uses UnityEngine.Random rather than the seeded stream; the int
                // overload excludes Length, so every weapon option is a valid index.
                int weaponIndex = UnityEngine.Random.Range(0, animalContent.WeaponOptions.Length);
                // Second argument is the egg count before this spawn plus 10, so with no eggs
                // alive the first gets 10 and the next 11.
                animal.RpcSetEggAnimalContent(animalIndex, eggAnimalCount + 10, GroundState.Water, weaponIndex);
                AddEggAnimalCount(1);    
            }
        }
    }
    
    [ClientRpc]
    public void RpcSpawnEggAirDrop(EggAnimalType _eggAnimalType, Vector3 _pos)
    {
        if (isServer)
        {
            var tempAnimal = eggAnimal_Pool.Spawn(_pos);
            NetworkServer.Spawn(tempAnimal.gameObject);

            var animal = tempAnimal.GetComponent<EggAnimalController>();

            if (isServer)
            {
                EggAnimalContentObject animalContent = ContentManager.Instance.GetEggAnimal(_eggAnimalType);
                int weaponIndex = UnityEngine.Random.Range(0, animalContent.WeaponOptions.Length);
                animal.RpcSetEggAnimalContent(_eggAnimalType, eggAnimalCount + 10, GroundState.Air, weaponIndex);
                animal.RpcAirDrop(SpawnDropStyle.AvailableRaft, Vector3.zero, SpawnDropObjectStyle.Entity);
                AddEggAnimalCount(1);    
            }
        }
    }
    
    [ClientRpc]
    public void RpcSpawnEggAirDropPoint(EggAnimalType _eggAnimalType, Vector3 _pos)
    {
        if (isServer)
        {
            var tempAnimal = eggAnimal_Pool.Spawn(_pos);
            NetworkServer.Spawn(tempAnimal.gameObject);

            var animal = tempAnimal.GetComponent<EggAnimalController>();

            if (isServer)
            {
                EggAnimalContentObject animalContent = ContentManager.Instance.GetEggAnimal(_eggAnimalType);
                int weaponIndex = UnityEngine.Random.Range(0, animalContent.WeaponOptions.Length);
                animal.RpcSetEggAnimalContent(_eggAnimalType, eggAnimalCount + 10, GroundState.Air, weaponIndex);
                animal.RpcAirDrop(SpawnDropStyle.Point, _pos, SpawnDropObjectStyle.Bump);
                AddEggAnimalCount(1);    
            }
        }
    }

    //Controlled by a bunch of events.  Server only.
    [Command(requiresAuthority = false)]
    public void CmdSpawnSailor(bool _instant)
    {
        // Only starts the timer while no sailor is counted; a 10 to 40 second seeded delay unless
        // instant.
        if (sailorCount < MAX_SAILORS)
        {
            //Player passing or other events
            StartCoroutine(SailorSpawnTimer(_instant ? 0f : RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 10f, 40f)));
        }
    }
    
    [Server]
    private IEnumerator SailorSpawnTimer(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        
        RpcSpawnSailor();
    }
    
    [ClientRpc]
    public void RpcSpawnSailor()
    {
        if (isServer)
        {
            Transform randomSpawn = GameManager.Instance.GetEnemySpawnController().GetWindApexSpawnTransform(0.5f);
            Vector3 randomPos = new Vector3(randomSpawn.position.x + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), randomSpawn.position.y + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), 0);
            
            var tempSailor = sailor_Pool.Spawn(randomPos);
            NetworkServer.Spawn(tempSailor.gameObject);

            var sailor = tempSailor.GetComponent<SailorController>();

            if (isServer)
            {
                if (ConfigManager.Instance.GetDebug())
                {
                    GameManager.Instance.RpcTextLogMessage(TextLogMessageType.SpawnSailor);
                }
                
                // Player index passed on is sailorCount before increment plus 10, the same offset
                // used for eggs.
                sailor.RpcSetSailorContentWithIndex(GenerateSailorsValues(ContentManager.Instance.GetRandomSailorIndex(), sailorCount + 10));
                AddSailorCount(1);    
            }
        }
    }

    [Command(requiresAuthority = false)]
    public void CmdSailorRescueDrops(RarityType _chestRarity, int _biomesTraveled, Vector3 _pos)
    {
        RpcSpawnChestTrinketAirDrop(_chestRarity, _pos, 2f);
        AddSailorCount(-1);
        
        SpawnValues spawnValues = new SpawnValues(_pos, SpawnDropStyle.AvailableRaft, SpawnDropObjectStyle.Pickup);

        // Biomes traveled is clamped to 0 through the biome choice count so the money formula
        // cannot exceed that count's worth or go negative.
        int biomesTraveled = Mathf.Clamp(_biomesTraveled, 0, GameManager.Instance.GetBiomeChoiceListCount());

        // Money = biomes × seeded 50 to 100 × real players, truncated to int; for example 2 biomes
        // × 75 × 2 players gives 300.
        RpcSpawnMoney(spawnValues, (int)(biomesTraveled * RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 50f, 100f) * GameManager.Instance.GetRealGamePlayersCount()));
    }

    /// <summary>
    /// Clears the tracked sailor only if it is the one passed in, but lowers sailorCount on every
    /// call; the count never drops below 0.
    /// </summary>
    [Server]
    public void CheckToRemoveCurrentSailor(SailorController _sailor)
    {
        if (currentSailor == _sailor)
        {
            SetCurrentSailor(null);
        }
        
        AddSailorCount(-1);
    }
    
    [Server]
    private SailorSpawnValues GenerateSailorsValues(int _sailorIndex, int _playerIndex)
    {
        //Buddies will be 1-3 Stars rather than Common-Epic Rarities.
        //Star rarity is used to get 1-3 biomes forward for buddy starting point

        //Common 65%, 1 Star
        //Rare 25%, 2 Star
        //Epic 10%, 3 Star

        float chance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 0f, 1f);
        int biomeChoiceIndex;
        RarityType rarity;
        
        if (chance > 0.9f)
        {
            rarity = RarityType.Epic;
            biomeChoiceIndex = 3;
        }
        else if (chance > 0.65f)
        {
            rarity = RarityType.Rare;
            biomeChoiceIndex = 2;
        }
        else
        {
            rarity = RarityType.Common;
            biomeChoiceIndex = 1;
        }

        BiomeType biomeType;
        BiomeChoice biomeChoice = GameManager.Instance.GetBiomeChoice(biomeChoiceIndex);
        
        // A seeded coin flip picks the default or alternate biome of that choice.
        biomeType = RandomSeedManager.RandomBoolean(RandomSeedOffsetType.Buddies) ? biomeChoice.biomeDefault.Biome : biomeChoice.biomeAlternate.Biome;

        // A locked alternate falls back to the default biome unless the options say to ignore
        // progression.
        if (!ContentManager.Instance.GetBiomeOfType(biomeType).GetUnlocked() && !OptionsManager.Instance.GetIgnoreProgression())
        {
            biomeType = biomeChoice.biomeDefault.Biome;
        }

        // Without the super kraken unlocked, a jump that would reach or pass the end of the biome
        // list is reduced to a Common one-step default; for example BiomeIndex 4 with a 2-step
        // roll and 6 choices gives 6 ≥ 6, so it is reduced.
        if (!GameManager.Instance.GetSuperKrakenUnlocked() && GameManager.Instance.BiomeIndex + biomeChoiceIndex >= GameManager.Instance.GetBiomeChoiceListCount())
        {
            rarity = RarityType.Common;
            biomeChoiceIndex = 1;
            biomeChoice = GameManager.Instance.GetBiomeChoice(biomeChoiceIndex);
            biomeType = biomeChoice.biomeDefault.Biome;
        }
        
        return new SailorSpawnValues(_sailorIndex, _playerIndex, rarity, biomeType);
    }
    
    //Controlled my a timer.  Server only.
    [Command(requiresAuthority = false)]
    public void CmdSpawnBarrel(bool _instant)
    {
        // Barrels share the sailor cap: the timer starts only while sailorCount is below
        // MAX_SAILORS, and spawning a barrel does not change sailorCount.
        if (sailorCount < MAX_SAILORS)
        {
            //Player passing or other events
            StartCoroutine(BarrelSpawnTimer(_instant ? 0f : RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 10f, 40f)));
        }
    }
    
    [Server]
    private IEnumerator BarrelSpawnTimer(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        
        RpcSpawnBarrel();
    }
    
    [ClientRpc]
    public void RpcSpawnBarrel()
    {
        if (isServer)
        {
            Transform randomSpawn = GameManager.Instance.GetEnemySpawnController().GetWindApexSpawnTransform(0.5f);
            Vector3 randomPos = new Vector3(randomSpawn.position.x + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), randomSpawn.position.y + RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, -3f, 3f), 0);
            
            var tempBarrel = barrel_Pool.Spawn(randomPos);
            NetworkServer.Spawn(tempBarrel.gameObject);

            var barrel = tempBarrel.GetComponent<BarrelRescueController>();

            if (isServer)
            {
                if (ConfigManager.Instance.GetDebug())
                {
                    GameManager.Instance.RpcTextLogMessage(TextLogMessageType.SpawnBarrel);
                }
                
                barrel.RpcSetBarrelContent(ContentManager.Instance.GetAvailableRescueNPC());
            }
        }
    }
    #endregion
    
    #region Attack Pools

    /// <summary>
    /// Pool getters return the stored reference as is; they return null before setup, and for
    /// InGame-only or debug-only pools when those flags were off.
    /// </summary>
    public PrefabPool GetPlayerBulletPool()
    {
        return playerBullet_Pool;
    }

    public PrefabPool GetEnemyBulletPool()
    {
        return enemyBullet_Pool;
    }

    public PrefabPool GetEnemyMissileBulletPool()
    {
        return enemyMissileBullet_Pool;
    }

    public PrefabPool GetElectricBulletPool()
    {
        return electricBullet_Pool;
    }

    public PrefabPool GetSodaBottlePool()
    {
        return sodaBottle_Pool;
    }
    
    public PrefabPool GetStrongSodaBottlePool()
    {
        return strongSodaBottle_Pool;
    }

    public PrefabPool GetKrakenSpitPool()
    {
        return krakenSpit_Pool;
    }
    
    public PrefabPool GetKrakenBitePool()
    {
        return krakenBite_Pool;
    }
    
    public PrefabPool GetKrakenSmallLaserPool()
    {
        return krakenSmallLaser_Pool;
    }

    public PrefabPool GetKrakenBigLaserPool()
    {
        return krakenBigLaser_Pool;
    }

    /// <summary>
    /// The tentacle pool is a MirrorPrefabPool but is handed out through the PrefabPool type.
    /// </summary>
    public PrefabPool GetSuperKrakenTentaclePool()
    {
        return krakenBigTentacle_Pool;
    }
    
    public PrefabPool GetNuclearBallPool()
    {
        return nuclearBall_Pool;
    }
    
    public PrefabPool GetDolphinRockPool()
    {
        return dolphinRock_Pool;
    }

    public PrefabPool GetFridgeIceCubePool()
    {
        return fridgeIceCube_Pool;
    }

    public PrefabPool GetPlayerExplosionPool()
    {
        return playerExplosion_Pool;
    }

    public PrefabPool GetPlayerGhostPortalPool()
    {
        return playerGhostPortal_Pool;
    }

    public PrefabPool GetRaftRobotoShock()
    {
        return raftRobotoShock_Pool;
    }

    public PrefabPool GetRobotoDeathExplosion()
    {
        return robotoDeathExplosion_Pool;
    }

    public PrefabPool GetBetaHiFiveHitSpark()
    {
        return betaHiFiveHitspark_Pool;
    }
    
    #endregion
    
    #region Effect Pools

    public PrefabPool GetRustyNailPool()
    {
        return rustyNail_Pool;
    }

    public PrefabPool GetBoomBloomPool()
    {
        return boomBloom_Pool;
    }

    public PrefabPool GetThirdEyePool()
    {
        return thirdEye_Pool;
    }

    public PrefabPool GetLuckyNailPool()
    {
        return luckyNail_Pool;
    }

    public PrefabPool GetCoconutPool()
    {
        return coconut_Pool;
    }
    
    public PrefabPool GetRaftBuildEffectPool()
    {
        return raftBuildEffect_Pool;
    }

    public PrefabPool GetOceanPropPool()
    {
        return oceanProp_Pool;
    }

    public PrefabPool GetShootWarningLinePool()
    {
        return shootWarningLine_Pool;
    }

    public PrefabPool GetPingPool()
    {
        return ping_Pool;
    }

    #endregion
    
    #region UI

    public PrefabPool GetLockerInventoryButtonPool()
    {
        return lockerInventoryButton_Pool;
    }

    public PrefabPool GetHubShopButtonPool()
    {
        return hubShopButton_Pool;
    }

    public PrefabPool GetTextLogMessagePool()
    {
        return textLogMessage_Pool;
    }

    public PrefabPool GetDebugTrinketButtonPool()
    {
        return debugTrinketButton_Pool;
    }

    public PrefabPool GetDebugSuperRaftButtonPool()
    {
        return debugSuperRaftButton_Pool;
    }

    public PrefabPool GetDebugEnemySpawnButtonPool()
    {
        return debugEnemySpawnButton_Pool;
    }

    public PrefabPool GetTrinketObtainedDisplayPool()
    {
        return trinketsObtainedDisplay_Pool;
    }
    #endregion
    
    #region Controllers
    
    /// <summary>
    /// Returns the Mirror pool so callers can network-spawn mercenaries themselves; mercenaryCount
    /// is tracked separately through AddMercenaryCount.
    /// </summary>
    public MirrorPrefabPool GetMercenaryPool()
    {
        return mercenary_Pool;
    }

    public PrefabPool GetBossExplosionParticlePool()
    {
        return bossExplosionParticle_Pool;
    }
    #endregion
    
    #region Status Effect Particles

    /// <summary>
    /// Maps a status effect to its particle pool; any state without a pool, such as a none state,
    /// returns null, so callers must check.
    /// </summary>
    public PrefabPool GetStatusEffectParticlePool(StatusEffectState _status)
    {
        return _status switch
        {
            StatusEffectState.Burn => statusParticleBurn_Pool,
            StatusEffectState.Freeze => statusParticleFreeze_Pool,
            StatusEffectState.Shock => statusParticleShock_Pool,
            StatusEffectState.Slow => statusParticleSlow_Pool,
            _ => null
        };
    }
    #endregion
    
    #region Values
    public int GetEggAnimalCount()
    {
        return eggAnimalCount;
    }
    
    public int GetSailorCount()
    {
        return sailorCount;
    }
    
    public int GetMercenaryCount()
    {
        return mercenaryCount;
    }

    public int GetBulletCount()
    {
        return bulletCount;
    }
    
    public int GetChestCount()
    {
        return chestCount;
    }

    public int GetThirdEyePortalCount()
    {
        return thirdEyePortalCount;
    }
    
    public SailorController GetCurrentSailor()
    {
        return currentSailor;
    }
    
    public BarrelRescueController GetCurrentBarrel()
    {
        return currentBarrel;
    }

    public int GetChestDestroyedCount()
    {
        return chestsDestroyedCount;
    }
    
    /// <summary>
    /// A missing index returns null instead of throwing, because TryGetValue leaves the out value
    /// at its default.
    /// </summary>
    public ChestTrinketController GetChestFromDictionary(int _index)
    {
        chestDictionary.TryGetValue(_index, out ChestTrinketController chest);
        return chest;
    }

    /// <summary>
    /// Not clamped: callers passing -1 as eggs leave must keep the count from going negative.
    /// </summary>
    [Server]
    public void AddEggAnimalCount(int _add)
    {
        eggAnimalCount += _add;
    }
    
    [Server]
    public void AddMercenaryCount(int _add)
    {
        mercenaryCount += _add;
    }

    /// <summary>
    /// chestCount rises even when the chest is null, so later chests keep the indexes
    /// GenerateChestValues already assigned. Keys never repeat because the count only grows.
    /// </summary>
    [Server]
    public void AddChestToDictionary(ChestTrinketController _chest)
    {
        if (_chest != null)
        {
            chestDictionary.Add(chestCount, _chest);   
        }
        chestCount++;
    }
    
    /// <summary>
    /// Clamped at 0, so extra decrements from rescue and removal paths cannot leave a negative
    /// count.
    /// </summary>
    [Server]
    public void AddSailorCount(int _add)
    {
        sailorCount += _add;

        if (sailorCount < 0)
        {
            sailorCount = 0;
        }
    }
    
    /// <summary>
    /// Counter only; nothing in this class reads bulletCount beyond GetBulletCount.
    /// </summary>
    public void AddBulletCount(int _add)
    {
        bulletCount += _add;
    }

    /// <summary>
    /// Routes a drop type to its counter; types other than raft wood, heart and bottle are ignored.
    /// </summary>
    public void AddDropCount(PickupDropType _dropType, int _amount)
    {
        switch (_dropType)
        {
            case PickupDropType.RaftWood:
                AddRaftWoodDropCount(_amount);
                break;
            case PickupDropType.Heart:
                AddHeartDropCount(_amount);
                break;
            case PickupDropType.Bottle:
                AddBottleDropCount(_amount);
                break;
        }
    }

    public void AddRaftWoodDropCount(int _add)
    {
        raftWoodDropCount += _add;
    }
    
    public void AddHeartDropCount(int _add)
    {
        heartDropCount += _add;
    }
    
    public void AddBottleDropCount(int _add)
    {
        bottleDropCount += _add;
    }

    /// <summary>
    /// Clamped at 0 so extra removals cannot push the portal count negative.
    /// </summary>
    public void AddThirdEyePortalCount(int _add)
    {
        thirdEyePortalCount += _add;

        if (thirdEyePortalCount < 0)
        {
            thirdEyePortalCount = 0;
        }
    }

    /// <summary>
    /// Null only clears the tracked sailor; a real sailor is also registered with the sailor rescue
    /// ship.
    /// </summary>
    public void SetCurrentSailor(SailorController _sailor)
    {
        currentSailor = _sailor;

        if (_sailor != null)
        {
            GameManager.Instance.GetSailorRescueShip().SetSailorToRescue(_sailor);
        }
    }
    
    public void SetCurrentBarrel(BarrelRescueController _barrel)
    {
        currentBarrel = _barrel;
    }

    public void IncrementChestsDestroyed()
    {
        chestsDestroyedCount++;
    }
    #endregion
    
    #region Attacks

    /// <summary>
    /// Each client runs the spike sequence locally; the server's copy is the one activated with
    /// isServer true.
    /// </summary>
    [ClientRpc]
    public void RpcPufferfishSpikeShoot(Vector2 _pos, bool _big, float _scale)
    {
        StartCoroutine(DelayedPufferfishSpikeShoot(_pos, _big, _scale));
    }

    /// <summary>
    /// Draws eight warning lines at 45 degree steps (0, 45 ... 315), waits 0.25 seconds, then fires
    /// one spike along each line from the shared enemy bullet pool, swapping in the big or normal
    /// pufferfish content on each spike.
    /// </summary>
    IEnumerator DelayedPufferfishSpikeShoot(Vector2 _pos, bool _big, float _scale)
    {
        for (int i = 0; i < 8; i++)
        {
            EnemyController.CreateShootWarningLine(_pos, (i * 45), 0.35f, 0.075f);
        }
        
        yield return CoolFunctions.GetWait(0.25f);
        
        for (int i = 0; i < 8; i++)
        {
            EnemyBulletController spike = GetEnemyBulletPool().Spawn(_pos).GetComponent<EnemyBulletController>();
            if (_big)
            {
                spike.SetEnemyContentObject(bigPufferfishBulletContentObject);
            }
            else
            {
                spike.SetEnemyContentObject(pufferfishBulletContentObject);
            }
            spike.Activate(isServer, (i * 45), _scale);
        }
    }
    #endregion
    
    #region Effect
    /// <summary>
    /// Tints a pooled impact flash by bullet colour; Yellow and any unlisted colour use the yellow
    /// material.
    /// </summary>
    public void SpawnBulletImpactFlash(BulletImpactColor _bulletImpactColor, Vector3 _pos, float _destroyTime = 3f)
    {
        PrefabPoolBehaviour bulletImpact = bulletImpactEffect_Pool.Spawn(_pos);
        
        Material mat = _bulletImpactColor switch
        {
            BulletImpactColor.Red => bulletImpactRed,
            BulletImpactColor.Orange => bulletImpactOrange,
            BulletImpactColor.Green => bulletImpactGreen,
            BulletImpactColor.Fire => bulletImpactFire,
            BulletImpactColor.Ice => bulletImpactIce,
            BulletImpactColor.Electric => bulletImpactElectric,
            BulletImpactColor.FriendlyFire => bulletImpactFriendlyFire,
            _ => bulletImpactYellow
        };
        
        bulletImpact.GetComponent<ParticleMaterialEditController>().SetParticleSystemMaterial(mat);
        
        StartCoroutine(UnspawnEffect(bulletImpact, _destroyTime));
    }
    
    /// <summary>
    /// Critical flashes have no friendly-fire material, so FriendlyFire and any unlisted colour
    /// fall back to yellow.
    /// </summary>
    public void SpawnCriticalImpactFlash(BulletImpactColor _bulletImpactColor, Vector3 _pos, float _destroyTime = 3f)
    {
        PrefabPoolBehaviour criticalImpact = criticalImpactEffect_Pool.Spawn(_pos);
        
        Material mat = _bulletImpactColor switch
        {
            BulletImpactColor.Red => criticalImpactRed,
            BulletImpactColor.Orange => criticalImpactOrange,
            BulletImpactColor.Green => criticalImpactGreen,
            BulletImpactColor.Fire => criticalImpactFire,
            BulletImpactColor.Ice => criticalImpactIce,
            BulletImpactColor.Electric => criticalImpactElectric,
            _ => criticalImpactYellow
        };
        
        criticalImpact.GetComponent<ParticleMaterialEditController>().SetParticleSystemMaterial(mat);
        
        StartCoroutine(UnspawnEffect(criticalImpact, _destroyTime));
    }
    #endregion
    
    #region Pickups

    /// <summary>
    /// Server-only networked heart. Simple drops stay where spawned; any other style gets an air
    /// drop Rpc. The heart counter rises on every successful spawn.
    /// </summary>
    [Server]
    public void SpawnHeart(SpawnValues _spawnValues)
    {
        if (heartDropCount < MAX_HEARTS)
        {
            var tempHeart = heart_Pool.Spawn(_spawnValues.SpawnPoint);
            NetworkServer.Spawn(tempHeart.gameObject);

            var heart = tempHeart.GetComponent<PickupDropController>();

            if (_spawnValues.DropStyle != SpawnDropStyle.Simple)
            {
                heart.RpcAirDrop(_spawnValues.DropStyle, _spawnValues.AirDirection, _spawnValues.DropSpeedType);    
            }
            
            AddHeartDropCount(1); //Remove with object
        }
    }
    
    /// <summary>
    /// Same pattern as SpawnHeart, capped by MAX_RAFT_WOOD_DROPS.
    /// </summary>
    [Server]
    public void SpawnRaftWood(SpawnValues _spawnValues)
    {
        if (raftWoodDropCount < MAX_RAFT_WOOD_DROPS)
        {
            var tempPiece = raftWood_Pool.Spawn(_spawnValues.SpawnPoint);
            NetworkServer.Spawn(tempPiece.gameObject);

            var piece = tempPiece.GetComponent<PickupDropController>();

            if (_spawnValues.DropStyle != SpawnDropStyle.Simple)
            {
                piece.RpcAirDrop(_spawnValues.DropStyle, _spawnValues.AirDirection, _spawnValues.DropSpeedType);   
            }
            
            AddRaftWoodDropCount(1); //Remove with object
        }
    }

    [ClientRpc]
    public void RpcSpawnMoney(SpawnValues _spawnValues, int _amount)
    {
        while(_amount > 0)
        {
            PrefabPoolBehaviour moneyObj;
            // Every step subtracts at least 1, so the loop always ends.
            if (_amount >= 50 && CoolFunctions.RandomBoolean())
            {
                _amount -= 50;
                moneyObj = epicMoneyBag_Pool.Spawn(_spawnValues.SpawnPoint);
            }
            else if (_amount >= 25 && CoolFunctions.RandomBoolean())
            {
                _amount -= 25;
                moneyObj = bigMoneyBag_Pool.Spawn(_spawnValues.SpawnPoint);
            }
            else if (_amount >= 10 && CoolFunctions.RandomBoolean())
            {
                _amount -= 10;
                moneyObj = smallMoneyBag_Pool.Spawn(_spawnValues.SpawnPoint);
            }
            else
            {
                _amount--;
                moneyObj = dollar_Pool.Spawn(_spawnValues.SpawnPoint);
            }

            LocalPickupDropController droppedMoney = moneyObj.GetComponent<LocalPickupDropController>();
            droppedMoney.Activate();
            
            if (_spawnValues.DropStyle != SpawnDropStyle.Simple)
            {
                droppedMoney.AirDrop(_spawnValues.DropStyle, _spawnValues.AirDirection, _spawnValues.DropSpeedType);
            }
        }
    }
    
    [ClientRpc]
    public void RpcSpawnCoin(SpawnValues _spawnValues, int _amount)
    {
        // Coins are not spawned in demo or showcase builds; otherwise one local coin per unit of
        // _amount.
        if (!Singleton<MainManager>.Instance.GetDemoOrShowcase())
        {
            for(int i = 0; i < _amount; i++)
            {                
                LocalPickupDropController coinObj = coin_Pool.Spawn(_spawnValues.SpawnPoint).GetComponent<LocalPickupDropController>();
                coinObj.Activate();
                    
                if (_spawnValues.DropStyle != SpawnDropStyle.Simple)
                {
                    coinObj.AirDrop(_spawnValues.DropStyle, _spawnValues.AirDirection, _spawnValues.DropSpeedType);
                }   
            }    
        }
    }

    [ClientRpc]
    public void RpcSpawnSoul(Vector3 _pos)
    {
        // Souls appear only on clients that have a local ghost player.
        if (GameManager.Instance.DoesLocalGhostPlayerExist())
        {
            LocalPickupDropController soul = soul_Pool.Spawn(_pos).GetComponent<LocalPickupDropController>();
            soul.Activate();   
        }
    }
    #endregion
    
    #region Buddies

    /// <summary>
    /// Rolls one reward for a fishing raft. A base roll of 0 to 99 (int Range excludes 100) gets a
    /// bonus of half the raft count, capped at 100 rafts, so the total runs from 0 to 149. Branches
    /// are tried from the rarest down, and a capped branch whose limit is reached falls through to
    /// the next: with 60 rafts (+30) and a roll of 80 the total is 110, which gives raft wood.
    /// </summary>
    [Server]
    public void FishingRaftSpawn(int _fishingRaftCount, Vector3 _raftPos)
    {
        float chance = UnityEngine.Random.Range(0, 100);
        SpawnValues spawnValues = new SpawnValues(_raftPos, SpawnDropStyle.Point, SpawnDropObjectStyle.Bump);

        if (_fishingRaftCount > 100)
        {
            _fishingRaftCount = 100;
        }

        chance += _fishingRaftCount * 0.5f;
        
        // Above 145: one chest per wave, rarity rolled on the unseeded Ignore stream.
        if (chance > 145f && fishingRaftDrop_Chests < FISHING_RAFT_DROP_CHESTS_MAX)
        {
            RpcSpawnChestTrinketAirDrop(Singleton<ContentManager>.Instance.RarityChance(RandomSeedOffsetType.Ignore), _raftPos, 1f);
            fishingRaftDrop_Chests++;
        }
        
        else if (chance > 140f && eggAnimalCount < MAX_EGG_ANIMALS && fishingRaftDrop_Eggs < FISHING_RAFT_DROP_EGGS_MAX)
        {
            EggAnimalType animalType = ContentManager.Instance.GetRandomEggAnimalType();
            RpcSpawnEggAirDropPoint(animalType, _raftPos);
            fishingRaftDrop_Eggs++;
        }
        
        else if (chance > 135f && fishingRaftDrop_Bottles < FISHING_RAFT_DROP_BOTTLES_MAX)
        {
            TrinketType trinketType = TrinketManager.Instance.GetRandomTrinketByRarity(Singleton<ContentManager>.Instance.RarityChance(RandomSeedOffsetType.Ignore), RandomSeedOffsetType.Ignore);
            RpcSpawnBottleTrinketAirDrop(trinketType, spawnValues);
            fishingRaftDrop_Bottles++;
        }
        
        else if (chance > 125f)
        {
            RpcSpawnCoin(spawnValues, 1);
        }

        else if (chance > 115f && fishingRaftDrop_Hearts < FISHING_RAFT_DROP_HEARTS_MAX)
        {
            SpawnHeart(spawnValues);
            fishingRaftDrop_Hearts++;
        }
        
        else if (chance > 105f)
        {
            SpawnRaftWood(spawnValues);
        }
        
        else if (chance > 95f) 
        {
            RpcSpawnMoney(spawnValues, 50);
        }
        
        else if (chance > 75f)
        {
            RpcSpawnMoney(spawnValues, 25);
        }

        else if (chance > 50f)
        {
            RpcSpawnMoney(spawnValues, 10);
        }

        else
        {
            RpcSpawnMoney(spawnValues, 1);
        }
    }

    #endregion
    
    #region Explosions

    /// <summary>
    /// Spawns a player-owned explosion from weapon content: no entity, the given player index,
    /// enemy index -1, and scale from the content. It shakes the camera by the content's amount,
    /// then activates with the server flag and the running attack number.
    /// </summary>
    public void CallExplosion(WeaponContentObject _explodeContent, Vector3 _pos, bool _localPlayer, int _playerIndex)
    {
        // Only the server advances the attack counter; clients pass whatever their own counter
        // holds.
        if (isServer)
        {
            enemyCreatedAttackCount++;
        }
        
        PrefabPoolBehaviour explosion = GetPlayerExplosionPool().Spawn(_pos);
        PlayerAttackController playerAttack = explosion.GetComponent<PlayerAttackController>();
        playerAttack.SetEntity(null);
        playerAttack.SetPlayerIndex(_playerIndex);
        playerAttack.SetEnemyIndex(-1);
        playerAttack.SetWeaponContent(_explodeContent);
        playerAttack.transform.localScale = _explodeContent.BulletScaleSize;
        
        //Shake
        float shakeAmount = _explodeContent.ShakeAmount;
        Shake(_pos, shakeAmount);
        
        PlayerAttackActivationValues activateValues = new PlayerAttackActivationValues(isServer, _localPlayer, true, -1, enemyCreatedAttackCount);
        playerAttack.Activate(activateValues);
    }

    [ClientRpc]
    public void RpcSpawnBoomFishExplosion(Vector3 _pos)
    {
        if (isServer)
        {
            enemyCreatedAttackCount++;
        }
        
        PlayerAttackController explosion = boomFishExplosion_Pool.Spawn(_pos).GetComponent<PlayerAttackController>();
        explosion.SetEntity(null);
        explosion.SetPlayerIndex(-1);
        explosion.SetEnemyIndex(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex());
        explosion.transform.localScale = explosion.GetWeaponContent().BulletScaleSize;
        
        //Shake
        float shakeAmount = explosion.GetWeaponContent().ShakeAmount;
        Shake(_pos, shakeAmount);
        
        PlayerAttackActivationValues activateValues = new PlayerAttackActivationValues(isServer, false, true, -1, enemyCreatedAttackCount);
        explosion.Activate(activateValues);
    }

    /// <summary>
    /// Has no network attribute despite its name, so it runs only where it is called. It sets up a
    /// shock explosion like the other enemy-side explosions and activates it with a parent type and
    /// lifetime.
    /// </summary>
    public void RpcShockExplosion(Vector3 _pos, float _destroyTime, StatusEffectParentType _effectParentType)
    {
        if (isServer)
        {
            enemyCreatedAttackCount++;
        }

        ShockSparkController explosion = shockExplosion_Pool.Spawn(_pos).GetComponent<ShockSparkController>();
        explosion.SetEntity(null);
        explosion.SetPlayerIndex(-1);
        explosion.SetEnemyIndex(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex());
        explosion.transform.localScale = explosion.GetWeaponContent().BulletScaleSize;
        
        //Shake
        float shakeAmount = explosion.GetWeaponContent().ShakeAmount;
        Shake(_pos, shakeAmount);
        
        PlayerAttackActivationValues activateValues = new PlayerAttackActivationValues(isServer, false, true, -1, enemyCreatedAttackCount);
        explosion.ShockActivate(_effectParentType, _destroyTime, activateValues);
    }

    [ClientRpc]
    public void RpcSpawnSodaExplosion(Vector3 _pos)
    {
        if (isServer)
        {
            enemyCreatedAttackCount++;
        }
        
        PlayerAttackController explosion = sodaExplosion_Pool.Spawn(_pos).GetComponent<PlayerAttackController>();
        explosion.SetEntity(null);
        explosion.SetPlayerIndex(-1);
        explosion.SetEnemyIndex(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex());
        explosion.transform.localScale = explosion.GetWeaponContent().BulletScaleSize;
        
        //Shake
        float shakeAmount = explosion.GetWeaponContent().ShakeAmount;
        Shake(_pos, shakeAmount);
        
        PlayerAttackActivationValues activateValues = new PlayerAttackActivationValues(isServer, false, true, -1, enemyCreatedAttackCount);
        explosion.Activate(activateValues);
    }

    [ClientRpc]
    public void RpcSpawnMiniSodaExplosion(Vector3 _pos)
    {
        SpawnMiniSodaExplosion(_pos);
    }

    /// <summary>
    /// Local mini soda explosion with the same enemy-side setup as the other soda explosion.
    /// </summary>
    public void SpawnMiniSodaExplosion(Vector3 _pos)
    {
        if (isServer)
        {
            enemyCreatedAttackCount++;
        }
        
        PlayerAttackController explosion = miniSodaExplosion_Pool.Spawn(_pos).GetComponent<PlayerAttackController>();
        explosion.SetEntity(null);
        explosion.SetPlayerIndex(-1);
        explosion.SetEnemyIndex(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex());
        explosion.transform.localScale = explosion.GetWeaponContent().BulletScaleSize;
        
        //Shake
        float shakeAmount = explosion.GetWeaponContent().ShakeAmount;
        Shake(_pos, shakeAmount);
        
        PlayerAttackActivationValues activateValues = new PlayerAttackActivationValues(isServer, false, true, -1, enemyCreatedAttackCount);
        explosion.Activate(activateValues);
    }
    #endregion
    
    #region Other
    
    /// <summary>
    /// Clears the fishing raft per-wave counters so each wave can give its chest, egg, bottle and
    /// hearts again.
    /// </summary>
    [Server]
    public void ResetWaveSpawnChances()
    {
        fishingRaftDrop_Bottles = 0;
        fishingRaftDrop_Chests = 0;
        fishingRaftDrop_Hearts = 0;
        fishingRaftDrop_Eggs = 0;
    }

    /// <summary>
    /// Camera shake. In local multiplayer every explosion shakes at a flat 20% of its amount.
    /// Online, shake falls off with the squared distance to the local player as a fraction of
    /// MAX_EXPLOSION_SHAKE_DISTANCE: if distance squared is half that constant, the shake halves.
    /// Nothing happens without a GameManager or, online, without a local player.
    /// </summary>
    private void Shake(Vector3 _pos, float _shake)
    {
        if (GameManager.Instance != null)
        {
            if (MainManager.Instance.CheckIfLocalMultiplayer())
            {
                GameManager.Instance.GetMainCamera().CameraShake(_shake * 0.2f);
            }
            else
            {
                if (GameManager.Instance.GetLocalGamePlayer() != null)
                {
                    float distance = CoolFunctions.SmartDistance(_pos, GameManager.Instance.GetLocalGamePlayer().GetTransform().position);
                    _shake *= 1f - ((Mathf.Pow(distance, 2))/PlayerAttackController.MAX_EXPLOSION_SHAKE_DISTANCE);
                    GameManager.Instance.GetMainCamera().CameraShake(_shake);
                }
            }
        }
    }

    /// <summary>
    /// Any client may ask the server to reset a chest's in-use index; unknown indexes are ignored.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdResetChestInUseIndex(int _chestIndex)
    {
        ChestTrinketController chest = GetChestFromDictionary(_chestIndex);
        if (chest != null)
        {
            chest.ResetChestInUseIndex();
        }
    }
    #endregion
    #endregion
}
