using System.Collections.Generic;
using System.IO;
using Leguar.TotalJSON;
using Torrolin.Works;
using Torrolin.Works.Systems.Popups;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The hub economy: unlocks (J55), save reset (J50), seeded runs (J56), missions (J21), and the hub's
// shops, punch card and modifier station (J18-J22).
public class EconomyTests : GameTest
{
    static SavingManager Saving => Singleton<SavingManager>.Instance;
    static StatsManager Stats => Singleton<StatsManager>.Instance;

    JSON SavedFile(string name = "save") => JSON.ParseString(File.ReadAllText(Path.Combine(DataPath, name + ".json")));

    // Boots to the first scene, whose canvas holds a popup spawner.
    static void BootWithPopups()
    {
        Boot.Start();
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Splash" && !SceneManager.GetSceneByName("Loading").IsValid()));
        new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>();
        Frames(1);
    }

    static T Content<T>(string index) where T : ContentObject
    {
        T content = ScriptableObject.CreateInstance<T>();
        content.name = content.Index = index;
        return content;
    }

    static void ClosePopup()
    {
        ((MessagePopupController)Singleton<PopupManager>.Instance.GetCurrentPopup()).Close();
        Assert.True(FramesUntil(() => Singleton<PopupManager>.Instance.GetCurrentPopup() == null));
    }

    // J55: an unlock shows its popup, is saved to disk and grants the content's achievement.
    [Fact]
    public void AnUnlockShowsAPopupIsSavedAndGrantsItsAchievement()
    {
        BootWithPopups();
        Telrifen.Options.Achievements.Achievements = new[] { new AchievementManager.Achievement { Index = "dapper", PlatformIdentifiers = new AchievementManager.AchievementPlatformIdentifier[0] } };
        HammerContentObject hammer = Content<HammerContentObject>("hammer_gold");
        hammer.AchievmentIndex = "dapper";
        Assert.False(hammer.GetUnlocked());

        Singleton<MainManager>.Instance.CallUnlockPopup(hammer, null, true);
        Frames(2);

        Assert.Single(Object.FindAll<UnlockPopupController>());
        Assert.True(hammer.GetUnlocked());
        Assert.True(SavedFile().GetBool("UNLOCKED_hammer_gold"));
        Assert.True(SavedFile("achievements").GetBool("achievement_dapper_unlocked"));
    }

    // Unlocks and money gains wait behind the popup on screen and each shows its own in turn.
    [Fact]
    public void UnlocksQueueBehindTheCurrentPopup()
    {
        BootWithPopups();
        EmoteContentObject wave = Content<EmoteContentObject>("emote_wave");
        Singleton<MainManager>.Instance.CallUnlockPopup(Content<BannerContentObject>("banner_flag"), null, true);
        Singleton<MainManager>.Instance.CallUnlockPopup(wave, null, true);
        Singleton<MainManager>.Instance.CallMoneyGainPopup(CurrencyType.Bottles, null, 7);
        Frames(30);
        Assert.Single(Object.FindAll<UnlockPopupController>());
        Assert.False(wave.GetUnlocked());
        Assert.Equal(0, Stats.GetBottles());

        ClosePopup();
        Assert.True(FramesUntil(() => wave.GetUnlocked()));
        Assert.Equal(0, Stats.GetBottles());
        ClosePopup();
        Assert.True(FramesUntil(() => Stats.GetBottles() == 7));
        Assert.Equal(7, SavedFile().GetInt("stats_bottles"));
    }

    // GetUnlocked reads UNLOCKED_<Index> and falls back to UnlockedByDefault.
    [Theory]
    [InlineData(false, null, false)]
    [InlineData(true, null, true)]
    [InlineData(true, false, false)]
    [InlineData(false, true, true)]
    public void UnlockedIsTheSavedFlagOrTheDefault(bool byDefault, bool? saved, bool unlocked)
    {
        Boot.Start();
        Frames(1);
        BannerContentObject banner = Content<BannerContentObject>("banner_skull");
        banner.UnlockedByDefault = byDefault;
        if (saved.HasValue)
            Saving.SetData("save", "UNLOCKED_banner_skull", saved.Value);
        Assert.Equal(unlocked, banner.GetUnlocked());
    }

    // A weapon unlock sets both of its weapons' flags (not its own) and reads the first.
    [Fact]
    public void AWeaponUnlockSetsBothWeaponsFlags()
    {
        Boot.Start();
        Frames(1);
        WeaponUnlockContentObject unlock = Content<WeaponUnlockContentObject>("weapon_pair");
        unlock.UnlockIndex1 = "weapon_cannon";
        unlock.UnlockIndex2 = "weapon_harpoon";

        Singleton<ContentManager>.Instance.UnlockContent(unlock);

        Assert.True(unlock.GetUnlocked());
        JSON save = SavedFile();
        Assert.True(save.GetBool("UNLOCKED_weapon_cannon"));
        Assert.True(save.GetBool("UNLOCKED_weapon_harpoon"));
        Assert.False(save.ContainsKey("UNLOCKED_weapon_pair"));
    }

