using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using I2.Loc;
using Torrolin.Works;
using Torrolin.Works.Spawnables;
using Torrolin.Works.Systems.Popups;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Mode = Torrolin.Works.ConfigManager.ConfigMode;

// The front end's scenes (splash, title, connecting) as the editor's scenes hold them: each is built
// when it loads. Translations answer the term itself, so a popup's text names its message.
public abstract class FrontEndTest : GameTest, IDisposable
{
    protected readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    LocalServer server;

    protected FrontEndTest()
    {
        SceneManager.sceneLoaded += Build;
        Scenes["Splash"] = () => Splash(0.5f);
        Scenes["Title"] = () => Title();
        Scenes["Offline"] = () => Offline();
    }

    public new void Dispose()
    {
        SceneManager.sceneLoaded -= Build;
        server?.Dispose();
        base.Dispose();
    }

    void Build(Scene scene, LoadSceneMode mode)
    {
        if (!Scenes.TryGetValue(scene.name, out Action build))
            return;
        Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        build();
        SceneManager.SetActiveScene(active);
    }

    protected static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).IsValid();
    protected static string Active => SceneManager.GetActiveScene().name;
    protected static bool Loading => Singleton<LoadingManager>.Instance.GetLoading();
    protected static PopupBase Popup => Singleton<PopupManager>.Instance.GetCurrentPopup();
    protected static string PopupText => Field<TMPro.TMP_Text>(Popup, "text").text;
    protected static QueueManager Queue => Singleton<QueueManager>.Instance;
    protected static MainManager Main => Singleton<MainManager>.Instance;

    // Boots in the given mode with the remote config that a local server holds (null: no config,
    // offline), and steps until the title screen is up. Translations: every term is its own text.
    protected TitleScreenController BootToTitle(string remoteConfig = "{}", Mode mode = Mode.Normal, bool accepted = true)
    {
        Translations();
        Boot.Start(remoteConfig == null ? "" : Serve(remoteConfig));
        Telrifen.Options.Configuration.ConfigMode = mode;
        Assert.True(RealFramesUntil(() => Loaded("Splash")));
        if (accepted)
            Singleton<OptionsManager>.Instance.SetAcceptedDataPrompt(true);
        Assert.True(RealFramesUntil(() => Active == "Title" && !Loading));
        Frames(2);
        return UnityEngine.Object.FindAll<TitleScreenController>()[0];
    }

    protected static void Translations()
    {
        LanguageSourceData source = new LanguageSourceData();
        foreach (string term in new[] { "menu_popup_outdated_version_allow", "menu_popup_outdated_version_deny", "menu_popup_no_internet", "menu_popup_demo_offline",
            "menu_timeout_message", "menu_connecting", "menu_directly_joining", "menu_joining" })
            source.SetTranslation(term, "English", term);
        LocalizationManager.Sources.Add(source);
    }

    // Serves the remote config "data.json" on 127.0.0.1; other files are not found.
    string Serve(string json)
    {
        server?.Dispose();
        server = new LocalServer();
        server.Files["data.json"] = json;
        return server.Url;
    }

    // Steps frames until the condition holds, giving HTTP requests real time to finish.
    protected static bool RealFramesUntil(Func<bool> condition, int maxFrames = 2000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            Engine.Step(1f / 60f);
            Thread.Sleep(1);
        }
        return condition();
    }

    protected static SplashController Splash(float screenTime, bool inputSkips = false)
    {
        GameObject prefab = Boot.Prefab<SplashController>("Splash");
        Boot.Set(prefab.GetComponent<SplashController>(), "screenTime", screenTime);
        Boot.Set(prefab.GetComponent<SplashController>(), "inputSkips", inputSkips);
        Boot.Set(prefab.GetComponent<SplashController>(), "nextScene", "Title");
        return UnityEngine.Object.Instantiate(prefab).GetComponent<SplashController>();
    }

    // A popup's prefab: the popup scales its own root.
    protected static GameObject PopupPrefab<T>() where T : MessagePopupController
    {
        GameObject prefab = Boot.Prefab<T>(typeof(T).Name);
        Boot.Set(prefab.GetComponent<T>(), "scaleSection", prefab.transform);
        return prefab;
    }

    // The title scene: its canvas's popup spawner and the title screen with its three popups.
    protected static void Title()
    {
        new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>();
        GameObject prefab = Boot.Prefab<TitleScreenController>("Title Screen");
        TitleScreenController title = prefab.GetComponent<TitleScreenController>();
        Boot.Set(title, "messagePopupPrefab", PopupPrefab<MessagePopupController>());
        Boot.Set(title, "approveMessagePopupPrefab", PopupPrefab<TitleMessagePopupController>());
        Boot.Set(title, "dataPromptPopupPrefab", PopupPrefab<DataPromptPopupController>());
        DiscordButton(title).SetActive(true);
        UnityEngine.Object.Instantiate(prefab);
    }

    protected static GameObject DiscordButton(TitleScreenController title) => Field<GameObject>(title, "discordCornerButton");

    // A serialized field that the editor's inspector shows (private ones too).
    protected static T Field<T>(object owner, string name)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
                return (T)f.GetValue(owner);
        }
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    // The connecting scene: its popup spawner and the controller with its text.
    protected static void Offline(bool controller = true)
    {
        new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>();
        if (controller)
            UnityEngine.Object.Instantiate(Boot.Prefab<OfflineSceneController>("Offline Scene"));
    }
}

