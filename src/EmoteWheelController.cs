/*
 * Runs a five-slot emote wheel for one local player, chosen by localIndex. Toggle moves the wheel
 * to that player's cursor and fades its CanvasGroup in or out. While the wheel is on, Update calls
 * Highlight each frame. Highlight picks a slot from the cursor offset when keyboard or mouse is
 * active, and from the move axis otherwise, then fades the old slot's highlight out and the new
 * one in. Slot 0 is the centre, 1 and 2 are up and down, and 3 and 4 are right and left. Callers
 * read the pick through GetEmoteChosen and turn it into an emote with GetEmoteIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EmoteWheelController : MonoBehaviour
{
    #region Private Variables
    #region References
    [Header("Values")]
    [SerializeField] private int localIndex = default;
    [Header("Images")]
    [SerializeField] private int[] emoteIndexes = new int[5];
    [SerializeField] private Image[] emoteImages = new Image[5];
    [SerializeField] private Image[] emoteHighlights = new Image[5];
    [SerializeField] private float showTime = 0.2f;
    [SerializeField] private float hideTime = 0.2f;
    /// <summary>
    /// Cursor radius for the centre slot. GetEmoteChosenKeyboard compares against its square, so
    /// the default 3 gives 9.
    /// </summary>
    [SerializeField] private float centerEmoteDistance = 3f;
    /// <summary>
    /// The cursor must stay within this horizontal offset, and be beyond cursorDistanceY
    /// vertically, to choose slot 1 or 2 rather than 3 or 4.
    /// </summary>
    [SerializeField] private float cursorDistanceX = 75f;
    [SerializeField] private float cursorDistanceY = 75f;
    [SerializeField] [Range(0f, 1f)] private float highlightAmount = 0.75f;
    [Header("Tweening")]
    [SerializeField] private Ease showEase = default;
    [SerializeField] private Ease hideEase = default;
    private int emoteChosen = default;
    /// <summary>
    /// -1 means no highlight has been shown yet, so Highlight has nothing to fade out on its first
    /// run.
    /// </summary>
    private int lastEmoteChosen = -1;
    private CanvasGroup cg = default;
    private RectTransform rt = default;
    #endregion
    #region Settings
    private bool active = default;
    #endregion
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        // Both components are read from this GameObject and used by Toggle and the selection code.
        cg = GetComponent<CanvasGroup>();
        rt = GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (active == true)
        {
            Highlight();
        }
    }
    #endregion

    #region Setter Functions
    public void SetupEmote(int _emoteSpot, int _emoteIndex, Sprite _sprite)
    {
        emoteImages[_emoteSpot].sprite = _sprite;
        emoteIndexes[_emoteSpot] = _emoteIndex;
    }

    public void Toggle(bool _on)
    {
        active = _on;

        if(active == true)
        {
            // The wheel opens centred on the player's cursor, and that position is the reference
            // the keyboard selection measures from.
            rt.position = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetActualPositionUI();
            // Killing the running fade first keeps a hide and a show started close together from
            // fighting over alpha.
            cg.DOKill();
            cg.DOFade(1f, showTime).SetEase(showEase);
        }
        else
        {
            cg.DOKill();
            cg.DOFade(0f, hideTime).SetEase(hideEase);
        }
    }

    private void Highlight()
    {
        if(Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex) == true)
        {
            emoteChosen = GetEmoteChosenKeyboard();
        }
        else
        {
            emoteChosen = GetEmoteChosenController(); 
        }

        // Only a change of slot fades the previous highlight out; the current slot is faded in
        // again below on every frame.
        if(lastEmoteChosen != -1 && lastEmoteChosen != emoteChosen)
        {
            emoteHighlights[lastEmoteChosen].DOKill(true);
            emoteHighlights[lastEmoteChosen].DOFade(0f, hideTime).SetEase(hideEase);
        }

        // DOKill(true) completes the running fade before the new one starts, so from the second
        // frame on the chosen highlight sits at highlightAmount.
        emoteHighlights[emoteChosen].DOKill(true);
        emoteHighlights[emoteChosen].DOFade(highlightAmount, showTime).SetEase(showEase);
        lastEmoteChosen = emoteChosen;
    }
    #endregion

    #region Getter Functions
    /// <summary>
    /// Picks the centre slot when the cursor is close enough. Otherwise it picks a vertical slot
    /// only when the offset is mostly vertical, and left or right by the sign of the x offset in
    /// every other case.
    /// </summary>
    private int GetEmoteChosenKeyboard()
    {
        ///Get the position of the cursor
        Vector2 _cursorPosition = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetActualPositionUI();

        ///Return center emote if below distance from cursor
        if (CoolFunctions.SmartDistance(rt.position, _cursorPosition) < Mathf.Pow(centerEmoteDistance, 2f))
        {
            return 0;
        }

        // Example with the default 75 thresholds: a cursor 100 above and 20 right gives slot 1,
        // while a cursor 50 above and 10 right fails the vertical test and falls through to slot
        // 3.
        if (Mathf.Abs(rt.position.y - _cursorPosition.y) > cursorDistanceY && Mathf.Abs(rt.position.x - _cursorPosition.x) < cursorDistanceX)
        {
            if (_cursorPosition.y > rt.position.y)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
        else
        {
            if (_cursorPosition.x > rt.position.x)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }
    }

    /// <summary>
    /// Vertical input past the dead zone wins over horizontal input. With neither axis past it, the
    /// centre slot 0 is returned.
    /// </summary>
    private int GetEmoteChosenController()
    {
        //Get the axis amount
        Vector2 _axisAmount = Singleton<InputHandlerManager>.Instance.GetAxisMove(localIndex);

        ///Up or down
        if (Mathf.Abs(_axisAmount.y) > Singleton<InputHandlerManager>.Instance.GetDeadZoneValue())
        {
            if(_axisAmount.y > 0f)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
        else if(Mathf.Abs(_axisAmount.x) > Singleton<InputHandlerManager>.Instance.GetDeadZoneValue())
        {
            if (_axisAmount.x > 0f)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        return 0;
    }

    public int GetEmoteChosen()
    {
        return emoteChosen;
    }

    /// <summary>
    /// Returns the emote stored for a slot; passing GetEmoteChosen gives the emote the player is
    /// pointing at.
    /// </summary>
    public int GetEmoteIndex(int _emoteSpot)
    {
        return emoteIndexes[_emoteSpot];
    }
    #endregion

    #region Setter Functions
    /// <summary>
    /// Must be set before Toggle so the wheel reads the right player's cursor and input.
    /// </summary>
    public void SetLocalIndex(int _index)
    {
        localIndex = _index;
    }
    #endregion
}