    // A character's default weapon is always unlocked; its alternate reads its own "_alternate" flag,
    // not the weapon's plain one.
    [Fact]
    public void AlternateWeaponsUseTheirOwnFlag()
    {
        Boot.Start();
        Frames(1);
        WeaponContentObject pistol = Content<WeaponContentObject>("weapon_pistol");
        WeaponContentObject shotgun = Content<WeaponContentObject>("weapon_shotgun");
        WeaponContentObject laser = Content<WeaponContentObject>("weapon_laser");
        CharacterContentObject human = Content<CharacterContentObject>("character_human");
        human.DefaultWeapon = pistol;
        human.AlternateWeapon = shotgun;
        ContentManager content = Singleton<ContentManager>.Instance;
        Boot.Set(content, "characters", new List<CharacterContentObject> { human });
        Boot.Set(content, "weapons", new List<WeaponContentObject> { pistol, shotgun, laser });
        bool Unlocked(int weapon) => content.GetCategoryUnlocked(new ContentSelectValues(ContentCategoryType.Weapons, weapon));

        Saving.SetData("save", "UNLOCKED_weapon_shotgun", true);
        Saving.SetData("save", "UNLOCKED_weapon_laser", true);
        Assert.True(Unlocked(0));
        Assert.False(Unlocked(1));
        Assert.True(Unlocked(2));

        Saving.SetData("save", "UNLOCKED_weapon_shotgun_alternate", true);
        Assert.True(Unlocked(1));
    }

    // J50: the reset popup wipes the game save and the achievements on the second click; options stay.
    [Fact]
    public void ResettingSaveDataTakesTwoClicksAndKeepsTheOptions()
    {
        BootWithPopups();
        Stats.GainCurrency(CurrencyType.Coins, 50);
        Content<HammerContentObject>("hammer_gold").UnlockContent();
        Saving.SetData("achievements", "achievement_dapper_unlocked", true);
        Saving.Save("achievements");
        Saving.SetData("options", "options_language", "French");
        Saving.Save("options");

        Singleton<MainManager>.Instance.CreatePopup(Boot.Prefab<ResetSaveDataPopupController>("Reset Save Data Popup"));
        ResetSaveDataPopupController popup = (ResetSaveDataPopupController)Singleton<PopupManager>.Instance.GetCurrentPopup();
        popup.Setup();
        popup.ResetSaveDate();
        Assert.Equal(50, SavedFile().GetInt("stats_coins"));

        popup.ResetSaveDate();
        Assert.False(SavedFile().ContainsKey("stats_coins"));
        Assert.False(SavedFile().ContainsKey("UNLOCKED_hammer_gold"));
        Assert.False(SavedFile("achievements").ContainsKey("achievement_dapper_unlocked"));
        Assert.Equal("French", SavedFile("options").GetString("options_language"));
        Assert.Equal(0, Stats.GetCoins());
        Assert.True(FramesUntil(() => Singleton<PopupManager>.Instance.GetCurrentPopup() == null));
    }

    // J56: the weekly build comes from the week's seed and the squad size: the same week and size
    // always give the same character, weapon and super raft, and that raft is one the remote config
    // keeps active (J55: "<Index>_active").
    [Fact]
    public void TheWeeklyBuildRepeatsForTheSameWeekAndSquadSize()
    {
        using LocalServer server = TimeServer("2024-03-05T06:07:08", ",\"raft_2_active\":false");
        Boot.Start(server.Url);
        Assert.True(RealTimeUntil(() => Singleton<RemoteConfigManager>.Instance != null && !Singleton<RemoteConfigManager>.Instance.IsDownloading()));
        ContentManager content = Singleton<ContentManager>.Instance;
        List<CharacterContentObject> characters = new List<CharacterContentObject>();
        List<WeaponContentObject> weapons = new List<WeaponContentObject>();
        List<RaftContentObject> rafts = new List<RaftContentObject>();
        for (int i = 0; i < 6; i++)
        {
            CharacterContentObject character = Content<CharacterContentObject>("character_" + i);
            character.CharacterOrder = i;
            character.Skins = new List<SkinContentObject> { Content<SkinContentObject>("skin_" + i) };
            characters.Add(character);
            WeaponContentObject weapon = Content<WeaponContentObject>("weapon_" + i);
            weapon.WeaponOrder = i;
            weapons.Add(weapon);
            RaftContentObject raft = Content<RaftContentObject>("raft_" + i);
            raft.RaftOrder = i;
            raft.RaftLevel = i == 2 || i == 4 ? RaftLevel.Super : RaftLevel.Default;
            rafts.Add(raft);
        }
        for (int i = 0; i < 6; i++)
        {
            characters[i].DefaultSuperRaft = rafts[4];
            characters[i].DefaultWeapon = weapons[i];
        }
        Boot.Set(content, "characters", characters);
        Boot.Set(content, "weapons", weapons);
        Boot.Set(content, "allRafts", rafts);
        (CharacterContentObject, WeaponContentObject, RaftContentObject) Build() => (content.GetWeeklyCharacter(), content.GetWeeklyWeapon(), content.GetWeeklyRaft());

        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Weekly);
        var first = Build();
        Assert.Same(rafts[4], first.Item3);
        Assert.Equal(first.Item1.CharacterOrder, Singleton<MainManager>.Instance.GetCharacterIndex(1));

