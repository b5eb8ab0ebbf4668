/*
 * Drives Time.timeScale from two stop sources, a pause flag and a time-stopping object, and counts
 * a few frames after time resumes. Each frame, Update moves the scale between zero and the
 * default, but only when it sits at one of those two values, so other scales are left alone. It
 * also fetches a date and time from a web API named in the remote config, for comparing against
 * timestamps stored there.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

using Leguar.TotalJSON;

namespace Torrolin.Works {

	public class TimeManager : Singleton<TimeManager> {

		/// <summary>
		/// Number of frames GetFrameBuffering stays true after time resumes.
		/// </summary>
		private const int BUFFER_FRAMES = 8;

		private float defaultTimeScale = 1.0f;

		bool paused = false;
		GameObject objectStoppingTime;

		int currentFrameBuffer = 0;

		System.DateTime internetDateTime;
		bool downloadedInternetDateTime = false;
		bool fetchingInternetDateTime = false;

		private void Update() {
			if (paused || objectStoppingTime != null) {
				// Only a scale at the default is stopped, and only zero is restored; a custom
				// scale such as 0.5 with default 1 is left untouched.
				if (Time.timeScale == defaultTimeScale)
					Time.timeScale = 0.0f;
			} else {
				if (Time.timeScale == 0.0f)
					Time.timeScale = defaultTimeScale;
			}

			if (GetTimeStopped()) {
				// Held at 8 while stopped, then counts down one per frame, so GetFrameBuffering is
				// true for 8 frames after resuming.
				currentFrameBuffer = BUFFER_FRAMES;
			} else {
				if (currentFrameBuffer > 0) {
					currentFrameBuffer--;
				}
			}
		}

		public void SetDefaultTimeScale(float _value) {
			// Running at default 1 and setting 2 moves the scale to 2; if time is stopped at 0,
			// the scale stays 0 and Update restores it to 2 later.
			if (Time.timeScale == defaultTimeScale)
				Time.timeScale = _value;

			defaultTimeScale = _value;
		}

		public bool GetTimeStopped() {
			// True for any scale other than the default, not only zero.
			return Time.timeScale == defaultTimeScale ? false : true;
		}

		public bool GetTimeStoppedByObject() {
			return objectStoppingTime != null;
		}

		public void SetObjectStoppingTime(GameObject _gameObject) {
			objectStoppingTime = _gameObject;
		}

		public void ResetTime() {
			paused = false;
			SetObjectStoppingTime(null);
			Time.timeScale = defaultTimeScale;
		}

		public void TogglePause() {
			if (paused)
				Unpause();
			else
				Pause();
		}

		public void Pause(bool _overrideTime = false) {
			if (!paused && !Singleton<LoadingManager>.Instance.GetLoading()) {
				// The override pauses even while an object stops time; otherwise pausing is
				// refused while time is already stopped. Both paths are blocked during loading.
				if (_overrideTime)
					paused = true;
				else if (!GetTimeStopped() && objectStoppingTime == null)
					paused = true;
			}
		}

		public void Unpause() {
			if (paused && !Singleton<LoadingManager>.Instance.GetLoading())
				paused = false;
		}

		public bool GetPaused() {
			return paused;
		}

		public bool GetFrameBuffering() {
			return currentFrameBuffer > 0 ? true : false;
		}

		/*
			Time from internet.
		*/

		public void FetchInternetDateTime() {
			if (!fetchingInternetDateTime)
				StartCoroutine(DownloadInternetDateTime());
		}

		private IEnumerator DownloadInternetDateTime() {
			// Cleared at the start so HasDownloadedInternetDateTime stays false during a fetch and
			// after a failed one.
			downloadedInternetDateTime = false;
			fetchingInternetDateTime = true;

			if (Singleton<RemoteConfigManager>.Instance.IsOffline()) {
				Telrifen.Core.LogWarning("Can't fetch internet time since the user is currently offline!", gameObject);
			} else {
				string apiUrl = (string)Singleton<RemoteConfigManager>.Instance.GetData("time_api_url", "");
				string apiKey = (string)Singleton<RemoteConfigManager>.Instance.GetData("time_api_key", "");

				if (apiUrl != "" && apiKey != "") {
					using (UnityWebRequest webRequest = UnityWebRequest.Get(apiUrl)) {
						yield return webRequest.SendWebRequest();

						// Split the url in portions to get the file name.
						string[] uriSplit = apiUrl.Split('/');
						int splitIndex = uriSplit.Length - 1;

						if (webRequest.error == null) {
							// Download successfull!
							Telrifen.Core.Log("Downloaded \"" + uriSplit[splitIndex] + "\"! Fetching date time from it...", gameObject);

							try {
								JSON jsonData = JSON.ParseString(webRequest.downloadHandler.text);
								// The response JSON's value under the configured key is parsed as
								// the date and time.
								internetDateTime = System.DateTime.Parse(jsonData.GetString(apiKey));
								downloadedInternetDateTime = true;
							} catch {
								Telrifen.Core.LogWarning("Something went wrong reading and parsing the datetime.", gameObject);
							}
						} else {
							// Download failed!
							Telrifen.Core.LogWarning("Failed to fetch internet date time... Web request returned this error: \"" + webRequest.error + "\".", gameObject);
						}
					}
				} else {
					Telrifen.Core.LogWarning("To fetch internet date time, you need to have \"time_api_url\" and \"time_api_key\" in your remote config!", gameObject);
				}
			}

			fetchingInternetDateTime = false;
		}

		public System.DateTime GetInternetDateTime() {
			return internetDateTime;
		}

		public bool HasDownloadedInternetDateTime() {
			return downloadedInternetDateTime;
		}

		public bool IsFetchingInternetDateTime() {
			return fetchingInternetDateTime;
		}

		// Notice: This method will return the fallback if the user does not have an internet connection!
		public bool IsPastRemoteConfigTime(string _key, bool _fallback) {
			if (!Singleton<RemoteConfigManager>.Instance.IsOffline()) {
				if (downloadedInternetDateTime) {
					// "null" marks a missing key, which returns the fallback.
					string data = (string)Singleton<RemoteConfigManager>.Instance.GetData(_key, "null");

					if (data != "null") {
						System.DateTime configDateTime = System.DateTime.Now;
						try {
							configDateTime = System.DateTime.Parse(data);
						} catch {
							Telrifen.Core.LogWarning("Data isn't a valid datetime!", gameObject);
							return _fallback;
						}

						// True once the fetched time is equal to or later than the config time.
						if (internetDateTime >= configDateTime) {
							return true;
						} else {
							return false;
						}
					}
				} else
					Telrifen.Core.LogWarning("Can't compare a remote config time to internet time since the game hasn't fetched internet time yet! Always check to see if it's downloaded before running this check!", gameObject);
			}

			return _fallback;
		}

	}

}
