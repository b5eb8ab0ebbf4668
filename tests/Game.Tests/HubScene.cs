// Test helper: brings up the hub ("Room" scene) as the game does: boot, the title's AttemptStart
// (first local player, EnterGame(Host)) through the "Offline" scene to the DRM-free module's host, and
// the content that the editor's "Offline" and "Room" scenes hold (HubManager with its references,
// PoolManager, RaftManager, the hub player prefab on the room player), with a small content set.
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

    public const int LandLayer = 8;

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

        // The room player prefab's four local slots; the persistent screens' canvas groups.
        SRBTNetworkRoomPlayer roomPlayer = Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab.GetComponent<SRBTAPIHandlerModuleBase>()
            .GetNetworkRoomManagerPrefab().GetComponent<SRBTNetworkRoomManager>().roomPlayerPrefab.GetComponent<SRBTNetworkRoomPlayer>();
        Boot.Set(roomPlayer, "hubPlayerRefs", new List<HubPlayer> { null, null, null, null });
        Boot.Set(roomPlayer, "gamePlayerRefs", new List<GamePlayer> { null, null, null, null });
        Screens(Singleton<MainManager>.Instance);
        Speaker = Content<NPCContentObject>("npc_crecia");
        // The dialogue popup's prefab.
        GameObject dialogue = Boot.Prefab<PortraitDialoguePopupController>("Portrait Dialogue Popup");
        Wire(dialogue, true);
        Screens(dialogue.GetComponent<PortraitDialoguePopupController>());
        Boot.Set(Singleton<MainManager>.Instance, "dialoguePopupPrefab", dialogue);
        // The UI's event system with its Rewired input module, live.
        UnityEngine.EventSystems.EventSystem events = Singleton<MainManager>.Instance.GetEventSystem();
        events.gameObject.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
        events.gameObject.SetActive(true);
        // The locker's inventory list lays its buttons out under the loadout screen, whose parts are live.
        LoadoutMenuController loadout = Singleton<MainManager>.Instance.GetLoadoutMenuController();
        Boot.Set(loadout, "inventoryParent", loadout.transform);
        Live(loadout, false);
        // The character info screen and the text log are always there, shown by their canvas groups.
        Live((Component)Get(Singleton<MainManager>.Instance, "characterInfoScreen"), true);
        Live(Singleton<MainManager>.Instance.GetTextLogController(), true);
        // The lobby banners: the local host's own, and the prefab for the others.
        LobbyPlayerHandlerController banners = (LobbyPlayerHandlerController)Get(Singleton<MainManager>.Instance, "lobbyPlayerHandlerController");
        Boot.Set(banners, "lobbyPlayers", new List<BannerPlayerDisplayController> { Boot.Prefab<BannerPlayerDisplayController>("Host Banner").GetComponent<BannerPlayerDisplayController>() });
        Boot.Set(banners, "lobbyPlayerDisplay", Boot.Prefab<BannerPlayerDisplayController>("Lobby Banner"));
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
        // The hub player's prefab: its body, its parts, and the "loading" character it shows until its
        // room player's loadout reaches it.
        GameObject player = Boot.Prefab<HubPlayer>("Hub Player");
        player.AddComponent<Rigidbody2D>();
        Wire(player, true);
        CharacterContentObject loading = Content<CharacterContentObject>("character_loading");
        loading.Character = CharacterType.Loading;
        loading.Skins.Add(Content<SkinContentObject>("skin_loading"));
        Boot.Set(loading, "entityItemOffsetObject", ScriptableObject.CreateInstance<EntityItemOffsetObject>());
        Boot.Set(player.GetComponent<HubPlayer>(), "characterContentObject", loading);
        Boot.Set(player.GetComponent<HubPlayer>(), "groundLayer", (LayerMask)(1 << LandLayer));
        Boot.Set(player.GetComponentInChildren<RaftCheckerController>(true), "groundLayer", (LayerMask)(1 << LandLayer));

        // Raftport's land, where players stand (the sea is outside it).
        GameObject land = new GameObject("Raftport Land") { layer = LandLayer };
        land.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        Boot.Set(RoomManager.roomPlayerPrefab, "hubPlayerPrefab", player);

        PoolManager pool = SceneObject<PoolManager>("Pool Manager");
        pool.InGame = false;
        Boot.Set(pool, "buildPoofEffect", Effect<ParticleMaterialEditController>("Build Poof"));
        Boot.Set(pool, "bigBuildPoofEffect", Effect<ParticleMaterialEditController>("Big Build Poof"));
        Boot.Set(pool, "deathPoof", Effect<EnemyDeathPoof>("Death Poof"));
        Boot.Set(pool, "lockerInventoryButtonPrefab", Effect<LockerInventoryButtonController>("Locker Inventory Button"));
        GameObject message = Effect<TextLogMessageController>("Text Log Message");
        message.AddComponent<CanvasGroup>();
        Boot.Set(pool, "textLogMessagePrefab", message);
        GameObject raft = Boot.Prefab<RaftController>("Raft");
        Wire(raft);
        RaftManager rafts = SceneObject<RaftManager>("Raft Manager");
        rafts.gameObject.AddComponent<LineRenderer>().positionCount = 5;
        Boot.Set(rafts, "raft", raft);
        SceneObject<Torrolin.Works.Systems.Popups.PopupSpawnerController>("Popup Spawner");
        HubManager hub = SceneObject<HubManager>("Hub Manager");
        Boot.Set(hub, "hubBiomeContent", HubBiome);
        HubSpawnWellController well = hub.GetSpawnWellController();
        Boot.Set(well, "playerSpawnDestinations", new List<Transform> { Child(well, "Spawn Destination") });
        configure?.Invoke(hub);
    }

    // A scene object: made inactive from its prefab (its own points and parts wired, its screens with
    // their canvas groups) so that the whole scene exists before any Awake; a scene network object.
    public static T SceneObject<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        Wire(prefab);
        Screens(prefab.GetComponent<T>());
        prefab.SetActive(false);
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = name;
        NetworkIdentity id = go.GetComponent<NetworkIdentity>();
        if (id != null)
            id.sceneId = ++sceneIds;
        made.Add(go);
        return go.GetComponent<T>();
    }

    // A screen's parts are active, as in the editor; the screen itself too when it is always there.
    static void Live(Component screen, bool always)
    {
        foreach (Transform part in screen.GetComponentsInChildren<Transform>(true))
            if (part != screen.transform || always)
                part.gameObject.SetActive(true);
    }

    // An effect's prefab for a pool: its script on a sprite, its particles where it has them.
    static GameObject Effect<T>(string name) where T : Component
    {
        GameObject prefab = Boot.Prefab<T>(name);
        prefab.AddComponent<SpriteRenderer>();
        Wire(prefab, true);
        return prefab;
    }

    // Screens in the editor sit on an object with their own canvas group, hidden until shown.
    static void Screens(Component owner)
    {
        foreach (MonoBehaviour screen in owner.GetComponentsInChildren<MonoBehaviour>(true))
            if (ScreenTypes.Contains(screen.GetType()) && screen.GetComponent<CanvasGroup>() == null)
            {
                CanvasGroup group = screen.gameObject.AddComponent<CanvasGroup>();
                group.alpha = 0;
                group.interactable = group.blocksRaycasts = false;
            }
    }

    static readonly HashSet<Type> ScreenTypes = new HashSet<Type>
    {
        typeof(LoadoutMenuController), typeof(CharacterInfoScreenController), typeof(OptionsScreenController), typeof(TextLogController),
        typeof(HubShopMenuController), typeof(MissionMenuController), typeof(NewsboardMenuController), typeof(PunchCardMenuController),
        typeof(ShowControlsMenuController), typeof(LobbyGhostDisplayController), typeof(EmoteWheelController), typeof(EmoteLoadoutController),
        typeof(ReadyCheckerController), typeof(MenuPlayerControlDisplayController), typeof(PromptHandlerController),
        typeof(PortraitDialoguePopupController),
    };

    // The prefab's own points (Transform fields) are child objects, its curves an arc, its settings
    // (like prompts) made, and its parts' references to a
    // network behaviour (their entity, player) point at the prefab's own, or stay empty until play sets them.
    static void Wire(GameObject prefab, bool activeParts = false)
    {
        if (activeParts)
            foreach (Transform part in prefab.GetComponentsInChildren<Transform>(true))
            {
                part.gameObject.SetActive(true);
                if (part.GetComponent<ParticleMaterialEditController>() != null && part.GetComponent<ParticleSystem>() == null)
                    part.gameObject.AddComponent<ParticleSystemRenderer>().gameObject.AddComponent<ParticleSystem>();
                if (part.GetComponent<GeneralAnimatorController>() != null && part.GetComponent<SpriteRenderer>() == null)
                    part.gameObject.AddComponent<SpriteRenderer>();
                if (part.GetComponent<PlayerDistanceSearcherController>() != null && part.GetComponent<CircleCollider2D>() == null)
                    part.gameObject.AddComponent<CircleCollider2D>();
            }
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    object value = f.GetValue(c);
                    if (value == null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.Assembly == typeof(HubManager).Assembly)
                    {
                        object made = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(f.FieldType);
                        Fill(made);
                        f.SetValue(c, made);
                    }
                    else if (f.FieldType == typeof(AnimationCurve) && value == null)
                        f.SetValue(c, new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
                    else if (activeParts && f.FieldType == typeof(Sprite[]) && ((Sprite[])value).Length == 0)
                        f.SetValue(c, new[] { Boot.Blank() });
                    else if (f.FieldType == typeof(Transform) && (Transform)value == null)
                        f.SetValue(c, Child(c, f.Name));
                    else if (f.FieldType == typeof(Transform[]))
                    {
                        Transform[] points = (Transform[])value;
                        for (int i = 0; i < points.Length; i++)
                            points[i] = points[i] != null ? points[i] : Child(c, f.Name + i);
                    }
                    else if (value is NetworkBehaviour part && part.gameObject != prefab)
                    {
                        part.transform.SetParent(null);
                        f.SetValue(c, prefab.GetComponent(f.FieldType));
                    }
                }
    }

    static object Get(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static Transform Child(Component parent, string name)
    {
        GameObject go = GameObject.CreatePrefab(name);
        go.transform.SetParent(parent.transform);
        return go.transform;
    }
}
