/*
 * Each frame, shows a keyboard or a controller sprite on this Image, depending on whether the
 * player now controlling the menus is using keyboard or mouse.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlIconController : MonoBehaviour
{
	[Header("Sprites")]
	[SerializeField]
	private Sprite sprKeyboard;

	[SerializeField]
	private Sprite sprController;

	private Image im;

	private void Awake()
	{
		im = GetComponent<Image>();
	}

	private void Update()
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
		{
			im.sprite = sprKeyboard;
		}
		else
		{
			im.sprite = sprController;
		}
		// Hides the Image when the chosen sprite is unassigned, so an empty slot never draws a
		// blank white box.
		im.enabled = im.sprite != null;
	}
}
