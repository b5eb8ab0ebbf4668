// Test helper: brings up a run as the game does. Boot, the DRM-free module's room manager started as host
// (as OfflineSceneController and CallHostLobby do), the "Room" scene, then SRBTStartGame's change to "Game",
// whose content (what the editor's Game scene holds) is made when it loads, with a minimal content set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class RunScene
{
    // The content handed to the ContentManager and the scene: the hub's character with its weapon, a
    // raft, trinkets, an enemy, and a biome whose waves (three waves of that enemy, 3 tokens each; the
    // list is the biome's own) fill every biome slot.
    public static CharacterContentObject Character;
    public static WeaponContentObject Weapon;
    public static EnemyContentObject Enemy;
    public static RaftContentObject Raft;
    public static List<TrinketContentObject> TrinketContent;
    public static MercenaryContentObject Mercenary;
    public static EggAnimalContentObject EggAnimal;
    public static SailorContentObject Sailor;
    public static BiomeContentObject Biome;
    public static List<WaveContentObject> Waves;
    public static List<BiomeChoice> Biomes;

    public static GameManager Game => GameManager.Instance;
    public static GamePlayer Player => NetworkClient.localPlayer != null ? NetworkClient.localPlayer.GetComponent<GamePlayer>() : null;
    public static PoolManager Pool;
    public static RaftManager Rafts;
    public static TrinketManager Trinkets;
    public static GameStatsManager Stats;
    public static EnemySpawnController Spawner;
    public static BossWaveHolderController BossWaves;
    public static GameCanvasController Canvas;
    public static ShopShipController ShopShip;
    public static GearShipController GearShip;
    public static LoopShipController LoopShip;
    public static SailorRescueShipController SailorShip;

    // Called when the "Game" scene's objects are made, before any of them wakes (to change content or fields).
    static Action<GameManager> configure;

    static ulong sceneIds = 100;
    static readonly List<GameObject> made = new List<GameObject>();

    // Boots and hosts (HubScene: the "Room" scene with the local player), then starts the run as
    // SRBTStartGame does; returns once the GameManager has started the game. `content` may change the
    // content before the managers start, `configureGame` the Game scene's objects before they wake.
    public static GameManager Start(Action content = null, Action<GameManager> configureGame = null, int biomeCount = 1)
    {
        configure = configureGame;
        SceneManager.sceneLoaded -= AddSceneContent;
        SceneManager.sceneLoaded += AddSceneContent;
        Engine.Resetting -= Stop;
        Engine.Resetting += Stop;
        HubScene.Start(() => { MakeContent(biomeCount); content?.Invoke(); });
        SRBTNetworkRoomManager.Instance.SRBTStartGame();
        Until(() => Game != null && Game.GetStartGame(), "run start");
        return Game;
    }

    static void Stop()
    {
        SceneManager.sceneLoaded -= AddSceneContent;
        Engine.Resetting -= Stop;
        configure = null;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Step(1f / 60f);
    }

    public static void Until(Func<bool> condition, string what, int maxFrames = 1200)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            Engine.Step(1f / 60f);
        if (!condition())
            throw new TimeoutException("RunScene: no " + what);
    }

    // A content asset as the editor holds it: its [Serializable] class fields made, lists empty, strings "".
    public static T Content<T>(string index) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = index;
        HubScene.Fill(asset);
        if (asset is ContentObject c)
        {
            c.Index = index;
            c.UnlockedByDefault = true;
        }
        return asset;
    }

    static void MakeContent(int biomeCount)
    {
        // A returning player's save: the tutorials are done, so the run is a run and not the tutorial.
        Singleton<StatsManager>.Instance.SetGameTutorialCompleted(true);
        Singleton<StatsManager>.Instance.SetHubTutorialCompleted(true);
        Character = HubScene.Character;
        Weapon = HubScene.Weapon;
        HubScene.Fill(Character);
        HubScene.Fill(Weapon);
        HubScene.Fill(HubScene.AlternateWeapon);
        HubScene.Missions.ForEach(m => HubScene.Fill(m));
        Character.Character = CharacterType.Human;
        Weapon.Weapon = WeaponType.Pistol;

        var rafts = (List<RaftContentObject>)Field(Singleton<ContentManager>.Instance, "allRafts");
        Raft = rafts.Find(r => r.RaftType == RaftType.Default);
        if (Raft == null)
        {
            Raft = Content<RaftContentObject>("raft_default");
            Raft.RaftType = RaftType.Default;
            rafts.Add(Raft);
        }

        // Five trinkets of each rarity (more than a chest shows, so that a taken slot can be refilled),
        // then four locked ones and one for multiplayer only.
        TrinketContent = new List<TrinketContentObject>();
        for (int i = 0; i < 25; i++)
        {
            TrinketContentObject trinket = Content<TrinketContentObject>("trinket_" + (TrinketType)i);
            trinket.Trinket = (TrinketType)i;
            trinket.TrinketRarity = i < 20 ? (RarityType)(i % 4) : RarityType.Common;
            trinket.UnlockedByDefault = i < 20 || i == 24;
            trinket.MultiplayerOnly = i == 24;
            TrinketContent.Add(trinket);
        }
        Boot.Set(Singleton<ContentManager>.Instance, "allTrinkets", TrinketContent);

        // What the ships' passengers and the wave events draw from: a mercenary, an egg animal, a sailor.
        Mercenary = Content<MercenaryContentObject>("mercenary_bird");
        Mercenary.DefaultWeapon = Weapon;
        Mercenary.MercTrinkets = TrinketContent.Take(3).ToArray();
        EggAnimal = Content<EggAnimalContentObject>("egg_animal_duck");
        EggAnimal.WeaponOptions = new[] { Weapon, Weapon };
        Sailor = Content<SailorContentObject>("sailor_dolphin");
        Boot.Set(Singleton<ContentManager>.Instance, "mercenaries", new List<MercenaryContentObject> { Mercenary });
        Boot.Set(Singleton<ContentManager>.Instance, "eggAnimals", new List<EggAnimalContentObject> { EggAnimal });
        Boot.Set(Singleton<ContentManager>.Instance, "sailors", new List<SailorContentObject> { Sailor });

        Enemy = Content<EnemyContentObject>("enemy_shark");
        Enemy.TypeName = EnemyName.Shark;
        Enemy.Type = EnemyType.Shark;
        Enemy.BasicEnemyType = BasicEnemyType.Enemy;
        Enemy.PoolWarmup = 0;
        Enemy.EnemyPrefab = Prefab<EnemyController>("Shark", typeof(Rigidbody2D));
        EnemyController shark = Enemy.EnemyPrefab.GetComponent<EnemyController>();
        Boot.Set(shark, "enemyContentObject", Enemy);
        // Its hitbox and hurtbox: triggers tagged "Enemy" whose box controller names the shark; the hurtbox on the enemy layer.
        foreach (string box in new[] { "hitbox", "hurtbox" })
        {
            Collider2D c = (Collider2D)Field(shark, box);
            c.isTrigger = true;
            c.gameObject.tag = "Enemy";
            EnemyHurtHitBoxController controller = c.gameObject.AddComponent<EnemyHurtHitBoxController>();
            Boot.Asset(controller, 1);
            Boot.Set(controller, "enemyController", shark);
        }
        ((Component)Field(shark, "hurtbox")).gameObject.layer = Boot.EnemyLayer;

        Waves = new List<WaveContentObject>();
        for (int i = 0; i < 3; i++)
        {
            WaveContentObject wave = Content<WaveContentObject>("wave_" + (i + 1));
            wave.waveType = WaveType.Default;
            wave.TokenType = WaveTokenType.Manual;
            wave.TokenLimit = 3;
            wave.enemies.Add(Enemy);
            Waves.Add(wave);
        }
        Biome = Content<BiomeContentObject>("biome_clear_skies");
        Biome.Biome = BiomeType.ClearSkies;
        WaveGroupContent group = new WaveGroupContent();
        Boot.Set(group, "Waves", Waves);
        ((List<WaveGroupContent>)Field(Biome, "WaveGroups")).Add(group);
        Biomes = new List<BiomeChoice>();
        for (int i = 0; i < biomeCount; i++)
            Biomes.Add(new BiomeChoice { biomeDefault = Biome, biomeAlternate = Biome });

        ((List<BiomeContentObject>)Field(Singleton<ContentManager>.Instance, "allBiomes")).Add(Biome);
        // The content is handed over after the managers' start (HubScene's boot): the content
        // manager's lookups by type are built again from its lists, as its Start builds them.
        typeof(ContentManager).GetMethod("SetupContentDictionaries", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Singleton<ContentManager>.Instance, null);
    }

    public static object Field(object target, string name) => Boot.Get(target, name);

    // A scene object: made inactive from its prefab so that the whole scene exists before any Awake,
    // a scene network object (sceneId) where it has a NetworkIdentity.
    public static T SceneObject<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        prefab.SetActive(false);
        Boot.Compose(prefab);
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = name;
        NetworkIdentity id = go.GetComponent<NetworkIdentity>();
        if (id != null)
            id.sceneId = ++sceneIds;
        made.Add(go);
        return go.GetComponent<T>();
    }

    // A list of the scene's per-player UI objects (one for each of the four players).
    public static void Slots<T>(Component owner, string field, int count) where T : Component
    {
        var list = new List<T>();
        for (int i = 0; i < count; i++)
        {
            T slot = (T)Boot.Placeholder(typeof(T), owner, field + i, 0);
            Boot.Compose(slot.gameObject);
            slot.gameObject.SetActive(true);
            list.Add(slot);
        }
        Boot.Set(owner, field, list);
    }

    static Dialogue Line(string term)
    {
        var line = new Dialogue();
        Boot.Set(line, "term", term);
        return line;
    }

    static void Place(Component c, string point, float x, float y) => ((Transform)Field(c, point)).position = new Vector3(x, y, 0);

    static void AddSceneContent(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Game")
            return;
        Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        made.Clear();
        AddGame();
        foreach (GameObject go in made)
            go.SetActive(true);
        SceneManager.SetActiveScene(active);
    }

    static void AddGame()
    {
        GameManager game = SceneObject<GameManager>("Game Manager");
        Pool = SceneObject<PoolManager>("Pool Manager");
        Rafts = SceneObject<RaftManager>("Raft Manager");
        Trinkets = SceneObject<TrinketManager>("Trinket Manager");
        Stats = SceneObject<GameStatsManager>("Game Stats Manager");
        PlayerSpawnController spawns = SceneObject<PlayerSpawnController>("Player Spawn Points");
        Spawner = SceneObject<EnemySpawnController>("Enemy Spawn Controller");
        BossWaves = SceneObject<BossWaveHolderController>("Boss Wave Holder");
        Canvas = SceneObject<GameCanvasController>("Game Canvas");
        ShopShip = SceneObject<ShopShipController>("Ship Of Deals");
        GearShip = SceneObject<GearShipController>("Ship Of Gear");
        LoopShip = SceneObject<LoopShipController>("Ship Of Dreams");
        SailorShip = SceneObject<SailorRescueShipController>("Sailor Rescue Ship");

        // The biome popup's map: a pool for each of a biome's three waves and one for its ship.
        BiomePopupController popup = Canvas.GetBiomePopup();
        RectTransform[] pools = (RectTransform[])Field(popup, "wavePopupPools");
        Boot.Set(popup, "wavePopupPools", new[] { pools[0], pools[1], pools[2], (RectTransform)Boot.Child(popup, "wavePopupPools3").gameObject.AddComponent<RectTransform>() });
        GamePlayerDisplayHandlerController displays = Canvas.GetGamePlayerDisplayHandler();
        Slots<LocalGamePlayerDisplayController>(displays, "localGamePlayerDisplays", 4);
        Slots<GamePlayerDisplayController>(displays, "onlineGamePlayerDisplays", 4);
        // The displays tint their player's icon through its shader (art: blank).
        foreach (GamePlayerDisplayController display in displays.GetComponentsInChildren<GamePlayerDisplayController>(true))
            Boot.Set(display, "iconShader", Activator.CreateInstance(typeof(Shader), true));
        Slots<TrinketChoiceButtonController>(Canvas.GetChestTrinketScreen(), "trinketButtons", 4);
        // The rescue ship's harpoon hooks the sailor that it touches.
        Transform harpoon = (Transform)Field(SailorShip, "harpoonTrans");
        harpoon.gameObject.tag = "Harpoon";
        harpoon.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        Boot.Set(spawns, "startPositions", new List<Transform> { Boot.Child(spawns, "Start Position") });
        Rafts.GetComponent<LineRenderer>().positionCount = 5;
        GameObject raft = Prefab<RaftController>("Raft", typeof(BoxCollider2D));
        raft.layer = Boot.GroundLayer;
        raft.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f); // one cell of the raft manager's grid
        Boot.Set(raft.GetComponent<RaftController>(), "raftContentObject", Raft);
        Boot.Set(Field(raft.GetComponent<RaftController>(), "raftAnimator"), "raftContentObject", Raft);
        Boot.Set(Rafts, "raft", raft);
        Boot.Set(Rafts, "width", 11);
        Boot.Set(Rafts, "height", 11);
        Pools();

        Boot.Set(Spawner, "enemyContentObjects", new List<EnemyContentObject> { Enemy });
        Place(Spawner, "topRightSpawnPoint", 20, 15);
        Place(Spawner, "topLeftSpawnPoint", -20, 15);
        Place(Spawner, "botRightSpawnPoint", 20, -15);
        Place(Spawner, "botLeftSpawnPoint", -20, -15);
        Place(Spawner, "windApexPoint", 0, 20);
        Place(Spawner, "topCenterBossSpawnPoint", 0, 18);
        Place(Spawner, "topCenterBossEntranceSpawnPoint", 0, 12);

        Boot.Set(game, "gameCanvas", Canvas);
        Boot.Set(game, "enemySpawnController", Spawner);
        Boot.Set(game, "bossWaveHolderController", BossWaves);
        Boot.Set(game, "shopShipController", ShopShip);
        Boot.Set(game, "gearShipController", GearShip);
        Boot.Set(game, "loopShipController", LoopShip);
        Boot.Set(game, "sailorRescueShipController", SailorShip);
        Boot.Set(game, "biomeChoiceList", new List<BiomeChoice>(Biomes));
        // The lines the ships' crews and the end-before-loop scene say.
        foreach (EventShipController ship in new EventShipController[] { ShopShip, GearShip, LoopShip })
            Boot.Set(ship, "shipIntroDialogues", new List<Dialogue> { Line("ship_intro") });
        Boot.Set(game, "endBeforeLoopDialogue", new List<Dialogue> { Line("end_before_loop_0"), Line("end_before_loop_1") });
        configure?.Invoke(game);
    }

    // The pool manager's prefabs: each with the component that the code takes from its instances;
    // the effects left as they are (plain placeholders).
    static void Pools()
    {
        Boot.Set(Pool, "playerBulletPrefab", Prefab<BulletController>("playerBulletPrefab"));
        PlayerAttack("playerBulletPrefab", "Bullet");
        Effect<PlayerAttackController>("playerExplosionPrefab", "robotoDeathExplosionPrefab", "betaHiFiveHitsparkPrefab", "boomFishExplosionPrefab", "sodaExplosionPrefab", "miniSodaExplosionPrefab");
        PlayerAttack("playerExplosionPrefab", "PlayerAttack");
        Effect<GhostSlowPortalController>("playerGhostPortalPrefab");
        Pooled<BottleTrinketController>("trinketBottlePrefab");
        Pooled<ChestTrinketController>("trinketChestPrefab");
        Pooled<EggAnimalController>("eggAnimalPrefab");
        Pooled<SailorController>("sailorPrefab");
        Pooled<MercenaryController>("mercenaryPrefab");
        Pooled<BarrelRescueController>("barrelPrefab");
        Boot.Set(((GameObject)Field(Pool, "barrelPrefab")).GetComponent<BarrelRescueController>(), "barrelContent", Content<BarrelRescueContentObject>("barrel"));
        Pooled<PickupDropController>("heartPrefab", "raftWoodPrefab");
        Effect<PickupMoneyController>("dollarPrefab", "smallMoneyBagPrefab", "bigMoneyBagPrefab", "epicMoneyBagPrefab");
        Effect<LocalPickupDropController>("coinPrefab", "soulPrefab");
        Effect<RustyNailController>("rustyNailPrefab");
        Effect<LuckyNailController>("luckyNailPrefab");
        Effect<BoomBloomController>("boomBloomPrefab");
        Effect<ThirdEyeController>("thirdEyePrefab");
        Effect<ShockSparkController>("shockSparkPrefab", "shockExplosionPrefab");
        Effect<PingPopupController>("pingPrefab");
        Effect<OceanPropController>("oceanPropPrefab");
        Effect<ShootWarningLineController>("shootWarningLinePrefab");
        Effect<BossExplosionParticleController>("bossExplosionParticlePrefab");
        Effect<TextLogMessageController>("textLogMessagePrefab");
        Effect<TrinketObtainedDisplayController>("trinketsObtainedDisplayPrefab");
        // A trinket icon shows its art on its own image (the selectable's target graphic).
        GameObject icon = (GameObject)Field(Pool, "trinketsObtainedDisplayPrefab");
        icon.GetComponent<TrinketObtainedDisplayController>().image = icon.AddComponent<UnityEngine.UI.Image>();
        Effect<EnemyDeathPoof>("deathPoof");
        Effect<DamageNumberController>("damageNumberEffect");
        Effect<ParticleMaterialEditController>("rockShardParticle", "buildPoofEffect", "bigBuildPoofEffect", "raftDestroyEffect", "bulletImpactEffect", "criticalImpactEffect");
        Effect<TrinketProcObjectController>("trinketObtainedPrefab");
        Effect<SniperScopeController>("trinketSniperScope");
        Effect<TorrolinCreditCardAnimatorController>("torrolinCreditSwipePrefab");
        Attack<EnemyBulletController>("enemyBulletContent", "enemyMissileBulletContent", "krakenSpitContent", "krakenBiteContent", "fridgeIceCubeContent", "electricBulletContent");
        Attack<CoconutEnemyController>("coconutContent");
        Attack<DolphinRockController>("dolphinRockContent");
        Attack<SodaBottleEnemyController>("sodaBottleContent", "strongSodaBottleContent");
        Attack<KrakenInkLaserController>("krakenSmallLaserContent", "krakenBigLaserContent");
        Attack<SuperKrakenTentacleController>("krakenBigTentacleContent");
        Attack<GodOnionNuclearBallController>("nuclearBallContent");
    }

    // A pooled prefab; a helper (egg animal, sailor, mercenary, barrel) is an entity on the player layer that
    // looks for the editor's layers, and its enemy searcher is a trigger.
    static void Pooled<T>(params string[] fields) where T : Component
    {
        foreach (string f in fields)
        {
            GameObject prefab = Prefab<T>(f);
            if (prefab.GetComponent<T>() is HelperAllyController helper)
            {
                Boot.Set(helper, "entityType", EntityTypes[typeof(T)]);
                prefab.layer = Boot.PlayerLayer;
                Boot.Masks(helper);
                Boot.Masks((Component)Field(helper, "raftChecker"));
                ((Component)Field(helper, "enemySearcher")).GetComponent<CircleCollider2D>().isTrigger = true;
            }
            Boot.Set(Pool, f, prefab);
        }
    }

    // A player's attack: its colliders are triggers under the tag that enemies and players look for.
    static void PlayerAttack(string field, string tag)
    {
        GameObject prefab = (GameObject)Field(Pool, field);
        prefab.tag = tag;
        foreach (Collider2D c in prefab.GetComponents<Collider2D>())
            c.isTrigger = true;
    }

    // The entity type that the editor gives each helper's prefab.
    static readonly Dictionary<Type, EntityType> EntityTypes = new Dictionary<Type, EntityType>
    {
        [typeof(EggAnimalController)] = EntityType.EggAnimal,
        [typeof(SailorController)] = EntityType.Sailor,
        [typeof(MercenaryController)] = EntityType.Mercenary,
        [typeof(BarrelRescueController)] = EntityType.RescueBarrel,
    };

    // A pooled effect's prefab, made many times over: the component with what it takes on waking.
    static void Effect<T>(params string[] fields) where T : Component
    {
        foreach (string f in fields)
        {
            GameObject prefab = GameObject.CreatePrefab(f);
            Boot.Asset(prefab.AddComponent<T>(), 2);
            Boot.Take(prefab);
            Boot.Set(Pool, f, prefab);
        }
    }

    // A prefab of the component with the engine components it takes in Awake, composed as the editor's.
    public static GameObject Prefab<T>(string name, params Type[] with) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        foreach (Type t in with)
            prefab.AddComponent(t);
        Boot.Compose(prefab);
        return prefab;
    }

    static void Attack<T>(params string[] fields) where T : Component
    {
        foreach (string f in fields)
        {
            EnemyContentObject attack = Content<EnemyContentObject>(f);
            attack.EnemyPrefab = Prefab<T>(f);
            foreach (EnemyController enemy in attack.EnemyPrefab.GetComponents<EnemyController>())
                Boot.Set(enemy, "enemyContentObject", attack);
            attack.PoolWarmup = 0;
            Boot.Set(Pool, f, attack);
        }
    }
}
