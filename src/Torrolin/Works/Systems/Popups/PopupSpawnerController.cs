/*
 * Holds at most one popup, instantiated under its own transform, and registers itself with
 * PopupManager on Start so popups can be requested from anywhere; a time-stopping popup becomes
 * the TimeManager's time-stopping object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Torrolin.Works.Spawnables;

namespace Torrolin.Works.Systems.Popups {

	public class PopupSpawnerController : MonoBehaviour {

		[Header("References")]
		[SerializeField]private EventSystem eventSystem;

		PopupBase currentPopup;
		bool currentPopupStopsTime;

		private void Start() {
			Singleton<PopupManager>.Instance.ConnectPopupSpawner(this);
		}

		public bool SpawnPopup(GameObject _popupPrefab, bool _stopTime = true) {
			// Refused while another popup exists, or while paused unless the popup does not stop
			// time.
			if (currentPopup == null && (!Singleton<TimeManager>.Instance.GetPaused() || !_stopTime)) {
				// Instantiate.
				currentPopup = Instantiate(_popupPrefab, transform).GetComponent<PopupBase>();

				// Setup.
				currentPopup.Setup(eventSystem);

				currentPopupStopsTime = _stopTime;
				if (_stopTime)
					Singleton<TimeManager>.Instance.SetObjectStoppingTime(currentPopup.gameObject);

				return true;
			}

			return false;
		}

		public void LosePopup() {
			if (currentPopup != null) {
				// Only drops the reference; the time stop is released only if this popup took it.
				currentPopup = null;
				if (currentPopupStopsTime)
					Singleton<TimeManager>.Instance.SetObjectStoppingTime(null);
				currentPopupStopsTime = false;
			}
		}

		public PopupBase GetCurrentPopup() {
			return currentPopup;
		}

		public void SetEventSystem(EventSystem _eventSystem) {
			eventSystem = _eventSystem;
		}

	}

}
