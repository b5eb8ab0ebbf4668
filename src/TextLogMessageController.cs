using System.Collections;
using DG.Tweening;
using JamesFrowen.Spawning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pooled line of the text log: text, icon and colours, then CallFade shows it for displayTime,
/// fades it out and returns it to its pool. Times are unscaled, so lines also fade while paused.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TextLogMessageController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TMP_Text text;
    [SerializeField] private Image icon;
    [SerializeField] private Image settingsIcon;
    [Header("Fade")]
    [SerializeField] private float displayTime = 4f;
    [SerializeField] private float fadeTime = 1f;
    [SerializeField] private Ease fadeEase = Ease.InSine;

    private CanvasGroup cg;
    private PrefabPoolBehaviour poolBehaviour;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();
    }

    public void SetText(string _text)
    {
        text.text = _text;
    }

    public void SetTextColor(Color _color)
    {
        text.color = _color;
    }

    // No sprite hides the icon.
    public void SetIcon(Sprite _sprite)
    {
        icon.sprite = _sprite;
        icon.enabled = _sprite != null;
    }

    public void SetIconColor(Color _color)
    {
        icon.color = _color;
    }

    public void SetSettingsIcon(Sprite _sprite)
    {
        settingsIcon.sprite = _sprite;
        settingsIcon.enabled = _sprite != null;
    }

    // Restarts the line's fade, so a reused line never keeps the last one's timing.
    public void CallFade()
    {
        StopAllCoroutines();
        cg.DOKill();
        cg.alpha = 1f;
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        yield return CoolFunctions.GetWaitReal(displayTime);
        cg.DOFade(0f, fadeTime).SetEase(fadeEase).SetUpdate(true).OnComplete(poolBehaviour.Unspawn);
    }
}
