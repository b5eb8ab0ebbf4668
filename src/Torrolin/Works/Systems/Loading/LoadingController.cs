using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using Torrolin.Works.Spawnables;

namespace Torrolin.Works.Systems.Loading
{
    /// <summary>
    /// The controller that is responsible for loading in scene, as well as unloading old scenes.
    /// </summary>
    public class LoadingController : MonoBehaviour
    {
        /// <summary>
        /// The camera that is rendering the scene.
        /// </summary>
        [Header("Camera"), SerializeField]
        private Camera cam = default;

        /// <summary>
        /// The time between loading frame changes.
        /// </summary>
        [SerializeField]
        private float timeBetweenFrames = 0.25f;

        /// <summary>
        /// The image that is used for the loading indicator.
        /// </summary>
        [Header("Loading Indicator"), SerializeField]
        private Image loadingIndicatorImage = default;

        /// <summary>
        /// Loading indicator animation frames.
        /// </summary>
        [SerializeField]
        private Sprite[] frames = default;

        /// <summary>
        /// Time between setting up and checking for remote configs.
        /// </summary>
        [SerializeField]
        private float settingUpLingerTime = 0.5f;

        /// <summary>
        /// Remote config status indicator time to pop in.
        /// </summary>
        [SerializeField]
        private float popTime = 0.25f;

        /// <summary>
        /// Remote config status indicator ease to pop in.
        /// </summary>
        [SerializeField]
        private Ease popInEase = Ease.OutBack;

        /// <summary>
        /// Remote config status indicator ease to pop out.
        /// </summary>
        [SerializeField]
        private Ease popOutEase = Ease.InBack;

        /// <summary>
        /// Time between end of loading and hiding of the loading indicator. This is to allow the player to see the final remote config indicator.
        /// </summary>
        [SerializeField]
        private float remoteConfigLingerTime = 1.5f;

        /// <summary>
        /// The image that is used for the remote config status.
        /// </summary>
        [Header("Remote Config Status Indicator"), SerializeField]
        private Image remoteConfigStatusIndicatorImage = default;

        /// <summary>
        /// The color to be used with failing to download remote config.
        /// </summary>
        [SerializeField]
        private Color failedStatusColor = Color.white;

        /// <summary>
        /// The color to be used with loading locally downloaded remote config.
        /// </summary>
        [SerializeField]
        private Color localStatusColor = Color.white;

        /// <summary>
        /// The color to be used with downloading remote config.
        /// </summary>
        [SerializeField]
        private Color downloadedStatusColor = Color.white;

        /// <summary>
        /// The sprite used for failing to download remote config.
        /// </summary>
        [SerializeField]
        private Sprite failedStatusSprite = default;

        /// <summary>
        /// The sprite used to when loading locally downloaded remote config.
        /// </summary>
        [SerializeField]
        private Sprite localStatusSprite = default;

        /// <summary>
        /// The sprite used for downloading remote config.
        /// </summary>
        [SerializeField]
        private Sprite downloadedStatusSprite = default;

        private float frameTimer = default;
        private int frame = default;
        private bool settingUp = default;
        private bool downloadingRemoteConfig = default;
        private string sceneToLoad = "";
        private Scene loadingScene = default;
        private LoadingTransitionBase loadingTransition = default;
        private AsyncOperation asyncOperation = default;
        private Scene sceneToUnload = default;
        private GameObject transitionPrefab = default;
        private float lingerTimer = default;

        /// <summary>
        /// The loading scene is captured here so that, once the next scene is made active, this
        /// controller can still unload the scene it lives in.
        /// </summary>
        private void Awake()
        {
			loadingScene = gameObject.scene;

			// Negative one clears any frame cap set earlier and leaves the rate to the platform
			// default while loading.
			Application.targetFrameRate = -1;
		}

        private void Start()
        {
            // A coroutine runs synchronously up to its first yield. With nothing to wait for, it
            // can reach TriggerLoading and start Load before the rest of Start runs.
            StartCoroutine(WaitForLoad());

            cam.backgroundColor = Telrifen.Options.SceneLoading.LoadingSceneBackgroundColor;

            remoteConfigStatusIndicatorImage.GetComponent<Outline>().effectColor = Telrifen.Options.SceneLoading.LoadingSceneBackgroundColor;
            // The status indicator starts at zero scale so DisplayRemoteConfigStatus can pop it in
            // from nothing.
            remoteConfigStatusIndicatorImage.transform.localScale = Vector3.zero;

            // An empty custom array counts as unset and keeps the serialized frames.
            if (Telrifen.Options.SceneLoading.CustomLoadingAnimatonFrames != null && Telrifen.Options.SceneLoading.CustomLoadingAnimatonFrames.Length > 0)
            {
                frames = Telrifen.Options.SceneLoading.CustomLoadingAnimatonFrames;
            }

			frameTimer = timeBetweenFrames;
            // The frames array must hold at least one sprite, or indexing frame 0 throws.
            loadingIndicatorImage.overrideSprite = frames[frame];
        }

        private void Update()
        {
            // The indicator is visible only while settingUp is true, and settingUp is cleared only
            // by the hide tween's completion callback.
            loadingIndicatorImage.gameObject.SetActive(settingUp);

            if (settingUp)
            {
				frameTimer -= Time.deltaTime;

                // This advances one frame per expiry and drops any leftover time. At 0.25 seconds
                // per frame, a long hitch shows the next frame rather than skipping ahead.
                if (frameTimer < -0)
                {
                    frame++;

                    if (frame >= frames.Length)
                    {
                        frame = 0;
                    }

					frameTimer = timeBetweenFrames;
					loadingIndicatorImage.overrideSprite = frames[frame];
                }
            }
        }

