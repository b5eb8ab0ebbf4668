/*
 * Boots the game against a LocalServer that serves data.json and this build's versioned file,
 * waits in real time for the RemoteConfigManager to finish, and checks what GetData answers.
 * Between boots, Engine.Reset clears the running game but keeps the cached copy of the last good
 * download, so a later boot against a closed server or a bad reply falls back to that copy. The
 * last two tests point TimeManager at a time endpoint on the same server through the config's
 * time_api_url and time_api_key. They then check the fetched time and IsPastRemoteConfigTime.
 */
using System;
using System.Collections.Generic;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Status = Torrolin.Works.RemoteConfigManager.RemoteConfigStatus;

// J3: the remote config download from a local server, its cache, and the internet time that it names.
public class RemoteConfigTests : GameTest
{
    static RemoteConfigManager Remote => Singleton<RemoteConfigManager>.Instance;
    static TimeManager Clock => Singleton<TimeManager>.Instance;

    // The versioned file that a DRM-free build (platform code "f") asks for.
    static string VersionedFile => Application.version + "f.json";

    /// <summary>
    /// Plain sets latest_version to 1.0 and two other keys, while Versioned sets only
    /// latest_version, to 1.1, so each assertion shows which file a value came from.
    /// </summary>
    const string Plain = "{\"latest_version\":\"1.0\",\"contact_dev_link\":\"https://example.org/contact\",\"demo_online\":true}";
    const string Versioned = "{\"latest_version\":\"1.1\"}";

    /// <summary>
    /// Returns only once the manager exists and has stopped downloading, whatever the outcome. If
    /// RealTimeUntil gives up first, the assertion fails the test.
    /// </summary>
    static void BootAndDownload(string url)
    {
        Boot.Start(url);
        Assert.True(RealTimeUntil(() => Remote != null && !Remote.IsDownloading()));
    }

    [Fact]
    public void TheVersionedValueWinsOverThePlainOne()
    {
        using (LocalServer server = new LocalServer())
        {
            server.Files["data.json"] = Plain;
            server.Files[VersionedFile] = Versioned;

            BootAndDownload(server.Url);

            Assert.Equal(Status.Downloaded, Remote.GetStatus());
            Assert.False(Remote.IsOffline());
            // latest_version is in both files, and the versioned 1.1 replaces the plain 1.0.
            // contact_dev_link and demo_online come from the plain file alone, and time_api_url,
            // which is in neither, gives the default passed to GetData.
            Assert.Equal("1.1", Remote.GetData("latest_version", ""));
            Assert.Equal("https://example.org/contact", Remote.GetData("contact_dev_link", ""));
            Assert.Equal(true, Remote.GetData("demo_online", false));
            Assert.Equal("fallback", Remote.GetData("time_api_url", "fallback"));
        }
    }

    // The first loading screen holds the default scene back until the download is over.
    [Fact]
    public void TheFirstLoadWaitsForTheDownload()
    {
        using (LocalServer server = new LocalServer())
        {
            server.Files["data.json"] = Plain;
            bool early = false;

            Boot.Start(server.Url);
            Assert.True(RealTimeUntil(() =>
            {
                // early turns true if, on any checked frame, Splash is loaded while the download
                // is still running; the loop itself stops at the first frame in which Splash is
                // valid.
                early |= Remote != null && Remote.IsDownloading() && SceneManager.GetSceneByName("Splash").IsValid();
                return SceneManager.GetSceneByName("Splash").IsValid();
            }));

            Assert.False(early);
            Assert.Contains("data.json", server.Requested);
        }
    }

