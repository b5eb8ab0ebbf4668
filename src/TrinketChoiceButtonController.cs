/*
 * Drives one selectable trinket slot on the chest reward screen. Setup fills in the icon and
 * rarity-colored backing, then grows the slot in. A number key matching buttonIndex or a call to
 * ChooseChestTrinket then passes the choice to the ChestTrinketScreenController, whose
 * GetAvailable gates all input. Highlighting comes from pointer events with keyboard or mouse, and
 * from the event system's selected object with a controller. TrinketChosenTween plays the final
 * chosen or rejected animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Unity;
using UnityEngine.UI;

public class TrinketChoiceButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
    /// <summary>
    /// SCALE_UNWANTED and FADE_UNWANTED are never assigned in this class, so they keep the float
    /// default of 0; unchosen slots shrink to zero scale and fade to zero alpha.
    /// </summary>
    private float SCALE_HIGHLIGHT = 1.2f, SCALE_CHOSEN = 1.4f, SCALE_UNWANTED, FADE_UNWANTED;

    [Header("Values")]
    [SerializeField] private bool active;
    [SerializeField] private int buttonIndex;
    [SerializeField] private TrinketContentObject trinket;

    [Header("References")]
    [SerializeField] private ChestTrinketScreenController chestTrinketScreen;
    [SerializeField] private Image trinketImage, backingImage;

    [Header("Tweening")]
    [SerializeField] private Ease growEase;
    [SerializeField] private float growTime;
    [SerializeField] private Ease shrinkEase;
    [SerializeField] private float shrinkTime;


    // Components
    private Transform trans;
    private CanvasGroup cg;


    /// <summary>
    /// Whether the slot is shown as highlighted; ControllerHighlightLogic compares against it to
    /// detect selection changes, and OnPointerMove uses it to avoid re-triggering.
    /// </summary>
    private bool highlighted;
    private void Awake()
    {
        trans = transform;
        cg = GetComponent<CanvasGroup>();
    }
    private void Update()
    {
        // buttonIndex doubles as the number key to press, read for the player currently
        // controlling the menu.
        if (chestTrinketScreen.GetAvailable())
        {
            if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Number(buttonIndex, Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                chestTrinketScreen.ChooseChestTrinket(buttonIndex);
            }
        }

        ControllerHighlightLogic();
    }


    /// <summary>
    /// DOKill stops any leftover tween before scale is forced to zero. SetUpdate(true) runs the
    /// grow on unscaled time, so it still plays when timeScale is 0.
    /// </summary>
    public void Setup(TrinketContentObject _trinket, float _growTime)
    {
        active = true;
        highlighted = false;

        trinketImage.sprite = _trinket.Icon;
        trinket = _trinket;
        backingImage.color = Singleton<OptionsManager>.Instance.GetRarityColor(_trinket.TrinketRarity);

        // Grow
        trans.DOKill();
        trans.localScale = Vector3.zero;
        trans.DOScale(Vector3.one, _growTime).SetEase(growEase).SetUpdate(true);

        CoolFunctions.DisplayCanvasGroup(cg, true);
    }
    public void ShowTrinketInfo()
    {
        if (active && chestTrinketScreen.GetAvailable())
        {
            if (trinket != null)
            {
                chestTrinketScreen.SetTrinketPopupValues(trinket);
            }
        }
    }
    /// <summary>
    /// Snaps alpha and scale to rest first, so the chosen growth to 1.4 or the rejection shrink
    /// always starts from a known state whatever highlight tween was running.
    /// </summary>
    public void TrinketChosenTween(bool _chosen)
    {
        trans.DOKill();
        cg.DOKill();

        cg.alpha = 1f;
        trans.localScale = Vector3.one;

        if (_chosen)
        {
            trans.DOScale(Vector3.one * SCALE_CHOSEN, growTime).SetEase(growEase).SetUpdate(true);
        }
        else
        {
            trans.DOScale(Vector3.one * SCALE_UNWANTED, shrinkTime).SetEase(shrinkEase).SetUpdate(true);
            cg.DOFade(FADE_UNWANTED, shrinkTime).SetEase(shrinkEase).SetUpdate(true);
        }        
    }
    /// <summary>
    /// Highlighting grows from 1 to 1.2 and unhighlighting shrinks from 1.2 to 1, each from a
    /// forced starting scale. The flag is written only in keyboard/mouse mode, because in
    /// controller mode ControllerHighlightLogic sets it before calling here.
    /// </summary>
    private void Highlight(bool _highlight)
    {
        if (chestTrinketScreen.GetAvailable())
        {
            if (_highlight)
            {
                ShowTrinketInfo();

                trans.DOKill();
                trans.localScale = Vector3.one;
                trans.DOScale(Vector3.one * SCALE_HIGHLIGHT, growTime).SetEase(growEase).SetUpdate(true);
            }
            else
            {
                trans.DOKill();
                trans.localScale = Vector3.one * SCALE_HIGHLIGHT;
                trans.DOScale(Vector3.one, shrinkTime).SetEase(shrinkEase).SetUpdate(true);
            }

            if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
            {
                highlighted = _highlight;
            }
        }
    }

    /// <summary>
    /// Runs each frame in controller mode: the slot counts as highlighted when it is the event
    /// system's selected object. Highlight runs only on a change, so the tween does not restart
    /// every frame.
    /// </summary>
    private void ControllerHighlightLogic()
    {
        // Controller Only
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu() == false)
        {
            // Check for change
            bool change = highlighted;

            // Highlight
            highlighted = Singleton<MainManager>.Instance.GetEventSystem().currentSelectedGameObject == gameObject;

            // Check Changed
            if (change != highlighted)
            {
                Highlight(highlighted);
            }
        }
    }

    public void ChooseChestTrinket()
    { 
        if (chestTrinketScreen.GetAvailable())
        {
            chestTrinketScreen.ChooseChestTrinket(buttonIndex);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
            Highlight(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
            Highlight(false);
    }
    /// <summary>
    /// If the pointer entered while the screen was unavailable, Highlight left the flag false, so
    /// moving the pointer later still highlights the slot.
    /// </summary>
    public void OnPointerMove(PointerEventData eventData)
    {
        if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu() && !highlighted)
            Highlight(true);
    }
}
