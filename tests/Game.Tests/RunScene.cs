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

    // The errors and exceptions logged since the "Game" scene loaded.
    public static readonly List<string> Errors = new List<string>();

    public const int RaftLayer = 8;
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

    static void Log(LogType type, string text)
    {
        if (type == LogType.Error || type == LogType.Exception)
            Errors.Add(text);
    }

    static void Stop()
    {
        Debug.Logged -= Log;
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
        // The game player prefab as the editor holds it: its body and inner objects.
        GameObject player = Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab.GetComponent<SRBTAPIHandlerModuleBase>()
            .GetNetworkRoomManagerPrefab().GetComponent<SRBTNetworkRoomManager>().playerPrefab;
        player.AddComponent<Rigidbody2D>();
        Compose(player);
        Boot.Set(player.GetComponent<GamePlayer>(), "characterContentObject", Character);
        Boot.Set(player.GetComponent<GamePlayer>(), "skinContentObject", HubScene.Skin);
        Boot.Set(player.GetComponent<GamePlayer>(), "weaponContentObject", Weapon);
        Boot.Set(player.GetComponent<GamePlayer>(), "currentWeaponContentObject", Weapon);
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
        Boot.Set(Enemy.EnemyPrefab.GetComponent<EnemyController>(), "enemyContentObject", Enemy);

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

    public static object Field(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    // A scene object: made inactive from its prefab so that the whole scene exists before any Awake,
    // a scene network object (sceneId) where it has a NetworkIdentity.
    public static T SceneObject<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        prefab.SetActive(false);
        Compose(prefab);
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = name;
        NetworkIdentity id = go.GetComponent<NetworkIdentity>();
        if (id != null)
            id.sceneId = ++sceneIds;
        made.Add(go);
        return go.GetComponent<T>();
    }

    // What the editor's prefab or scene object holds beyond Boot.Prefab's placeholders: its inner
    // objects filled `depth` levels deeper, no nested network objects, and its points (child transforms).
    public static void Compose(GameObject prefab, int depth = 2)
    {
        for (int i = 0; i < depth; i++)
            foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
                Deepen(c);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            Repoint(c);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            foreach ((FieldInfo field, Type needed) in Instances(c.GetType()))
                if (field.GetValue(c) is GameObject inner && inner != null && inner.GetComponent(needed) == null)
                {
                    inner.AddComponent(needed);
                    Compose(inner, 1);
                }
        Unnest(prefab);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            foreach (Type needed in Takes(c.GetType()))
                if (c.GetComponent(needed) == null)
                    c.gameObject.AddComponent(needed);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            Points(c);
        // Raft checkers look for ground on the rafts' layer.
        foreach (RaftCheckerController checker in prefab.GetComponentsInChildren<RaftCheckerController>(true))
            Boot.Set(checker, "groundLayer", (LayerMask)(1 << RaftLayer));
        // The prefab's inner parts are active, as the editor's are; prefabs that it holds (a GameObject
        // field, a field named for a prefab) are not parts and stay inactive.
        var held = new List<GameObject>();
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is GameObject g && g != null)
                        held.Add(g);
                    else if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && f.GetValue(c) is Component p && p != null)
                        held.Add(p.gameObject);
        foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
            if (t != prefab.transform && !held.Contains(t.gameObject))
                t.gameObject.SetActive(true);
    }

    // The engine components that a script takes from its own object when it wakes or starts
    // (GetComponent<T>() in Awake, OnEnable or Start): the editor's object has them.
    static readonly Dictionary<Type, List<Type>> takes = new Dictionary<Type, List<Type>>();

    static List<Type> Takes(Type type)
    {
        if (takes.TryGetValue(type, out List<Type> list))
            return list;
        list = new List<Type>();
        for (Type t = type; t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (string name in new[] { "Awake", "OnEnable", "Start", "AwakeSetup" })
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                byte[] il = m?.GetMethodBody()?.GetILAsByteArray();
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    if (il[i] != 0x28 && il[i] != 0x6F)
                        continue;
                    try
                    {
                        MethodBase called = t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1), t.GetGenericArguments(), null);
                        if (called.Name == "GetComponent" && called.IsGenericMethod && called.DeclaringType.Assembly == typeof(GameObject).Assembly)
                        {
                            Type c = called.GetGenericArguments()[0];
                            if (!c.IsAbstract && c.Assembly == typeof(GameObject).Assembly && !list.Contains(c))
                                list.Add(c);
                        }
                    }
                    catch (ArgumentException) { }
                }
            }
        return takes[type] = list;
    }

    // The prefabs that a script instantiates and takes a component from (Instantiate(heartPrefab)
    // .GetComponent<PlayerHeartController>()): the editor's prefab has that component.
    static readonly Dictionary<Type, List<(FieldInfo, Type)>> instances = new Dictionary<Type, List<(FieldInfo, Type)>>();

    static List<(FieldInfo, Type)> Instances(Type type)
    {
        if (instances.TryGetValue(type, out var list))
            return list;
        list = new List<(FieldInfo, Type)>();
        for (Type t = type; t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                FieldInfo loaded = null;
                int at = 0;
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                    try
                    {
                        if (il[i] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, i + 1)) is FieldInfo f && f.FieldType == typeof(GameObject) && f.DeclaringType.IsAssignableFrom(type))
                        {
                            loaded = f;
                            at = i;
                        }
                        else if ((il[i] == 0x28 || il[i] == 0x6F) && loaded != null && i - at < 40
                            && t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)) is MethodInfo called && called.Name == "GetComponent" && called.IsGenericMethod
                            && called.GetGenericArguments()[0] is Type c && c.Assembly == typeof(GameManager).Assembly && !list.Contains((loaded, c)))
                        {
                            list.Add((loaded, c));
                            loaded = null;
                        }
                    }
                    catch (Exception e) when (e is ArgumentException || e is BadImageFormatException) { }
            }
        return instances[type] = list;
    }

    static readonly MethodInfo asset = typeof(Boot).GetMethod("Asset", BindingFlags.Static | BindingFlags.NonPublic);
    static readonly MethodInfo placeholder = typeof(Boot).GetMethod("Placeholder", BindingFlags.Static | BindingFlags.NonPublic);

    static void Deepen(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsInitOnly
                    && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) && f.GetValue(c) is var v && (v == null || (v is UnityEngine.Object o && o == null)))
                    f.SetValue(c, Holder(c, f.FieldType) ?? placeholder.Invoke(null, new object[] { f.FieldType, c, f.Name, 2 }));
    }

    // A part's reference to the object that holds it (its ship, its canvas, its entity).
    static Component Holder(Component c, Type type)
    {
        if (!typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
            return null;
        for (Transform p = c.transform.parent; p != null; p = p.parent)
            if (p.GetComponent(type) is Component holder && holder != null)
                return holder;
        return null;
    }

    // An inner object's reference to the object that holds it (a popup's canvas) points there, not at
    // a placeholder of its own.
    static void Repoint(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.GetValue(c) is Component r && r != null && r.transform.parent == c.transform && r.name == f.Name && c.transform.parent != null)
                {
                    Component holder = null;
                    for (Transform p = c.transform.parent; p != null && holder == null; p = p.parent)
                        holder = p.GetComponent(f.FieldType);
                    if (holder != null)
                    {
                        f.SetValue(c, holder);
                        r.transform.SetParent(null);
                        UnityEngine.Object.Destroy(r.gameObject);
                    }
                }
    }

    // A network object holds no other network object, and an entity's raft is one of the raft manager's:
    // a reference to one (another scene object, or state set at run time like the current boss or the
    // raft stood on) starts empty, so the placeholders for them go.
    static void Unnest(GameObject prefab)
    {
        var nested = new List<GameObject>();
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            if ((c is NetworkIdentity || c is RaftController) && c.gameObject != prefab && !nested.Contains(c.gameObject))
                nested.Add(c.gameObject);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is Component r && r != null && nested.Exists(n => Under(r.transform, n.transform)))
                        f.SetValue(c, null);
        foreach (GameObject n in nested)
        {
            n.transform.SetParent(null);
            UnityEngine.Object.Destroy(n);
        }
    }

    static bool Under(Transform t, Transform parent)
    {
        for (; t != null; t = t.parent)
            if (t == parent)
                return true;
        return false;
    }

    // The scene's points (spawn spots, ladders, rescue spots...): a child transform for each Transform
    // field (or array slot) that the scene object's component leaves empty.
    static void Points(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    continue;
                if (f.FieldType == typeof(Transform) && (Transform)f.GetValue(c) == null)
                    f.SetValue(c, Child(c, f.Name));
                else if (f.FieldType == typeof(Transform[]) && f.GetValue(c) is Transform[] points)
                    for (int i = 0; i < points.Length; i++)
                        if (points[i] == null)
                            points[i] = Child(c, f.Name + i);
            }
    }

    static Transform Child(Component parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        return t;
    }

    // A list of the scene's per-player UI objects (one for each of the four players).
    public static void Slots<T>(Component owner, string field, int count) where T : Component
    {
        var list = new List<T>();
        for (int i = 0; i < count; i++)
        {
            T slot = (T)placeholder.Invoke(null, new object[] { typeof(T), owner, field + i, 0 });
            Compose(slot.gameObject);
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
        Errors.Clear();
        Debug.Logged -= Log;
        Debug.Logged += Log;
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
        Boot.Set(popup, "wavePopupPools", new[] { pools[0], pools[1], pools[2], (RectTransform)Child(popup, "wavePopupPools3").gameObject.AddComponent<RectTransform>() });
        GamePlayerDisplayHandlerController displays = Canvas.GetGamePlayerDisplayHandler();
        Slots<LocalGamePlayerDisplayController>(displays, "localGamePlayerDisplays", 4);
        Slots<GamePlayerDisplayController>(displays, "onlineGamePlayerDisplays", 4);
        Boot.Set(spawns, "startPositions", new List<Transform> { Child(spawns, "Start Position") });
        Rafts.GetComponent<LineRenderer>().positionCount = 5;
        GameObject raft = Prefab<RaftController>("Raft", typeof(BoxCollider2D));
        raft.layer = RaftLayer;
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
        Effect<BulletController>("playerBulletPrefab");
        Effect<PlayerAttackController>("playerExplosionPrefab", "robotoDeathExplosionPrefab", "betaHiFiveHitsparkPrefab", "boomFishExplosionPrefab", "sodaExplosionPrefab", "miniSodaExplosionPrefab");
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

    static void Pooled<T>(params string[] fields) where T : Component
    {
        foreach (string f in fields)
        {
            GameObject prefab = Prefab<T>(f);
            if (EntityTypes.TryGetValue(typeof(T), out EntityType type))
                Boot.Set(prefab.GetComponent<T>(), "entityType", type);
            Boot.Set(Pool, f, prefab);
        }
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
            asset.Invoke(null, new object[] { prefab.AddComponent<T>(), 2 });
            foreach (Type needed in Takes(typeof(T)))
                prefab.AddComponent(needed);
            Boot.Set(Pool, f, prefab);
        }
    }

    // A prefab of the component with the engine components it takes in Awake, composed as the editor's.
    public static GameObject Prefab<T>(string name, params Type[] with) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        foreach (Type t in with)
            prefab.AddComponent(t);
        Compose(prefab);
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