// J4 splash, J5 title with its gates, J6 data-collection prompt, J52 language, J60 build modes, J62 links.
public class FrontEndTests : FrontEndTest
{
    [Fact]
    public void SplashLoadsTheTitleOnceAfterItsTime()
    {
        int titles = 0;
        Scenes["Splash"] = () => Splash(2f);
        Scenes["Title"] = () => titles++;
        Boot.Start();
        Assert.True(FramesUntil(() => Loaded("Splash") && !Loading));
        Assert.Equal(GameRoomState.Splash, Main.GetGameRoomState());
        Frames(100);
        Assert.False(Loaded("Title"));
        Assert.True(FramesUntil(() => Active == "Title" && !Loading, 300));
        Assert.False(Loaded("Splash"));
        Frames(300);
        Assert.Equal(1, titles);
    }

    // Backslash skips at once, even with input skipping off; a controller's button skips only when
    // input skips. A second press loads nothing more.
    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    public void InputSkipsTheSplashOnce(bool button, bool inputSkips, bool skips)
    {
        int titles = 0;
        Scenes["Splash"] = () => Splash(100f, inputSkips);
        Scenes["Title"] = () => titles++;
        Boot.Start();
        Assert.True(FramesUntil(() => Loaded("Splash") && !Loading));
        Rewired.Joystick pad = Rewired.ReInput.ConnectJoystick();
        for (int press = 0; press < 4; press++)
        {
            if (button)
                pad.SetButton("Submit", press % 2 == 0);
            else
                Input.SetKey(KeyCode.Backslash, press % 2 == 0);
            Frames(10);
        }
        Assert.Equal(skips, FramesUntil(() => Active == "Title" && !Loading, 300));
        Assert.Equal(skips ? 1 : 0, titles);
    }

    // J5: with the prompt accepted and a current version online, start loads the connecting
    // scene and queues hosting.
    [Fact]
    public void StartLoadsTheConnectingSceneAndQueuesAHost()
    {
        Scenes.Remove("Offline");
        Scenes["Title"] = () =>
        {
            Boot.Set(Singleton<ContentManager>.Instance, "songMenu", new FMODAudio { Event = new FMODUnity.EventReference { Path = "event:/Music/Menu" } });
            Title();
        };
        TitleScreenController title = BootToTitle("{\"latest_version\":\"" + Application.version + "\"}");
        Assert.Equal(GameRoomState.Title, Main.GetGameRoomState());
        Assert.Contains(FMODUnity.RuntimeManager.Instances, i => i.Path == "event:/Music/Menu" && i.State == FMOD.Studio.PLAYBACK_STATE.PLAYING);
        Assert.True(Popup == null);

        title.AttemptStart();
        Assert.True(FramesUntil(() => Active == "Offline" && !Loading, 300));
        Assert.True(Popup == null);
        Assert.Equal(QueueBehaviorType.Host, Queue.GetCurrentBehavior());
        Assert.True(Singleton<OptionsManager>.Instance.GetIsOnline());
        Assert.False(Loaded("Title"));
    }

