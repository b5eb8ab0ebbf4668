/*
 * Sets the platform, its version, the config mode and the debug flag, then expects the manager to
 * report them and the compiled version to gain a matching suffix.
 */
using Torrolin.Works;
using UnityEngine;
using Xunit;
using Mode = Torrolin.Works.ConfigManager.ConfigMode;

// ConfigManager and Telrifen.GetCompiledVersion: version, platform code and version, mode and debug.
public class ConfigTests : GameTest
{
    [Theory]
    [InlineData(Telrifen.Platforms.DRMFree, 1, Mode.Normal, false, "f1")]
    [InlineData(Telrifen.Platforms.DRMFree, 1, Mode.Normal, true, "f1 debug")]
    [InlineData(Telrifen.Platforms.Epic, 2, Mode.Demo, false, "egs2 demo")]
    [InlineData(Telrifen.Platforms.GOG, 1, Mode.Showcase, false, "g1 showcase")]
    [InlineData(Telrifen.Platforms.Steam, 3, Mode.Beta, true, "s3 beta debug")]
    public void CompiledVersionNamesThePlatformModeAndDebug(Telrifen.Platforms platform, int platformVersion, Mode mode, bool debug, string suffix)
    {
        // The options are written after booting, so these asserts only pass if the values are read
        // when queried.
        Boot.Start();
        Telrifen.PlatformOptions.Platform = platform;
        Telrifen.PlatformOptions.Version = platformVersion;
        Telrifen.Options.Configuration.ConfigMode = mode;
        Telrifen.Options.Configuration.DebugMode = debug;

        Assert.Equal(mode, Singleton<ConfigManager>.Instance.GetMode());
        Assert.Equal(debug, Singleton<ConfigManager>.Instance.GetDebug());
        // Mode Normal adds no word; e.g. Steam, 3, Beta, debug gives "s3 beta debug".
        Assert.Equal(Application.version + suffix, Telrifen.GetCompiledVersion());
    }
}
