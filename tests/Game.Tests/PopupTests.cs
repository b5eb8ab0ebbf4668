using Torrolin.Works;
using Torrolin.Works.Spawnables;
using Torrolin.Works.Systems.Popups;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// PopupManager with a scene's PopupSpawnerController.
public class PopupTests : GameTest
{
    static PopupManager Popups => Singleton<PopupManager>.Instance;
    static TimeManager Clock => Singleton<TimeManager>.Instance;

    // The plainest popup: closing destroys it.
    sealed class NotePopup : PopupBase
    {
        public override void Nuke() => Destroy(gameObject);
    }

    // Boots to the default scene and puts a popup spawner in it, as the scenes' canvases hold one.
    static PopupSpawnerController BootWithSpawner()
    {
        Boot.Start();
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Splash" && !SceneManager.GetSceneByName("Loading").IsValid()));
        PopupSpawnerController spawner = new GameObject("Popup Spawner").AddComponent<PopupSpawnerController>();
        Frames(1);
        return spawner;
    }

    static GameObject NotePrefab() => Boot.Prefab<NotePopup>("Note Popup");

    [Fact]
    public void OnePopupShowsAtATimeAndIsTheCurrentOne()
    {
        PopupSpawnerController spawner = BootWithSpawner();
        GameObject prefab = NotePrefab();

        Assert.True(Popups.CreatePopup(prefab));
        PopupBase first = Popups.GetCurrentPopup();
        Assert.True(first != null);
        Assert.Same(spawner.transform, first.transform.parent);

        Assert.False(Popups.CreatePopup(prefab));
        Assert.Same(first, Popups.GetCurrentPopup());
        Assert.Single(Object.FindAll<NotePopup>());

        first.Nuke();
        Frames(1);
        Assert.True(Popups.GetCurrentPopup() == null);
        Assert.True(Popups.CreatePopup(prefab));
        Assert.NotSame(first, Popups.GetCurrentPopup());
    }

    // A popup stops time unless told not to, and a closed or lost popup lets it run again.
    [Fact]
    public void APopupStopsTimeUntilItIsGone()
    {
        BootWithSpawner();
        GameObject prefab = NotePrefab();

        Popups.CreatePopup(prefab);
        Frames(1);
        Assert.Equal(0f, Time.timeScale);
        Popups.GetCurrentPopup().Nuke();
        Frames(2);
        Assert.Equal(1f, Time.timeScale);

        Popups.CreatePopup(prefab);
        Frames(1);
        PopupBase lost = Popups.GetCurrentPopup();
        Popups.LosePopup();
        Frames(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(lost != null);
        Assert.True(Popups.GetCurrentPopup() == null);

        Assert.True(Popups.CreatePopup(prefab, false));
        Frames(1);
        Assert.Equal(1f, Time.timeScale);
    }

    // While paused only a popup that leaves time alone may show; with no spawner none can.
    [Fact]
    public void PausedOrWithoutASpawnerPopupsAreRefused()
    {
        Boot.Start();
        Frames(1);
        Assert.False(Popups.CreatePopup(NotePrefab()));
        Assert.True(Popups.GetCurrentPopup() == null);

        Engine.Reset();
        BootWithSpawner();
        Clock.Pause();
        Frames(1);
        Assert.False(Popups.CreatePopup(NotePrefab()));
        Assert.True(Popups.CreatePopup(NotePrefab(), false));
        Assert.True(Clock.GetPaused());
    }
}
