/*
 * Lets a controller player scroll a ScrollRect's content with the vertical aim axis. Setup assigns
 * the player and activates scrolling; Reset clears the player and deactivates it. Each frame, if
 * that player is not on keyboard or mouse and the axis passes the dead zone, the content moves at
 * 350 units per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionScrollParentController : MonoBehaviour
{
	private const float SCROLL_SPEED = 350f;

	[Header("Values")]
	[SerializeField]
	private ScrollRect scrollRect;

	/// <summary>
	/// -1 means no player is assigned; Update then does nothing even if active is set.
	/// </summary>
	[SerializeField]
	private int localPlayerIndex = -1;

	[SerializeField]
	private bool active;

	private RectTransform scrollRectTransform;

	private void Start()
	{
		if (scrollRect != null)
		{
			scrollRectTransform = scrollRect.content.GetComponent<RectTransform>();
			if (scrollRect.verticalScrollbar != null)
			{
				// In Unity a vertical scrollbar value of 1 is the top, so the list starts scrolled
				// to its beginning.
				scrollRect.verticalScrollbar.value = 1f;
			}
		}
	}

	private void Update()
	{
		if (active && localPlayerIndex != -1)
		{
			ScrollLogic();
		}
	}

	private void ScrollLogic()
	{
		if (!(scrollRect != null) || Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localPlayerIndex))
		{
			return;
		}
		float deadZoneValue = Singleton<InputHandlerManager>.Instance.GetDeadZoneValue();
		if (Singleton<InputHandlerManager>.Instance.GetAxisAimVertical(localPlayerIndex) > deadZoneValue)
		{
			// Pushing up lowers the content's anchored y, moving the view toward the top. At 60
			// fps this is 350 / 60, about 5.8 units per frame.
			scrollRectTransform.anchoredPosition -= new Vector2(0f, SCROLL_SPEED * Time.deltaTime);
		}
		else if (Singleton<InputHandlerManager>.Instance.GetAxisAimVertical(localPlayerIndex) < 0f - deadZoneValue)
		{
			scrollRectTransform.anchoredPosition += new Vector2(0f, SCROLL_SPEED * Time.deltaTime);
		}
		scrollRectTransform.anchoredPosition = new Vector2(scrollRectTransform.anchoredPosition.x, scrollRectTransform.anchoredPosition.y);
	}

	public void Setup(int _localPlayerIndex)
	{
		localPlayerIndex = _localPlayerIndex;
		active = true;
	}

	/// <summary>
	/// Unity also calls a method named Reset in the editor when the component is reset, which here
	/// returns it to the inactive, unassigned state.
	/// </summary>
	public void Reset()
	{
		localPlayerIndex = -1;
		active = false;
	}
}