        content.GenerateWeeklyBuild(3);
        var squad = Build();
        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Weekly);
        Assert.Equal(first, Build());
        content.GenerateWeeklyBuild(3);
        Assert.Equal(squad, Build());
        for (int players = 1; players <= 8; players++)
        {
            content.GenerateWeeklyBuild(players);
            Assert.Same(rafts[4], content.GetWeeklyRaft());
        }
        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
    }

    // J56: while the weekly is on the loadout holds the weekly raft; turning it off gives the player
    // back the raft they had picked.
    [Fact]
    public void TurningTheWeeklyOffGivesBackThePlayersOwnRaft()
    {
        Boot.Start();
        HubScene.MakeContent();
        Frames(1);
        MainManager main = Singleton<MainManager>.Instance;
        main.SetRaftIndex(0, 1);

        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Weekly);
        Assert.Equal(Singleton<ContentManager>.Instance.GetWeeklyRaft().RaftOrder, main.GetRaftIndex(0));
        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
        Assert.Equal(1, main.GetRaftIndex(0));
    }

    // Serves the remote config (the time API's address and `config`'s entries) and the time API on
    // 127.0.0.1, the time being `now`.
    static LocalServer TimeServer(string now, string config = "")
    {
        LocalServer server = new LocalServer();
        server.Files["time"] = "{\"now\":\"" + now + "\"}";
        server.Files["data.json"] = "{\"time_api_url\":\"" + server.Url + "time\",\"time_api_key\":\"now\"" + config + "}";
        return server;
    }

    // J56: a daily run is seeded by the day of the internet time that the platform module sets its
    // challenge times from (the day and week also name the challenge leaderboards), and every purpose
    // draws from its own stream off that seed, whatever else is drawn in between.
    [Fact]
    public void ADailyRunIsSeededByTheInternetDayWithAStreamPerPurpose()
    {
        using LocalServer server = TimeServer("2024-03-05T06:07:08");
        Boot.Start(server.Url);
        TimeManager clock = Singleton<TimeManager>.Instance;
        Assert.True(RealTimeUntil(() => Singleton<RemoteConfigManager>.Instance != null && !Singleton<RemoteConfigManager>.Instance.IsDownloading()));
        clock.FetchInternetDateTime();
        Assert.True(RealTimeUntil(() => clock.HasDownloadedInternetDateTime()));
        SRBTAPIHandlerModuleBase module = Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();
        module.SetupChallengeTimes(clock.GetInternetDateTime(), true);
        Assert.Equal("SRBT_DAILY_20240305_2", module.GetDailyLeaderboardName(2));
        Assert.Equal("SRBT_WEEKLY_20240304_1", module.GetWeeklyLeaderboardName(1));
        RandomSeedManager seeds = Singleton<RandomSeedManager>.Instance;
        static int Shop() => RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, 1000000);
        try
        {
            Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Daily);
            seeds.SetBaseRandomSeed();
            int[] alone = { Shop(), Shop(), Shop() };
            Random.InitState(20240305 + 1);
            Assert.Equal(Random.Range(0, 1000000), alone[0]);

            seeds.SetBaseRandomSeed();
            int a = Shop();
            RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, 10);
            Random.Range(0, 10);
            int b = Shop();
            RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Wind, 0f, 1f);
            RandomSeedManager.RandomBoolean(RandomSeedOffsetType.ChestType);
            Assert.Equal(alone, new[] { a, b, Shop() });
        }
        finally
        {
            Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
            seeds.SetBaseRandomSeed();
        }
    }

    static MissionContentObject Mission(string index, MissionTaskType task, int goal, CurrencyType reward, MissionTaskDifficulty difficulty = MissionTaskDifficulty.Easy)
    {
        MissionContentObject mission = Content<MissionContentObject>(index);
        Boot.Set(mission, "missionProgessValues", new MissionProgressValues(task));
        Boot.Set(mission, "progressNumber", goal);
        Boot.Set(mission, "rewardCurrency", reward);
        Boot.Set(mission, "taskDifficulty", difficulty);
        return mission;
    }

    // J21: a new date rerolls three distinct dailies with a coin and a bottle reward, Hard ones only
    // after the Super Kraken; the same date later loads the saved picks.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ANewDayRollsThreeDistinctDailiesWithBothRewards(bool superKrakenBeaten)
    {
        Boot.Start();
        Frames(1);
        List<MissionContentObject> dailies = new List<MissionContentObject>
        {
            Mission("kill", MissionTaskType.Kill, 10, CurrencyType.Coins),
            Mission("build", MissionTaskType.Build, 10, CurrencyType.Coins),
            Mission("chest", MissionTaskType.OpenChest, 3, CurrencyType.Bottles),
            Mission("boss", MissionTaskType.DefeatAnyBoss, 1, CurrencyType.Coins, MissionTaskDifficulty.Hard),
        };
        Boot.Set(Singleton<MissionManager>.Instance, "dailyMissions", dailies);
        Saving.SetData("save", "stats_kraken_super_beat", superKrakenBeaten);
        MissionManager missions = Singleton<MissionManager>.Instance;
        HashSet<MissionContentObject> Picks() => new HashSet<MissionContentObject> { missions.GetActiveDailyMission(0), missions.GetActiveDailyMission(1), missions.GetActiveDailyMission(2) };

        HashSet<MissionContentObject> seen = new HashSet<MissionContentObject>();
        for (int day = 1; day <= 20; day++)
        {
            missions.Setup(2026120 + day);
            HashSet<MissionContentObject> picks = Picks();
            Assert.Equal(3, picks.Count);
            Assert.Contains(dailies[2], picks);
            seen.UnionWith(picks);
        }
        Assert.Equal(superKrakenBeaten, seen.Contains(dailies[3]));

        HashSet<MissionContentObject> saved = Picks();
        Saving.Save("save");
        Engine.Reset();
        Boot.Start();
        Frames(1);
        Boot.Set(Singleton<MissionManager>.Instance, "dailyMissions", dailies);
        Singleton<MissionManager>.Instance.Setup(2026140);
        Assert.Equal(saved, Picks());
    }

    // J21: run stats feed the matching missions until they reach their goal.
    [Fact]
    public void RunStatsProgressMatchingMissionsToTheirGoal()
    {
        Boot.Start();
        Frames(1);
        CharacterContentObject human = Content<CharacterContentObject>("character_human");
        human.CharacterName = "Human";
        Boot.Set(Singleton<ContentManager>.Instance, "characters", new List<CharacterContentObject> { human });
        MissionContentObject kills = Mission("kills", MissionTaskType.Kill, 10, CurrencyType.Coins);
        MissionContentObject rafts = Mission("rafts", MissionTaskType.Build, 5, CurrencyType.Bottles);
        Boot.Set(Singleton<MissionManager>.Instance, "milestoneMissions", new List<MissionContentObject> { kills, rafts });

        Stats.SetCharacterKills(CharacterType.Human, 4);
        Assert.Equal(4, kills.GetMissionProgress());
        Assert.False(kills.GetMissionComplete());
        Assert.Equal(0, rafts.GetMissionProgress());

        Stats.SetCharacterKills(CharacterType.Human, 6);
        Assert.True(kills.GetMissionComplete());
        Stats.SetCharacterKills(CharacterType.Human, 3);
        Assert.Equal(10, kills.GetMissionProgress());
        Saving.Save("save");
        Assert.True(SavedFile().GetBool("MISSION_COMPLETE__kills"));
    }

    // ---- The hub (Room scene) ----

    // A save from earlier play (past the tutorials), on disk before the game starts.
    void WriteSave(string entries) =>
        File.WriteAllText(Path.Combine(DataPath, "save.json"), "{\"telrifen_project\":\"raft\",\"telrifen_save_version\":1,\"stats_game_tutorial_completed\":true,"
            + "\"stats_hub_tutorial_completed\":true,\"stats_hub_rescue_intro_shown\":true," + entries + "}");

    // The hub as HubScene brings it up (`booted` runs once the saves are loaded), with what the Room
    // scene also holds for the economy's menus: the shop's button, the trinket list's icon (on its
    // image) and the text log's message in the pool manager; the shop menu and the modifiers' own
    // leaderboard entry active and the leaderboards panel hidden at the start; the shop's and punch
    // card's parts live (the card's player figure on a RectTransform, its experience bar with parts).
    static void StartHub(System.Action booted = null)
    {
        HubScene.Start(booted, hub =>
        {
            PoolManager pool = Object.FindAll<PoolManager>()[0];
            Boot.Set(pool, "hubShopButtonPrefab", Boot.Prefab<HubShopButtonController>("Hub Shop Button"));
            GameObject message = Boot.Prefab<TextLogMessageController>("Text Log Message");
            message.AddComponent<CanvasGroup>();
            Boot.Set(pool, "textLogMessagePrefab", message);
            GameObject display = Boot.Prefab<TrinketObtainedDisplayController>("Trinket Display");
            display.AddComponent<UnityEngine.UI.Image>();
            Boot.Set(pool, "trinketsObtainedDisplayPrefab", display);
            hub.GetHubShopMenuController().gameObject.SetActive(true);
            ModifierMenuController modifiers = hub.GetModfierMenuController();
            modifiers.GetYourChallengeEntry().gameObject.AddComponent<CanvasGroup>();
            modifiers.GetYourChallengeEntry().gameObject.SetActive(true);
            CoolFunctions.DisplayCanvasGroup(Field<CanvasGroup>(modifiers, "leaderboardsCanvasGroup"), false);
            Boot.Set(Field<PunchCardController>(hub.GetPunchCardMenuController(), "punchCard"), "experienceBar", Boot.Prefab<ExperienceBarController>("Experience Bar").GetComponent<ExperienceBarController>());
            Live(hub.GetHubShopMenuController());
            Live(hub.GetPunchCardMenuController());
            Field<ImagePlayerAnimatorController>(hub.GetPunchCardMenuController(), "punchCardPlayer").gameObject.AddComponent<RectTransform>();
        });
        Assert.True(FramesUntil(() => HubScene.Hub.GetHubPlayersCount() == 1));
    }

    // The menu's parts are live in the scene.
    static void Live(Component menu)
    {
        foreach (Transform part in menu.GetComponentsInChildren<Transform>(true))
            if (part != menu.transform)
                part.gameObject.SetActive(true);
    }

    // A shopkeeper standing in the hub for the NPC.
    static T Keeper<T>(NPCContentObject npc) where T : HubShopKeepController
    {
        GameObject prefab = Boot.Prefab<T>(npc.Index);
        Boot.Set(prefab.GetComponent<T>(), "npcContentObject", npc);
        return Object.Instantiate(prefab).GetComponent<T>();
    }

    static NPCContentObject Npc(string index, NPCType type, CurrencyType money, params ContentObject[] stock)
    {
        NPCContentObject npc = Content<NPCContentObject>(index);
        npc.UnlockedByDefault = true;
        npc.NpcType = type;
        npc.MoneyType = money;
        npc.AvailableCosmeticContent = new List<ContentObject>(stock);
        return npc;
    }

    static HubShopMenuController Shop => HubScene.Hub.GetHubShopMenuController();

    static List<HubShopButtonController> ShopButtons() => Object.FindAll<HubShopButtonController>().FindAll(b => b.isActiveAndEnabled);

    static List<ContentObject> Hammers(int count, int cost)
    {
        List<ContentObject> stock = new List<ContentObject>();
        for (int i = 0; i < count; i++)
        {
            HammerContentObject hammer = Content<HammerContentObject>("hammer_" + i);
            hammer.ShopCost = cost;
            stock.Add(hammer);
        }
        return stock;
    }

    // Opens the shopkeeper's shop as the player's interact press does.
    static void OpenShop(HubShopKeepController keeper)
    {
        Frames(30);
        keeper.PressInteract(HubScene.Player());
        Frames(5);
        Assert.True(HubScene.Hub.GetHubShopScreenEnabled());
    }

    // J18: a cosmetic shopkeeper (there only once its NPC is unlocked) sells four distinct daily items;
    // buying one takes its price in coins and unlocks it.
    [Fact]
    public void TheCosmeticShopSellsFourDailyItemsForCoins()
    {
        WriteSave("\"stats_coins\":100,\"save_hub_rescue_dialogue_shown_npc_hammer\":true");
        List<ContentObject> stock = Hammers(6, 30);
        StartHub();
        NPCContentObject locked = Npc("npc_banner", NPCType.Banners, CurrencyType.Coins, stock.ToArray());
        locked.UnlockedByDefault = false;
        Assert.False(Keeper<CosmeticShopKeepController>(locked).gameObject.activeSelf);
        OpenShop(Keeper<CosmeticShopKeepController>(Npc("npc_hammer", NPCType.Hammer, CurrencyType.Coins, stock.ToArray())));

        List<ContentObject> daily = new List<ContentObject>();
        for (int i = 0; i < 4; i++)
            daily.Add(HubScene.Hub.GetDailyShopItem(NPCType.Hammer, i));
        Assert.Equal(4, new HashSet<ContentObject>(daily).Count);
        Assert.All(daily, item => Assert.Contains(item, stock));
        List<HubShopButtonController> buttons = ShopButtons();
        Assert.Equal(4, buttons.Count);

        buttons[0].SelectItem();
        Shop.Buy();
        Assert.True(FramesUntil(() => daily.Exists(item => item.GetUnlocked())));
        ContentObject bought = daily.Find(item => item.GetUnlocked());
        Assert.Equal(70, Stats.GetCoins());
        JSON save = SavedFile();
        Assert.Equal(70, save.GetInt("stats_coins"));
        Assert.True(save.GetBool("UNLOCKED_" + bought.Index));
        Assert.Single(Object.FindAll<UnlockPopupController>());
    }

    // The shop's buy button only takes coins that cover the price.
    [Theory]
    [InlineData(30, true)]
    [InlineData(29, false)]
    public void TheShopSellsOnlyWhatTheCoinsCover(int coins, bool sold)
    {
        WriteSave("\"stats_coins\":" + coins + ",\"save_hub_rescue_dialogue_shown_npc_hammer\":true");
        List<ContentObject> stock = Hammers(4, 30);
        StartHub();
        OpenShop(Keeper<CosmeticShopKeepController>(Npc("npc_hammer", NPCType.Hammer, CurrencyType.Coins, stock.ToArray())));

        ShopButtons()[0].SelectItem();
        Shop.Buy();
        Frames(30);
        Assert.Equal(sold ? 1 : 0, stock.FindAll(item => item.GetUnlocked()).Count);
        Assert.Equal(sold ? 0 : coins, Stats.GetCoins());
        Assert.Equal(sold, Object.FindAll<UnlockPopupController>().Count == 1);
    }

    // The day's stock is the same at every launch that day: the first slot comes from the date's seed
    // and the rest follow from it.
    [Fact]
    public void TheDailyStockIsTheSameAtEveryLaunchThatDay()
    {
        WriteSave("\"save_hub_rescue_dialogue_shown_npc_emote\":true");
        List<ContentObject> stock = new List<ContentObject>();
        for (int i = 0; i < 12; i++)
            stock.Add(Content<EmoteContentObject>("emote_" + i));
        NPCContentObject npc = Npc("npc_emote", NPCType.Emote, CurrencyType.Coins, stock.ToArray());
        List<ContentObject> Stock(int noise)
        {
            StartHub();
            Random.InitState(noise);
            Keeper<CosmeticShopKeepController>(npc);
            Frames(30);
            List<ContentObject> daily = new List<ContentObject>();
            for (int i = 0; i < 4; i++)
                daily.Add(HubScene.Hub.GetDailyShopItem(NPCType.Emote, i));
            return daily;
        }

        List<ContentObject> first = Stock(7);
        Assert.Equal(4, new HashSet<ContentObject>(first).Count);
        Engine.Reset();
        Assert.Equal(first, Stock(99));
    }

    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    // J19: a bottle of a rarity costs its tier's price in bottles and unlocks one locked trinket of
    // that rarity; once none is left the tier reads as sold out.
    [Fact]
    public void ABottleUnlocksOneLockedTrinketOfItsRarityUntilTheTierSellsOut()
    {
        WriteSave("\"stats_bottles\":45,\"UNLOCKED_trinket_0\":true,\"save_hub_rescue_dialogue_shown_npc_bottles\":true");
        RarityType[] rarities = { RarityType.Common, RarityType.Common, RarityType.Common, RarityType.Rare, RarityType.Epic, RarityType.Cursed };
        List<TrinketContentObject> trinkets = new List<TrinketContentObject>();
        for (int i = 0; i < rarities.Length; i++)
        {
            TrinketContentObject trinket = Content<TrinketContentObject>("trinket_" + i);
            trinket.Trinket = (TrinketType)i;
            trinket.TrinketRarity = rarities[i];
            trinkets.Add(trinket);
        }
        StartHub(() => Boot.Set(Singleton<ContentManager>.Instance, "allTrinkets", trinkets));
        TrinketUnlockContentObject[] bottles = new TrinketUnlockContentObject[4];
        RarityType[] tiers = { RarityType.Common, RarityType.Rare, RarityType.Epic, RarityType.Cursed };
        for (int i = 0; i < 4; i++)
        {
            bottles[i] = Content<TrinketUnlockContentObject>("bottle_" + tiers[i]);
            bottles[i].UnlockRarity = tiers[i];
        }
        Boot.Set(Shop, "bottleTrinketUnlockContents", bottles);
        OpenShop(Keeper<HubTrinketShopKeepController>(Npc("npc_bottles", NPCType.TrinketBottles, CurrencyType.Bottles)));
        HubShopButtonController CommonButton() => ShopButtons().Find(b => Field<ContentObject>(b, "contentObject") == bottles[0]);
        Assert.Equal(new[] { 20, 30, 40, 30 }, System.Array.ConvertAll(bottles, b => Field<int>(ShopButtons().Find(x => Field<ContentObject>(x, "contentObject") == b), "cost")));

        CommonButton().SelectItem();
        Shop.Buy();
        Assert.True(FramesUntil(() => trinkets.FindAll(t => t.GetUnlocked()).Count == 2));
        Assert.Equal(25, SavedFile().GetInt("stats_bottles"));
        Assert.Single(Object.FindAll<UnlockPopupController>());
        Assert.False(bottles[0].GetUnlocked());
        ClosePopup();

        CommonButton().SelectItem();
        Shop.Buy();
        Assert.True(FramesUntil(() => trinkets[1].GetUnlocked() && trinkets[2].GetUnlocked()));
        Assert.Equal(5, SavedFile().GetInt("stats_bottles"));
        Assert.False(trinkets[3].GetUnlocked());
        Assert.True(bottles[0].GetUnlocked());
        Assert.False(bottles[1].GetUnlocked());

        Shop.ToggleTrinketMenu();
        List<TrinketObtainedDisplayController> shown = Object.FindAll<TrinketObtainedDisplayController>().FindAll(d => d.isActiveAndEnabled);
        Assert.Equal(6, shown.Count);
        Assert.Equal(new[] { false, false, false, true, true, true }, trinkets.ConvertAll(t => Field<bool>(shown.Find(d => d.GetTrinketContent() == t), "locked")));
    }

    // A hub station (punch card, missions, modifiers) standing in the Room scene.
    static T Station<T>() where T : Component => Object.Instantiate(Boot.Prefab<T>(typeof(T).Name)).GetComponent<T>();

    // Steps until the next popup shows and closes it; false if none comes.
    static bool CloseNextPopup()
    {
        if (!FramesUntil(() => Singleton<PopupManager>.Instance.GetCurrentPopup() != null, 120))
            return false;
        ClosePopup();
        return true;
    }

    // J20: the punch card hands out each item up to the character's level, one popup each, once.
    [Fact]
    public void ThePunchCardUnlocksEachItemUpToTheCharactersLevelOnce()
    {
        WriteSave("\"stats_character_level_CHARACTER0\":2");
        WeaponUnlockContentObject alternate = Content<WeaponUnlockContentObject>("unlock_alternate");
        PunchCardContentObject card = Content<PunchCardContentObject>("card_default");
        card.PunchCardItems = new List<ContentObject> { Content<SkinContentObject>("skin_gold"), alternate, Content<BannerContentObject>("banner_card"), Content<EmoteContentObject>("emote_card") };
        StartHub(() =>
        {
            alternate.UnlockIndex1 = HubScene.AlternateWeapon.Index + "_alternate";
            HubScene.AlternateWeapon.UnlockedByDefault = false;
            Boot.Set(Singleton<ContentManager>.Instance, "punchCards", new List<PunchCardContentObject> { card });
        });
        Boot.Set(HubScene.Hub.GetPunchCardMenuController(), "punchCardRaftPrefab", Boot.Prefab<PunchCardRaftController>("Punch Card Raft"));
        PunchcardNPCController station = Station<PunchcardNPCController>();
        Frames(2);
        Assert.False(Singleton<ContentManager>.Instance.GetCategoryUnlocked(new ContentSelectValues(ContentCategoryType.Weapons, 1)));

        station.PressInteract(HubScene.Player());
        Assert.True(HubScene.Hub.GetPunchCardMenuController().isActiveAndEnabled);
        for (int i = 0; i < 3; i++)
            Assert.True(CloseNextPopup());
        Assert.False(CloseNextPopup());

        Assert.True(card.PunchCardItems.GetRange(0, 3).TrueForAll(item => item.GetUnlocked()));
        Assert.False(card.PunchCardItems[3].GetUnlocked());
        Assert.True(SavedFile().GetBool("UNLOCKED_weapon_alternate_alternate"));
        Assert.True(Singleton<ContentManager>.Instance.GetCategoryUnlocked(new ContentSelectValues(ContentCategoryType.Weapons, 1)));
    }

    // J21: at the mission board each finished mission's reward is granted once, one popup at a time:
    // coins and bottles are added and saved, content is unlocked.
    [Fact]
    public void TheMissionBoardGrantsEachFinishedMissionsRewardOnce()
    {
        WriteSave("\"stats_coins\":10,\"MISSION_COMPLETE__m_kills\":true,\"MISSION_COMPLETE__m_emote\":true");
        MissionContentObject kills = Mission("m_kills", MissionTaskType.Kill, 100, CurrencyType.Coins);
        Boot.Set(kills, "rewardAmount", 15);
        MissionContentObject emote = Mission("m_emote", MissionTaskType.Run, 5, CurrencyType.Content);
        EmoteContentObject dance = Content<EmoteContentObject>("emote_dance");
        Boot.Set(emote, "rewardContent", dance);
        MissionContentObject unfinished = Mission("m_build", MissionTaskType.Build, 50, CurrencyType.Coins);
        MissionContentObject chests = Mission("d_chests", MissionTaskType.OpenChest, 3, CurrencyType.Bottles);
        Boot.Set(chests, "rewardAmount", 4);
        StartHub(() =>
        {
            Boot.Set(Singleton<MissionManager>.Instance, "milestoneMissions", new List<MissionContentObject> { kills, emote, unfinished });
            Boot.Set(Singleton<MissionManager>.Instance, "dailyMissions", new List<MissionContentObject> { chests, Mission("d_kills", MissionTaskType.Kill, 30, CurrencyType.Coins), Mission("d_runs", MissionTaskType.Run, 2, CurrencyType.Coins) });
        });
        Boot.Set(HubScene.Hub.GetMissionMenuController(), "missionContentPrefab", Boot.Prefab<MissionContentController>("Mission Content"));
        for (int i = 0; i < 3; i++)
            Singleton<MissionManager>.Instance.CallMissionUpdate(MissionTaskType.OpenChest, 1);
        MissionNPCController board = Station<MissionNPCController>();
        Frames(2);

        board.PressInteract(HubScene.Player());
        for (int i = 0; i < 3; i++)
            Assert.True(CloseNextPopup());
        Assert.False(CloseNextPopup());

        Assert.Equal(25, Stats.GetCoins());
        Assert.Equal(4, Stats.GetBottles());
        Assert.True(dance.GetUnlocked());
        JSON save = SavedFile();
        Assert.Equal(25, save.GetInt("stats_coins"));
        Assert.Equal(4, save.GetInt("stats_bottles"));
        Assert.True(save.GetBool("MISSION_REWARDED__m_kills") && save.GetBool("MISSION_REWARDED__m_emote") && save.GetBool("MISSION_REWARDED__d_chests"));
        Assert.False(unfinished.GetMissionRewarded());
    }

    static OptionsManager Options => Singleton<OptionsManager>.Instance;

    // Opens the modifier station as the player's interact press does.
    static ModifierMenuController OpenModifiers()
    {
        ModifierNPCController station = Station<ModifierNPCController>();
        Frames(2);
        station.PressInteract(HubScene.Player());
        Frames(2);
        Assert.True(HubScene.Hub.GetModifierScreenEnabled());
        return HubScene.Hub.GetModfierMenuController();
    }

    // J22: at the modifier station the tutorial switch sets the run's modifier (with one player); a
    // DRM-free build offers no daily or weekly button, and offline the challenge screen is the
    // offline panel. Back steps out one screen at a time.
    [Fact]
    public void TheModifierStationSwitchesTheTutorialAndShowsChallengesOnlyOnline()
    {
        StartHub();
        ModifierMenuController menu = OpenModifiers();
        Assert.False(Field<GameObject>(menu, "dailyButton").activeSelf);
        Assert.False(Field<GameObject>(menu, "weeklyButton").activeSelf);

        menu.ToggleTutorialActive();
        Assert.Equal(RunModType.Tutorial, Options.GetRunModType());
        menu.ToggleTutorialActive();
        Assert.Equal(RunModType.Default, Options.GetRunModType());

        menu.ToggleWeeklyScreen(true);
        Assert.True(Field<CanvasGroup>(menu, "offlineCanvasGroup").interactable);
        Assert.False(Field<CanvasGroup>(menu, "challengeCanvasGroup").interactable);
        menu.ToggleMasterMenu(false);
        Assert.True(HubScene.Hub.GetModifierScreenEnabled());
        Assert.True(Field<CanvasGroup>(menu, "modifierCanvasGroup").interactable);
        menu.ToggleMasterMenu(false);
        Assert.False(HubScene.Hub.GetModifierScreenEnabled());
    }

    // The host's challenge toggle sets every peer's run modifier through the hub; arming the weekly
    // deals the weekly build.
    [Fact]
    public void TheHostsChallengeToggleSetsTheRunModifier()
    {
        StartHub();
        ModifierMenuController menu = OpenModifiers();
        menu.ToggleChallengeActive();
        Assert.Equal(RunModType.Daily, Options.GetRunModType());
        menu.ToggleChallengeActive();
        Assert.Equal(RunModType.Default, Options.GetRunModType());

        HubScene.Hub.AnnounceChallengeChange(ChallengeType.Weekly, true);
        Assert.Equal(RunModType.Weekly, Options.GetRunModType());
        Assert.Equal(Singleton<ContentManager>.Instance.GetWeeklyCharacter().CharacterOrder, Singleton<MainManager>.Instance.GetCharacterIndex(0));
    }

    // Only the host announces a challenge change; a client's toggle changes nothing.
    [Fact]
    public void OnlyTheHostArmsAChallenge()
    {
        StartHub();
        ModifierMenuController menu = OpenModifiers();
        Singleton<QueueManager>.Instance.SetIsHosting(false);
        menu.ToggleChallengeActive();
        Assert.Equal(RunModType.Default, Options.GetRunModType());
    }

    // The leaderboard view cycles through the squad sizes 1-4 and the all-sizes board 0, both ways.
    [Theory]
    [InlineData(true, new[] { 2, 3, 4, 0, 1 })]
    [InlineData(false, new[] { 0, 4, 3, 2, 1 })]
    public void TheLeaderboardViewCyclesThroughTheSquadSizes(bool right, int[] views)
    {
        StartHub();
        ModifierMenuController menu = OpenModifiers();
        menu.ToggleDailyScreen(true);
        Assert.Equal(1, Field<int>(menu, "leaderboardCountView"));
        foreach (int view in views)
        {
            menu.LeaderboardCycleCountView(right);
            Assert.Equal(view, Field<int>(menu, "leaderboardCountView"));
        }
    }

    // J50 in the hub: the reset also puts the players' loadout back to the first items.
    [Fact]
    public void ResettingInTheHubAlsoResetsTheLoadout()
    {
        WriteSave("\"stats_coins\":50,\"LocalPlayer0_bannerIndex\":1,\"LocalPlayer0_0hammerIndex\":1");
        StartHub(() =>
        {
            Singleton<ContentManager>.Instance.GetAllHammers().Add(Content<HammerContentObject>("hammer_1"));
        });
        MainManager main = Singleton<MainManager>.Instance;
        Assert.Equal(1, main.GetBannerIndex(0));
        Assert.Equal(1, main.GetHammerIndex(0));

        main.CreatePopup(Boot.Prefab<ResetSaveDataPopupController>("Reset Save Data Popup"));
        ResetSaveDataPopupController popup = (ResetSaveDataPopupController)Singleton<PopupManager>.Instance.GetCurrentPopup();
        popup.Setup();
        popup.ResetSaveDate();
        popup.ResetSaveDate();

        Assert.Equal(0, Stats.GetCoins());
        Assert.Equal(0, main.GetBannerIndex(0));
        Assert.Equal(0, main.GetHammerIndex(0));
        Assert.Equal(4, main.GetEmoteIndex(0, 4));
    }
}
