/*
 * Drives the booted game managers end to end and checks options, lifetime stats and experience,
 * achievements, challenge leaderboards, analytics posts, the debug panel and FMOD audio by their
 * visible results: saved JSON files, bus volumes, fake Steam stores, posts to a local server and
 * playing event instances. Tests start from BootManagers, BootSteam or Boot.Start, act through the
 * managers, and often reboot with BootAgain or Engine.Reset plus a fresh boot to prove what was
 * persisted. Reflection helpers such as Boot.Set and RunScene.Field fill private fields the editor
 * would normally hold. The Steam helpers rely on order: the platform is switched after Boot.Start
 * but before the first frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using Leguar.TotalJSON;
using Steamworks;
using Torrolin.Works;
using UnityEngine;
using Xunit;

// J49 options, J53 stats and XP, J54 achievements, J57 challenge leaderboards, J58 analytics and
// J61 audio: the services that the booted managers carry.
public class ServicesTests : GameTest
{
    /// <summary>
    /// These read the singleton on each access instead of caching it, so after a reboot they reach
    /// whatever instance is current.
    /// </summary>
    static OptionsManager Options => Singleton<OptionsManager>.Instance;
    static StatsManager Stats => Singleton<StatsManager>.Instance;
    static SavingManager Saving => Singleton<SavingManager>.Instance;
    static AchievementManager Achievements => Singleton<AchievementManager>.Instance;

    // A Steam build: the platform options asset names Steam and its API module (set before the
    // managers start).
    internal static void UseSteam()
    {
        // The DRM-free module now in the platform options lends its network room manager prefab to
        // the Steam module, so that reference stays filled after the module is swapped.
        GameObject drmFree = Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab;
        GameObject module = Boot.Prefab<SteamSRBTAPIHandlerModule>("Steam API Handler Module");
        Boot.Set(module.GetComponent<SteamSRBTAPIHandlerModule>(), "networkRoomManager", drmFree.GetComponent<SRBTAPIHandlerModuleBase>().GetNetworkRoomManagerPrefab());
        Telrifen.PlatformOptions.Platform = Telrifen.Platforms.Steam;
        Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab = module;
    }

    static void BootSteam(string remoteConfigUrl = "")
    {
        // UseSteam runs after Boot.Start but before any frame advances, and the one frame that
        // follows lets the managers start with the Steam options already in place.
        Boot.Start(remoteConfigUrl);
        UseSteam();
        Frames(1);
    }

    /// <summary>
    /// Reads the file from DataPath on disk, so assertions see what was actually written rather
    /// than what a manager holds in memory.
    /// </summary>
    JSON SavedFile(string name) => JSON.ParseString(File.ReadAllText(Path.Combine(DataPath, name + ".json")));

    /// <summary>
    /// The FMOD bus volume shows what is heard, which the tests compare with the value the options
    /// manager stores.
    /// </summary>
    static float BusVolume(string path) => RuntimeManager.GetBus(path).Volume;

    // ---------------------------------------------------------------- J49 Options

    static OptionsScreenController OpenOptions()
    {
        // The screen reference is taken before the toggle and returned, so callers can drive its
        // controls directly.
        OptionsScreenController screen = MainManager.Instance.GetOptionsScreen();
        MainManager.Instance.ToggleOptionsScreen(true);
        return screen;
    }

    static string ValueText(OptionsScreenController screen, string option)
    {
        // Reads the named private option field on the screen by reflection, then that option's
        // private valueText label; for example "audioMusicOption" gives the music row's percentage
        // text.
        return ((TMPro.TMP_Text)RunScene.Field(RunScene.Field(screen, option), "valueText")).text;
    }

    [Fact]
    public void AnOptionChangedOnTheScreenTakesEffectIsShownAndSurvivesARestart()
    {
        BootManagers();
        OptionsScreenController screen = OpenOptions();
        Frames(1);
        Assert.True(MainManager.Instance.GetOptionsScreenEnabled());

        // Between the pages the credits panel fades in and out.
        screen.ToggleCreditsCanvasGroup(true);
        screen.ToggleAudioCanvasGroup(true);
        // Thirty frames let the credits and audio fades run, and the check after them is that no
        // exception was logged meanwhile.
        Frames(30);
        Assert.DoesNotContain(Logs, l => l.Type == LogType.Exception);
        // One press of the music control moves the stored volume, the Music bus and the row's
        // label together, to 0.6 and "60%"; damage numbers are switched on alongside.
        screen.SetAudioMusic(true);
        screen.ToggleDamageNumbers();
        Assert.Equal(0.6f, Options.GetMusicVolume(), 4);
        Assert.Equal(0.6f, BusVolume("bus:/Music"), 4);
        Assert.Equal("60%", ValueText(screen, "audioMusicOption"));
        Assert.True(Options.GetDamageNumbers());

        MainManager.Instance.ToggleOptionsScreen(false);
        Assert.False(MainManager.Instance.GetOptionsScreenEnabled());
        // BootAgain restarts the managers from what was saved, so the music volume and damage
        // numbers must come back from disk; the untouched Effects bus is expected at 0.5.
        BootAgain();

        Assert.Equal(0.6f, Options.GetMusicVolume(), 4);
        Assert.Equal(0.6f, BusVolume("bus:/Music"), 4);
        Assert.Equal(0.5f, BusVolume("bus:/Effects"), 4);
        Assert.True(Options.GetDamageNumbers());
    }

    // Values below 0.01 mute the channel; what is stored is what plays.
    [Theory]
    [InlineData(0.005f, 0f)]
    [InlineData(0.0099f, 0f)]
    [InlineData(0.01f, 0.01f)]
    [InlineData(0.7f, 0.7f)]
    public void AVolumeBelowOnePercentIsSnappedToSilence(float set, float expected)
    {
        BootManagers();

        // Traced: 0.005 and 0.0099 both read back as 0 from the options and the Effects bus, while
        // 0.01 is kept exactly, so the cutoff is strictly below 0.01.
        Options.SetSliderValue(OptionType.AudioEffects, set);

        Assert.Equal(expected, Options.GetEffectsVolume());
        Assert.Equal(expected, BusVolume("bus:/Effects"));
    }

    // Fullscreen takes effect at once, a resolution waits for Apply, and only Apply writes
    // options_video; closing the screen saves only options.
    [Fact]
    public void TheResolutionAndTheVideoFileWaitForApplyGraphicsChanges()
    {
        BootManagers();
        OptionsScreenController screen = OpenOptions();

        // Fullscreen is toggled, the resolution stepped to 1280x720 and the screen closed before
        // Apply, so the checks after closing show fullscreen already off while the width is still
        // 1920 and no options_video file exists.
        screen.ToggleFullscreen();
        screen.SetResolution(true);
        Assert.Equal("1280x720", ValueText(screen, "resolutionsOption"));
        MainManager.Instance.ToggleOptionsScreen(false);
        Assert.False(Screen.fullScreen);
        Assert.Equal(1920, Screen.width);
        Assert.False(File.Exists(Path.Combine(DataPath, "options_video.json")));

        // After Apply the width becomes 1280 and options_video holds fullscreen false and
        // resolution index 0, the index of the 1280x720 entry chosen above.
        screen.ApplyGraphicsChanges();
        Assert.Equal(1280, Screen.width);
        Assert.False(SavedFile("options_video").GetBool("options_video_fullscreen"));
        Assert.Equal(0, SavedFile("options_video").GetInt("options_video_resolution_index"));
    }

    // ---------------------------------------------------------------- J53 Stats, XP, currency

    static CharacterContentObject Character(CharacterType type, string name)
    {
        // A bare content asset carrying only a type and a display name, enough for the
        // per-character stat records.
        CharacterContentObject c = ScriptableObject.CreateInstance<CharacterContentObject>();
        c.Character = type;
        c.CharacterName = name;
        return c;
    }

    static void GiveCharacters()
    {
        // Fills the content manager's private characters list; the stats test calls this again
        // after BootAgain, before reading per-character values.
        Boot.Set(Singleton<ContentManager>.Instance, "characters", new List<CharacterContentObject>
        {
            Character(CharacterType.Human, "Helveti"), Character(CharacterType.Shark, "Chauncy"),
        });
    }

    [Fact]
    public void ARunAddsToTheLifetimeTotalsAndIsSaved()
    {
        BootManagers();
        GiveCharacters();
        Stats.SetKills(100);
        Stats.SetCharacterKills(CharacterType.Shark, 40);
        Stats.SetCharacterDeaths(CharacterType.Shark, 3);
        Stats.SetBottles(5);
        PlayerRunStatEntry run = new PlayerRunStatEntry
        {
            Character = CharacterType.Shark, Weapon = "Shotgun", Loops = 1, Kills = 25, Deaths = 2, DamageDealt = 1500f,
            RaftsBuilt = 30, SuperRaftsBuilt = 4, MoneySpent = 200, TrinketsCollected = 6,
        };

        // The same player entry is saved twice, so each per-run figure is doubled: 100 + 2×25 =
        // 150 kills, 2×1500 = 3000 damage, 2×30 = 60 rafts, shark deaths 3 + 2×2 = 7. Bottles end
        // at 17 from the 5 set, a rise of 12 over the two entries.
        Stats.SavePlayerRunStats(run);
        Stats.SavePlayerRunStats(run);
        // Only this squad entry raises the overall run and loop counts to 1, with money collected
        // and boss kills; the two player entries raise the shark's run count to 2 instead.
        Stats.SaveSquadRunStats(new SquadRunStatEntry { Loops = 1, MoneyCollected = 900, EggsRescued = 1, SailorsRescued = 2, BossKills = 3 });

        BootAgain();
        GiveCharacters();
        Assert.Equal(150, Stats.GetKills());
        Assert.Equal(4, Stats.GetDeaths());
        Assert.Equal(3000f, Stats.GetDamageDealt());
        Assert.Equal(60, Stats.GetRaftsBuilt());
        Assert.Equal(8, Stats.GetSuperRaftsBuilt());
        Assert.Equal(400, Stats.GetMoneySpent());
        Assert.Equal(12, Stats.GetTrinketsCollected());
        Assert.Equal(17, Stats.GetBottles());
        // The weapon was saved as "Shotgun" but is read as "SHOTGUN", and both runs are still
        // expected to be found.
        Assert.Equal(2, Stats.GetWeaponRuns("SHOTGUN"));
        Assert.Equal(90, Stats.GetCharacterKills(CharacterType.Shark));
        Assert.Equal(7, Stats.GetCharacterDeaths(CharacterType.Shark));
        Assert.Equal(2, Stats.GetCharacterRuns(CharacterType.Shark));
        Assert.Equal(2, Stats.GetCharacterLoops(CharacterType.Shark));
        Assert.Equal(60, Stats.GetCharacterRaftsBuilt(CharacterType.Shark));
        Assert.Equal(3000f, Stats.GetCharacterDamageDealt(CharacterType.Shark));
        Assert.Equal(0, Stats.GetCharacterKills(CharacterType.Human));
        Assert.Equal(1, Stats.GetRuns());
        Assert.Equal(1, Stats.GetLoops());
        Assert.Equal(900, Stats.GetMoneyCollected());
        Assert.Equal(3, Stats.GetBossKills());
    }

    // 18 waves give 1000 XP, each loop adds 5%, a run gives at most 7500, a level costs
    // 1000·(1+0.025·level), leftovers carry over, and levels stop at 30 with the rest kept.
    [Theory]
    [InlineData(0, 0, 18, 0, 1, 0)]
    [InlineData(0, 0, 27, 2, 1, 650)]
    [InlineData(0, 900, 9, 0, 1, 400)]
    [InlineData(0, 0, 1000, 0, 6, 1125)]
    [InlineData(29, 0, 1000, 0, 30, 5775)]
    [InlineData(30, 100, 18, 0, 30, 1100)]
    public void ExperienceLevelsUpWithCarryOverAndCaps(int level, int exp, int waves, int loops, int newLevel, int newExp)
    {
        BootManagers();
        GiveCharacters();
        Stats.SetCharacterLevel(CharacterType.Human, level);
        Stats.SetCharacterExperience(CharacterType.Human, exp);

        // Worked cases: 27 waves give 1500, two loops add 10% for 1650, and the level-0 cost of
        // 1000 leaves level 1 with 650. From 900 XP, 9 waves add 500 for 1400, leaving 400 since
        // level 1 costs 1025. 1000 waves are capped at 7500; levels 0 to 4 cost 5250 in all, level
        // 5 costs 1125, leaving level 6 with 1125, short of 1150. At level 29 the 1725 cost leaves
        // 5775 at the cap.
        Stats.GainExperience(CharacterType.Human, waves, loops);

        Assert.Equal(newLevel, Stats.GetCharacterLevel(CharacterType.Human));
        Assert.Equal(newExp, Stats.GetCharacterExperience(CharacterType.Human));
        // Experience is per character, so the shark's level must stay 0.
        Assert.Equal(0, Stats.GetCharacterLevel(CharacterType.Shark));
    }

    [Fact]
    public void PlayTimeIsCountedInWholeFifteenSecondSteps()
    {
        BootManagers();

        // 29 frames of 0.5 s make 14.5 s, under one step, so the total stays 0; two more reach
        // 15.5 s and exactly 15 is recorded, the spare half second not counted.
        Frames(29, 0.5f);
        Assert.Equal(0f, Stats.GetTotalTime());
        Frames(2, 0.5f);
        Assert.Equal(15f, Stats.GetTotalTime());
    }

    [Fact]
    public void CurrencyGainsAreSavedAtOnce()
    {
        BootManagers();

        // No explicit save call follows; the reboot proves each GainCurrency wrote to disk.
        Stats.GainCurrency(CurrencyType.Bottles, 3);
        Stats.GainCurrency(CurrencyType.Coins, 40);

        BootAgain();
        Assert.Equal(3, Stats.GetBottles());
        Assert.Equal(40, Stats.GetCoins());
    }

    // ---------------------------------------------------------------- J54 Achievements

    [Fact]
    public void TheFirstRunsAchievementIsSavedLocallyAndPushedToSteamOnce()
    {
        BootSteam();

        // An empty squad entry is enough to count the first run; the unlock must appear both in
        // the achievements file and in the fake Steam stored set, while the next tier stays
        // absent.
        Stats.SaveSquadRunStats(new SquadRunStatEntry());
        Assert.True(SavedFile("achievements").GetBool("achievement_run_first_unlocked"));
        Assert.Contains("run_first", SteamUserStats.s_StoredAchievements);
        Assert.DoesNotContain("run_novice", SteamUserStats.s_Achievements);

        // Clearing the fake Steam set and saving another run shows the already-unlocked
        // achievement is not sent again.
        SteamUserStats.s_Achievements.Clear();
        Stats.SaveSquadRunStats(new SquadRunStatEntry());
        Assert.Empty(SteamUserStats.s_Achievements);

        // Engine.Reset and a new Steam boot reload achievements from the file alone.
        Engine.Reset();
        BootSteam();
        Assert.True(Achievements.HasAchievement("run_first"));
        Assert.False(Achievements.HasAchievement("run_novice"));
    }

    // Local unlocks are sent to the platform again only for the player the file belongs to; an
    // empty file is claimed by the first player.
    [Theory]
    [InlineData("", "76561", true)]
    [InlineData("76561", "76561", true)]
    [InlineData("99999", "76561", false)]
    public void OnlyTheOwnersUnlocksAreSentToThePlatformAgain(string owner, string player, bool resent)
    {
        BootSteam();
        Achievements.UnlockAchievement("run_first");
        // The owner is overwritten after the unlock and the Steam set cleared, so any send seen
        // afterwards comes only from validation.
        Saving.SetData("achievements", "player_identifier", owner);
        SteamUserStats.s_Achievements.Clear();

        Achievements.ValidateAchievementsOnPlatform(player);

        Assert.Equal(resent, SteamUserStats.s_Achievements.Contains("run_first"));
        // An empty owner is replaced by the validating player; a matching or foreign owner is left
        // as it was.
        Assert.Equal(owner == "" ? player : owner, Saving.GetDataAsString("achievements", "player_identifier", ""));
    }

    // Entering the game from the title binds the achievements file to this Steam user; another
    // user on the same machine is not sent the first one's unlocks.
    [Fact]
    public void EnteringTheGameResendsOnlyThisSteamUsersAchievements()
    {
        BootSteam();
        // Entering offline from a title object stamps the achievements file with the current
        // SteamID, which is checked in the file after the unlock.
        Singleton<QueueManager>.Instance.EnterGame(new GameObject("Title Screen"), StartGameType.Offline);
        Achievements.UnlockAchievement("run_first");
        Assert.Equal(SteamUser.GetSteamID().ToString(), SavedFile("achievements").GetString("player_identifier"));

        Engine.Reset();
        // A different SteamID is set before the second boot, so entering the game finds a file
        // owned by someone else and sends nothing.
        SteamUser.s_Id = (CSteamID)76561197960265730UL;
        BootSteam();
        Singleton<QueueManager>.Instance.EnterGame(new GameObject("Title Screen"), StartGameType.Offline);

        Assert.Empty(SteamUserStats.s_Achievements);
    }

    [Fact]
    public void ABetaBuildKeepsAchievementsLocal()
    {
        BootSteam();
        // Beta mode is set after the boot, just before the unlock, and still stops the send.
        Telrifen.Options.Configuration.ConfigMode = ConfigManager.ConfigMode.Beta;

        Achievements.UnlockAchievement("run_first");

        Assert.True(Achievements.HasAchievement("run_first"));
        Assert.Empty(SteamUserStats.s_Achievements);
    }

    // ---------------------------------------------------------------- J57 Challenge leaderboards

    static SteamSRBTAPIHandlerModule SteamModule => (SteamSRBTAPIHandlerModule)Singleton<APIManager>.Instance.GetAPIHandlerModule();

    // A Steam build online: the remote config names the time service, which says 5 March 2024; the
    // title fetches the time and the hub sets up the challenge times from it.
    static void BootSteamOnline(LocalServer server)
    {
        // The config served as data.json points time_api_url back at this server and names "now"
        // as the field holding the time, which the time file answers with.
        server.Files["data.json"] = "{\"time_api_url\":\"" + server.Url + "time\",\"time_api_key\":\"now\"}";
        server.Files["time"] = "{\"now\":\"2024-03-05T06:07:08\"}";
        BootSteam(server.Url);
        // RealTimeUntil waits on wall-clock time, not frames, first for the config download and
        // then for the time fetch; each must finish before the next step reads its result, and the
        // hub starts last so it sees the fetched time.
        Assert.True(RealTimeUntil(() => !Singleton<RemoteConfigManager>.Instance.IsDownloading()));
        Singleton<TimeManager>.Instance.FetchInternetDateTime();
        Assert.True(RealTimeUntil(() => Singleton<TimeManager>.Instance.HasDownloadedInternetDateTime()));
        SteamModule.HubManagerStart();
    }

    static ChallengeLeaderboardEntry Score(int score)
    {
        // Every field but Score gets a value, so the detail array order can be checked: player
        // count, biome, level, wave, loop, character, skin, weapon, raft.
        return new ChallengeLeaderboardEntry { Score = score, PlayerCount = 2, Biome = 3, LevelIndex = 4, WaveIndex = 5, LoopIndex = 1, CharacterIndex = 2, SkinIndex = 1, WeaponIndex = 7, RaftIndex = 9 };
    }

    /// <summary>
    /// Find returns null when no board has that name, so a missing board fails on the following
    /// property read.
    /// </summary>
    static SteamUserStats.Leaderboard Board(string name) => SteamUserStats.s_Boards.Find(b => b.Name == name);

    [Fact]
    public void TheSquadBoardKeepsThePlayersBestScoreWithItsDetails()
    {
        using (LocalServer server = new LocalServer())
        {
            BootSteamOnline(server);

            // Displaying the daily for a squad of 2 sets up its board, named from the fetched day
            // and the squad size, before anything is uploaded.
            SteamModule.CallDisplayChallengeLeaderboards(ChallengeType.Daily, 2);
            Frames(1);
            SteamModule.UploadChallengeScore(Score(500));
            // 500 then 300: the single entry keeps 500, so a lower score does not replace a higher
            // one.
            SteamModule.UploadChallengeScore(Score(300));
            Frames(1);

            SteamUserStats.Entry entry = Assert.Single(Board("SRBT_DAILY_20240305_2").Entries);
            Assert.Equal(SteamUser.GetSteamID(), entry.User);
            Assert.Equal(500, entry.Score);
            Assert.Equal(new[] { 2, 3, 4, 5, 1, 2, 1, 7, 9 }, entry.Details);
            // 800 beats 500 and replaces it; this upload is read back without another frame.
            SteamModule.UploadChallengeScore(Score(800));
            Assert.Equal(800, Board("SRBT_DAILY_20240305_2").Entries[0].Score);
        }
    }

    // The daily counts as done for this squad size once the player's score is on its board.
    [Fact]
    public void TheDailyIsDoneOnlyWhenThePlayerIsOnTheBoard()
    {
        using (LocalServer server = new LocalServer())
        {
            BootSteamOnline(server);
            // Another user's 900 is put on the solo daily board first, so the board is not empty
            // while the player is absent from it.
            SteamUserStats.GetBoard("SRBT_DAILY_20240305_1").Set((CSteamID)42UL, 900, new int[9]);

            SteamModule.CallDisplayChallengeLeaderboards(ChallengeType.Daily, 1);
            Frames(1);
            // With the global view shown and the player not on the board, the daily is not done.
            SteamModule.SetScoreDisplayType(ScoreDisplayType.Global);
            Frames(1);
            Assert.False(SteamModule.GetDidDaily(1));

            SteamModule.UploadChallengeScore(Score(100));
            // After the upload the near view is shown, and two frames later the daily for a squad
            // of 1 counts as done.
            SteamModule.SetScoreDisplayType(ScoreDisplayType.Near);
            Frames(2);
            Assert.True(SteamModule.GetDidDaily(1));
        }
    }

    // Offline there is no board to upload to, and the upload is refused.
    [Fact]
    public void OfflineNoScoreIsUploaded()
    {
        // Booted without a remote config, so no time is fetched and no board exists.
        BootSteam();

        SteamModule.CallDisplayChallengeLeaderboards(ChallengeType.Daily, 1);
        Frames(1);
        SteamModule.UploadChallengeScore(Score(500));
        Frames(1);

        Assert.Empty(SteamUserStats.s_Boards);
        // The refusal shows as the "Leaderboard not initialized" error in the log, and no board is
        // created.
        Assert.Contains(Logs, l => l.Type == LogType.Error && l.Text.Contains("Leaderboard not initialized"));
    }

    // ---------------------------------------------------------------- J58 Analytics

    static AnalyticsManager Analytics => Singleton<AnalyticsManager>.Instance;

    [Fact]
    public void EachEventIsPostedOnceWithThePlayersIdAndTheVersion()
    {
        using (LocalServer server = new LocalServer())
        {
            // Turning analytics on after the start sends the system specs post, the first one
            // awaited.
            Boot.Start();
            Boot.Set(Analytics, "on", true);

            Assert.True(RealTimeUntil(() => server.Posts.Count == 1));
            Analytics.TutorialPrompt(false);
            Assert.True(RealTimeUntil(() => server.Posts.Count == 2));
            // Thirty more frames with still two posts show neither event was posted twice.
            Frames(30);

            // The player identifier must be a real value, not the text "null", and each post
            // carries it with the compiled version.
            string id = Singleton<APIManager>.Instance.GetPlayerIdentifier();
            Assert.NotEqual("null", id);
            List<JSON> posts = server.Posts;
            Assert.Equal(2, posts.Count);
            Assert.Equal(new[] { "SRBT_SystemSpecs_V2", "SRBT_TutorialPrompt_V2" }, new[] { posts[0].GetString("table"), posts[1].GetString("table") });
            foreach (JSON post in posts)
            {
                Assert.Equal("YOUR_ANALYTICS_TOKEN", post.GetString("token"));
                Assert.Equal(id, post.GetJSON("data").GetString("PlayerID"));
                Assert.Equal(Telrifen.GetCompiledVersion(), post.GetJSON("data").GetString("VersionNumber"));
            }
            // Declining the tutorial prompt is recorded as "No"; the specs post in this test build
            // reports "NotGenuine".
            Assert.Equal("No", posts[1].GetJSON("data").GetString("TutorialResponse"));
            Assert.Equal("NotGenuine", posts[0].GetJSON("data").GetString("Genuine"));
        }
    }

    // A release build sends only with on, a debug build only with on and debugOn.
    [Theory]
    [InlineData(false, false, false, false)]
    [InlineData(false, true, false, false)]
    [InlineData(true, false, true, false)]
    [InlineData(false, true, true, false)]
    [InlineData(true, true, true, true)]
    public void NothingIsSentUnlessTheSwitchesForThisBuildAreOn(bool on, bool debugOn, bool debugBuild, bool sent)
    {
        using (LocalServer server = new LocalServer())
        {
            Boot.Start();
            // The debug flag is set before the switches and 40 frames pass, giving the specs post
            // time to go out where it is allowed.
            Telrifen.Options.Configuration.DebugMode = debugBuild;
            Boot.Set(Analytics, "on", on);
            Boot.Set(Analytics, "debugOn", debugOn);
            Frames(40);

            Analytics.TutorialPrompt(true);
            // The wait's result is ignored, since it times out after two seconds in rows that
            // expect nothing; a sending row makes two posts, specs and the tutorial prompt.
            RealTimeUntil(() => server.Posts.Count == 2, 2);

            Assert.Equal(sent ? 2 : 0, server.Posts.Count);
        }
    }

    [Fact]
    public void NothingIsSentOnceTheGameIsQuitting()
    {
        using (LocalServer server = new LocalServer())
        {
            Boot.Start();
            Boot.Set(Analytics, "on", true);
            Assert.True(RealTimeUntil(() => server.Posts.Count == 1));

            // Once quitting, only the specs post made before it remains; the tutorial prompt is
            // dropped.
            Application.Quit();
            Frames(1);
            Analytics.TutorialPrompt(true);
            RealTimeUntil(() => server.Posts.Count == 2, 1.5);

            Assert.Single(server.Posts);
        }
    }

    // ---------------------------------------------------------------- J59 Debug canvas

    // The debug panel's sub-screens, their first buttons and its back buttons, as the editor holds them.
    internal static void Wire(DebugCanvasController debug)
    {
        // Only private instance fields of the two types are filled: each ScreenPlusFirstButton
        // gets a new screen and button object named after the field, each Transform a new object;
        // fields of other types are left alone.
        foreach (FieldInfo f in typeof(DebugCanvasController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (f.FieldType == typeof(ScreenPlusFirstButton))
                f.SetValue(debug, new ScreenPlusFirstButton { MainScreen = new GameObject(f.Name), FirstButton = new GameObject(f.Name + " Button") });
            else if (f.FieldType == typeof(Transform))
                f.SetValue(debug, new GameObject(f.Name).transform);
    }

    // The debug panel as the first scene after the start holds it.
    static DebugCanvasController DebugCanvas()
    {
        // Waits for the Splash scene to become active, then wires the prefab and makes an instance
        // from it.
        Assert.True(FramesUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Splash"));
        DebugCanvasController prefab = Boot.Prefab<DebugCanvasController>("Debug Canvas").GetComponent<DebugCanvasController>();
        Wire(prefab);
        return UnityEngine.Object.Instantiate(prefab);
    }

    internal static void Press(KeyCode key)
    {
        // The key is down for exactly one frame, then marked up; the release is seen on the
        // caller's next frame.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
    }

    [Fact]
    public void InADebugBuildTheZeroKeyOpensThePanelAndItsCheatsWork()
    {
        BootManagers();
        Telrifen.Options.Configuration.DebugMode = true;
        DebugCanvasController debug = DebugCanvas();
        Frames(40);

        // Before the panel opens the cheat has no effect, so bottles stay 0; after the zero key
        // each cheat adds 100.
        debug.AddBottles();
        Assert.Equal(0, Stats.GetBottles());
        Press(KeyCode.Alpha0);
        debug.AddBottles();
        debug.AddCoins();
        Assert.Equal(100, Stats.GetBottles());
        Assert.Equal(100, Stats.GetCoins());

        // U turns the UI display off while the panel is open; a second zero press closes it, and a
        // later coin cheat leaves the total at 100.
        Press(KeyCode.U);
        Assert.False(Options.GetDisplayUI());
        Press(KeyCode.Alpha0);
        debug.AddCoins();
        Assert.Equal(100, Stats.GetCoins());
        Assert.DoesNotContain(Logs, l => l.Type == LogType.Exception);
    }

    [Fact]
    public void OutsideADebugBuildThePanelRemovesItself()
    {
        BootManagers();
        DebugCanvasController debug = DebugCanvas();
        Frames(2);

        // Unity's overloaded equality reports a destroyed object as null, so the check uses ==
        // rather than a plain reference test.
        Assert.True(debug == null);
        Press(KeyCode.U);
        Assert.True(Options.GetDisplayUI());
    }

    // ---------------------------------------------------------------- J61 Audio

    static FMODAudio Song(string path) => new FMODAudio { Event = new EventReference { Path = path } };

    /// <summary>
    /// Lists the event paths of every FMOD instance in the playing state, in the order the runtime
    /// holds them.
    /// </summary>
    static List<string> Playing() => RuntimeManager.Instances.FindAll(i => i.State == PLAYBACK_STATE.PLAYING).ConvertAll(i => i.Path);

    static void GiveSongs()
    {
        ContentManager content = Singleton<ContentManager>.Instance;
        // Fills the content manager's private song fields, one for each music slot that the menu
        // and boss choices read.
        Boot.Set(content, "songMenu", Song("event:/Music/Menu"));
        Boot.Set(content, "songMiniBoss1", Song("event:/Music/MiniBoss"));
        Boot.Set(content, "songSwarm", Song("event:/Music/Swarm"));
        Boot.Set(content, "songKrakenBoss", Song("event:/Music/Kraken"));
        Boot.Set(content, "songGodOnion", Song("event:/Music/GodOnion"));
    }

    [Fact]
    public void OneSongPlaysAtATimeAndItsVolumeFollowsTheOptions()
    {
        BootManagers();
        GiveSongs();
        BiomeContentObject biome = ScriptableObject.CreateInstance<BiomeContentObject>();
        Boot.Set(biome, "BiomeSong", Song("event:/Music/ClearSkies"));
        Boot.Set(biome, "BiomeAmbience", Song("event:/Ambience/Waves"));

        Singleton<ContentManager>.Instance.PlayMenuSong();
        Assert.Equal(new[] { "event:/Music/Menu" }, Playing());
        // Starting the biome song replaces the menu song and the ambience plays beside it; the
        // buy-item sound adds nothing to the playing list here.
        biome.GetSong().PlayMusic();
        biome.GetAmbience().PlayAmbience();
        Singleton<ContentManager>.Instance.PlayAudioBuyItem();
        Assert.Equal(new[] { "event:/Music/ClearSkies", "event:/Ambience/Waves" }, Playing());

        // The volume setters move the Music and Ambience buses, while the master bus "bus:/" stays
        // at 0.5.
        Options.SetMusicVolume(0.2f);
        Options.SetAmbienceVolume(0f);
        Assert.Equal(0.2f, BusVolume("bus:/Music"));
        Assert.Equal(0f, BusVolume("bus:/Ambience"));
        Assert.Equal(0.5f, BusVolume("bus:/"));
    }

    [Theory]
    [InlineData(BiomeType.BloodSea, WaveType.Boss, "event:/Music/Kraken")]
    [InlineData(BiomeType.VegetableStew, WaveType.Boss, "event:/Music/GodOnion")]
    [InlineData(BiomeType.BloodSea, WaveType.Swarm, "event:/Music/Swarm")]
    [InlineData(BiomeType.ClearSkies, WaveType.Boss, "event:/Music/MiniBoss")]
    public void TheBossSongMatchesTheBiomeAndWaveType(BiomeType biome, WaveType wave, string song)
    {
        BootManagers();
        GiveSongs();

        // Traced: BloodSea with a boss wave picks the Kraken song, VegetableStew with a boss wave
        // the God Onion song, BloodSea with a swarm wave the swarm song, ClearSkies with a boss
        // wave the mini-boss song; only that one song plays.
        Singleton<ContentManager>.Instance.PlayBossSong(biome, wave);

        Assert.Equal(new[] { song }, Playing());
    }

    // Effects (the drowning loop too) stop when a scene starts; music and ambience go on.
    [Fact]
    public void StoppingSoundEffectsLeavesMusicAndAmbience()
    {
        BootManagers();
        FMODAudio effect = Song("event:/SFX/Shoot");
        FMODAudio drowning = Song("event:/SFX/Drowning");
        Song("event:/Music/Menu").PlayMusic();
        Song("event:/Ambience/Waves").PlayAmbience();
        effect.PlayInstance();
        // The drowning sound starts through the overload taking true, unlike the shot, and both
        // must still stop.
        drowning.PlayInstance(true);
        Assert.True(effect.IsInstancePlaying());

        Singleton<FMODManager>.Instance.StopSoundEffects(true);

        Assert.False(effect.IsInstancePlaying());
        Assert.False(drowning.IsInstancePlaying());
        // Music and ambience keep playing, in the order they were started.
        Assert.Equal(new[] { "event:/Music/Menu", "event:/Ambience/Waves" }, Playing());
    }
}
