using UnityEngine;
using UnityEngine.EventSystems;

namespace Torrolin.Works.Spawnables
{
	/// <summary>
	/// The base class for all popups.
	/// </summary>
	public abstract class PopupBase : MonoBehaviour
	{
		/// <summary>
		/// This stays null until Setup is called, so GetEventSystem returns null before then.
		/// </summary>
		private EventSystem eventSystem = default;

		/// <summary>
		/// Destroys this object. Use this to close the popup.
		/// </summary>
		public abstract void Nuke();

		/// <summary>
		/// Sets up the event system reference of the popup.
		/// </summary>
		public virtual void Setup(EventSystem _eventSystem)
		{
			eventSystem = _eventSystem;
		}

		/// <summary>
		/// Get the event system reference of the popup.
		/// </summary>
		/// <returns>Event system reference of the popup.</returns>
		public EventSystem GetEventSystem()
		{
			return eventSystem;
		}
	}
}