    // The gates in their order: the first that holds shows its one popup and nothing loads; an
    // approve popup starts the game on Proceed (offline: an offline host).
    [Theory]
    [InlineData(Mode.Demo, "{\"demo_online\":false,\"latest_demo_version\":\"0.1\"}", "menu_popup_demo_offline", null)]
    [InlineData(Mode.Demo, "{\"latest_demo_version\":\"0.1\"}", "menu_popup_outdated_version_deny", null)]
    [InlineData(Mode.Beta, "{\"latest_beta_version\":\"0.1\",\"latest_version\":\"0.1\"}", "menu_popup_outdated_version_deny", null)]
    [InlineData(Mode.Normal, "{\"latest_version\":\"0.1\",\"latest_release_version\":\"0.1\"}", "menu_popup_outdated_version_deny", null)]
    [InlineData(Mode.Normal, null, "menu_popup_no_internet", QueueBehaviorType.Offline)]
    [InlineData(Mode.Normal, "{\"latest_release_version\":\"0.1\"}", "menu_popup_outdated_version_allow", QueueBehaviorType.Host)]
    [InlineData(Mode.Beta, "{\"latest_version\":\"0.1\",\"latest_release_version\":\"0.1\"}", null, QueueBehaviorType.Host)]
    [InlineData(Mode.Demo, "{\"latest_version\":\"0.1\",\"latest_release_version\":\"0.1\"}", null, QueueBehaviorType.Host)]
    [InlineData(Mode.Showcase, "{\"demo_online\":false,\"latest_demo_version\":\"0.1\"}", null, QueueBehaviorType.Host)]
    [InlineData(Mode.Showcase, null, null, QueueBehaviorType.Host)]
    public void StartGatesShowTheFirstBlockingPopup(Mode mode, string remoteConfig, string message, QueueBehaviorType? started)
    {
        Scenes.Remove("Offline");
        TitleScreenController title = BootToTitle(remoteConfig, mode);

        title.AttemptStart();
        Frames(30);
        if (message != null)
        {
            title.AttemptStart();
            Frames(30);
            Assert.Equal(message, PopupText);
            Assert.Single(UnityEngine.Object.FindAll<MessagePopupController>());
            Assert.False(Loaded("Offline") || Loading);
            if (started == null)
            {
                Assert.IsNotType<TitleMessagePopupController>(Popup);
                return;
            }
            ((TitleMessagePopupController)Popup).Proceed();
        }
        Assert.True(FramesUntil(() => Active == "Offline" && !Loading, 300));
        Assert.Equal(started, Queue.GetCurrentBehavior());
        Assert.Equal(started == QueueBehaviorType.Host, Singleton<OptionsManager>.Instance.GetIsOnline());
    }

    // J6: the prompt blocks start until it is closed; closing saves the consent at once, and the
    // prompt never shows again.
    [Fact]
    public void TheDataPromptBlocksStartUntilAcceptedAndThenNeverShows()
    {
        Scenes.Remove("Offline");
        TitleScreenController title = BootToTitle(accepted: false);
        DataPromptPopupController prompt = Assert.IsType<DataPromptPopupController>(Popup);
        title.AttemptStart();
        Frames(30);
        Assert.Same(prompt, Popup);
        Assert.False(Loaded("Offline") || Loading);

        prompt.Close();
        Frames(30);
        Assert.True(Popup == null);
        Assert.Contains("\"options_data_prompt_accepted\":true", File.ReadAllText(Path.Combine(DataPath, "options.json")));
        title.AttemptStart();
        Assert.True(FramesUntil(() => Active == "Offline" && !Loading, 300));

        Engine.Reset();
        BootToTitle(accepted: false);
        Assert.True(Popup == null);
    }

    // J52: the language chosen on the options screen is saved when the screen closes, comes back
    // after a restart, and its terms resolve.
    [Fact]
    public void TheChosenLanguagePersistsAndItsTermsResolve()
    {
        static void French()
        {
            LanguageSourceData source = new LanguageSourceData();
            source.SetTranslation("menu_language", "English", "Language");
            source.SetTranslation("menu_language", "French", "Langue");
            LocalizationManager.Sources.Add(source);
        }
        French();
        TitleScreenController title = BootToTitle();
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Equal("Language", LocalizationManager.GetTermTranslation("menu_language"));

        CanvasGroup titleUI = Field<CanvasGroup>(title, "titleUICanvasGroup");
        title.ClickOptionsButton(false);
        Assert.Equal(0f, titleUI.alpha);
        Main.GetOptionsScreen().SetLanguage(true);
        Assert.Equal("Langue", LocalizationManager.GetTermTranslation("menu_language"));
        Main.ToggleOptionsScreen(false);
        Assert.Equal(1f, titleUI.alpha);
        Assert.Contains("\"options_language\":\"French\"", File.ReadAllText(Path.Combine(DataPath, "options.json")));

        Engine.Reset();
        French();
        BootToTitle();
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal("Langue", LocalizationManager.GetTermTranslation("menu_language"));
    }

