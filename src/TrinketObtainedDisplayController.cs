/*
 * A pooled, selectable icon for one trinket type, with a stack count. Screens spawn it, fill it in
 * through the setters, then raise its count with IncrementCount or SetCount. Unspawn restores the
 * default count and clears the content before the icon goes back to the pool. Pointer hover, and
 * select or deselect while paused, ask the owning screen to show or hide this trinket's info
 * popup.
 */
using FMODUnity;
using JamesFrowen.Spawning;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrinketObtainedDisplayController : Selectable
{
    [Header("References")]
    [SerializeField] private Image disabledImage = null;
    [SerializeField] private Text countText = null;

    /* ========================= VARIABLES ========================= */

    private TrinketScreenBase trinketScreen = null;
    private TrinketContentObject trinketContent = null;
    /// <summary>
    /// When true, the icon is drawn black, and neither selecting nor unselecting changes the
    /// screen's highlight.
    /// </summary>
    private bool locked = false;
    private Transform trans = null;
    private RectTransform rectTrans = null;
    private PrefabPoolBehaviour poolBehav = null;

    /* ========================= HIGHLIGHT ========================= */

    private TrinketHighlightPointType highlightPointType = TrinketHighlightPointType.Blank;

    /* ========================= COUNT ========================= */

    private int count = 1;

    /* ========================= BASE METHODS ========================= */

    protected override void Awake()
    {
        base.Awake();

        trans = transform;
        rectTrans = GetComponent<RectTransform>();
        poolBehav = GetComponent<PrefabPoolBehaviour>();
    }

    /* ========================= COUNT METHODS ========================= */

    public void IncrementCount()
    {
        // The text is written every time, so a stack going from 1 to 2 shows "2"; only SetCount
        // hides the label at 1.
        count++;
        countText.text = count.ToString();
    }

    /* ========================= POOL METHODS ========================= */

    public void Unspawn()
    {
        // The count is reset before pooling because the squad panel never calls SetCount on a new
        // display and relies on the pooled count being 1.
        SetCount(1);
        SetTrinketContent(null);

        disabledImage.enabled = false;

        poolBehav.Unspawn();
    }

    /* ========================= SIMPLE METHODS ========================= */

    public TrinketContentObject GetTrinketContent()
    {
        return trinketContent;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetTrinketContent(TrinketContentObject _trinket)
    {
        trinketContent = _trinket;
    }

    public void SetImage(Sprite _sprite)
    {
        image.sprite = _sprite;
    }

    public void SetTrinketScreen(TrinketScreenBase _trinketScreen)
    {
        trinketScreen = _trinketScreen;
    }

    public void SetHighlightPointType(TrinketHighlightPointType _highlightType)
    {
        highlightPointType = _highlightType;
    }

    public void SetCount(int _count)
    {
        count = _count;

        // Only stacks show a number: SetCount(3) displays "3", while 1, 0 or a negative value
        // leaves the label empty.
        if (count > 1)
        {
            countText.text = count.ToString();
        }
        else
        {
            countText.text = "";
        }
    }

    public void SetTransformParent(Transform _parentTrans)
    {
        trans.SetParent(_parentTrans);
        // SetParent keeps the world transform by default, which can change the local scale under a
        // scaled parent, so the scale is reset to one.
        trans.localScale = Vector3.one;
    }

    public void SetLocked(bool _locked)
    {
        locked = _locked;

        image.color = (_locked ? Color.black : Color.white);

        // trinketContent must be set first because it is dereferenced here; the disabled overlay
        // follows the trinket's active state whether or not the icon is locked.
        bool _trinketOff = !trinketContent.IsActive();
        disabledImage.enabled = _trinketOff;

        // Resulting tint: locked is black, unlocked but inactive is grey, and unlocked and active
        // stays white.
        if (!locked)
        {
            if (_trinketOff)
            {
                image.color = Color.grey;
            }
        }
    }

    /* ========================= SELECTABLE METHODS ========================= */

    protected void TrySelect()
    {
        if (locked == false)
        {
            if (trinketScreen != null && trinketContent != null)
            {
                trinketScreen.SetHighlightedTrinketInfo(trinketContent.Trinket, rectTrans.anchoredPosition, highlightPointType);
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        TrySelect();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        // Navigation selection drives the highlight only while paused, whereas pointer hover
        // always does.
        if (Singleton<PauseManager>.Instance.Paused == true)
        {
            TrySelect();
        }
    }

    protected void TryUnselect()
    {
        if (locked == false)
        {
            if (trinketScreen != null && trinketContent != null)
            {
                // The highlight is cleared only if the screen still shows this trinket, so an exit
                // from one icon does not wipe a highlight that another icon has just set.
                if (trinketScreen.GetHighlightedTrinketInfo() == trinketContent.Trinket)
                {
                    trinketScreen.SetHighlightedTrinketInfo(TrinketType.BLANK, rectTrans.anchoredPosition, highlightPointType);
                }
            }
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        TryUnselect();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        if (Singleton<PauseManager>.Instance.Paused == true)
        {
            TryUnselect();
        }
    }
}
