/*
 * Plays a logo intro once loading ends. After a delay the book grows, fades out and shakes, then
 * it is swapped to the shattered sprite and fades back in. Finally it slides to its resting height
 * while the text fades in. The stages are chained through DOTween OnComplete callbacks, from
 * BookBreak to Shatter to FinishLogo. Each tween is set to independent update, so it runs
 * regardless of Time.timeScale. Update owns the delay countdown and applies the shake each frame
 * while breaking is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Torrolin.Works;

public class ShatteredLogoController : MonoBehaviour
{
    #region Variables

    [Header("Tweening")]
    [SerializeField] private float delayTime = 0.5f;
    [SerializeField] private float breakScaleTime = 1.0f;
    [SerializeField] private float breakShakeAmount = 8.0f;
    [SerializeField] private float breakShakeRotAmount = 15.0f;
    [SerializeField] private Vector3 breakScale = Vector3.one;
    [SerializeField] private float reappearTime = 0.5f;
    [SerializeField] private float finishTime = 1.0f;

    [SerializeField] private Ease breakScaleEase;
    [SerializeField] private Ease reappearEase;
    [SerializeField] private Ease finishSlideEase;
    [SerializeField] private Ease finishFadeEase;

    [Header("Properties")]
    [SerializeField] private Sprite shatteredBookSprite;

    [Header("Audio")]
    [SerializeField] private FMODAudio buildUpAudio;
	[SerializeField] private FMODAudio shatterAudio;

    [Header("References")]
    [SerializeField] private Image bookImage;
    [SerializeField] private RectTransform bookRectTransform;
    [SerializeField] private CanvasGroup bookCanvasGroup;
    [SerializeField] private CanvasGroup textCanvasGroup;

    /// <summary>
    /// Ensures BookBreak starts only once after the delay runs out.
    /// </summary>
    private bool opening = false;
    private bool breaking = false;
    private float bookVerticalOffset;

    #endregion

    private void Awake()
    {
        // Stores the designed vertical position and starts the book centred; FinishLogo slides it
        // back to this height.
        bookVerticalOffset = bookRectTransform.anchoredPosition.y;
        bookRectTransform.anchoredPosition = Vector2.zero;

        textCanvasGroup.alpha = 0.0f;
    }

    #region Updating

    void Update()
    {
        if (delayTime >.0f)
        {
            // The delay only counts down while no loading is in progress.
            if (!LoadingManager.Instance.GetLoading())
            {
                delayTime -= Time.deltaTime;
            }
        }
        else if(!this.opening)
        {
            this.opening = true;
            this.BookBreak();
        }

        //breaking shake
        if (breaking)
        {
            // Shake strength follows how far the scale's z has grown past 1. With z at 1.5 and
            // breakShakeAmount 8, the offset stays within ±4. With a breakScale z of 1, the book
            // does not move.
            float value = bookRectTransform.localScale.z - 1.0f;
            bookRectTransform.anchoredPosition = new Vector2(value * UnityEngine.Random.Range(-breakShakeAmount, breakShakeAmount),
                                                             value * UnityEngine.Random.Range(-breakShakeAmount, breakShakeAmount));
            bookRectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, value * UnityEngine.Random.Range(-breakShakeRotAmount, breakShakeRotAmount));
        }
    }

    private void OnDestroy()
    {
        // Stops the build-up sound even if the object is destroyed before Shatter runs.
        buildUpAudio.StopInstance();
    }

    #endregion

    #region Main

    public void BookBreak()
    {
        breaking = true;

        bookRectTransform.DOScale(breakScale, breakScaleTime).SetEase(breakScaleEase).SetUpdate(UpdateType.Normal, true);
        bookCanvasGroup.DOFade(0.0f, breakScaleTime).SetEase(breakScaleEase).SetUpdate(UpdateType.Normal, true).OnComplete(Shatter);

        buildUpAudio.PlayInstance();
    }

    public void Shatter()
    {
        breaking = false;

        // Completing and killing the scale tween, then resetting position, rotation and scale,
        // undoes the shake and growth before the shattered sprite shows.
        bookRectTransform.DOKill(true);
        bookRectTransform.anchoredPosition = Vector2.zero;
        bookRectTransform.localEulerAngles = Vector3.zero;
        bookRectTransform.localScale = Vector3.one;

        // overrideSprite changes the displayed image without changing bookImage.sprite.
        bookImage.overrideSprite = shatteredBookSprite;

        bookCanvasGroup.DOFade(1.0f, reappearTime).SetEase(reappearEase).SetUpdate(UpdateType.Normal, true).OnComplete(FinishLogo);

        buildUpAudio.StopInstance();
		shatterAudio.Play();
    }

    public void FinishLogo()
    {
        bookRectTransform.DOAnchorPos(new Vector2(0.0f, bookVerticalOffset), finishTime).SetEase(finishSlideEase).SetUpdate(UpdateType.Normal, true);
        textCanvasGroup.DOFade(1.0f, finishTime).SetEase(finishFadeEase).SetUpdate(UpdateType.Normal, true);
    }
    #endregion
}
