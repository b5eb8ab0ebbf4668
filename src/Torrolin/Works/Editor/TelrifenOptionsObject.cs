using System;
using Torrolin.Works.Systems.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace Torrolin.Works.Editor
{
    /// <summary>
    /// The system used for system wide global configuration, such as using Telrifen with another build system, and logging.
    /// </summary>
	public class TelrifenOptionsObject : ScriptableObject
	{
		/// <summary>
		/// The logging options.
		/// </summary>
		[Space(20)]
		public LoggingOptions Logging = default;

        /// <summary>
        /// The configuration options.
        /// </summary>
		[Space(20)]
		public ConfigurationOptions Configuration = default;

		/// <summary>
		/// The custom manager options.
		/// </summary>
		[Space(20)]
		public CustomManagerOptions CustomManagers = default;

		/// <summary>
		/// The scene loading options.
		/// </summary>
		[Space(20)]
		public SceneLoadingOptions SceneLoading = default;

		/// <summary>
		/// The achievements options.
		/// </summary>
		[Space(20)]
		public AchievementOptions Achievements = default;

		/// <summary>
		/// The saving options.
		/// </summary>
		[Space(20)]
		public SavingOptions Saving = default;

		/// <summary>
		/// The remote config options.
		/// </summary>
		[Space(20)]
		public RemoteConfigOptions RemoteConfig = default;

		/// <summary>
		/// Every nested options class needs Serializable so Unity stores its fields in this asset
		/// and shows them in the inspector.
		/// </summary>
		[Serializable]
		public class LoggingOptions
		{
			/// <summary>
			/// What logging mode Telrifen should use.
			/// </summary>
			[Tooltip("The amount of logging Telrifen should do. This ONLY effects Telrifen logs.")]
			public Telrifen.Core.LoggingLevel Level = default;
		}

		/// <summary>
		/// These values are read through the Config Manager to switch demo modes and debug
		/// features.
		/// </summary>
		[Serializable]
		public class ConfigurationOptions
		{
			/// <summary>
			/// Here you define the mode the game should be in.
			/// </summary>
			[Tooltip("What mode should the game currently use? Use this & Config Manager to setup a demo mode.")]
			public ConfigManager.ConfigMode ConfigMode = default;

            /// <summary>
            /// Should the game use debug mode? This allows you to show debug features when the value is toggled on.
            /// </summary>
			[Tooltip("Use this & Config Manager to setup and use developer cheats.")]
			public bool DebugMode = default;
		}

		/// <summary>
		/// Each prefab listed here is spawned on Awake. A null or empty array spawns none.
		/// </summary>
		[Serializable]
		public class CustomManagerOptions
		{
			/// <summary>
			/// Here you can put GameObjects with additional Managers on it, and they will be spawned in on Awake.
			/// </summary>
			[Tooltip("Add Custom Managers here to have them be spawned in on Awake.")]
			public GameObject[] Managers = default;
		}

		/// <summary>
		/// LoadingController uses WaitForAudioBanks to decide whether to wait for banks. The
		/// background color fills both the camera and the status indicator outline. A null or
		/// zero-length frame array falls back to the controller's own frames.
		/// </summary>
		[Serializable]
		public class SceneLoadingOptions
		{
			/// <summary>
			/// Here you define where the game should load at the first load.
			/// </summary>
			[Tooltip("What scene should the game load into by default?")]
			public string DefaultSceneName = "";

			/// <summary>
			/// Here you set what transition module should be used.
			/// </summary>
			[Tooltip("What transition module should be used by default?")]
			public GameObject DefaultTransitionPrefab = default;

            /// <summary>
            /// Should the scene loading wait for audio banks to load?
            /// </summary>
            [Tooltip("Should the loading screen wait for the audio banks to load before completing the first load? Any Telrifen audio manager should work out of the box with this feature.")]
			public bool WaitForAudioBanks = default;

			/// <summary>
			/// The color to be used on the loading screen camera's clear flag color.
			/// If you are using WaitForAudioBanks, I would recommend making this the same background color as the FMOD bank loading.
			/// </summary>
			[Tooltip("What color should the loading screen background be? If you are using \"WaitForAudioBanks\", I would recommend making this the same color as the default loading screen.")]
			public Color LoadingSceneBackgroundColor = Color.black;

			/// <summary>
			/// Custom loading animation frames. Make sure to leave this null if you want to use the default.
			/// </summary>
			[Tooltip("This allows you to customize the \"Zs\" animation that occurs on the top left of the screen on first load with your own custom one.")]
			public Sprite[] CustomLoadingAnimatonFrames = default;

			/// <summary>
			/// This is read only by the built-in color fade transition.
			/// </summary>
			[Header("Default Transitions Options")]
			public FadeLoadingTransitionOptions CustomColorFadeLoadingTransition = default;

			[Serializable]
			public class FadeLoadingTransitionOptions
			{
				/// <summary>
				/// The color to be used for CustomColorFadeLoadingTransition.
				/// </summary>
				[Tooltip("This is for the built in \"Custom Color Fade Loading Transition\". This allows you to set what color to use.")]
				public Color CustomFadeColor = Color.black;
			}
		}

		[Serializable]
		public class AchievementOptions
		{
			/// <summary>
			/// The hidden achievement icon.
			/// </summary>
			[Tooltip("The icon to be used for hidden achievements.")]
			public Sprite HiddenAchievementIcon = default;

			/// <summary>
			/// The hidden achievement name.
			/// </summary>
			[Tooltip("The name to be used for hidden achievements.")]
			public string HiddenAchievementName = "???";

			/// <summary>
			/// The hidden achievement description.
			/// </summary>
			[Tooltip("The description to be used for hidden achievements.")]
			public String HiddenAchievementDescription = "?????";

			/// <summary>
			/// An achievement missing from this array is not set up for platform unlocks.
			/// </summary>
			[Tooltip("All the achievements in the game. They must be setup here for them to work with Steam and other platforms.")]
			public AchievementManager.Achievement[] Achievements = default;
		}

		[Serializable]
		public class SavingOptions
		{
            /// <summary>
            /// This starts at 1 and is only ever meant to be raised.
            /// </summary>
            [Tooltip("Increase this number if you want to delete saves on an update.")]
            public int SaveVersion = 1;

            /// <summary>
            /// This applies only in the Unity Editor. It sits apart from the platform-level saving
            /// override.
            /// </summary>
            [Tooltip("Set this prefab if you want to override how the game handles saving files in the Unity Editor.")]
			public GameObject EditorSavingFileModuleOverridePrefab = default;
		}

		/// <summary>
		/// The other fields here only matter when UseRemoteConfig is on.
		/// </summary>
		[Serializable]
		public class RemoteConfigOptions
		{
			/// <summary>
			/// The root URL where the game should look for the remote config file.
			/// </summary>
            [Tooltip("This is where your remote configs are stored.\n\nMake sure this ends with a \"/\" and there's a \"data.json\" in that directory!")]
            public string RootUrl = "";

            /// <summary>
            /// Should versioned remote configs be used? With this, the game will search for a remote config with its version.
            /// </summary>
			[Tooltip("Should the game will search the directory for its current version number as a JSON file?\n\nFor example, if your game's version is \"1.0.0f1\", it will search for \"1.0.0.json\", or if this is an Xbox build, it'll search for \"1.0.0-xbox.json\".\n\nThis is good if you want versioned remote configs.")]
			public bool UseVersionedRemoteConfigs = true;

			/// <summary>
			/// Should versioned remote configs append the platform code?
			/// </summary>
			[Tooltip("This allows you to append the platform code to versioned remote configs, so you can have versioned remote configs to specific platforms.")]
			public bool AppendPlatformCodeToVersionedRemoteConfigs = true;

			/// <summary>
			/// Should remote config be used? If this is disabled, the game will not attempt to download the remote config.
			/// </summary>
			[Tooltip("Should the game attempt to download a remote config?")]
			public bool UseRemoteConfig = false;

			/// <summary>
			/// Should the game cache the remote config? This keeps it saved on the platform and however Unity PlayerPrefs can store info.
			/// </summary>
			[Tooltip("Should the game cache and store the remote config?")]
			public bool CacheRemoteConfig = true;

			/// <summary>
			/// Should the game use production remote config when in debug mode? If this is off, it'll use the production URL, but with "-debug" appended to the end.
			/// </summary>
			[Tooltip("Toggle this on if you want to test with the production remote config.\n\nIf this is off, when the game is in debug mode, it will use debug remote config which is the same, only with \"-debug\" added to the end of it.")]
			public bool DebugModeUsesProductionRemoteConfig = false;
		}

		/// <summary>
		/// The header is only an inspector label above the project name.
		/// </summary>
		[Header("Telrifen v4.3.1")]
		[Tooltip("The name of the project. This should NOT CHANGE after you set it, due to save files using this to verify you're using the right save file for the right game. I recommend you set this to an internal project name, such as \"turnip\" or \"squid\".")]
		public string Project = "unnamed";
    }
}
