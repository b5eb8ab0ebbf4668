using UnityEngine;

namespace Torrolin.Works.Modules
{
    /// <summary>
    /// The default saving path module: save files live in the platform's persistent data folder.
    /// </summary>
    public class SavingPathModule : SavingPathModuleBase
    {
        public override string GetPath()
        {
            return Application.persistentDataPath;
        }
    }
}
