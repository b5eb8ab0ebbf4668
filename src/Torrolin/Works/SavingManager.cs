/*
 * Keeps save files in memory as JSON objects keyed by file name, and reads and writes them through
 * a path module and a file module instantiated at Start. Start picks the modules, fetches the save
 * path and sets ready; the next Update fires OnReady once. Load, Save and Wipe do nothing before
 * ready, while SetData and the getters work on the in-memory dictionary at any time. Each file
 * carries the project name and save version, written on creation and on every save, and Load
 * discards files whose stamp does not match this build.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Leguar.TotalJSON;

namespace Torrolin.Works {
	public class SavingManager : Singleton<SavingManager> {

		public enum SavingFileModuleLog { Success, NoFileFound, CorruptedData };

		[Header("Default Modules")]
		[SerializeField] private GameObject defaultSavingFileModulePrefab;
		[SerializeField] private GameObject defaultSavingPathModulePrefab;

		[Header("Events")]
		public UnityEvent OnReady;
		public UnityEvent OnSave;

		// Saving modules.
		Modules.SavingPathModuleBase savingPathModule;
		Modules.SavingFileModuleBase savingFileModule;

		// Key names.
		private const string TELRIFEN_KEY_PROJECT = "telrifen_project";
		private const string TELRIFEN_KEY_SAVE_VERSION = "telrifen_save_version";

		// Variables.
		private bool ready = false;
		private Dictionary<string, JSON> saveFiles = new Dictionary<string, JSON>();
		private string path = "";
		private bool calledOnReady;

		private void Start() {
			if (Telrifen.PlatformOptions.Saving.SavingPathModuleOverridePrefab == null)
				savingPathModule = Instantiate(defaultSavingPathModulePrefab, transform).GetComponent<Modules.SavingPathModuleBase>();
			else
				savingPathModule = Instantiate(Telrifen.PlatformOptions.Saving.SavingPathModuleOverridePrefab, transform).GetComponent<Modules.SavingPathModuleBase>();

			// In the editor an editor override takes priority; otherwise a platform override is
			// used, else the default prefab.
			if (Application.isEditor && Telrifen.Options.Saving.EditorSavingFileModuleOverridePrefab != null)
				savingFileModule = Instantiate(Telrifen.Options.Saving.EditorSavingFileModuleOverridePrefab, transform).GetComponent<Modules.SavingFileModuleBase>();
			else if (Telrifen.PlatformOptions.Saving.SavingFileModuleOverridePrefab == null)
				savingFileModule = Instantiate(defaultSavingFileModulePrefab, transform).GetComponent<Modules.SavingFileModuleBase>();
			else
				savingFileModule = Instantiate(Telrifen.PlatformOptions.Saving.SavingFileModuleOverridePrefab, transform).GetComponent<Modules.SavingFileModuleBase>();

			path = savingPathModule.GetPath();
			ready = true;
		}

		private void Update() {
			// Fired from Update so it happens after Start has set ready; calledOnReady keeps it to
			// a single invocation.
			if (ready && !calledOnReady) {
				OnReady.Invoke();
				calledOnReady = true;
			}
		}

		public void Load(string _filename) {
			if (ready) {
				SavingFileModuleLog log = SavingFileModuleLog.NoFileFound;
				JSON loadedData = savingFileModule.Load(_filename, path, out log);

				// Any outcome other than Success, whether a missing file or corrupted data, yields
				// a fresh empty file.
				if (log != SavingFileModuleLog.Success) {
					loadedData = CreateNewSaveFile();
					Telrifen.Core.LogWarning("There was an issue loading save file \"" + _filename + "\". Loading an empty save file.", gameObject);
				} else {
					// Check for incompatible file.
					if (Telrifen.Options.Project != loadedData.GetString(TELRIFEN_KEY_PROJECT)) {
						loadedData = CreateNewSaveFile();
						Telrifen.Core.LogWarning("Save file \"" + _filename + "\" has incompatible meta data (Wrong game). Loading an empty save file.", gameObject);
					} if (Telrifen.Options.Saving.SaveVersion > loadedData.GetInt(TELRIFEN_KEY_SAVE_VERSION)) {
						loadedData = CreateNewSaveFile();
						Telrifen.Core.LogWarning("Save file \"" + _filename + "\" has incompatible meta data (Outdated save version). Loading an empty save file.", gameObject);
					}
				}

				if (saveFiles.ContainsKey(_filename))
					saveFiles[_filename] = loadedData;
				else
					saveFiles.Add(_filename, loadedData);

				Telrifen.Core.Log("Loaded save file \"" + _filename + "\" at \"" + path + "\".", gameObject);
			}
		}

		public void Save(string _filename) {
			if (ready) {
				// Loading first keeps the file's existing contents from disk rather than writing
				// only the stamps.
				if (!saveFiles.ContainsKey(_filename))
					Load(_filename);

				// Save the project and save version that are used in this build.
				saveFiles[_filename].AddOrReplace(TELRIFEN_KEY_PROJECT, Telrifen.Options.Project);
				saveFiles[_filename].AddOrReplace(TELRIFEN_KEY_SAVE_VERSION, Telrifen.Options.Saving.SaveVersion);

				SavingFileModuleLog log = SavingFileModuleLog.NoFileFound;

				savingFileModule.Save(_filename, path, saveFiles[_filename], out log);
				Telrifen.Core.Log("Wrote save file \"" + _filename + "\" to \"" + path + "\".", gameObject);

				OnSave.Invoke();
			}
		}

		public void Wipe(string _filename) {
			if (ready) {
				// Resets only the in-memory copy; the file on disk changes on the next Save.
				if (!saveFiles.ContainsKey(_filename))
					saveFiles.Add(_filename, CreateNewSaveFile());
				else
					saveFiles[_filename] = CreateNewSaveFile();
			}
		}

		public void SetData(string _filename, string _key, object _value) {
			// Creates a fresh entry without reading from disk; a later Save then sees the entry
			// and skips Load, so the written file holds only the stamps and the data set since.
			if (!saveFiles.ContainsKey(_filename))
				saveFiles.Add(_filename, CreateNewSaveFile());

			saveFiles[_filename].AddOrReplace(_key, _value);
		}

		public float GetDataAsFloat(string _filename, string _key, float _fallback = 0f) {
			// Returns the fallback when the file was never loaded or created, or lacks the key.
			if (saveFiles.ContainsKey(_filename) && saveFiles[_filename].ContainsKey(_key))
				return saveFiles[_filename].GetFloat(_key);
			else
				return _fallback;
		}

		public int GetDataAsInt(string _filename, string _key, int _fallback = 0) {
			if (saveFiles.ContainsKey(_filename) && saveFiles[_filename].ContainsKey(_key))
				return saveFiles[_filename].GetInt(_key);
			else
				return _fallback;
		}

		public string GetDataAsString(string _filename, string _key, string _fallback) {
			if (saveFiles.ContainsKey(_filename) && saveFiles[_filename].ContainsKey(_key))
				return saveFiles[_filename].GetString(_key);
			else
				return _fallback;
		}

		public bool GetDataAsBool(string _filename, string _key, bool _fallback = false) {
			if (saveFiles.ContainsKey(_filename) && saveFiles[_filename].ContainsKey(_key))
				return saveFiles[_filename].GetBool(_key);
			else
				return _fallback;
		}

		private JSON CreateNewSaveFile() {
			JSON newFile = new JSON();
			newFile.Add(TELRIFEN_KEY_PROJECT, Telrifen.Options.Project);
			newFile.Add(TELRIFEN_KEY_SAVE_VERSION, Telrifen.Options.Saving.SaveVersion);
			return newFile;
		}

	}

}
