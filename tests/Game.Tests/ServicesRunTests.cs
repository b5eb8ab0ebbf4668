/*
 * Drives the hub and run services end to end through HubScene and RunScene, and checks the results
 * in live singletons and in save.json. Runs are started with StartRun or RunScene.Start, whose
 * first callback adjusts content and whose second sets up the game. Tests then step frames, hold
 * buttons on the input players, and wait with FramesUntil or RealTimeUntil. Tests that need
 * objects in scenes they do not build hook SceneManager.sceneLoaded and unhook it in a finally
 * block, so later tests' scene loads are not affected. The static server field is shared by the
 * daily challenge test and its scene hook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Leguar.TotalJSON;
using Torrolin.Works;
using Torrolin.Works.Spawnables;
using Torrolin.Works.Systems.Popups;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The services in the hub and in a run (HubScene, RunScene): J45 text log, J46 pause, J47 game over,
// J48 tutorial, J53 run stats, J57 challenge upload, J58 run analytics, J59 debug panel, J61 music.
public class ServicesRunTests : GameTest
{
    /// <summary>
    /// Lifetime stats, which are saved to disk, as opposed to RunStats below, which holds the
    /// counters of the current run only.
    /// </summary>
    static StatsManager Stats => Singleton<StatsManager>.Instance;
    static GameStatsManager RunStats => GameStatsManager.Instance;

    /// <summary>
    /// Rereads save.json from disk on every call, so assertions see what was actually written
    /// rather than in-memory values; a missing file throws.
    /// </summary>
    JSON SavedGame() => JSON.ParseString(File.ReadAllText(Path.Combine(DataPath, "save.json")));

    // A run whose Game scene canvas holds the popup spawner, with the quit prompt's prefab; returns
    // once the run's stat lists are set up.
    static GameManager StartRun(Action content = null)
    {
        // The popup spawner is created in the configure callback, so it exists before the run
        // needs to open the quit prompt.
        GameManager game = RunScene.Start(content, g => new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>());
        // playerKills only gains entries once the run has set up its per-player stat lists, so the
        // Add* calls made by callers have a slot to land in.
        Assert.True(FramesUntil(() => RunStats.playerKills.Count > 0));
        return game;
    }

    /// <summary>
    /// 100 damage from a shark is what the tests rely on to sink a player outright and, in a solo
    /// run, to trigger game over.
    /// </summary>
    static void Die(GamePlayer player) => player.Damaged(EnemyType.Shark, EnemyName.Shark, 100f);

    /// <summary>
    /// The scene name alone is not enough: the hub counts as reached only once HubManager has also
    /// come up in it.
    /// </summary>
    static bool InRoom() => SceneManager.GetActiveScene().name == "Room" && HubManager.Instance != null;

    // ---------------------------------------------------------------- J47 Game over

    [Fact]
    public void WhenEveryoneIsDeadTheRunIsRecordedOnceAndReadyingUpStartsANewRun()
    {
        GameManager game = StartRun();
        GamePlayer player = RunScene.Player;
        int index = player.GetStatIndex();
        RunStats.AddKills(index);
        RunStats.AddKills(index);

        Die(player);
        Assert.True(FramesUntil(() => game.GetGameOver()));
        // 120 frames give the game-over handling time to commit the run and write the save before
        // the file is read.
        Frames(120);
        Assert.Equal(1, Stats.GetRuns());
        // The two kills added before death must reach the saved lifetime total: 0 before, plus 2,
        // gives 2.
        Assert.Equal(2, SavedGame().GetInt("stats_kills"));
        Assert.Equal(1, SavedGame().GetInt("stats_runs_" + RunScene.Character.CharacterName.ToUpper()));

        RunScene.Canvas.GetGameOverDisplay().GameOverReadyUp();
        // The new GameManager has to be a different instance from the finished run's and must have
        // started its game.
        Assert.True(FramesUntil(() => GameManager.Instance != null && GameManager.Instance != game && GameManager.Instance.GetStartGame()));
        Assert.False(GameManager.Instance.GetGameOver());
        // Runs still at 1 and kills still at 2 show that starting the next run did not record the
        // finished run a second time.
        Assert.Equal(1, Stats.GetRuns());
        Assert.Equal(2, Stats.GetKills());
    }

    [Fact]
    public void AfterGameOverTheHostTakesEveryoneBackToRaftport()
    {
        GameManager game = StartRun();
        Die(RunScene.Player);
        Assert.True(FramesUntil(() => game.GetGameOver()));
        Frames(120);

        RunScene.Canvas.GetGameOverDisplay().TryQuitGame();
        // The cast assumes TryQuitGame opened the quit prompt; any other popup makes this throw
        // and fail the test.
        QuitRunPromptPopupController prompt = (QuitRunPromptPopupController)Singleton<PopupManager>.Instance.GetCurrentPopup();
        prompt.QuitRun();

        Assert.True(FramesUntil(InRoom));
        // Going back to the hub must not add a run on top of the one already recorded at game
        // over.
        Assert.Equal(1, Stats.GetRuns());
    }

    // ---------------------------------------------------------------- J53 Run stats

    // Leaving a run early through the pause menu still commits its counters and pays out its coins.
    [Fact]
    public void ARunLeftEarlyAddsItsCountersToTheLifetimeStatsAndPaysOutCoins()
    {
        GameManager game = StartRun();
        GamePlayer player = RunScene.Player;
        int index = player.GetStatIndex();
        // Seeded lifetime values let the saved totals prove addition: kills 10 + 1 = 11, coins 5 +
        // 40 earned - 15 spent = 30.
        Stats.SetKills(10);
        Stats.SetCoins(5);
        RunStats.AddKills(index);
        RunStats.AddRaftsBuilt(index);
        RunStats.AddDamageDealt(index, 250f);
        RunStats.AddCoin(40);
        RunStats.AddCoinsSpent(index, 15);
        RunStats.AddMoney(300);
        RunStats.AddBossKills(1);

        // CallLeave opens the same quit prompt that the game-over display uses, and QuitRun
        // confirms it.
        Singleton<PauseManager>.Instance.CallLeave();
        ((QuitRunPromptPopupController)Singleton<PopupManager>.Instance.GetCurrentPopup()).QuitRun();
        Assert.True(FramesUntil(InRoom));

        JSON save = SavedGame();
        Assert.Equal(11, save.GetInt("stats_kills"));
        Assert.Equal(1, save.GetInt("stats_rafts_built"));
        Assert.Equal(250f, save.GetFloat("stats_damage_dealt"));
        Assert.Equal(30, save.GetInt("stats_coins"));
        Assert.Equal(300, save.GetInt("stats_money_collected"));
        Assert.Equal(1, save.GetInt("stats_boss_kills"));
        // A run left early still counts as a run, exactly once.
        Assert.Equal(1, save.GetInt("stats_runs"));
    }

    // ---------------------------------------------------------------- J45 Text log

    static string[] LogLines(TextLogController log) => log.GetComponentsInChildren<TextLogMessageController>()
        .Select(m => RunScene.Field(m, "text") as TMPro.TMP_Text).Select(t => t.text).ToArray();

    [Fact]
    public void EventsShowLocalizedLinesThatHideAtGameOver()
    {
        // English strings are registered before the run starts, so the log lines resolve to known
        // text; {0} is filled with the player's name.
        I2.Loc.LanguageSourceData english = new I2.Loc.LanguageSourceData();
        english.SetTranslation("textlog_spawn_chest", "English", "A chest floats by!");
        english.SetTranslation("textlog_player_dead", "English", "{0} has sunk.");
        I2.Loc.LocalizationManager.Sources.Add(english);
        GameManager game = StartRun();
        TextLogController log = Singleton<MainManager>.Instance.GetTextLogController();
        GamePlayer player = RunScene.Player;
        // Lines already in the log are counted first, so only the lines this test causes are
        // compared, through Skip.
        int before = LogLines(log).Length;

        game.RpcTextLogMessage(TextLogMessageType.SpawnChest, player.GetPlayerIndex());
        Die(player);
        Frames(2);
        // The chest message and the death message must appear in the order they were raised.
        Assert.Equal(new[] { "A chest floats by!", player.GetPlayerName() + " has sunk." }, LogLines(log).Skip(before));
        Assert.Equal(1f, log.GetComponent<CanvasGroup>().alpha);
        // The size option is set to 2 and the log's local scale is then expected to stay at one
        // after a frame.
        Singleton<OptionsManager>.Instance.SetTextLogSize(2f);
        Frames(1);
        Assert.Equal(Vector3.one, log.transform.localScale);

        Assert.True(FramesUntil(() => game.GetGameOver()));
        Frames(1);
        // The log's canvas group is expected to be fully hidden one frame after game over.
        Assert.Equal(0f, log.GetComponent<CanvasGroup>().alpha);
    }

    // ---------------------------------------------------------------- J46 Pause

    static void PressPause()
    {
        // Holding the button for one frame and releasing it for one frame gives a single press, so
        // two calls to PressPause pause and then resume.
        Rewired.Player input = Singleton<InputHandlerManager>.Instance.GetInputPlayer(0);
        input.SetButton("Pause", true);
        Frames(1);
        input.SetButton("Pause", false);
        Frames(1);
    }

    [Fact]
    public void ThePauseButtonStopsASoloRunAndShowsItsStats()
    {
        GameManager game = StartRun();
        RunStats.AddKills(RunScene.Player.GetStatIndex());
        RunStats.AddKills(RunScene.Player.GetStatIndex());
        PauseManager pause = Singleton<PauseManager>.Instance;

        PressPause();
        Assert.True(pause.Paused);
        Assert.Equal(1f, ((CanvasGroup)RunScene.Field(pause, "masterCanvasGroup")).alpha);
        Assert.True(Singleton<TimeManager>.Instance.GetPaused());
        Assert.Equal(0f, Time.timeScale);
        // Both kills added above must show in the pause stats; if the field is not a TMP_Text the
        // empty fallback fails the check.
        Assert.EndsWith(": 2", RunScene.Field(pause, "pauseKillText") is TMPro.TMP_Text kills ? kills.text : "");
        Assert.Equal("1-" + game.WaveNumberInBiome, ((TMPro.TMP_Text)RunScene.Field(pause, "pauseWaveText")).text);
        // The game timer must not move during 30 paused frames and must move again once the pause
        // ends.
        float timer = (float)RunScene.Field(game, "gameTimer");
        Frames(30);
        Assert.Equal(timer, (float)RunScene.Field(game, "gameTimer"));

        PressPause();
        Assert.False(pause.Paused);
        Frames(10);
        Assert.Equal(1f, Time.timeScale);
        Assert.True((float)RunScene.Field(game, "gameTimer") > timer);
    }

    // In the hub the pause menu opens over a world that keeps running.
    [Fact]
    public void PausingInTheHubDoesNotStopTime()
    {
        HubScene.Start();
        Assert.True(FramesUntil(() => Singleton<MainManager>.Instance.GetLocalPlayerCount() == 1));

        PressPause();

        Assert.True(Singleton<PauseManager>.Instance.Paused);
        // In the hub the pause menu is open but TimeManager is not paused and the time scale stays
        // at one.
        Assert.False(Singleton<TimeManager>.Instance.GetPaused());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void NoPauseAfterGameOver()
    {
        GameManager game = StartRun();
        Die(RunScene.Player);
        Assert.True(FramesUntil(() => game.GetGameOver()));

        // With the run already over, a pause press must not open the pause menu.
        PressPause();

        Assert.False(Singleton<PauseManager>.Instance.Paused);
    }

    // A pause pressed on the frame that the run ends (a long frame) outlasts the run; the pause menu's
    // resume (its punch card shows the character's card) still ends it and time runs again.
    [Fact]
    public void ResumeEndsAPauseThatOutlastsTheRun()
    {
        // A single punch card is given so that the pause menu has the character's card to show.
        GameManager game = StartRun(() => Boot.Set(Singleton<ContentManager>.Instance, "punchCards",
            new List<PunchCardContentObject> { RunScene.Content<PunchCardContentObject>("card_human") }));
        Die(RunScene.Player);
        Rewired.Player input = Singleton<InputHandlerManager>.Instance.GetInputPlayer(0);
        input.SetButton("Pause", true);
        // One half-second frame lets the death, the game over and the pause press all land in the
        // same step.
        Frames(1, 0.5f);
        input.SetButton("Pause", false);
        Assert.True(game.GetGameOver());
        Assert.True(Singleton<PauseManager>.Instance.Paused);

        // CallResume must clear the pause even though the run ended while it was held, restoring a
        // time scale of one.
        Singleton<PauseManager>.Instance.CallResume();
        Frames(2);

        Assert.False(Singleton<PauseManager>.Instance.Paused);
        Assert.Equal(1f, Time.timeScale);
    }

    // ---------------------------------------------------------------- J59 Debug panel

    [Fact]
    public void InADebugBuildThePanelsCheatsAndTheDieKeyWorkInARun()
    {
        DebugCanvasController debug = null;
        // Debug mode is switched on in the content callback, before the run starts; the Debug
        // Canvas is then looked up in the scene and wired for input.
        GameManager game = RunScene.Start(() => Telrifen.Options.Configuration.DebugMode = true, g =>
        {
            debug = RunScene.SceneObject<DebugCanvasController>("Debug Canvas");
            ServicesTests.Wire(debug);
        });
        Assert.True(FramesUntil(() => RunStats.playerKills.Count > 0));
        GamePlayer player = RunScene.Player;

        ServicesTests.Press(KeyCode.Alpha0);
        debug.AddMoney();
        debug.AddCoins();
        debug.ToggleMaxExperience();
        // AddMoney and AddCoins each are expected to leave the player with 100 of their currency.
        Assert.Equal(100, player.GetCurrentMoney());
        Assert.Equal(100, player.GetCurrentCoins());

        // L is the die key here: pressing it alone must bring the run to game over.
        ServicesTests.Press(KeyCode.L);
        Assert.True(FramesUntil(() => game.GetGameOver()));
        // The coins and experience from the panel are expected in the lifetime stats once the run
        // ends.
        Assert.Equal(100, Stats.GetCoins());
        Assert.Equal(6, Stats.GetCharacterLevel(RunScene.Character.Character));
        Assert.Equal(1125, Stats.GetCharacterExperience(RunScene.Character.Character));
    }

    // ---------------------------------------------------------------- J61 Audio

    [Fact]
    public void TheRunPlaysItsBiomesSongInPlaceOfTheHubs()
    {
        GameManager game = RunScene.Start(() =>
        {
            // The hub's song is given a path of its own so the assertion can show that it is not
            // among the playing instances.
            Boot.Set(HubScene.HubBiome, "BiomeSong", new FMODAudio { Event = new FMODUnity.EventReference { Path = "event:/Music/Raftport" } });
            Boot.Set(RunScene.Biome, "BiomeSong", new FMODAudio { Event = new FMODUnity.EventReference { Path = "event:/Music/ClearSkies" } });
            Boot.Set(RunScene.Biome, "BiomeAmbience", new FMODAudio { Event = new FMODUnity.EventReference { Path = "event:/Ambience/ClearSkies" } });
        });
        Frames(30);

        // Only the biome's music and ambience may be playing after 30 frames, and they are
        // expected in this order.
        Assert.Equal(new[] { "event:/Music/ClearSkies", "event:/Ambience/ClearSkies" },
            FMODUnity.RuntimeManager.Instances.FindAll(i => i.State == FMOD.Studio.PLAYBACK_STATE.PLAYING).ConvertAll(i => i.Path));
    }

    // ---------------------------------------------------------------- J48 Tutorial

    // The Room scene's canvas holds a popup spawner.
    static void AddPopupSpawner(Scene scene, LoadSceneMode mode)
    {
        // Runs for every loaded scene, but acts only on the Room scene.
        if (scene.name != "Room")
            return;
        Scene active = SceneManager.GetActiveScene();
        // A new GameObject goes into the active scene, so Room is made active for the creation and
        // the previous scene is restored afterwards.
        SceneManager.SetActiveScene(scene);
        new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>();
        SceneManager.SetActiveScene(active);
    }

    // The hub with the tutorial's cutscene as the editor holds it: its dialogue line, the two NPCs
    // who speak it, the dialogue popup and the tutorial prompt.
    static void StartHub()
    {
        // Removing the handler before adding it keeps it registered once, even when StartHub runs
        // twice in the same test.
        SceneManager.sceneLoaded -= AddPopupSpawner;
        SceneManager.sceneLoaded += AddPopupSpawner;
        HubScene.Start(() =>
        {
            I2.Loc.LanguageSourceData english = new I2.Loc.LanguageSourceData();
            english.SetTranslation("tutorial_intro", "English", "Welcome to Raftport!");
            I2.Loc.LocalizationManager.Sources.Add(english);
            CutsceneManager cutscenes = Singleton<CutsceneManager>.Instance;
            Dialogue line = new Dialogue();
            Boot.Set(line, "term", "tutorial_intro");
            // The cutscene is built from a single dialogue line and the two NPC content objects;
            // the last argument is null.
            Boot.Set(cutscenes, "gameTutorialCutscene", new Cutscene(CutsceneType.GameIntroTutorial, line,
                RunScene.Content<NPCContentObject>("npc_buffle"), RunScene.Content<NPCContentObject>("npc_crecia"), null));
        });
    }

    static PopupBase CurrentPopup => Singleton<PopupManager>.Instance.GetCurrentPopup();

    static void PressConfirm()
    {
        // Confirm is pressed on the input player that currently controls the menus, not always on
        // player 0.
        Rewired.Player input = Singleton<InputHandlerManager>.Instance.GetInputPlayer(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl());
        input.SetButton("Confirm", true);
        Frames(1);
        input.SetButton("Confirm", false);
        Frames(1);
    }

    // A first hub visit up to the tutorial prompt: the welcome dialogue is confirmed through.
    static TutorialPromptPopupController TutorialPrompt()
    {
        StartHub();
        Assert.True(FramesUntil(() => CurrentPopup is PortraitDialoguePopupController, 600));
        // The test relies on two confirm presses taking the dialogue popup through to the tutorial
        // prompt.
        PressConfirm();
        PressConfirm();
        Assert.True(FramesUntil(() => CurrentPopup is TutorialPromptPopupController, 600));
        return (TutorialPromptPopupController)CurrentPopup;
    }

    // After the welcome dialogue the prompt asks; skipping marks both tutorials done, and the next
    // visit offers nothing.
    [Fact]
    public void TheFirstHubVisitOffersTheTutorialUntilItIsSkipped()
    {
        try
        {
            TutorialPrompt().SkipTutorial();
            // Skipping must save both the game and the hub tutorial flags, not just one of them.
            Assert.True(SavedGame().GetBool("stats_game_tutorial_completed"));
            Assert.True(SavedGame().GetBool("stats_hub_tutorial_completed"));
            Assert.False(Singleton<CutsceneManager>.Instance.GetInCutscene());

            // After Engine.Reset the second hub visit must show neither a popup nor a cutscene
            // within 600 frames.
            Engine.Reset();
            StartHub();
            Frames(600);
            Assert.True(CurrentPopup == null);
            Assert.False(Singleton<CutsceneManager>.Instance.GetInCutscene());
        }
        finally
        {
            // Unhooking here keeps the Room scenes of later tests from getting an extra popup
            // spawner, even when an assertion fails.
            SceneManager.sceneLoaded -= AddPopupSpawner;
        }
    }

    [Fact]
    public void ChoosingTheTutorialMakesTheNextRunATutorialRun()
    {
        try
        {
            TutorialPrompt().ChooseTutorial();

            // Choosing the tutorial marks the next run as a tutorial run and sets the cutscene
            // manager's player path, while the tutorial is not yet counted as done.
            Assert.True(Singleton<OptionsManager>.Instance.GetTutorialRun());
            Assert.True(Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath());
            Assert.False(Stats.GetGameTutorialCompleted());
        }
        finally
        {
            SceneManager.sceneLoaded -= AddPopupSpawner;
        }
    }

    // The tutorial's prompt line on the main canvas (a UI object), and the two icon sets that its
    // prompts name the buttons with.
    static void TutorialPrompts()
    {
        TutorialInfoController tutorial = Singleton<MainManager>.Instance.GetTutorialInfoController();
        ((CanvasGroup)RunScene.Field(tutorial, "tutorialPromptCanvasGroup")).gameObject.AddComponent<RectTransform>();
        // The tutorial info object is switched on so its prompts are shown during the run.
        tutorial.gameObject.SetActive(true);
        Singleton<ControllerIconManager>.Instance.controllerIconTMPSprites.AddRange(new[]
            { ScriptableObject.CreateInstance<TMPro.TMP_SpriteAsset>(), ScriptableObject.CreateInstance<TMPro.TMP_SpriteAsset>() });
    }

    // A tutorial run has no enemy waves and ends at its first biome event with the tutorial's game
    // over; the tutorial then counts as done.
    [Fact]
    public void TheTutorialRunEndsAtItsFirstBiomeEvent()
    {
        I2.Loc.LanguageSourceData english = new I2.Loc.LanguageSourceData();
        english.SetTranslation("menu_tutorial_completed", "English", "Tutorial complete!");
        I2.Loc.LocalizationManager.Sources.Add(english);
        GameManager game = RunScene.Start(TutorialPrompts, g => Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Tutorial));
        Assert.True(Singleton<OptionsManager>.Instance.GetTutorialRun());
        // In a tutorial run the enemy spawner is not active.
        Assert.False(RunScene.Spawner.GetActive());

        // DebugNextBiome moves the run straight to its next biome, which must end the tutorial run
        // in a game over.
        game.DebugNextBiome();
        Assert.True(FramesUntil(() => game.GetGameOver()));
        Frames(2);

        Assert.True(SavedGame().GetBool("stats_game_tutorial_completed"));
        // The game-over text must show the localized completion string registered at the start of
        // this test.
        Assert.Equal("Tutorial complete!", ((TMPro.TMP_Text)RunScene.Field(RunScene.Canvas.GetGameOverDisplay(), "gameOverText")).text);
    }

    // At the command swap step, swap and pause pressed together: the swap counts once the pause ends,
    // and the shooting step's six dummies come once.
    [Fact]
    public void ASwapToShootWhilePausedStartsTheShootingStepOnce()
    {
        RunScene.Start(TutorialPrompts, g =>
        {
            Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Tutorial);
            EnemyContentObject dummy = RunScene.Content<EnemyContentObject>("enemy_tutorial_dummy");
            dummy.TypeName = EnemyName.TutorialDummy;
            // The dummy prefab carries a Rigidbody2D and points back to its content object, and
            // the content is added to the spawner's enemy list so the shooting step can spawn it.
            dummy.EnemyPrefab = RunScene.Prefab<TutorialDummyEnemyController>("Tutorial Dummy", typeof(Rigidbody2D));
            Boot.Set(dummy.EnemyPrefab.GetComponent<TutorialDummyEnemyController>(), "enemyContentObject", dummy);
            ((List<EnemyContentObject>)RunScene.Field(RunScene.Spawner, "enemyContentObjects")).Add(dummy);
        });
        TutorialInfoController tutorial = Singleton<MainManager>.Instance.GetTutorialInfoController();
        Assert.True(FramesUntil(() => tutorial.GetTutorialPromptType() == TutorialPromptType.Build));
        // Six rafts built move the prompt from Build to SuperBuild, and two super rafts then move
        // it to CommandSwap.
        for (int i = 0; i < 6; i++)
            RunStats.AddRaftsBuilt(RunScene.Player.GetStatIndex());
        Assert.True(FramesUntil(() => tutorial.GetTutorialPromptType() == TutorialPromptType.SuperBuild));
        for (int i = 0; i < 2; i++)
            RunStats.AddSuperRaftsBuilt(RunScene.Player.GetStatIndex());
        Assert.True(FramesUntil(() => tutorial.GetTutorialPromptType() == TutorialPromptType.CommandSwap));

        Rewired.Player input = Singleton<InputHandlerManager>.Instance.GetInputPlayer(0);
        // Swap and pause are held in the same frame, so the swap happens while the pause menu
        // opens.
        input.SetButton("Command Swap", true);
        input.SetButton("Pause", true);
        Frames(1);
        input.SetButton("Command Swap", false);
        input.SetButton("Pause", false);
        Frames(10);
        Assert.True(Singleton<PauseManager>.Instance.Paused);
        // The player's command state is already Shoot while paused, yet the prompt must not move
        // on until the pause ends.
        Assert.Equal(CommandState.Shoot, RunScene.Player.GetCommandState());
        PressPause();
        Frames(2);

        Assert.Equal(TutorialPromptType.Shoot, tutorial.GetTutorialPromptType());
        // Exactly six dummies are active, showing that the shooting step started once and not
        // twice.
        Assert.Equal(6, UnityEngine.Object.FindAll<TutorialDummyEnemyController>().Count(d => d.isActiveAndEnabled));
    }

    // ---------------------------------------------------------------- J57 Challenge upload

    // A Steam build online, as OnlineTests sets it up at the first "Loading" scene; the title's
    // time fetch once the remote config is in, and the time that the title takes before the hub
    // (the hub sets the challenge day from that time).
    static LocalServer server;
    static void SteamOnline(Scene scene, LoadSceneMode mode)
    {
        // The platform check lets the switch to Steam and to the local remote config happen once,
        // even if Loading is loaded again.
        if (scene.name == "Loading" && Telrifen.PlatformOptions.Platform != Telrifen.Platforms.Steam)
        {
            ServicesTests.UseSteam();
            Telrifen.Options.RemoteConfig.RootUrl = server.Url;
            Telrifen.Options.RemoteConfig.UseRemoteConfig = true;
        }
        else if (scene.name == "Splash")
            Singleton<TimeManager>.Instance.FetchInternetDateTime();
        else if (scene.name == "Offline")
            System.Threading.Thread.Sleep(300);
    }

    // A daily run's score goes to the squad-size board and the combined board at game over; as the
    // build is not genuine, the score sent is 0.
    [Fact]
    public void ADailyRunsFinalScoreGoesToTheSquadAndCombinedBoards()
    {
        // The server is kept in the static field so that SteamOnline can read its URL while the
        // scenes load.
        using (server = new LocalServer())
        {
            // The remote config points the time service at the local server's time path and names
            // the key to read, which the time file supplies.
            server.Files["data.json"] = "{\"time_api_url\":\"" + server.Url + "time\",\"time_api_key\":\"now\"}";
            server.Files["time"] = "{\"now\":\"2024-03-05T06:07:08\"}";
            SceneManager.sceneLoaded += SteamOnline;
            GameManager game;
            // The scene hook is removed as soon as the run has started, whether or not start-up
            // succeeded.
            try { game = RunScene.Start(null, g => Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Daily)); }
            finally { SceneManager.sceneLoaded -= SteamOnline; }
            Assert.True(FramesUntil(() => RunStats.playerKills.Count > 0));
            Assert.True(Singleton<OptionsManager>.Instance.GetDailyActive());
            RunStats.AddKills(RunScene.Player.GetStatIndex());

            Die(RunScene.Player);
            Assert.True(FramesUntil(() => game.GetGameOver()));
            Frames(2);

            foreach (string board in new[] { "SRBT_DAILY_20240305_1", "SRBT_DAILY_20240305_0" })
            {
                // Each board must hold exactly one entry, with a score of 0 and a first detail of
                // 1.
                Steamworks.SteamUserStats.Entry entry = Assert.Single(Steamworks.SteamUserStats.s_Boards.Find(b => b.Name == board).Entries);
                Assert.Equal(0, entry.Score);
                Assert.Equal(1, entry.Details[0]);
            }
            // Game over must end the daily, so it is no longer active.
            Assert.False(Singleton<OptionsManager>.Instance.GetDailyActive());
        }
    }

    // ---------------------------------------------------------------- J58 Analytics in a run

    // A run sends its start (a second after the player is set up), and at game over its end, its
    // enemy damage and (from the host) the squad's end, each once, with the run's ID and the player's.
    [Fact]
    public void ARunPostsItsStartAndEndRecordsOnce()
    {
        using (LocalServer server = new LocalServer())
        {
            // Analytics are switched on through the content callback, before the run starts.
            GameManager game = StartRun(() => Boot.Set(Singleton<AnalyticsManager>.Instance, "on", true));
            Frames(90);
            Die(RunScene.Player);
            Assert.True(FramesUntil(() => game.GetGameOver()));
            // Posts arrive over the network, so the wait is measured in real time rather than in
            // frames.
            Assert.True(RealTimeUntil(() => server.Posts.Any(p => p.GetString("table") == "SRBT_Squad_RunEnd_V2")));
            Frames(30);

            string[] run = { "SRBT_Player_RunStart_V2", "SRBT_Player_RunEnd_V2", "SRBT_EnemyDamage_V2", "SRBT_Squad_RunEnd_V2" };
            JSON[] posts = server.Posts.Where(p => run.Contains(p.GetString("table"))).ToArray();
            // Both lists are sorted before comparing, so each of the four tables must be posted
            // exactly once, in any order.
            Assert.Equal(run.OrderBy(t => t), posts.Select(p => p.GetString("table")).OrderBy(t => t));
            Assert.All(posts, p => Assert.Equal(game.GetRunID(), p.GetJSON("data").GetString("RunID")));
            string id = Singleton<APIManager>.Instance.GetPlayerIdentifier();
            // The squad end record is left out of the player ID check because it is sent for the
            // squad, not for one player.
            Assert.All(posts.Where(p => p.GetString("table") != "SRBT_Squad_RunEnd_V2"), p => Assert.Equal(id, p.GetJSON("data").GetString("PlayerID")));
            // The hub start record must have been posted exactly once on the way into the run.
            Assert.Single(server.Posts, p => p.GetString("table") == "SRBT_Player_HubStart_V2");
        }
    }
}
