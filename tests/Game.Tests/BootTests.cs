using System.Linq;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    // J1: the start's boot through the real Telrifen.
    [Fact]
    public void BootMakesOnePersistentManagerTree()
    {
        GameObject telrifen = Boot.Start();
        Frames(3);

        Assert.NotNull(Telrifen.Options);
        Assert.NotNull(Telrifen.PlatformOptions);
        Assert.Equal(Telrifen.Options.CustomManagers.Managers.Length, telrifen.transform.childCount);
        Assert.Same(telrifen.transform, Singleton<SavingManager>.Instance.transform.parent);
        Assert.Same(telrifen.transform, Singleton<LoadingManager>.Instance.transform.parent);
        Assert.False(SceneManager.GetSceneByName(Boot.StartupScene).IsValid());
        Assert.True(telrifen != null);
        Assert.Equal("DontDestroyOnLoad", telrifen.scene.name);
    }
}
