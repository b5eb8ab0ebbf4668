/*
 * Drives one player's on-screen cursor. With a mouse it follows the pointer; with a gamepad it
 * sits at an aim offset from the player's world position, which is supplied through
 * SetPlayerInputs. Each frame Update moves the cursor, picks a raft to highlight for building,
 * refreshes the raft and shoot bars, and then sets which cursor images show and how opaque they
 * are. The chosen raft is stored locally and also reported per playerIndex to RaftManager, and
 * HighlightRaftOnGrid keeps the two in step. Fades are DOTween tweens on the CanvasGroup and on
 * the ability image.
 */
using Rewired.Data;
using Rewired.Integration.UnityUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class CursorController : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// Multiplies the aim axis to give the world distance of the gamepad cursor point from the
	/// player.
	/// </summary>
	private const float CONTROLLER_PLAYER_OFFSET = 5f;
	/// <summary>
	/// The aim axis is scaled by this first, and then by the separate x and y factors below. For
	/// aim (1,0) the camera target is 16 * .475 = 7.6 units to the side; for aim (0,1) it is 16 *
	/// .25 = 4 units up.
	/// </summary>
	private const float CONTROLLER_CAMERA_OFFSET = 16f;
	private const float CONTROLLER_MENU_SPEED = 800f;
	private const float CONTROLLER_CAMERA_OFFSET_X = .475f;
	private const float CONTROLLER_CAMERA_OFFSET_Y = .25f;

	[SerializeField, Header("Main")]
	private CommandState cursorCommandState = CommandState.Shoot;
	[SerializeField]
	private float fadeInTime = .25f;
	[SerializeField]
	private float fadeOutTime = .25f;

	//Movement
	private Vector3 lastMousePosition = Vector3.zero;
	/// <summary>
	/// Canvas-local point computed each gameplay frame from rawControllerPosition and written to
	/// anchoredPosition.
	/// </summary>
	private Vector2 controllerPosition = Vector3.zero;
	private Vector3 rawControllerPosition = Vector3.zero;
	private Vector3 lastControllerInput = Vector3.zero;
	/// <summary>
	/// World point built from the camera-scaled aim. Its screen projection,
	/// controllerCameraPosition, is what GetPositionUI returns in gamepad mode.
	/// </summary>
	private Vector3 rawControllerCameraPosition = Vector3.zero;
	private Vector2 controllerCameraPosition = Vector3.zero;

	//Build
	private bool playerCanBuild = true;

	[SerializeField]
	private PlayerBase playerRef = null;
	[SerializeField]
	private int localIndex = 0;
	[SerializeField]
	private int playerIndex = 0;

	//Sprites
	[SerializeField, Header("Sprites")]
	private Sprite sprCursorBuild = null;
	[SerializeField, Header("References")]
	private Image circleCursorImage = null;
	[SerializeField]
	private Image anchorCursorImage = null;
	[SerializeField]
	private Image handPointerImage = null;
	[SerializeField]
	private Image abilityCooldownImage = null; 
	[SerializeField]
	private Image crossOutImage = null;
	[SerializeField, Header("Colors")]
	private Color colorYellow = Color.yellow;
	[SerializeField]
	private Color colorOrange = Color.green;
	[SerializeField]
	private Color colorRed = Color.red;
	[SerializeField]
	private Color colorGreen = Color.green;

	//Tweens
	[SerializeField, Header("Tweens")]
	private Ease fadeInEase;
	[SerializeField]
	private Ease fadeOutEase;

	//Bars
	[SerializeField, Header("Bars")]
	private CanvasGroup barCanvasGroup = null;
	[SerializeField]
	private TMPro.TMP_Text raftText = null;
	[SerializeField]
	private Image raftFillImage = null;
	[SerializeField]
	private Image shootFillImage = null;

	//Layers
	[SerializeField, Header("Layers")]
	private LayerMask raftLayer;

	//Raft Vars
	private RaftController highlightedRaft = null;
	/// <summary>
	/// Records which way the ability fade last went, so a DOFade starts only when the fill crosses
	/// 1 and not on every call.
	/// </summary>
	private bool showAbilityCooldown = false;
	/// <summary>
	/// Set by SetPlayerInputs. In gamepad gameplay it decides whether the cursor fades in or out.
	/// </summary>
	private bool controllerAiming = false;

	//Ref
	private EventSystem eventSystem = null;
	private RectTransform rectTransform = null;
	private Canvas canvas = null;
	private RectTransform canvasRect = null;
	private CanvasGroup cg = null;
	#endregion
	#region MonoBehaviours
	/// <summary>
	/// Caches the rect, parent canvas and CanvasGroup used every frame, and hides the OS pointer.
	/// </summary>
	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		canvas = GetComponentInParent<Canvas>();
		canvasRect = canvas.GetComponent<RectTransform>();
		cg = GetComponent<CanvasGroup>();

		// Seeds the last mouse position so the cursor does not jump on the first frame unless the
		// mouse actually moves.
		lastMousePosition = Input.mousePosition;
		Cursor.visible = false;
	}
	private void Update()
	{
		// BarDisplayLogic calls SetCursorState before AppearanceLogic reads cursorCommandState for
		// the cross-out image, so these two calls must stay in this order.
		PositionLogic();
		BuildLogic();
		BarDisplayLogic();
		AppearanceLogic();

		transform.localScale = Singleton<OptionsManager>.Instance.GetCursorSize() * Vector3.one;

		// A player index of -1 is treated as not yet assigned, so the last known index is kept.
		if (playerRef != null && playerRef.GetPlayerIndex() != -1)
			playerIndex = playerRef.GetPlayerIndex();
	}
	#endregion
	#region Private Functions
	//Position
	private void PositionLogic()
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
		{
			// The cursor moves only when the pointer has changed. A still mouse therefore never
			// pulls the cursor away from where it was.
			if (lastMousePosition != Input.mousePosition)
				rectTransform.anchoredPosition = ConvertMousePosToUI(Input.mousePosition);
			lastMousePosition = Input.mousePosition;
		}
		else
		{
			// In menus or pause, only the local player who owns the menu moves the cursor; other
			// cursors keep their position.
			if (Singleton<MainManager>.Instance.GetInMenu() || Singleton<PauseManager>.Instance.Paused == true)
			{
				if (Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl() == localIndex)
					MenuControllerPositionLogic();
			}
			else
			{
				if (Singleton<CursorManager>.Instance.GetCamera() != null)
				{
					controllerCameraPosition = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(rawControllerCameraPosition);
					Vector2 vectorCheck = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(rawControllerPosition);
					// Passing a null camera is how RectTransformUtility converts for a
					// screen-space overlay canvas; the result is used as anchoredPosition.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, vectorCheck, null, out controllerPosition);
					rectTransform.anchoredPosition = controllerPosition;
				}
			}
		}
	}
	/// <summary>
	/// Snaps the cursor to the selected UI element. If nothing is selected, it selects the event
	/// system's first element so the next frame has a target.
	/// </summary>
	private void MenuControllerPositionLogic()
	{
		if (GetEventSystem().currentSelectedGameObject != null)
		{
			rectTransform.anchoredPosition = ConvertMousePosToUI(GetEventSystem().currentSelectedGameObject.transform.position);
		}
        else
        {
			if(GetEventSystem().firstSelectedGameObject != null)
            {
				GetEventSystem().SetSelectedGameObject(GetEventSystem().firstSelectedGameObject);
			}
        }
	}
	private void MenuFreeControllerPositionLogic()
    {
		
    }
	private Vector2 ConvertMousePosToUI(Vector3 _pos)
	{
		// Maps a screen pixel to an offset from the canvas centre. Example: with Screen.width
		// 1920, x 1440 and canvas width 1600, (0.75 - 0.5) * 1600 = 400.
		return new Vector2((_pos.x / Screen.width - 0.5f) * canvas.GetComponent<RectTransform>().sizeDelta.x, (_pos.y / Screen.height - 0.5f) * canvas.GetComponent<RectTransform>().sizeDelta.y);
	}

	//Build
	public void BuildLogic()
	{
		// Targeting needs both a camera and a player. Mouse users test the point under the cursor,
		// while gamepad users search outward from the player.
		if (Singleton<CursorManager>.Instance.GetCamera() != null && playerRef != null)
		{
			if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
				NormalBuildLogic();
			else
				SmartBuildLogic();
		}
	}
	private void NormalBuildLogic()
	{
		// A zero-length ray acts as a point test on raftLayer at the cursor's world position.
		RaycastHit2D hit = Physics2D.Raycast(GetPositionWorld(), Vector2.zero, 0, raftLayer);

		// When building is blocked, the highlight is cleared both here and in RaftManager.
		if (playerCanBuild == false)
		{
			HighlightRaftOnGrid(false);
			return;
		}

		if (hit.collider != null)
		{
			if (highlightedRaft == null || highlightedRaft != hit.collider.gameObject)
			{
				GameObject raftCheck = hit.collider.gameObject;
				// The hit collider's parent supplies the RaftController. It stays highlighted only
				// if this player can upgrade it or build on a blank there; otherwise the highlight
				// is cleared.
				highlightedRaft = raftCheck.GetComponentInParent<RaftController>();

				if (highlightedRaft != null)
				{
					if (highlightedRaft.CheckIfAbleToUpgradeRaft(playerIndex) == true || highlightedRaft.CheckIfAbleToBuildOnBlank(playerIndex) == true)
					{
						HighlightRaftOnGrid(true);
						return;
					}
				}
				HighlightRaftOnGrid(false);
			}
		}
		else
		{
			// Moving off all rafts clears an existing highlight.
			if (highlightedRaft != null)
				HighlightRaftOnGrid(false);
		}
	}
	/// <summary>
	/// Casts rays from the player's centre along a fan of angles 0, 10, -10, 20, -20, 30, -30
	/// degrees and stops at the first direction that yields a usable raft. The next step, 40, ends
	/// the loop.
	/// </summary>
	private void SmartBuildLogic()
	{
		if (playerRef != null)
		{
			if (playerCanBuild == false)
			{
				HighlightRaftOnGrid(false);
				return;
			}

			Vector3 playerPos = playerRef.GetCenterTransform().position;

			float angleToCheck = 0;
			// Only the local reference is cleared here. RaftManager is cleared at the end only if
			// no direction found a raft.
			SetHighlightedRaft(null);
			while (Mathf.Abs(angleToCheck) < 40)
			{
				Vector2 dirCheck;
                if (playerRef.GetInputAiming() == true)
                {
					// While aiming, the fan centres on the direction to the gamepad cursor point;
					// otherwise it follows the movement direction.
					dirCheck = CoolFunctions.RotateVector2((GetPositionWorld() - playerRef.GetCenterTransform().position), Mathf.Deg2Rad * angleToCheck);
				}
                else
                {
					dirCheck = CoolFunctions.RotateVector2(playerRef.GetMovingDirection(), Mathf.Deg2Rad * angleToCheck);
				}

				RaycastHit2D[] hits = Physics2D.RaycastAll(playerPos, dirCheck, playerRef.GetRaftBuildRange(), raftLayer);
				if (hits.Length > 0)
				{
					// With the Dendrokinesis trinket, hits are ordered by distance to the gamepad
					// cursor point instead of to the player.
					if (playerRef.GetTrinketCount(TrinketType.Dendrokinesis) > 0)
						Array.Sort<RaycastHit2D>(hits, (RaycastHit2D a, RaycastHit2D b) => 
						{ return Vector3.Distance(a.transform.position, rawControllerPosition).CompareTo(
							Vector3.Distance(b.transform.position, rawControllerPosition)); });
					else
						Array.Sort<RaycastHit2D>(hits, (RaycastHit2D a, RaycastHit2D b) => 
						{ return Vector3.Distance(a.transform.position, playerPos).CompareTo(
							Vector3.Distance(b.transform.position, playerPos)); });
					// Within one direction, a blank tile to build on is preferred over a raft to
					// upgrade.
					FindClosestRaft(hits, true);
					if (highlightedRaft == null)
						FindClosestRaft(hits, false);
				}

				if (highlightedRaft != null)
					break;

				angleToCheck = NextAngleChecker(angleToCheck);
			}

			if (highlightedRaft == null)
				HighlightRaftOnGrid(false);
		}
	}
	private void FindClosestRaft(RaycastHit2D[] _hits, bool _empty)
	{
		// Takes the first hit in sorted order that passes the check, highlights it and returns. If
		// none passes, highlightedRaft is left unchanged.
		for (int i = 0; i < _hits.Length; i++)
		{
			RaftController raftCheck = _hits[i].collider.gameObject.GetComponentInParent<RaftController>();
			if (raftCheck != null)
			{
				if (_empty == true)
				{
					if (raftCheck.CheckIfAbleToBuildOnBlank(playerIndex) == true)
					{
						SetHighlightedRaft(raftCheck);
						HighlightRaftOnGrid(true);
						return;
					}
				}
				else
				{
					if (raftCheck.CheckIfAbleToUpgradeRaft(playerIndex) == true)
					{
						SetHighlightedRaft(raftCheck);
						HighlightRaftOnGrid(true);
						return;
					}
				}
			}
		}
	}
	/// <summary>
	/// Alternates sides and widens the angle: 0 gives 10, 10 gives -10, -10 gives 20.
	/// </summary>
	private float NextAngleChecker(float _angleToCheck)
    {
		if(_angleToCheck == 0)
        {
			_angleToCheck += 10;
		}
		else if(_angleToCheck > 0)
        {
			_angleToCheck *= -1;
		}
        else
        {
			_angleToCheck *= -1;
			_angleToCheck += 10;
		}
		return _angleToCheck;
    }
	private void HighlightRaftOnGrid(bool _on)
	{
		// A request to turn the highlight on with no raft selected does nothing. Turning it off
		// always resets RaftManager to -1 and clears the local raft.
		if (_on == true && highlightedRaft != null)
		{
			RaftManager.Instance.SetHighlightedRaft(playerIndex, highlightedRaft.GetGridIndex());
		}
		else
		{
			if (_on == false)
			{
				RaftManager.Instance.SetHighlightedRaft(playerIndex, -1);
				SetHighlightedRaft(null);
			}
		}
	}
	private void SmartBuildToggle()
	{
		if (playerRef != null && Singleton<MainManager>.Instance.GetInMenu() == false && Singleton<PauseManager>.Instance.Paused == false)
		{

		}
	}

	//Bars
	private void BarDisplayLogic()
	{
		// Bars show only in game or room states, outside menus and pause, and when a player is
		// set; any other case hides them.
		if(Singleton<MainManager>.Instance.GetGameRoomStateIsGame() == true || Singleton<MainManager>.Instance.GetGameRoomStateIsRoom() == true)
        {
			if (Singleton<MainManager>.Instance.GetInMenu() == false && Singleton<PauseManager>.Instance.Paused == false && playerRef != null)
			{
				SetCursorState(playerRef.GetCommandState());

				CoolFunctions.DisplayCanvasGroup(barCanvasGroup, true);
				raftText.text = playerRef.GetRaftsAvailable() + "";
				
				// A maxed raft count shows a full bar instead of progress toward the next raft.
				if (playerRef.GetIfRaftsAreMaxed() == true)
					raftFillImage.fillAmount = 1;
				else
					raftFillImage.fillAmount = playerRef.GetRaftFillToNextPercentage();
			}
			else
				CoolFunctions.DisplayCanvasGroup(barCanvasGroup, false);
		}
		else
			CoolFunctions.DisplayCanvasGroup(barCanvasGroup, false);
	}
	public void FillShootCooldownBar(bool _overheatShootBar, float _percentage, bool _recovering = false)
	{
		if (_overheatShootBar == true)
		{
			// Overheat values are inverted, and the bar colour runs red to orange below half and
			// orange to yellow above it. Example: 0.8 becomes 0.2, giving Lerp(red, orange, 0.4);
			// 0.3 becomes 0.7, giving Lerp(orange, yellow, 0.4).
			_percentage = 1 - _percentage;
			if (_recovering == true)
			{
				shootFillImage.color = colorGreen;
			}
			else
			{
				if (_percentage < .5f)
					shootFillImage.color = Color.Lerp(colorRed, colorOrange, _percentage * 2);
				else
					shootFillImage.color = Color.Lerp(colorOrange, colorYellow, _percentage * 2 - 1);
			}
		}
		else
			shootFillImage.color = colorYellow;
		// In overheat mode the fill uses the inverted value.
		shootFillImage.fillAmount = _percentage;
	}

	//Appearance
	private void AppearanceLogic()
	{
		// On the title screen only local player 0 shows a cursor, and only as the anchor pointer.
		if (Singleton<MainManager>.Instance.GetGameRoomStateIsTitle() == true && localIndex == 0)
		{
			cg.alpha = 1;
			anchorCursorImage.enabled = true;
			handPointerImage.enabled = false;
			circleCursorImage.enabled = false;
			abilityCooldownImage.enabled = false;
			crossOutImage.enabled = false;
		}
        else if(Singleton<MainManager>.Instance.GetGameRoomStateIsSplash() == true || (Singleton<MainManager>.Instance.GetConnectingScreen().GetActive()) || Singleton<InputHandlerManager>.Instance.GetInputPlayer(localIndex) == null || playerRef == null)
        {
			// Returns before any image toggling, so images keep their last enabled state while the
			// cursor is hidden.
			cg.alpha = 0;
			return;
		}
		else
        {
			if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == false && Singleton<MainManager>.Instance.GetInMenu() == false && Singleton<PauseManager>.Instance.Paused == false)
			{
				anchorCursorImage.enabled = false;
				handPointerImage.enabled = false;
				circleCursorImage.enabled = true;
				abilityCooldownImage.enabled = true;
				crossOutImage.enabled = (playerCanBuild == false && cursorCommandState == CommandState.Build);

				LocalColorLogic();
				// Fades start only from a fully shown or fully hidden state, so a fade already
				// running is not restarted each frame. Kill stops any earlier tween on the group
				// first.
				if (controllerAiming == false && controllerAiming == false && cg.alpha == 1)
				{
                    DOTween.Kill(cg);
					cg.alpha = 1;
					cg.DOFade(0, fadeOutTime).SetEase(fadeOutEase);
				}
				else if(controllerAiming == true && cg.alpha == 0)
				{
                    DOTween.Kill(cg);
                    cg.alpha = 0;
					cg.DOFade(1, fadeInTime).SetEase(fadeInEase);
				}
			}
			else
			{
				if (Singleton<MainManager>.Instance.GetInMenu() == true || Singleton<PauseManager>.Instance.Paused == true)
				{
					// A gamepad player browsing the chest trinket screen gets the hand pointer
					// instead of the anchor.
					if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == false && GameManager.Instance != null && playerRef != null &&
					GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn() == true && playerRef.GetPlayerAniState() == PlayerAniState.InChest)
					{
						handPointerImage.enabled = true;
						anchorCursorImage.enabled = false;
					}
					else
					{
						anchorCursorImage.enabled = true;
						handPointerImage.enabled = false;
					}
					circleCursorImage.enabled = false;
					abilityCooldownImage.enabled = false;
					crossOutImage.enabled = false;

					// The anchor is mirrored horizontally for gamepad users.
					if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == false)
						anchorCursorImage.transform.localScale = new Vector3(-1, 1, 1);
					else
						anchorCursorImage.transform.localScale = Vector3.one;

					// Only the cursor of the menu-owning player is visible in menus.
					if (Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl() == localIndex)
						cg.alpha = 1;
					else
						cg.alpha = 0;
				}
				else
				{
					// Mouse gameplay shows the circle at full opacity with no fade.
					cg.alpha = 1;
					anchorCursorImage.enabled = false;
					handPointerImage.enabled = false;
					circleCursorImage.enabled = true;
					abilityCooldownImage.enabled = true;
					crossOutImage.enabled = (playerCanBuild == false && cursorCommandState == CommandState.Build);

					LocalColorLogic();
				}
            }
		}
	}
	private void LocalColorLogic()
	{
		// In local multiplayer the circle takes the player's option colour at full alpha;
		// otherwise it is white.
		if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() == true)
		{
			circleCursorImage.color = Singleton<OptionsManager>.Instance.GetLocalPlayerColor(localIndex).ChangeColorAlpha(1);
		}
		else
		{
			circleCursorImage.color = Color.white;
		}
	}
	#endregion
	#region Public Functions
	//Gets
	public int GetHighlightedRaftIndex()
	{
		// Returns -1 when nothing is highlighted, the same value HighlightRaftOnGrid sends to
		// RaftManager to clear.
		if (highlightedRaft != null)
			return highlightedRaft.GetGridIndex();
		return -1;
	}
	public RaftType GetHighlightedRaftState()
	{
		if (highlightedRaft != null)
			return highlightedRaft.GetRaftType();
		return RaftType.Default;
	}
	public Vector3 GetPositionWorld()
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
			return Singleton<CursorManager>.Instance.GetCamera().ScreenToWorldPoint(((Vector2)Input.mousePosition).GetVector3FromVector2());
		else
			return rawControllerPosition;
	}
	public Vector3 GetPositionUI()
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
			return Input.mousePosition;
		else
			return controllerCameraPosition;
	}
	public Vector3 GetActualPositionUI()
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
			return Input.mousePosition;
		else
			return rectTransform.position;
	}
	public bool GetPlayerCanBuild()
	{
		return playerCanBuild;
	}
	public EventSystem GetEventSystem()
	{
		// Fetched lazily from MainManager and cached after the first non-null result.
		if (eventSystem != null)
			return eventSystem;
		else
			eventSystem = Singleton<MainManager>.Instance.GetEventSystem();
		return eventSystem;
	}

	//Sets
	public void SetPlayerRef(PlayerBase _player)
	{
		playerRef = _player;
	}
	public void SetCursorState(CommandState _cursorState)
	{
		cursorCommandState = _cursorState;
		// States other than Build and Shoot leave the sprite unchanged. The cooldown image always
		// mirrors whatever circle sprite is current.
		switch (cursorCommandState)
		{
			case CommandState.Build:
				circleCursorImage.sprite = sprCursorBuild;
				break;

			case CommandState.Shoot:
				int spriteChoice = Singleton<OptionsManager>.Instance.GetCursorSpriteIndex();
				circleCursorImage.sprite = Singleton<CursorManager>.Instance.GetCursorSprite(spriteChoice);
				break;
		}
		abilityCooldownImage.sprite = circleCursorImage.sprite;
	}
	public void SetPlayerCanBuild(bool _on)
	{
		playerCanBuild = _on;
	}
	public void SetPlayerActiveAbilityCooldown(float _fill)
	{
		abilityCooldownImage.fillAmount = _fill;
        // Fades out once when the fill reaches 1 and fades in once when it drops below 1.
        if (_fill >= 1 && showAbilityCooldown == true)
        {
            showAbilityCooldown = false;
            abilityCooldownImage.DOFade(0, fadeOutTime).SetEase(fadeOutEase);
        }
        else if(_fill < 1 && showAbilityCooldown == false)
        {
            showAbilityCooldown = true;
			abilityCooldownImage.DOFade(1, fadeInTime).SetEase(fadeInEase);
		}
	}
	public void SetPlayerInputs(Vector3 _pos, bool _aiming)
	{
		controllerAiming = _aiming;
		Vector3 VectorCheckInput = Singleton<InputHandlerManager>.Instance.GetAxisAim(localIndex);
		lastControllerInput = VectorCheckInput;
		// Example: with _pos (10,2,0) and aim (1,0), rawControllerPosition is (15,2,0) and the
		// camera point is (17.6,2,0). The rebuilt vector has z = 0, so the camera point's z comes
		// from _pos alone.
		rawControllerPosition = _pos + VectorCheckInput * CONTROLLER_PLAYER_OFFSET;

		VectorCheckInput *= CONTROLLER_CAMERA_OFFSET;
		VectorCheckInput = new Vector3(VectorCheckInput.x * CONTROLLER_CAMERA_OFFSET_X, VectorCheckInput.y * CONTROLLER_CAMERA_OFFSET_Y);

		rawControllerCameraPosition = _pos + VectorCheckInput;
	}
	public void SetLocalIndex(int _index)
	{
		localIndex = _index;
	}
	public void SetHighlightedRaft(RaftController _raft)
    {
		highlightedRaft = _raft;
	}
	#endregion
}
/// <summary>
/// Holds a 2D position paired with a range and contains no logic.
/// </summary>
public struct RangeCheck
{
	public Vector2 Position;
	public float Range;

	public RangeCheck(Vector2 _pos, float _range)
	{
		Position = _pos;
		Range = _range;
	}
}
