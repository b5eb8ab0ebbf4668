/*
 * Holds the request for one scene change at a time. LoadScene additively loads the loading scene
 * and records which scene to load, which to unload and which transition prefab to use, and these
 * are read back through the getters. The loading flag blocks new requests until
 * TriggerLoadingFinished clears it. A separate one-way flag records whether the audio banks have
 * been marked as loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Torrolin.Works
{
    /// <summary>
    /// LoadingManager loads scenes through a loading scene with transitions, and keeps track of whether the audio banks are loaded.
    /// To use this, call LoadingManager.Instance.LoadScene(...) and don't load any scenes manually.
    /// </summary>
    public class LoadingManager : Singleton<LoadingManager>
    {
        [Header("Loading Scene")]
        [SerializeField]
        private string loadingSceneName = "Loading";

        [Header("Status")]
        [SerializeField][ReadOnly]
        private bool loading;

        private string currentSceneToLoad = "";
        private Scene currentSceneToUnload;
        private GameObject currentTransitionPrefab;
        private bool audioBanksLoaded;
        private bool ready;

        void Start()
        {
            // Fills in defaults only if LoadScene has not already set a target, so a request made
            // before Start is kept.
            if(currentSceneToLoad == "")
            {
                currentSceneToLoad = Telrifen.Options.SceneLoading.DefaultSceneName;
            }

            if(currentTransitionPrefab == null)
            {
                currentTransitionPrefab = Telrifen.Options.SceneLoading.DefaultTransitionPrefab;
            }

            ready = true;
        }

        public void LoadScene(string _sceneToLoad, Scene _sceneToUnload, GameObject _transitionPrefab = null)
        {
            if(loading == false)
            {
                loading = true;
                // SceneManager.LoadScene completes in the next frame, so the fields assigned below
                // are in place before the loading scene's objects start.
                SceneManager.LoadScene(loadingSceneName, LoadSceneMode.Additive);
                currentSceneToLoad = _sceneToLoad;
                currentSceneToUnload = _sceneToUnload;
                currentTransitionPrefab = _transitionPrefab;

                if(currentTransitionPrefab == null)
                {
                    currentTransitionPrefab = Telrifen.Options.SceneLoading.DefaultTransitionPrefab;
                }
            }
        }

        public bool GetLoading()
        {
            return loading;
        }

        /// <summary>
        /// Stays true until ToggleAudioBanksLoaded is called, and nothing here sets it back.
        /// </summary>
        public bool AreAudioBanksLoading()
        {
            return !audioBanksLoaded;
        }

        public void ToggleAudioBanksLoaded()
        {
            audioBanksLoaded = true;
        }

        public void TriggerLoading()
        {
            loading = true;
        }

        public void TriggerLoadingFinished()
        {
            loading = false;
        }

        public string GetCurrentSceneToLoad()
        {
            return currentSceneToLoad;
        }

        public Scene GetCurrentSceneToUnload()
        {
            return currentSceneToUnload;
        }

        public GameObject GetCurrentTransitionPrefab()
        {
            return currentTransitionPrefab;
        }

        /// <summary>
        /// Becomes true at the end of Start, after the defaults have been filled in.
        /// </summary>
        public bool IsReady()
        {
            return ready;
        }
    }
}
