/*
 * Starts the game through its boot path and inspects the result after three frames. The checks
 * cover the persistent tree's layout and scene, every manager singleton being present, the API
 * handler chosen, the save files loaded, and the log holding no error or exception.
 */
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    // J1: the start's boot through the real Telrifen brings up every persistent manager.
    [Fact]
    public void BootMakesOnePersistentManagerTree()
    {
        GameObject telrifen = Boot.Start();
        // The assertions read state after three frames of the loop, so anything the boot finishes
        // later, such as unloading the startup scene, must be done by then.
        Frames(3);

        Assert.NotNull(Telrifen.Options);
        Assert.NotNull(Telrifen.PlatformOptions);
        // The boot object must have exactly one child per configured custom manager, so a
        // duplicate or a missing manager fails here.
        Assert.Equal(Telrifen.Options.CustomManagers.Managers.Length, telrifen.transform.childCount);
        // The saving manager must sit directly under the boot object, not at a scene root or
        // deeper in the tree.
        Assert.Same(telrifen.transform, Singleton<SavingManager>.Instance.transform.parent);
        // GetSceneByName gives an invalid scene for a scene that is not loaded, so this holds only
        // once the startup scene is gone.
        Assert.False(SceneManager.GetSceneByName(Boot.StartupScene).IsValid());
        // Unity puts objects kept with DontDestroyOnLoad in a scene of this name, so the tree
        // survives later scene loads.
        Assert.Equal("DontDestroyOnLoad", telrifen.scene.name);
        object[] managers =
        {
            Singleton<Telrifen>.Instance, Singleton<ConfigManager>.Instance, Singleton<SavingManager>.Instance, Singleton<TimeManager>.Instance,
            Singleton<RemoteConfigManager>.Instance, Singleton<APIManager>.Instance, Singleton<AchievementManager>.Instance,
            Singleton<PopupManager>.Instance, Singleton<LoadingManager>.Instance, Singleton<FMODManager>.Instance,
            Singleton<RewiredInputManager>.Instance, Singleton<ContentManager>.Instance, Singleton<OptionsManager>.Instance,
            Singleton<StatsManager>.Instance, Singleton<MainManager>.Instance, Singleton<InputHandlerManager>.Instance,
            Singleton<QueueManager>.Instance, Singleton<AnalyticsManager>.Instance, Singleton<PauseManager>.Instance,
            Singleton<CutsceneManager>.Instance, Singleton<UIEffectManager>.Instance, Singleton<RandomSeedManager>.Instance,
            Singleton<PromptManager>.Instance, Singleton<EmoteManager>.Instance, Singleton<CursorManager>.Instance,
            Singleton<DebugPlusManager>.Instance, Singleton<TextProcessorManager>.Instance, Singleton<MissionManager>.Instance,
            Singleton<FestivalManager>.Instance, Singleton<ControllerIconManager>.Instance,
        };
        // Each element goes through Assert.NotNull, so one null singleton fails the test and xUnit
        // reports its position.
        Assert.All(managers, Assert.NotNull);
        // The type check also accepts a subclass of DRMFreeSRBTAPIHandlerModule.
        Assert.IsAssignableFrom<DRMFreeSRBTAPIHandlerModule>(Singleton<APIManager>.Instance.GetAPIHandlerModule());
        // The match is on a substring of each captured log line, so other text around the quoted
        // file name still passes.
        foreach (string file in new[] { "save", "options", "options_video", "achievements" })
            Assert.Contains(Logs, l => l.Text.Contains("Loaded save file \"" + file + "\""));
        // Warnings and ordinary logs are allowed; only errors and exceptions fail.
        Assert.DoesNotContain(Logs, l => l.Type == LogType.Exception || l.Type == LogType.Error);
    }
}
