using UnityEngine;

namespace Torrolin.Works.Modules
{
	/// <summary>
	/// The abstract base class for all modules that interact with platform APIs.
	/// </summary>
	public abstract class APIHandlerModuleBase : MonoBehaviour
	{
        /// <summary>
        /// Unlock an achievement in a platform supported way.
        /// </summary>
        /// <param name="_platformIdentifier">The platform id for the achievement.</param>
        public abstract void UnlockAchievement(AchievementManager.AchievementPlatformIdentifier _platformIdentifier);

        /// <summary>
        /// If the platform is connected.
        /// </summary>
        public abstract bool GetConnectedToPlatform();

        /// <summary>
        /// Get the players public id for the platform.
        /// </summary>
        public abstract string GetPlayerIdentifier();

        /// <summary>
        /// Get the player's public name for the platform.
        /// </summary>
        public abstract string GetPlayerName();
    }
}
