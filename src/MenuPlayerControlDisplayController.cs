/*
 * Shows a badge with the character icon, name and colour of the local player who controls the
 * menus. It appears only in local multiplayer, while in a menu or paused, in the game or room
 * state, and not after game over. While the badge is hidden, any menu control that has disabled
 * the other controllers is ended.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuPlayerControlDisplayController : MonoBehaviour
{
	[Header("References")]
	[SerializeField]
	private Image icon;

	[SerializeField]
	private TMP_Text nameText;

	private int localIndex;

	private CanvasGroup cg;

	private void Start()
	{
		cg = GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		localIndex = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();
		bool showDisplay = Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() && (Singleton<MainManager>.Instance.GetInMenu() || Singleton<PauseManager>.Instance.Paused) && (Singleton<MainManager>.Instance.GetGameRoomStateIsGame() || Singleton<MainManager>.Instance.GetGameRoomStateIsRoom());
		if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
		{
			showDisplay = false;
		}
		if (showDisplay)
		{
			// The icon is the current character's skin at the skin index MainManager stores for
			// localIndex.
			icon.sprite = Singleton<ContentManager>.Instance.GetCurrentCharacter(localIndex).Skins[Singleton<MainManager>.Instance.GetSkinIndex(localIndex)].Icon;
			nameText.text = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetPlayerName(localIndex);
			// Forces alpha to 1, so the name stays fully opaque whatever alpha the player's colour
			// carries.
			nameText.color = CoolFunctions.ChangeColorAlpha(Singleton<OptionsManager>.Instance.GetLocalPlayerColor(localIndex), 1f);
			cg.alpha = 1f;
		}
		else
		{
			cg.alpha = 0f;
			// This runs each frame the badge is hidden, so menu-player control is released as soon
			// as the conditions above stop holding.
			if (Singleton<InputHandlerManager>.Instance.GetMenuPlayerDisabledOtherControllers())
			{
				Singleton<InputHandlerManager>.Instance.EndMenuPlayerControl();
			}
		}
	}
}