    [Fact]
    public void WithTheServerDownTheCachedCopyIsUsed()
    {
        // url outlives the using block, so the second boot asks the same address after the server
        // has been disposed.
        string url;
        using (LocalServer server = new LocalServer())
        {
            url = server.Url;
            server.Files["data.json"] = Plain;
            server.Files[VersionedFile] = Versioned;
            BootAndDownload(url);
        }

        // Engine.Reset clears the game but leaves the copy that the first boot cached. With
        // nothing answering at url, the second boot reads that copy, and both the versioned 1.1
        // and the plain contact link survive.
        Engine.Reset();
        BootAndDownload(url);

        Assert.Equal(Status.LoadedLocalCache, Remote.GetStatus());
        Assert.True(Remote.IsOffline());
        Assert.Equal("1.1", Remote.GetData("latest_version", ""));
        Assert.Equal("https://example.org/contact", Remote.GetData("contact_dev_link", ""));
    }

    // A reply that isn't JSON ends the download all the same, and the cached copy is used.
    [Fact]
    public void AReplyThatIsNotJsonFallsBackToTheCachedCopy()
    {
        using (LocalServer server = new LocalServer())
        {
            server.Files["data.json"] = Plain;
            server.Files[VersionedFile] = Versioned;
            BootAndDownload(server.Url);

            // Both files are replaced while the server stays up, so the second boot gets an
            // answer. The values asserted after the using block are the ones saved by the first
            // boot.
            server.Files["data.json"] = "<html>not json</html>";
            server.Files[VersionedFile] = "<html>not json</html>";
            Engine.Reset();
            BootAndDownload(server.Url);
        }

        Assert.Equal(Status.LoadedLocalCache, Remote.GetStatus());
        Assert.True(Remote.IsOffline());
        Assert.Equal("1.1", Remote.GetData("latest_version", ""));
        Assert.Equal("https://example.org/contact", Remote.GetData("contact_dev_link", ""));
    }

    [Fact]
    public void WithNoServerAndNoCacheTheStatusIsFailedAndTheGameIsOffline()
    {
        // A port is taken from FreePort and no server is started on it, so the request reaches
        // nothing. A fresh state also has no cache, so GetData falls back to its default.
        BootAndDownload("http://127.0.0.1:" + LocalServer.FreePort() + "/");

        Assert.Equal(Status.Failed, Remote.GetStatus());
        Assert.True(Remote.IsOffline());
        Assert.Equal("fallback", Remote.GetData("latest_version", "fallback"));
    }

    // A missing versioned file changes nothing; a cached versioned file of another build is not used.
    [Fact]
    public void OnlyThisBuildsVersionedFileOverridesThePlainValues()
    {
        string url;
        using (LocalServer server = new LocalServer())
        {
            url = server.Url;
            server.Files["data.json"] = Plain;
            // No versioned file is served here, and latest_version stays at the plain 1.0.
            BootAndDownload(url);
            Assert.Equal(Status.Downloaded, Remote.GetStatus());
            Assert.False(Remote.IsOffline());
            Assert.Equal("1.0", Remote.GetData("latest_version", ""));

            // Serving the versioned file at the same address and booting again gives 1.1, so that
            // boot asked for the versioned file afresh.
            server.Files[VersionedFile] = Versioned;
            Engine.Reset();
            BootAndDownload(url);
            Assert.Equal("1.1", Remote.GetData("latest_version", ""));
        }

        // Application.Version becomes the old value plus ".1", so VersionedFile names a different
        // file. The versioned copy cached under the earlier version is then ignored and the cached
        // plain 1.0 is answered. The finally block restores the version for the other tests.
        string version = Application.Version;
        try
        {
            Application.Version = version + ".1";
            Engine.Reset();
            BootAndDownload(url);
            Assert.Equal(Status.LoadedLocalCache, Remote.GetStatus());
            Assert.Equal("1.0", Remote.GetData("latest_version", ""));
        }
        finally
        {
            Application.Version = version;
        }
    }