        /// <summary>
        /// This waits for audio banks and the remote config download, shows the config status, and
        /// lingers so it can be seen. It hides the indicator and only then triggers the scene load.
        /// </summary>
        private IEnumerator WaitForLoad()
        {
            if (Telrifen.Options.SceneLoading.WaitForAudioBanks)
            {
                while (LoadingManager.Instance.AreAudioBanksLoading())
                {
                    settingUp = true;

                    yield return null;
                }
            }

			while (RemoteConfigManager.Instance.IsDownloading())
			{
				settingUp = true;
				downloadingRemoteConfig = true;

				yield return null;
			}

			// Linger times add up. With both phases active, 0.5 plus 1.5 gives 2 seconds before
			// the hide starts.
			if (settingUp)
			{
				lingerTimer += settingUpLingerTime;
			}

			if (downloadingRemoteConfig)
			{
				lingerTimer += remoteConfigLingerTime;
				downloadingRemoteConfig = false;

				switch (RemoteConfigManager.Instance.GetStatus())
				{
					case RemoteConfigManager.RemoteConfigStatus.LoadedLocalCache:
                        DisplayRemoteConfigStatus(localStatusSprite, localStatusColor);
						break;
					case RemoteConfigManager.RemoteConfigStatus.Downloaded:
                        DisplayRemoteConfigStatus(downloadedStatusSprite, downloadedStatusColor);
						break;
					// Any status other than a local cache or a fresh download is shown as a
					// failure.
					default:
                        DisplayRemoteConfigStatus(failedStatusSprite, failedStatusColor);
						break;
				}
			}

			// Unscaled time keeps the countdown running when timeScale is zero. The loop exits
			// right after the hide is requested, so HideLoadingIndicator is called once.
			while (lingerTimer > -0f)
			{
				lingerTimer -= Time.unscaledDeltaTime;

                if (lingerTimer <= 0)
                {
                    HideLoadingIndicator();
                }

				yield return null;
			}

			// This waits for the hide tween's OnComplete, which clears settingUp.
			while (settingUp)
			{
				yield return null;
			}

			LoadingManager.Instance.TriggerLoading();

            StartCoroutine(Load());
        }

        /// <summary>
        /// The transition closes, the old scene unloads, unused assets are freed, the transition
        /// holds, and the new scene loads additively. Then the transition opens, and finally the
        /// loading scene unloads itself.
        /// </summary>
        private IEnumerator Load()
        {
			while (!LoadingManager.Instance.IsReady())
            {
                yield return null;
            }

            sceneToUnload = LoadingManager.Instance.GetCurrentSceneToUnload();
            sceneToLoad = LoadingManager.Instance.GetCurrentSceneToLoad();
            transitionPrefab = LoadingManager.Instance.GetCurrentTransitionPrefab();

            // Without a transition prefab, loading stops here and the loading scene stays up.
            if (transitionPrefab == null)
			{
                Telrifen.Core.LogError($"You <b>MUST</b> define a <b>Default Loading Transition</b> in the <b>Telrifen Options</b>!", gameObject);

                yield break;
            }

			loadingTransition = Instantiate(transitionPrefab, transform).GetComponent<LoadingTransitionBase>();
			// With no valid scene to unload, as on first load, the transition closes instantly.
			loadingTransition.Close(sceneToUnload.IsValid() == false);

			// This also waits for the Unity splash screen, so nothing loads under it.
			while (loadingTransition.IsClosed() == false || SplashScreen.isFinished == false)
			{
				yield return null;
			}

			if (sceneToUnload.IsValid())
			{
				asyncOperation = SceneManager.UnloadSceneAsync(sceneToUnload);

				while (asyncOperation.isDone == false)
				{
					yield return null;
				}

				asyncOperation = null;
			}

			// Assets freed by the scene unload are released before the next scene adds its own.
			asyncOperation = Resources.UnloadUnusedAssets();

			while (asyncOperation.isDone == false)
			{
				yield return null;
			}

			asyncOperation = null;

            // The hold uses realtime, so it runs in full whatever timeScale the reset leaves.
            TimeManager.Instance.ResetTime();
            yield return new WaitForSecondsRealtime(loadingTransition.GetHoldTime());

			asyncOperation = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);

			while (asyncOperation.isDone == false)
			{
				yield return null;
			}

			// An additive load does not make the scene active. The scene is looked up by name, so
			// sceneToLoad must be the scene's name.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneToLoad));

			loadingTransition.Open();

			// The transition's Opened call releases this loop.
			while (loadingTransition.IsClosed())
			{
				yield return null;
			}

			LoadingManager.Instance.TriggerLoadingFinished();

			// This unloads the scene containing this object, so it is the last step.
			SceneManager.UnloadSceneAsync(loadingScene);

			yield break;
        }

        public void DisplayRemoteConfigStatus(Sprite _sprite, Color _color)
        {
			remoteConfigStatusIndicatorImage.sprite = _sprite;
			remoteConfigStatusIndicatorImage.color = _color;

            // SetUpdate(true) makes the pop ignore timeScale.
            remoteConfigStatusIndicatorImage.transform.DOScale(Vector3.one, popTime).SetEase(popInEase).SetUpdate(true);
		}

        public void HideLoadingIndicator()
        {
            // The OnComplete callback is what releases WaitForLoad's final wait.
            loadingIndicatorImage.transform.DOScale(Vector3.zero, popTime).SetEase(popOutEase).SetUpdate(true).OnComplete(LoadingIndicatorHidden);
        }

        public void LoadingIndicatorHidden()
        {
            settingUp = false;
        }
    }
}
