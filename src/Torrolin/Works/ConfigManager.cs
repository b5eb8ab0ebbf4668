using UnityEngine;
using UnityEngine.SceneManagement;

namespace Torrolin.Works
{
    /// <summary>
    /// Manages configuration settings, such as a currently set config mode or debug, and returns those to check any functionality
    /// that you might need to toggle to a game.
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        /// <summary>
        /// Serialized by value in the options asset, so new modes go at the end. Normal adds no
        /// suffix to the compiled version.
        /// </summary>
        public enum ConfigMode
        {
            Normal,
            Demo,
            Showcase,
            Beta
        }

        /// <summary>
        /// Gets the current mode as a ConfigMode enum.
        /// </summary>
        public ConfigMode GetMode()
        {
            return Telrifen.Options.Configuration.ConfigMode;
        }

        /// <summary>
        /// Returns if debug mode is true or false.
        /// </summary>
        public bool GetDebug()
        {
            // Any editor run counts as debug, whatever the option says. Only player builds read
            // DebugMode.
            if(UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == RuntimePlatform.OSXEditor
                || UnityEngine.Application.platform == RuntimePlatform.LinuxEditor)
            {
                return true;
            }
            else
            {
                return Telrifen.Options.Configuration.DebugMode;
            }
        }
    }
}
