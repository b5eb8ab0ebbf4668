/*
 * Forwards popup requests to whichever spawner last registered itself, so callers need no
 * reference to the scene's spawner; with none connected, creating reports false, losing does
 * nothing and the current popup is null.
 */
using Torrolin.Works.Systems.Popups;
using Torrolin.Works.Spawnables;

using UnityEngine;

namespace Torrolin.Works {

	public class PopupManager : Singleton<PopupManager> {

		private PopupSpawnerController currentPopupSpawnerController;

		/// <summary>
		/// A later call replaces the earlier spawner.
		/// </summary>
		public void ConnectPopupSpawner(PopupSpawnerController _popupSpawnerController) {
			currentPopupSpawnerController = _popupSpawnerController;
		}

		public bool DoesPopupSpawnerExist() {
			return currentPopupSpawnerController != null;
		}

		public bool CreatePopup(GameObject _popupPrefab, bool _stopTime = true) {
			return DoesPopupSpawnerExist() && currentPopupSpawnerController.SpawnPopup(_popupPrefab, _stopTime);
		}

		public void LosePopup() {
			if (DoesPopupSpawnerExist())
				currentPopupSpawnerController.LosePopup();
		}

		public PopupBase GetCurrentPopup() {
			return DoesPopupSpawnerExist() ? currentPopupSpawnerController.GetCurrentPopup() : null;
		}

	}

}
