using UnityEngine;
using UnityEngine.SceneManagement;

namespace Torrolin.Works.Editor
{
    /// <summary>
    /// This script is used in the editor to both test the scene while in the game, and to more efficiently debug a scene by making it so it loads both the target scene and the Telrifen scene at once in the editor.
    /// </summary>
    public class TelrifenLoaderController : MonoBehaviour
    {
        /// <summary>
        /// The scene of the Telrifen singleton object scene.
        /// </summary>
        private string sceneName = "Telrifen";

        /// <summary>
        /// The Telrifen scene is loaded additively only when no singleton exists yet. A scene
        /// played directly in the editor gets the managers, and a duplicate is never loaded.
        /// </summary>
        private void Awake()
        {
            if (Singleton<Telrifen>.Instance == null)
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            }
        }
    }
}
