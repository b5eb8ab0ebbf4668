/*
 * Fades a text label in while the pointer is over this object and out when it leaves, using
 * DOTween with its own ease and duration for each direction.
 */
using UnityEngine;
using Rewired;
using TMPro;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TextRevealButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")]
    [SerializeField] private TMP_Text text;

    [Header("Tweens")]
    [SerializeField] private Ease showEase;
    [SerializeField] private Ease hideEase;
    [SerializeField] private float showTime = 0.25f;
    [SerializeField] private float hideTime = 0.25f;

    private void Update() {

    }

    public void OnPointerEnter(PointerEventData eventData) {
        // Killing the running tween first stops a fade-in and a fade-out from fighting when the
        // pointer moves in and out quickly; the new fade starts from the alpha already reached.
        this.text.DOKill();
        this.text.DOFade(1f, showTime).SetEase(showEase);
    }

    public void OnPointerExit(PointerEventData eventData) {
        this.text.DOKill();
        this.text.DOFade(0f, hideTime).SetEase(hideEase);
    }
}
