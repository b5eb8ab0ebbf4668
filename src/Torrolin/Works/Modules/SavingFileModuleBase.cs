using Leguar.TotalJSON;
using UnityEngine;

namespace Torrolin.Works.Modules
{
	/// <summary>
	/// The base class for saving file modules.
	/// </summary>
	public abstract class SavingFileModuleBase : MonoBehaviour
	{
		/// <summary>
		/// The file extension.
		/// </summary>
		[Header("File Extension"), SerializeField]
		private string fileExtension = "";

		/// <summary>
		/// Load a JSON object from the path and filename and return a JSON object reference.
		/// </summary>
		/// <param name="_filename">The filename of the save file.</param>
		/// <param name="_path">The path of the save file.</param>
		/// <returns>The JSON object.</returns>
		public abstract JSON Load(string _filename, string _path, out SavingManager.SavingFileModuleLog _log);

		/// <summary>
		/// Save a JSON object to the path and filename.
		/// </summary>
		/// <param name="_filename">The filename of the save file.</param>
		/// <param name="_path">The path of the save file.</param>
		/// <param name="_saveFile">The JSON object save file.</param>
		public abstract void Save(string _filename, string _path, JSON _saveFile, out SavingManager.SavingFileModuleLog _log);

		/// <summary>
		/// Return the file extension that should be used on this platform.
		/// </summary>
		/// <returns>The file extension that should be used.</returns>
		public string GetFileExtension()
		{
			// The extension is returned exactly as entered in the inspector. It defaults to empty,
			// so a module left unset adds no extension here.
			return fileExtension;
		}
	}
}