    // J52: with no saved choice, a Steam build starts in Steam's game language, named as the
    // game's tables name it (unknown ones: English).
    [Theory]
    [InlineData("german", "German")]
    [InlineData("tchinese", "Chinese (Simplified)")]
    [InlineData("french", "English")]
    public void TheFirstLanguageFollowsSteam(string steam, string language)
    {
        LanguageSourceData source = new LanguageSourceData();
        foreach (string l in new[] { "English", "French", "German", "Chinese (Simplified)" })
            source.SetTranslation("menu_language", l, l);
        LocalizationManager.Sources.Add(source);
        Steamworks.SteamApps.s_Language = steam;
        // The Steam build's platform options, as Telrifen has loaded them before the managers start.
        Scenes["Loading"] = () =>
        {
            GameObject steamModule = Boot.Prefab<SteamSRBTAPIHandlerModule>("Steam API Handler Module");
            Boot.Set(steamModule.GetComponent<SteamSRBTAPIHandlerModule>(), "networkRoomManager",
                Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab.GetComponent<SRBTAPIHandlerModuleBase>().GetNetworkRoomManagerPrefab());
            Telrifen.PlatformOptions.Platform = Telrifen.Platforms.Steam;
            Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab = steamModule;
        };
        Boot.Start();
        Frames(3);
        Assert.IsType<SteamSRBTAPIHandlerModule>(Singleton<APIManager>.Instance.GetAPIHandlerModule());
        Assert.Equal(language, LocalizationManager.CurrentLanguage);
        Assert.Equal(language, LocalizationManager.GetTermTranslation("menu_language"));
    }

    // J62: the title's, the demo popup's and the data prompt's links open their pages.
    [Fact]
    public void LinkButtonsOpenTheirPages()
    {
        TitleScreenController title = BootToTitle(accepted: false);
        ((DataPromptPopupController)Popup).OpenPrivacyPolicy();
        Assert.Equal("https://studio.example/privacy-policy/", Application.LastOpenedUrl);
        ((DataPromptPopupController)Popup).Close();
        Frames(30);
        title.ClickDiscordButton();
        Assert.Equal("https://studio.example/discord", Application.LastOpenedUrl);

        Main.DemoPopup(DemoPopupType.Kraken);
        DemoPopupController demo = Assert.IsType<DemoPopupController>(Popup);
        demo.ClickTwitter();
        Assert.Equal("https://twitter.com/example_studio", Application.LastOpenedUrl);
        demo.ClickSteam();
        Assert.StartsWith("https://store.steampowered.com/app/", Application.LastOpenedUrl);
        Main.OpenBugReport();
        Assert.Equal("https://studio.example/bug-report", Application.LastOpenedUrl);
    }

    // J62: the contact link comes from the remote config; "null" or none opens nothing.
    [Theory]
    [InlineData("{\"contact_dev_link\":\"https://example.org/contact\"}", "https://example.org/contact")]
    [InlineData("{\"contact_dev_link\":\"null\"}", null)]
    [InlineData("{}", null)]
    public void TheContactLinkOpensOnlyWhenConfigured(string remoteConfig, string opened)
    {
        BootToTitle(remoteConfig);
        Main.OpenContactDevLink();
        Assert.Equal(opened, Application.LastOpenedUrl);
    }

    // J60: each build mode keeps its own save file: coins won in one never reach another's.
    [Theory]
    [InlineData(Mode.Normal, "save")]
    [InlineData(Mode.Demo, "demo_save")]
    [InlineData(Mode.Showcase, "demo_save")]
    [InlineData(Mode.Beta, "beta_save")]
    public void EachModeWritesOnlyItsOwnSave(Mode mode, string file)
    {
        Boot.Start();
        Telrifen.Options.Configuration.ConfigMode = mode;
        Frames(2);
        Singleton<StatsManager>.Instance.GainCurrency(CurrencyType.Coins, 5);
        foreach (string save in new[] { "save", "demo_save", "beta_save" })
            Assert.Equal(save == file, File.Exists(Path.Combine(DataPath, save + ".json")));

        Engine.Reset();
        Boot.Start();
        Telrifen.Options.Configuration.ConfigMode = mode == Mode.Normal ? Mode.Demo : Mode.Normal;
        Frames(2);
        Assert.Equal(0, Singleton<StatsManager>.Instance.GetCoins());
    }

    // J60: the hub's mission and punch-card NPCs are gone in demo and showcase builds.
    [Theory]
    [InlineData(Mode.Normal, true)]
    [InlineData(Mode.Demo, false)]
    [InlineData(Mode.Showcase, false)]
    public void DemoAndShowcaseHubsOfferNoMissionsOrPunchCards(Mode mode, bool offered)
    {
        Scenes.Clear();
        HubScene.Start(() => Telrifen.Options.Configuration.ConfigMode = mode);
        GameObject missions = UnityEngine.Object.Instantiate(Boot.Prefab<MissionNPCController>("Mission NPC"));
        GameObject cards = UnityEngine.Object.Instantiate(Boot.Prefab<PunchcardNPCController>("Punchcard NPC"));
        Frames(2);
        Assert.Equal(offered, missions.activeSelf);
        Assert.Equal(offered, cards.activeSelf);
    }
}
