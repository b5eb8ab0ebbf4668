using System.IO;
using Leguar.TotalJSON;

namespace Torrolin.Works.Modules
{
    /// <summary>
    /// The default saving file module: one JSON text file per save name, in the given path, with
    /// this module's file extension.
    /// </summary>
    public class SavingFileModule : SavingFileModuleBase
    {
        /// <summary>
        /// A missing file answers NoFileFound and text that is not a JSON object answers
        /// CorruptedData; both return null, and SavingManager then starts an empty file.
        /// </summary>
        public override JSON Load(string _filename, string _path, out SavingManager.SavingFileModuleLog _log)
        {
            string file = GetFile(_filename, _path);

            if (!File.Exists(file))
            {
                _log = SavingManager.SavingFileModuleLog.NoFileFound;
                return null;
            }

            try
            {
                JSON loaded = JSON.ParseString(File.ReadAllText(file));
                _log = SavingManager.SavingFileModuleLog.Success;
                return loaded;
            }
            catch (System.Exception)
            {
                _log = SavingManager.SavingFileModuleLog.CorruptedData;
                return null;
            }
        }

        public override void Save(string _filename, string _path, JSON _saveFile, out SavingManager.SavingFileModuleLog _log)
        {
            string file = GetFile(_filename, _path);

            Directory.CreateDirectory(_path);
            File.WriteAllText(file, _saveFile.CreateString());
            _log = SavingManager.SavingFileModuleLog.Success;
        }

        private string GetFile(string _filename, string _path)
        {
            return Path.Combine(_path, _filename + GetFileExtension());
        }
    }
}
