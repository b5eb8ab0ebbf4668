// Test helper: brings up the hub ("Room" scene) as the game does: boot, the title's AttemptStart
// (first local player, EnterGame(Host)) through the "Offline" scene to the DRM-free module's host, and
// the content that the editor's "Offline" and "Room" scenes hold (HubManager with its references,
// PoolManager, RaftManager), with a small content set.
using System;
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class HubScene
{
    // The content handed to ContentManager and MissionManager: what the hub reads of each kind.
    public static CharacterContentObject Character;
    public static List<CharacterContentObject> Characters;
    public static SkinContentObject Skin;
    public static List<SkinContentObject> Skins;
    public static List<RaftContentObject> Rafts;
    public static List<BannerContentObject> Banners;
    public static WeaponContentObject Weapon, AlternateWeapon;
    public static RaftContentObject SuperRaft;
    public static HammerContentObject Hammer;
    public static List<EmoteContentObject> Emotes;
    public static BannerContentObject Banner;
    public static BiomeContentObject HubBiome;
    public static List<MissionContentObject> Missions;
    public static NPCContentObject Speaker;

    public static HubManager Hub => HubManager.Instance;
    public static SRBTNetworkRoomManager RoomManager => SRBTNetworkRoomManager.Instance;
    public static SRBTNetworkRoomPlayer RoomPlayer => RoomManager != null && RoomManager.roomSlots.Count > 0 ? (SRBTNetworkRoomPlayer)RoomManager.roomSlots[0] : null;
    public static HubPlayer Player(int localIndex = 0) => RoomPlayer != null ? RoomPlayer.GetHubPlayerRef(localIndex) : null;

    // Called when the Room scene's objects are made, before any of them wakes (to change their fields).
    static Action<HubManager> configure;
    static ulong sceneIds;
    static I2.Loc.LanguageSourceData words;
    static readonly List<GameObject> made = new List<GameObject>();

    // Boots with the content set, runs `booted` once the managers have started and the saves are loaded
    // (to set save data or change content), hosts, and steps frames until the first local player's hub
    // player is set up in Raftport and listed by the HubManager. `configureHub` sees the Room scene's
    // objects before they wake (HubScene.SceneObject adds more of them).
    public static HubManager Start(Action booted = null, Action<HubManager> configureHub = null)
    {
        configure = configureHub;
        SceneManager.sceneLoaded -= AddSceneContent;
        SceneManager.sceneLoaded += AddSceneContent;
        Engine.Resetting -= Stop;
        Engine.Resetting += Stop;
        Boot.Start();
        MakeContent();
        Until(() => SceneManager.GetSceneByName("Splash").IsValid() && !Singleton<LoadingManager>.Instance.GetLoading(), "boot");
        booted?.Invoke();

        // The title screen's AttemptStart: the first local player joins, then StartGame's EnterGame
        // unloads the title's scene, loads "Offline" and queues hosting.
        Singleton<InputHandlerManager>.Instance.SetPlayerOneTitle();
        Singleton<QueueManager>.Instance.EnterGame(new GameObject("Title Screen Controller"), StartGameType.Host);
        Until(() => Player() != null && Player().GetPlayerSetup() && Hub.GetHubPlayersCount() == 1, "hub player");
        return Hub;
    }

    static void Stop()
    {
        SceneManager.sceneLoaded -= AddSceneContent;
        Engine.Resetting -= Stop;
    }

    public static void Until(Func<bool> done, string what, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            Engine.Step(1f / 60f);
        if (!done())
            throw new TimeoutException("HubScene: no " + what);
    }

    // A content asset as the editor holds it ([Serializable] class fields made, lists empty, strings "").
    public static T Content<T>(string index, bool unlocked = true) where T : ContentObject
    {
        T c = ScriptableObject.CreateInstance<T>();
        c.name = index;
        Fill(c);
        c.Index = index;
        c.UnlockedByDefault = unlocked;
        return c;
    }

    internal static void Fill(object target, int depth = 0)
    {
        if (depth > 3)
            return;
        for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                if (f.GetValue(target) != null || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    continue;
                if (ft == typeof(string))
                    f.SetValue(target, "");
                else if (ft.IsArray)
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(ft));
                else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !typeof(ContentObject).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    // Art data that content points at (item offsets, sprite sets): an asset of its own.
                    var art = (ScriptableObject)typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(ft).Invoke(null, null);
                    f.SetValue(target, art);
                    Fill(art, depth + 1);
                }
                else if (ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    object made = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
                    f.SetValue(target, made);
                    Fill(made, depth + 1);
                }
            }
    }

    // The content set, handed to the managers (call after Boot.Start, before the first frame). Each local
    // slot i starts on character i, raft i+1 and banner i, so there are four of those and five rafts;
    // rafts 0 and 1 are the Default and Null rafts, raft 2 the characters' default super raft.
    public static void MakeContent()
    {
        Weapon = Content<WeaponContentObject>("weapon_default");
        AlternateWeapon = Content<WeaponContentObject>("weapon_alternate");
        AlternateWeapon.WeaponOrder = 1;
        Rafts = new List<RaftContentObject>();
        for (int i = 0; i < 5; i++)
        {
            RaftContentObject raft = Content<RaftContentObject>("raft_" + i);
            raft.RaftType = (RaftType)i;
            raft.RaftOrder = i;
            raft.RaftLevel = i >= 2 ? RaftLevel.Super : RaftLevel.Default;
            Rafts.Add(raft);
        }
        SuperRaft = Rafts[2];
        Characters = new List<CharacterContentObject>();
        Skins = new List<SkinContentObject>();
        Banners = new List<BannerContentObject>();
        for (int i = 0; i < 4; i++)
        {
            SkinContentObject skin = Content<SkinContentObject>("skin_" + i);
            CharacterContentObject character = Content<CharacterContentObject>("character_" + i);
            character.CharacterOrder = i;
            character.CharacterName = "Character" + i;
            character.DefaultWeapon = Weapon;
            character.AlternateWeapon = AlternateWeapon;
            character.DefaultSuperRaft = SuperRaft;
            character.Skins.Add(skin);
            Boot.Set(character, "entityItemOffsetObject", ScriptableObject.CreateInstance<EntityItemOffsetObject>());
            Characters.Add(character);
            Skins.Add(skin);
            Banners.Add(Content<BannerContentObject>("banner_" + i));
        }
        Character = Characters[0];
        Skin = Skins[0];
        Banner = Banners[0];
        Hammer = Content<HammerContentObject>("hammer_default");
        Emotes = new List<EmoteContentObject>();
        for (int i = 0; i < 5; i++)
            Emotes.Add(Content<EmoteContentObject>("emote_" + i));
        HubBiome = Content<BiomeContentObject>("biome_hub");

        ContentManager content = Singleton<ContentManager>.Instance;
        Boot.Set(content, "characters", new List<CharacterContentObject>(Characters));
        Boot.Set(content, "weapons", new List<WeaponContentObject> { Weapon, AlternateWeapon });
        Boot.Set(content, "hammers", new List<HammerContentObject> { Hammer });
        Boot.Set(content, "emotes", new List<EmoteContentObject>(Emotes));
        Boot.Set(content, "banners", new List<BannerContentObject>(Banners));
        Boot.Set(content, "allRafts", new List<RaftContentObject>(Rafts));
        Boot.Set(content, "allBiomes", new List<BiomeContentObject> { HubBiome });

        // Three daily missions the board can always draw from (a coin and a bottle reward among them).
        Missions = new List<MissionContentObject>();
        foreach (CurrencyType reward in new[] { CurrencyType.Coins, CurrencyType.Bottles, CurrencyType.Coins })
        {
            MissionContentObject mission = Content<MissionContentObject>("mission_daily_" + Missions.Count);
            Boot.Set(mission, "rewardCurrency", reward);
            Boot.Set(mission, "progressNumber", 3);
            Missions.Add(mission);
        }
        Boot.Set(Singleton<MissionManager>.Instance, "dailyMissions", new List<MissionContentObject>(Missions));
        Speaker = Content<NPCContentObject>("npc_crecia");
    }

    // The cutscenes that the editor's cutscene manager holds, one line each (the first kraken win two).
    // Not given by default, so that a fresh save's tutorial stays out of other tests' way.
    public static void Cutscenes()
    {
        CutsceneManager cutscenes = Singleton<CutsceneManager>.Instance;
        Boot.Set(cutscenes, "gameTutorialCutscene", Scene(CutsceneType.GameIntroTutorial, 1));
        Boot.Set(cutscenes, "hubTourCutscene", Scene(CutsceneType.HubTourTutorial, 1));
        Boot.Set(cutscenes, "rescueAnnouncementCutscene", Scene(CutsceneType.RescueAnnouncement, 1));
        Boot.Set(cutscenes, "krakenFirstWinCutscene", Scene(CutsceneType.KrakenWinFirst, 2));
        Boot.Set(cutscenes, "krakenLastWinCutscene", Scene(CutsceneType.KrakenWinLast, 1));
    }

    // A dialogue line: its term, translated in the game's English source (spoken by the left speaker).
    public static Dialogue Line(string term)
    {
        if (words == null || !I2.Loc.LocalizationManager.Sources.Contains(words))
            I2.Loc.LocalizationManager.Sources.Add(words = new I2.Loc.LanguageSourceData());
        words.SetTranslation(term, "English", "*1  Line " + term);
        Dialogue line = new Dialogue();
        Boot.Set(line, "term", term);
        return line;
    }

    static Cutscene Scene(CutsceneType type, int lines)
    {
        Cutscene scene = new Cutscene(type, Line("cutscene_" + type + "_0"), Speaker, Speaker, null);
        Dialogue[] all = new Dialogue[lines];
        for (int i = 0; i < lines; i++)
            all[i] = Line("cutscene_" + type + "_" + i);
        Boot.Set(scene, "Dialogues", all);
        return scene;
    }

    // What the editor's "Offline" and "Room" scenes hold.
    static void AddSceneContent(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Offline" && scene.name != "Room")
            return;
        Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        made.Clear();
        if (scene.name == "Offline")
            SceneObject<OfflineSceneController>("Offline Scene Controller");
        else
            AddRoom();
        foreach (GameObject go in made)
            go.SetActive(true);
        SceneManager.SetActiveScene(active);
    }

    static void AddRoom()
    {
        // Raftport's land, where players stand (the sea is outside it).
        GameObject land = new GameObject("Raftport Land") { layer = Boot.GroundLayer };
        land.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);

        PoolManager pool = SceneObject<PoolManager>("Pool Manager");
        pool.InGame = false;
        Boot.Set(pool, "buildPoofEffect", Effect<ParticleMaterialEditController>("Build Poof"));
        Boot.Set(pool, "bigBuildPoofEffect", Effect<ParticleMaterialEditController>("Big Build Poof"));
        Boot.Set(pool, "deathPoof", Effect<EnemyDeathPoof>("Death Poof"));
        Boot.Set(pool, "lockerInventoryButtonPrefab", Effect<LockerInventoryButtonController>("Locker Inventory Button"));
        GameObject message = Effect<TextLogMessageController>("Text Log Message");
        message.AddComponent<CanvasGroup>();
        Boot.Set(pool, "textLogMessagePrefab", message);
        GameObject raft = RunScene.Prefab<RaftController>("Raft", typeof(BoxCollider2D));
        raft.layer = Boot.GroundLayer;
        raft.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        Boot.Set(raft.GetComponent<RaftController>(), "raftContentObject", Rafts[0]);
        Boot.Set(Boot.Get(raft.GetComponent<RaftController>(), "raftAnimator"), "raftContentObject", Rafts[0]);
        RaftManager rafts = SceneObject<RaftManager>("Raft Manager");
        rafts.gameObject.AddComponent<LineRenderer>().positionCount = 5;
        Boot.Set(rafts, "raft", raft);
        SceneObject<Torrolin.Works.Systems.Popups.PopupSpawnerController>("Popup Spawner");
        HubManager hub = SceneObject<HubManager>("Hub Manager");
        Boot.Set(hub, "hubBiomeContent", HubBiome);
        HubSpawnWellController well = hub.GetSpawnWellController();
        Boot.Set(well, "playerSpawnDestinations", new List<Transform> { Boot.Child(well, "Spawn Destination") });
        configure?.Invoke(hub);
    }

    // A scene object: made inactive from its prefab (its own points and parts wired, its screens with
    // their canvas groups) so that the whole scene exists before any Awake; a scene network object.
    public static T SceneObject<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        Boot.Wire(prefab);
        Boot.Screens(prefab.GetComponent<T>());
        prefab.SetActive(false);
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = name;
        NetworkIdentity id = go.GetComponent<NetworkIdentity>();
        if (id != null)
            id.sceneId = ++sceneIds;
        made.Add(go);
        return go.GetComponent<T>();
    }

    // An effect's prefab for a pool: its script on a sprite, its particles where it has them.
    static GameObject Effect<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        prefab.AddComponent<SpriteRenderer>();
        Boot.Wire(prefab, true);
        return prefab;
    }
}
