/*
 * Downloads two JSON configs one after the other, an unversioned one and optionally one tied to
 * the app version, and exposes their values by key. Start launches the loader coroutine, which
 * starts each download and waits on the shared loading flag before moving on, then clears
 * downloading. A reply that parses is cached in PlayerPrefs, while a failed request or parse falls
 * back to that cache. An empty or unreadable cache leaves an empty dictionary. Lookups prefer
 * versioned values over unversioned ones.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using Leguar.TotalJSON;

namespace Torrolin.Works {

	public class RemoteConfigManager : Singleton<RemoteConfigManager> {

		public enum RemoteConfigStatus { AttemptingDownload, Downloaded, LoadedLocalCache, Failed };

		/// <summary>
		/// downloading starts true so IsDownloading reports true from creation until both loads
		/// finish; Start clears it at once when remote config is disabled.
		/// </summary>
		[Header("Status")]
		[SerializeField][ReadOnly] private bool downloading = true;
		[SerializeField][ReadOnly] private bool offline = false;
		[SerializeField][ReadOnly] private bool loading = false;
		[SerializeField][ReadOnly] private RemoteConfigStatus status;

		// The unversioned remote config. Applies to all game builds.
		private Dictionary<string, object> remoteConfig = new Dictionary<string, object>();

		// The versioned remote config. Only applies to builds of the current game version.
		private Dictionary<string, object> versionedRemoteConfig = new Dictionary<string, object>();

		private void Start() {
			if (Telrifen.Options.RemoteConfig.UseRemoteConfig) {
				StartCoroutine(LoadRemoteConfigs());
			} else {
				offline = true;
				downloading = false;
			}
		}

		private string GetUrl() {
			// Debug builds read the debug file unless the option forces the production file.
			return Singleton<ConfigManager>.Instance.GetDebug() && !Telrifen.Options.RemoteConfig.DebugModeUsesProductionRemoteConfig
				? Telrifen.Options.RemoteConfig.RootUrl + "data-debug.json"
				: Telrifen.Options.RemoteConfig.RootUrl + "data.json";
		}

		private string GetVersionUrl() {
			// With no platform code this yields RootUrl + "1.2.json" for version 1.2, or RootUrl +
			// "1.2-debug.json" in debug; an empty platform code is never appended.
			string result = Telrifen.Options.RemoteConfig.RootUrl + Application.version;

			if (Telrifen.Options.RemoteConfig.AppendPlatformCodeToVersionedRemoteConfigs && Telrifen.GetPlatformCode() != "")
				result += Telrifen.GetPlatformCode();

			result += Singleton<ConfigManager>.Instance.GetDebug() && !Telrifen.Options.RemoteConfig.DebugModeUsesProductionRemoteConfig
				? "-debug.json"
				: ".json";

			return result;
		}

		private IEnumerator LoadRemoteConfigs() {
			status = RemoteConfigStatus.AttemptingDownload;
			// StartCoroutine runs DownloadRemoteConfig up to its first yield immediately, so
			// loading is already true when the wait loop first checks it.
			StartCoroutine(DownloadRemoteConfig(GetUrl()));
			while (loading) yield return 0;

			// The versioned download starts only after the unversioned one has finished, because
			// both share the single loading flag.
			if (Telrifen.Options.RemoteConfig.UseVersionedRemoteConfigs) {
				StartCoroutine(DownloadRemoteConfig(GetVersionUrl(), true));
				while (loading) yield return 0;
			}

			downloading = false;
		}

		// Versioned remote configs are for remote configs that are for a specific game version.
		private IEnumerator DownloadRemoteConfig(string _uri, bool _versioned = false) {
			loading = true;

			using (UnityWebRequest webRequest = UnityWebRequest.Get(_uri)) {
				yield return webRequest.SendWebRequest();

				// Split the url in portions to get the file's name.
				string[] uriSplit = _uri.Split('/');
				int splitIndex = uriSplit.Length - 1;

				// Json dictionary.
				Dictionary<string, object> jsonDictionary = new Dictionary<string, object>();

				bool downloaded = false;
				if (webRequest.error == null) {
					// Download successfull!
					Telrifen.Core.Log("Downloaded \"" + uriSplit[splitIndex] + "\"! Caching and converting it now...", gameObject);
					// The raw text is cached only after it parses, so the fallback next time is
					// always a readable reply; a reply that doesn't parse falls back to the cache.
					try {
						jsonDictionary = JSON.ParseString(webRequest.downloadHandler.text).AsDictionary();
						CacheRemoteConfig(webRequest.downloadHandler.text, _versioned);
						status = RemoteConfigStatus.Downloaded;
						downloaded = true;
					} catch (System.Exception e) {
						Telrifen.Core.LogWarning("Unable to parse the remote config at \"" + _uri + "\": " + e.Message + "\n\nLoading cached data.", gameObject);
					}
				} else {
					// Download fail!
					Telrifen.Core.LogWarning("Failed to download the remote config at \"" + _uri + "\"... Web request returned this error: \"" + webRequest.error + "\"\n\nLoading cached data.", gameObject);
				}

				// Reached both on a request error and on a reply that failed to parse.
				if (!downloaded) {
					// Load cached data.
					string cacheData = GetCachedRemoteConfig(_versioned);
					if (cacheData == "") {
						// Only the unversioned config decides Failed and offline; a missing
						// versioned cache just leaves its dictionary empty.
						if (!_versioned) {
							status = RemoteConfigStatus.Failed;
							offline = true;
						}
					} else {
						try {
							jsonDictionary = JSON.ParseString(cacheData).AsDictionary();
							// This runs for either config, so after both loads the status shows
							// the versioned outcome unless that load found no cache.
							status = RemoteConfigStatus.LoadedLocalCache;
							offline = true;
						} catch (System.Exception e) {
							Telrifen.Core.LogWarning("Unable to parse the cached remote config: " + e.Message, gameObject);
							if (!_versioned) {
								status = RemoteConfigStatus.Failed;
								offline = true;
							}
						}
					}
				}

				// Set the remote config.
				if (_versioned) {
					// The previous dictionary is always replaced, with an empty one when both
					// download and cache failed.
					versionedRemoteConfig = jsonDictionary;
				} else {
					remoteConfig = jsonDictionary;
				}
				loading = false;
			}
		}

		private void CacheRemoteConfig(string _json, bool _versioned = false) {
			if (Telrifen.Options.RemoteConfig.CacheRemoteConfig) {
				if (_json != "") {
					// Versioned and unversioned text go under separate keys; the versioned copy
					// also records the app version it came from.
					PlayerPrefs.SetString(_versioned ? "versioned_remote_config" : "remote_config", _json);

					if (_versioned)
						PlayerPrefs.SetString("versioned_remote_config_version", Application.version);

					Telrifen.Core.Log("Successfully cached the remote config!", gameObject);
				} else
					Telrifen.Core.LogWarning("Unable to cache the remote config, as there isn't any!", gameObject);
			}
		}

		private string GetCachedRemoteConfig(bool _versioned = false) {
			if (Telrifen.Options.RemoteConfig.CacheRemoteConfig) {
				if (_versioned) {
					// The "null" default means a never-cached versioned config fails this check
					// and yields an empty string, as does one cached under another app version.
					if (PlayerPrefs.GetString("versioned_remote_config_version", "null") == Application.version) {
						Telrifen.Core.Log("Successfully loaded the cached versioned remote config!", gameObject);
						return PlayerPrefs.GetString("versioned_remote_config", "");
					} else {
						Telrifen.Core.LogWarning("Cached versioned remote config is incompatible... Returning null.", gameObject);
						return "";
					}
				} else {
					Telrifen.Core.Log("Successfully loaded cached remote config!", gameObject);
					return PlayerPrefs.GetString("remote_config", "");
				}
			} else return "";
		}

		public object GetData(string _key, object _fallback) {
			// A key present in both configs returns the versioned value; the fallback is returned
			// only when neither has the key. Versioned values are skipped entirely when that
			// option is off.
			object data = null;
			if (Telrifen.Options.RemoteConfig.UseVersionedRemoteConfigs && versionedRemoteConfig.ContainsKey(_key)) {
				versionedRemoteConfig.TryGetValue(_key, out data);
				return data;
			} else if (remoteConfig.ContainsKey(_key)) {
				remoteConfig.TryGetValue(_key, out data);
				return data;
			} else return _fallback;
		}

		public bool IsOffline() {
			// Offline covers remote config being disabled, a cache fallback of either config, and
			// a failed unversioned load.
			return !Telrifen.Options.RemoteConfig.UseRemoteConfig || offline;
		}

		public bool IsDownloading() {
			return Telrifen.Options.RemoteConfig.UseRemoteConfig && downloading;
		}

		public RemoteConfigStatus GetStatus() {
			return status;
		}

	}

}
