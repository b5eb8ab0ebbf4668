/*
 * Drives three full-screen overlays: a dimming fade, a blur, and a master group. The fade and blur
 * are CanvasGroups that callers either switch instantly or fade with a DOTween tween. The master
 * group is shown each frame only when UI display is allowed. Callers pass a UIEffectActivate
 * value, which GetBoolUIEffectActivate reduces to on or off. CheckIfAllowed refuses to turn
 * effects off while paused or on the loadout screen, and the Override values let a blur bypass
 * both that check and blurOn. Start must run before any toggle, since it creates the per-instance
 * blur material and caches the fade color.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIEffectManager : Singleton<UIEffectManager>
{
    private const float DEFAULT_BLUR_POWER = 10;
    private const float DEFAULT_FADE_ALPHA = 0.4f;
    /// <summary>
    /// Used instead of DEFAULT_FADE_ALPHA when blur is off, so the dimming is heavier: 0.65 rather
    /// than 0.4 alpha on the fade image.
    /// </summary>
    private const float BLUR_OFF_FADE_ALPHA = 0.65f;

    [Header("Screens")]
    [SerializeField]
    private CanvasGroup masterScreen;
    [SerializeField]
    private CanvasGroup fadeScreen;
    [SerializeField]
    private CanvasGroup blurScreen;

    [Header("Images")]
    [SerializeField]
    private Image fadeImage;
    [SerializeField]
    private Material blurMaterial;

    [Header("Tween")]
    [SerializeField]
    private Ease showEase;
    [SerializeField]
    private float showTime = 0.5f;
    [SerializeField]
    private Ease hideEase;
    [SerializeField]
    private float hideTime = 0.5f;

    [Header("Values")]
    [SerializeField]
    private bool blurOn = true;

    private Image blurImage;
    private Material myBlurMaterial;
    private Color fadeColor;

    #region Initialize
    private void Start()
    {
        blurImage = blurScreen.GetComponent<Image>();
        // A copy of the assigned material, so setting _Radius changes only this screen's blur and
        // not the shared asset.
        myBlurMaterial = new Material(blurMaterial);
        blurImage.material = myBlurMaterial;

        // Keeps the fade image's RGB but caches alpha 0.4; every fade call overwrites the alpha
        // anyway.
        fadeColor = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, DEFAULT_FADE_ALPHA);
    }
    #endregion

    #region Updates
    /// <summary>
    /// Runs every frame, so the master screen follows option, menu and pause state without callers
    /// having to notify it.
    /// </summary>
    private void Update()
    {
        //Check if UI is allowed
        bool allowUI = Singleton<OptionsManager>.Instance.GetDisplayUI() ||
                Singleton<MainManager>.Instance.GetInMenu() ||
                Singleton<PauseManager>.Instance.Paused;

        //Toogle Scenery Screen
        CoolFunctions.DisplayCanvasGroup(masterScreen, allowUI);
    }
    #endregion

    #region Fades
    public void ToggleFade(UIEffectActivate _activate)
    {
        //Check for bool
        bool check = GetBoolUIEffectActivate(_activate);

        float tmpFadeAlpha = DEFAULT_FADE_ALPHA;
        if (!blurOn)
        {
            tmpFadeAlpha = BLUR_OFF_FADE_ALPHA;
        }

        // The image alpha is applied even when the toggle below is refused, so the darkness always
        // reflects blurOn at call time.
        fadeImage.color = CoolFunctions.ChangeColorAlpha(fadeColor, tmpFadeAlpha);

        //Check for regular effect activation
        if (CheckIfAllowed(check))
        {
            //Toggle Fade Screen
            CoolFunctions.DisplayCanvasGroup(fadeScreen, check);
        }
    }

    public System.Collections.IEnumerator DelayToggleFade(float _time, UIEffectActivate _activate)
    {
        yield return CoolFunctions.GetWait(_time);
        ToggleFade(_activate);
    }

    public void TweenFade(UIEffectActivate _activate)
    {
        //Check for bool
        bool check = GetBoolUIEffectActivate(_activate);

        float tmpFadeAlpha = DEFAULT_FADE_ALPHA;
        if (!blurOn)
        {
            tmpFadeAlpha = BLUR_OFF_FADE_ALPHA;
        }

        fadeImage.color = CoolFunctions.ChangeColorAlpha(fadeColor, tmpFadeAlpha);

        //Check for regular effect activation
        if (CheckIfAllowed(check))
        {
            //Toggle with tween
            if (check)
            {
                // The tween animates the group alpha while the image alpha set above stays fixed;
                // the raycast and interactable flags below switch immediately, not at the end of
                // the tween.
                fadeScreen.DOFade(1, showTime).SetEase(showEase);
            }
            else
            {
                fadeScreen.DOFade(0, hideTime).SetEase(hideEase);
            }

            fadeScreen.blocksRaycasts = check;
            fadeScreen.interactable = check;
        }
    }
    #endregion

    #region Blurs
    public void ToggleBlur(UIEffectActivate _activate, float _power = DEFAULT_BLUR_POWER)
    {
        //Check for bool
        bool check = GetBoolUIEffectActivate(_activate);

        //Check for regular effect activation
        if ((CheckIfAllowed(check) && GetBlurOn()) || CheckIfOverrided(_activate))
        {
            //Toggle Blur Screen
            CoolFunctions.DisplayCanvasGroup(blurScreen, check);

            //Set Blur Power
            myBlurMaterial.SetFloat("_Radius", _power);
        }
    }

    public System.Collections.IEnumerator DelayToggleBlur(float _time, UIEffectActivate _activate, float _power = DEFAULT_BLUR_POWER)
    {
        yield return CoolFunctions.GetWait(_time);
        ToggleBlur(_activate, _power);
    }

    public void TweenBlur(UIEffectActivate _activate, float _power = DEFAULT_BLUR_POWER)
    {
        //Check for bool
        bool check = GetBoolUIEffectActivate(_activate);

        //Check for regular effect activation
        if ((CheckIfAllowed(check) && GetBlurOn()) || CheckIfOverrided(_activate))
        {
            //Toggle with tween
            if (check)
            {
                // Unlike TweenFade, this leaves blocksRaycasts and interactable unchanged and
                // never sets the radius.
                blurScreen.DOFade(1, showTime).SetEase(showEase);
            }
            else
            {
                blurScreen.DOFade(0, hideTime).SetEase(hideEase);
            }
        }
    }

    public bool GetBlurOn()
    {
        return blurOn;
    }

    public void SetBlurOn(bool _on)
    {
        blurOn = _on;

        // Only with the options screen open is the change shown at once: the blur is forced
        // through an override, and the fade is re-applied with On so its alpha matches the new
        // setting.
        if (Singleton<MainManager>.Instance.GetOptionsScreenEnabled())
        {
            ToggleBlur(_on ? UIEffectActivate.OverrideOn : UIEffectActivate.OverrideOff, DEFAULT_BLUR_POWER);
            ToggleFade(UIEffectActivate.On);
        }
    }
    #endregion

    #region Checks
    private bool GetBoolUIEffectActivate(UIEffectActivate _activate)
    {
        //Check for bool
        if (_activate == UIEffectActivate.Off || _activate == UIEffectActivate.OverrideOff)
        {
            return false;
        }
        return true;
    }

    private bool CheckIfOverrided(UIEffectActivate _activate)
    {
        if (_activate == UIEffectActivate.OverrideOn || _activate == UIEffectActivate.OverrideOff)
        {
            return true;
        }
        return false;
    }

    private bool CheckIfAllowed(bool _on)
    {
        //Check for regular effect activation
        if (!_on && (Singleton<PauseManager>.Instance.Paused ||
                Singleton<MainManager>.Instance.GetLoadoutScreenEnabled()))
        {
            return false;
        }

        return true;
    }
    #endregion
}
