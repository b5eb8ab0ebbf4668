/*
 * Shows a modal message popup that scales in and out with DOTween. Setup starts the scale section
 * at zero, optionally hands focus to a first button through the main manager, and tweens up to
 * full size. SetCurrentCanvasGroup turns interaction off on a caller's canvas group while the
 * popup is open. Close plays a click, shrinks the popup, destroys it once the tween completes and
 * turns that group back on. Nuke uses the same Close path.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using Torrolin.Works.Spawnables;

public class MessagePopupController : PopupBase {
    [Header("References")]
    [SerializeField]
    protected Transform scaleSection;
    [SerializeField]
    protected GameObject firstSelectedButton;
    [SerializeField]
    protected TMP_Text text;

    [Header("Tweens")]
    [SerializeField]
    protected float showTime = 0.25f;
    [SerializeField]
    protected float hideTime = 0.25f;
    [SerializeField]
    protected Ease showEase;
    [SerializeField]
    protected Ease hideEase;

    [Header("Audio")]
    [SerializeField]
    FMODAudio audioClick;

    CanvasGroup currentCanvasGroup;

    public override void Setup(EventSystem _eventSystem) {
        base.Setup(_eventSystem);
        scaleSection.localScale = Vector3.zero;

        if (firstSelectedButton != null) {
            Singleton<MainManager>.Instance.SetEventSystemButton(firstSelectedButton, true);
        }

        // SetUpdate(true) runs the tween on unscaled time, so the popup still animates while
        // Time.timeScale is zero.
        scaleSection.DOScale(1, showTime).SetEase(showEase).SetUpdate(true);
    }

    public void SetCurrentCanvasGroup(CanvasGroup _canvasGroup) {
        currentCanvasGroup = _canvasGroup;
        if(currentCanvasGroup != null) {
            //Toggle canvas group interactable off
            CoolFunctions.ToggleInteractableCanvasGroup(currentCanvasGroup, false);
        }
    }

    public void SetText(string _message) {
        text.text = _message;
    }

    public virtual void Close() {
        audioClick.PlayOneShot();
        // The canvas group is re-enabled right away below, not after the shrink finishes; only the
        // GameObject's destruction waits for the hide tween.
        scaleSection.DOScale(0, hideTime).SetEase(hideEase).SetUpdate(true).OnComplete(() => {
            Destroy(gameObject);
        });
        if (currentCanvasGroup != null) {
            //Tougle canvas groupe interactable on
            CoolFunctions.ToggleInteractableCanvasGroup(currentCanvasGroup, true);
        }
    }

    public override void Nuke() {
        Close();
    }
}