    // In debug mode the game asks for the debug files unless it is told to use production ones.
    [Theory]
    [InlineData(false, false, "data.json", ".json")]
    [InlineData(true, false, "data-debug.json", "-debug.json")]
    [InlineData(true, true, "data.json", ".json")]
    public void DebugModeAsksForTheDebugFiles(bool debug, bool production, string plain, string versionedEnd)
    {
        using (LocalServer server = new LocalServer())
        {
            // The options are set only after Boot.Start returns, and the requested names show them
            // in effect, so this test relies on the download starting after the boot call.
            Boot.Start(server.Url);
            Telrifen.Options.Configuration.DebugMode = debug;
            Telrifen.Options.RemoteConfig.DebugModeUsesProductionRemoteConfig = production;
            Assert.True(RealTimeUntil(() => !Remote.IsDownloading()));

            // The whole list is compared in order: the plain file, then the versioned one. With
            // debug on, production off and a version of, say, 1.2, that is data-debug.json and
            // then 1.2f-debug.json.
            Assert.Equal(new[] { plain, Application.version + "f" + versionedEnd }, server.Requested);
        }
    }

    [Fact]
    public void TimeManagerReadsTheTimeFromTheAddressTheRemoteConfigNames()
    {
        using (LocalServer server = new LocalServer())
        {
            // time_api_url points back at this server, and time_api_key names the field of the
            // reply that holds the time; the timezone field sits beside it.
            server.Files["data.json"] = "{\"time_api_url\":\"" + server.Url + "api/time\",\"time_api_key\":\"datetime\"}";
            server.Files["api/time"] = "{\"datetime\":\"2024-03-05T06:07:08\",\"timezone\":\"Etc/UTC\"}";
            BootAndDownload(server.Url);

            Clock.FetchInternetDateTime();
            Assert.True(Clock.IsFetchingInternetDateTime());
            Assert.True(RealTimeUntil(() => !Clock.IsFetchingInternetDateTime()));

            Assert.True(Clock.HasDownloadedInternetDateTime());
            Assert.Equal(new DateTime(2024, 3, 5, 6, 7, 8), Clock.GetInternetDateTime());
        }
    }

    // A remote date is compared with the internet time; without that time, online or not, the
    // fallback is answered.
    [Fact]
    public void IsPastRemoteConfigTimeComparesTheConfigsDateWithTheInternetTime()
    {
        using (LocalServer server = new LocalServer())
        {
            server.Files["data.json"] = "{\"time_api_url\":\"" + server.Url + "time\",\"time_api_key\":\"now\","
                + "\"festival_start\":\"2024-03-01T00:00:00\",\"festival_end\":\"2024-04-01T00:00:00\",\"sale_start\":\"soon\"}";
            server.Files["time"] = "{\"now\":\"2024-03-05T06:07:08\"}";
            BootAndDownload(server.Url);

            // Before any fetch there is no internet time, so the false fallback is answered even
            // though festival_start lies before the server's time.
            Assert.False(Clock.IsPastRemoteConfigTime("festival_start", false));
            Clock.FetchInternetDateTime();
            Assert.True(RealTimeUntil(() => Clock.HasDownloadedInternetDateTime()));

            // Against the fetched 2024-03-05T06:07:08, festival_start (03-01) is past, and
            // festival_end (04-01) is not, even with true as the fallback. sale_start holds
            // "soon", which is no date, and "missing" is no key, so each gives its fallback.
            Assert.True(Clock.IsPastRemoteConfigTime("festival_start", false));
            Assert.False(Clock.IsPastRemoteConfigTime("festival_end", true));
            Assert.True(Clock.IsPastRemoteConfigTime("sale_start", true));
            Assert.False(Clock.IsPastRemoteConfigTime("missing", false));
        }

        // After the reset, Boot.Start() gets no URL, so the fetch has nowhere to go and two frames
        // later there is still no time.
        Engine.Reset();
        Boot.Start();
        Frames(2);
        Clock.FetchInternetDateTime();
        Frames(2);
        Assert.False(Clock.HasDownloadedInternetDateTime());
        Assert.True(Clock.IsPastRemoteConfigTime("festival_start", true));
    }
}
