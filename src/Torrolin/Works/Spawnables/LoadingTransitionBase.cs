using UnityEngine;

namespace Torrolin.Works.Spawnables
{
    /// <summary>
    /// The loading transition abstract class.
    /// </summary>
    public abstract class LoadingTransitionBase : MonoBehaviour
    {
        /// <summary>
        /// The time the loading screen should hold for once closed.
        /// </summary>
        [Header("Holding"), SerializeField]
        protected float holdTime = default;

        /// <summary>
        /// This starts false. Subclasses must call Closed when closing finishes, even for an
        /// instant close, or the controller waits forever. They must call Opened after opening for
        /// the same reason.
        /// </summary>
        private bool isClosed = default;

        /// <summary>
        /// You should use this function to open the screen (for example, animating paralax'd background images).
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// You should use this function to close the screen (for example, animating paralax'd background images).
        /// </summary>
        /// <param name="_instant">Should the closing happen instantly?</param>
        public abstract void Close(bool _instant);

        /// <summary>
        /// Signal to the LoadingController that opening is complete with this function.
        /// </summary>
        public void Opened()
        {
            isClosed = false;
        }

        /// <summary>
        /// Signal to the LoadingController that closing is complete with this function.
        /// </summary>
        public void Closed()
        {
            isClosed = true;
        }

        /// <summary>
        /// If the screen is fully closed and not open.
        /// </summary>
        /// <returns>If the screen is fully closed</returns>
        public bool IsClosed()
        {
            // This reports only the last Opened or Closed call, not any animation state.
            return isClosed;
        }

        /// <summary>
        /// Get the amount of time to hold in the loading screen.
        /// </summary>
        /// <returns>The amount of time to hold.</returns>
        public float GetHoldTime()
        {
            return holdTime;
        }
    }
}
