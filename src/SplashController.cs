/*
 * Shows a splash scene for a set time after loading ends, then loads nextScene, with an optional
 * skip. Start puts MainManager in the Splash state and starts the timed coroutine. A skip stops
 * that coroutine and loads the next scene at once.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections;
using Torrolin.Works;

public class SplashController : MonoBehaviour
{
    #region Variables

    [Header("Properties")]
    [SerializeField] private float screenTime = 5;
    [SerializeField] private bool inputSkips = false;
    [SerializeField] private string nextScene = "";

    [SerializeField] [Tooltip("Leave blank if none.")] private string demoNextSceneOverride = "";

    [Header("Audio")]
    [SerializeField] private FMODAudio skipAudio;

    [Header("References")]
    [SerializeField] private VideoPlayer videoPlayer;

    #endregion

    void Start ()
    {
        MainManager.Instance.SetGameRoomState(GameRoomState.Splash);

        // StopAllCoroutines in Update cancels this coroutine, so no timed load follows a skip.
        StartCoroutine(nameof(GoToNext));
    }

    void Update ()
    {
        // Because && binds before ||, the backslash key skips even when inputSkips is false.
        if (inputSkips && InputHandlerManager.Instance.GetInputPressed_Any(InputHandlerManager.Instance.GetMenuPlayerInControl()) || Input.GetKeyDown(KeyCode.Backslash))
        {
            if (!LoadingManager.Instance.GetLoading())
            {
                StopAllCoroutines();
                GoToNextScene();
                skipAudio.Play();
            }
        }
    }

    #region On Time/Input

    private IEnumerator GoToNext()
    {
        while(LoadingManager.Instance.GetLoading())
        {
            yield return null;
        }

        // The screen time starts counting only once loading has finished.
        yield return new WaitForSeconds(screenTime);
        GoToNextScene();
    }

    private void GoToNextScene()
    {
        LoadingManager.Instance.LoadScene(nextScene, this.gameObject.scene);
    }

    #endregion
}
