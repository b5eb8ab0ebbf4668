/*
 * Displays a damage label: Activate kills running tweens, sets the text, picks the color and icon
 * by damage type, then starts a coroutine. The coroutine scales the object up from zero, yields
 * for stayTime, then fades the text and, only when a sprite was set, the icon.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class DamageNumberController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TMPro.TextMeshPro text;
    [SerializeField] private SpriteRenderer icon;
    [SerializeField] private Ease showEase;
    [SerializeField] private Ease hideEase;
    
    [Header("Tweening")]
    [SerializeField] private float scaleToValue = 0.25f;
    [SerializeField] private float showTime = 0.25f;
    [SerializeField] private float hideTime = 0.25f;
    [SerializeField] private float stayTime = 0.25f;
    
    [Header("Colors")]
    [SerializeField] private Color defaultColor;
    [SerializeField] private Color criticalColor;
    [SerializeField] private Color burnColor;
    
    [Header("Sprites")]
    [SerializeField] private Sprite burnIcon;
    [SerializeField] private Sprite criticalIcon;

    /// <summary>
    /// Cached in Awake, so Activate must not run before Awake.
    /// </summary>
    private Transform trans;

    private void Awake()
    {
        trans = transform;
    }

    public void Activate(DamageNumberType _type, string _text)
    {
        ResetValues();
        text.text = _text;
        Setup(_type);

        StartCoroutine(ShowAndHide());
    }

    private void ResetValues()
    {
        // Killing running tweens first keeps an earlier activation's scale or fade tween from
        // continuing to change the values set below.
        trans.DOKill();
        text.DOKill();
        icon.DOKill();
        
        icon.color = Color.white;
        // Starting from zero scale lets the show tween grow it to scaleToValue; with the defaults
        // it reaches 0.25 over 0.25 seconds.
        trans.localScale = Vector3.zero;
    }

    private void Setup(DamageNumberType _type)
    {
        switch (_type)
        {
            case DamageNumberType.Critical:
                text.color = criticalColor;
                icon.sprite = criticalIcon;
                break;
            case DamageNumberType.Burn:
                text.color = burnColor;
                icon.sprite = burnIcon;
                break;
            // Any other type gets no icon, which ShowAndHide checks to skip the icon fade.
            default:
                text.color = defaultColor;
                icon.sprite = null;
                break;
        }
    }

    private IEnumerator ShowAndHide()
    {
        trans.DOScale(scaleToValue, showTime).SetEase(showEase);
        
        yield return CoolFunctions.GetWait(stayTime);
        
        text.DOFade(0, hideTime).SetEase(hideEase);

        if (icon.sprite != null)
        {
            icon.DOFade(0, hideTime).SetEase(hideEase);
        }
    }
}
