using UnityEngine;
using System;
using Torrolin.Works.Systems;

namespace Torrolin.Works.Editor
{
    /// <summary>
    /// The object used for interacting with the current build's platform.
    /// </summary>
    public class TelrifenPlatformOptionsObject : ScriptableObject
    {
        /// <summary>
        /// The options for platform API handling.
        /// </summary>
        [Space(20)]
		public APIHandlingOptions APIHandling = default;

		/// <summary>
		/// The options for saving.
		/// </summary>
		[Space(20)]
		public SavingOptions Saving = default;

		/// <summary>
		/// Platform-specific features and remote config file names key off this value.
		/// </summary>
		[Header("Platform Settings")]
        [Tooltip("The platform this build is intended for. This can be used for platform specific features, as well as platform specific remote config files.")]
        public Telrifen.Platforms Platform = default;

		/// <summary>
		/// This is a whole-number port version, separate from the game's own version.
		/// </summary>
		[Tooltip("What's the current version of the port? When updating a port, this is the only version number that should change.")]
        public int Version = 1;

		/// <summary>
		/// The prefab must carry a component that inherits from APIHandlerModuleBase for platform
		/// calls to reach it.
		/// </summary>
		[Serializable]
		public class APIHandlingOptions
		{
			/// <summary>
			/// The module that handles APIs.
			/// </summary>
			[Tooltip("This prefab is spawned in at Start and is used to call platform API calls such as achievements and leaderboards. This must have script that inherits from APIHandlerModuleBase on it.")]
			public GameObject APIHandlerModulePrefab = default;
		}

        /// <summary>
        /// Each override prefab needs a component deriving from SavingFileModuleBase or
        /// SavingPathModuleBase respectively. Leaving either null keeps the default handling.
        /// </summary>
        [Serializable]
        public class SavingOptions
        {
            /// <summary>
            /// The prefab to override with for saving files.
            /// </summary>
            [Tooltip("Set this prefab if you want to override how the game handles saving files.")]
            public GameObject SavingFileModuleOverridePrefab = default;

            /// <summary>
            /// The prefab to override with for finding the save file path.
            /// </summary>
            [Tooltip("Set this prefab if you want to override how the game finds the path to the save file.")]
            public GameObject SavingPathModuleOverridePrefab = default;
		}
    }
}
