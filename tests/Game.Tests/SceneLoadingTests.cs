/*
 * Tests boot the game and follow LoadingManager.LoadScene as it adds the "Loading" scene, swaps
 * the old scene for the target and then unloads itself. They check through SceneManager which
 * scenes are valid and which one is active. Frames are stepped with FramesUntil while the fade
 * transition's Image alpha is watched, to pin the order: fade in, unload the old scene, load the
 * new one, fade out, and only then GetLoading turns false. Other cases cover loading while
 * TimeManager is paused and a second request made during a load.
 */
using System.Linq;
using Torrolin.Works;
using Torrolin.Works.Spawnables;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J2: LoadingManager, the "Loading" scene's LoadingController and the colour-fade transition.
public class SceneLoadingTests : GameTest
{
    static LoadingManager Loading => Singleton<LoadingManager>.Instance;

    /// <summary>
    /// GetSceneByName gives an invalid Scene for a scene that is not loaded, so IsValid serves as a
    /// loaded check.
    /// </summary>
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).IsValid();

    // Boots and waits until the first loading screen has brought up the default scene.
    static Scene BootToDefaultScene()
    {
        Boot.Start();
        // The boot's own loading screen ends with Splash loaded and the Loading scene gone, so
        // waiting for both keeps a test's LoadScene from arriving mid-load.
        Assert.True(FramesUntil(() => Loaded("Splash") && !Loaded("Loading")));
        return SceneManager.GetSceneByName("Splash");
    }

    /// <summary>
    /// Single throws unless exactly one transition exists, so callers first wait for a count of
    /// one.
    /// </summary>
    static Image FadeImage() => Object.FindAll<CustomColorFadeLoadingTransition>().Single().GetComponent<Image>();

    [Fact]
    public void LoadSceneEndsWithOnlyTheTargetSceneLoadedAndActive()
    {
        Scene splash = BootToDefaultScene();

        Loading.LoadScene("Title", splash);
        // Within the LoadScene call itself, the flag is set and the Loading scene is added.
        Assert.True(Loading.GetLoading());
        Assert.True(Loaded("Loading"));

        Assert.True(FramesUntil(() => !Loading.GetLoading()));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // The Scene value taken before the load becomes invalid once that scene is unloaded.
        Assert.False(splash.IsValid());
        Assert.False(Loaded("Loading"));
        // A count of one shows that the Loading scene unloaded itself as well.
        Assert.Equal(1, SceneManager.sceneCount);
    }

    // The first load closes at once; a scene change fades to the options' colour first, unloads
    // the old scene only under the closed fade, and fades out again before loading ends.
    [Fact]
    public void TheOldSceneGoesOnlyUnderTheClosedFade()
    {
        Boot.Start();
        Color fade = new Color(0.2f, 0.4f, 0.6f, 1f);
        // The colour is set before the first frame, so the boot's own transition already uses it.
        Telrifen.Options.SceneLoading.CustomColorFadeLoadingTransition.CustomFadeColor = fade;
        Assert.True(FramesUntil(() => Object.FindAll<CustomColorFadeLoadingTransition>().Count == 1, 10));
        // The boot's first load closes at once, showing the full colour at alpha 1 straight away.
        Assert.Equal(fade, FadeImage().color);
        Assert.True(FramesUntil(() => Loaded("Splash") && !Loaded("Loading")));
        Scene splash = SceneManager.GetSceneByName("Splash");

        Loading.LoadScene("Title", splash);
        Assert.True(FramesUntil(() => Object.FindAll<CustomColorFadeLoadingTransition>().Count == 1, 10));
        Frames(1);
        // One frame in, alpha lies strictly between 0 and 1, so the fade is under way while Splash
        // is still loaded.
        Assert.InRange(FadeImage().color.a, 0.001f, 0.999f);
        Assert.True(splash.IsValid());

        Assert.True(FramesUntil(() => !splash.IsValid(), 120));
        // Splash goes only once the image shows the full fade colour, and Title is not yet loaded.
        Assert.Equal(fade, FadeImage().color);
        Assert.False(Loaded("Title"));

        Assert.True(FramesUntil(() => Loaded("Title"), 10));
        Image image = FadeImage();
        // Title loads under the closed fade, then alpha falls to 0 while loading still reports
        // true, and it ends within a few frames.
        Assert.True(FramesUntil(() => image.color.a == 0f, 120));
        Assert.True(Loading.GetLoading());
        Assert.True(FramesUntil(() => !Loading.GetLoading(), 5));
    }

    // A pause stops time (timeScale 0); the loading screen still finishes and time runs after it.
    [Fact]
    public void LoadingFinishesWhileTimeIsStopped()
    {
        Scene splash = BootToDefaultScene();
        // A paused TimeManager sets timeScale to 0 after a frame, so the load below has to advance
        // without scaled time.
        Singleton<TimeManager>.Instance.Pause();
        Frames(1);
        Assert.Equal(0f, Time.timeScale);

        Loading.LoadScene("Title", splash);

        Assert.True(FramesUntil(() => !Loading.GetLoading(), 300));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // The finished load leaves the game unpaused with timeScale back at 1.
        Assert.False(Singleton<TimeManager>.Instance.GetPaused());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ASecondLoadSceneWhileLoadingIsIgnored()
    {
        Scene splash = BootToDefaultScene();

        Loading.LoadScene("Title", splash);
        // This second request comes while the first load is running and is dropped: Title ends
        // active and Offline never loads.
        Loading.LoadScene("Offline", splash);

        Assert.True(FramesUntil(() => !Loading.GetLoading()));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.False(Loaded("Offline"));
        Assert.Equal(1, SceneManager.sceneCount);
    }
}
