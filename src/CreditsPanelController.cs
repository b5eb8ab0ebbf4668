/*
 * Shows a credits panel whose text is built at start from a text asset and three formatting
 * templates. It scrolls in a repeating DOTween loop that player input can interrupt. With
 * creditsRoom set, scrolling starts in Start and Open and Close do nothing. Otherwise Open fades
 * in and starts scrolling, and Close fades out and stops it. On every frame while the CanvasGroup
 * is interactable, vertical input moves the content by hand and the position is clamped.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CreditsPanelController : MonoBehaviour
{
    [Header("Tweening")]
    [SerializeField] float animTime = 0.25f;
    [SerializeField] Ease openEase = Ease.OutSine;
    [SerializeField] Ease closeEase = Ease.InSine;
    [SerializeField] Ease scrollEase;
    [SerializeField] float scrollTime = 4.0f;
    /// <summary>
    /// Manual scroll rate in anchored units per second; at 60 frames per second this is about 25
    /// units per frame.
    /// </summary>
    private const float SCROLL_SPEED = 1500;
    [Header("Text File")]
    [SerializeField] TextAsset creditsTextFile = null;
    [Header("References")]
    [SerializeField] TMP_Text text = null;
    [SerializeField] RectTransform content = null;
    [SerializeField] bool creditsRoom = false;
    [Header("Formatting")]
    [SerializeField] string headerTemplate = "<b>$text</b>";
    [SerializeField] string nameTemplate = "<b>$text</b>";
    [SerializeField] string normalTemplate = "$text";

    RectTransform rectTransform = null;
    CanvasGroup canvasGroup = null;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        string newText = Singleton<TextProcessorManager>.Instance.ProcessText(creditsTextFile.text, headerTemplate, nameTemplate, normalTemplate);
        text.text = newText;
        if (creditsRoom)
            StartScroll();
    }

    void Update()
    {
        ScrollLogic();
    }

    public void Close(bool _instant = false)
    {
        if (!creditsRoom)
        {
            // Completing any running fade first lets its callbacks fire before the close begins.
            canvasGroup.DOKill(true);
            if (_instant)
            {
                CoolFunctions.DisplayCanvasGroup(canvasGroup, false, true);
                StopScroll();
            }
            else
            {
                // Fade ignores Time.timeScale, so it still plays while the game is paused;
                // scrolling stops only once it ends.
                canvasGroup.DOFade(0, animTime).SetEase(closeEase).SetUpdate(UpdateType.Normal, true).OnComplete(() => StopScroll());
            }
        }
    }

    public void Open(bool _instant = false)
    {
        if (!creditsRoom)
        {
            canvasGroup.DOKill(true);
            if (_instant)
            {
                CoolFunctions.DisplayCanvasGroup(canvasGroup, true, true);
            }
            else
            {
                canvasGroup.DOFade(1, animTime).SetEase(openEase).SetUpdate(true).SetUpdate(UpdateType.Normal, true);
            }
            StartScroll();
        }
    }

    public void StartScroll()
    {
        content.DOKill(false);
        // Outside the credits room each run restarts half the content height below the anchor; in
        // the credits room the first run continues from the current position.
        if (!creditsRoom)
            content.anchoredPosition = new Vector2(0, -content.rect.height * 0.5f);
        // Moves to the content's size plus its height, then resets and calls itself, looping until
        // StopScroll kills it.
        content.DOAnchorPos(new Vector2(0, content.sizeDelta.y + content.rect.height), scrollTime).SetEase(scrollEase).SetUpdate(true).OnComplete(() =>
        {
            content.anchoredPosition = new Vector2(0, -content.rect.height * 0.5f);
            StartScroll();
        });
    }

    public void StopScroll()
    {
        content.DOKill(false);
    }

    public bool GetInteractable()
    {
        return canvasGroup.interactable;
    }

    void ScrollLogic()
    {
        if (GetInteractable())
        {
            // Input must pass the dead zone; positive vertical input on the aim or move axis
            // lowers the content, and negative input raises it.
            float deadZone = Singleton<InputHandlerManager>.Instance.GetDeadZoneValue();
            int inControl = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();
            bool changed = false;
            if (Singleton<InputHandlerManager>.Instance.GetAxisAimVertical(inControl) > deadZone || Singleton<InputHandlerManager>.Instance.GetAxisMoveVertical(inControl) > deadZone)
            {
                content.anchoredPosition -= new Vector2(0, SCROLL_SPEED * Time.deltaTime);
                changed = true;
            }
            else if (Singleton<InputHandlerManager>.Instance.GetAxisAimVertical(inControl) < -deadZone || Singleton<InputHandlerManager>.Instance.GetAxisMoveVertical(inControl) < -deadZone)
            {
                content.anchoredPosition += new Vector2(0, SCROLL_SPEED * Time.deltaTime);
                changed = true;
            }
            //limit Y pos
            float currentPos = content.anchoredPosition.y;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, currentPos);
            // Clamping runs on every interactable frame, with or without input; for a rect height
            // of 2000 the range is -1000 to 1000.
            float minPos = -content.rect.height * 0.5f;
            float maxPos = content.rect.height * 0.5f;
            float newPos = Mathf.Clamp(content.anchoredPosition.y, minPos, maxPos);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, newPos);
            // Any manual movement kills the automatic loop, which restarts only through
            // StartScroll.
            if(changed)
                StopScroll();
        }
    }
}
