using UnityEngine;

namespace Torrolin.Works.Modules
{
    /// <summary>
    /// The base class for saving file path modules.
    /// </summary>
    public abstract class SavingPathModuleBase : MonoBehaviour
    {
        /// <summary>
        /// Return the path where save files should be saved at. This is called in the SavingManager, and not throughout the rest of the game, so it can be used for modifying path access that games should not know about, such as port updating.
        /// </summary>
        /// <returns>The path.</returns>
        public abstract string GetPath();
    }
}
