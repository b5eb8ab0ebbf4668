/*
 * Forwards platform queries and achievement unlocks to a single handler module, which Start
 * instantiates as a child of this object from the prefab set in the platform options. Every public
 * method checks the module first. Before Start has run, or when no prefab is set, the connection
 * check answers false, the player identifier and name come back as the text "null", and unlock
 * requests are dropped without any message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Torrolin.Works.Modules;

namespace Torrolin.Works
{
    /// <summary>
    /// APIManager manages API platform related things such as unlocking achievements, while using the APIHandlerModuleBase so custom
    /// platform implementations can also be done.
    /// </summary>
    public class APIManager : Singleton<APIManager>
    {
        private APIHandlerModuleBase APIHandlerModule;

        void Start()
        {
            if(Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab != null)
            {
                // GetComponent gives null when the prefab root lacks an APIHandlerModuleBase, so
                // every method below stays on its fallback answer even though the instance was
                // created.
                APIHandlerModule = Instantiate(Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab, transform).GetComponent<APIHandlerModuleBase>();
            }
        }

        public bool GetConnectedToPlatform()
        {
            if(APIHandlerModule != null)
            {
                return APIHandlerModule.GetConnectedToPlatform();
            }
            else
            {
                return false;
            }
        }

        public string GetPlayerIdentifier()
        {
            if (APIHandlerModule != null)
            {
                return APIHandlerModule.GetPlayerIdentifier();
            }
            else
            {
                return "null";
            }
        }

        public string GetPlayerName()
        {
            if (APIHandlerModule != null)
            {
                return APIHandlerModule.GetPlayerName();
            }
            else
            {
                return "null";
            }
        }

        public void UnlockAchievement(AchievementManager.AchievementPlatformIdentifier _platformIdentifier)
        {
            if (APIHandlerModule != null)
            {
                APIHandlerModule.UnlockAchievement(_platformIdentifier);
            }
        }

        /// <summary>
        /// May return null, so a caller must check it before making module-specific calls.
        /// </summary>
        public APIHandlerModuleBase GetAPIHandlerModule()
        {
            return APIHandlerModule;
        }
    }
}
