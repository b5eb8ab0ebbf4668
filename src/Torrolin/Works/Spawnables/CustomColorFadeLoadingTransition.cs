using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Torrolin.Works.Spawnables
{
    /// <summary>
    /// The built-in transition: a full-screen image in the options' CustomFadeColor fades in to
    /// close the screen and fades out to open it.
    /// </summary>
    public class CustomColorFadeLoadingTransition : LoadingTransitionBase
    {
        /// <summary>
        /// The full-screen image that is faded.
        /// </summary>
        [Header("Fade"), SerializeField]
        private Image fadeImage = default;

        /// <summary>
        /// The time to fade in or out.
        /// </summary>
        [SerializeField]
        private float fadeTime = 0.5f;

        /// <summary>
        /// The image starts in the options' color, fully transparent.
        /// </summary>
        private void Awake()
        {
            fadeImage.color = GetFadeColor(0f);
        }

        /// <summary>
        /// The fades use unscaled time, so they run while time is stopped.
        /// </summary>
        public override void Close(bool _instant)
        {
            fadeImage.DOKill();

            if (_instant)
            {
                fadeImage.color = GetFadeColor(1f);
                Closed();
            }
            else
            {
                fadeImage.DOColor(GetFadeColor(1f), fadeTime).SetEase(Ease.Linear).SetUpdate(true).OnComplete(Closed);
            }
        }

        public override void Open()
        {
            fadeImage.DOKill();
            fadeImage.DOColor(GetFadeColor(0f), fadeTime).SetEase(Ease.Linear).SetUpdate(true).OnComplete(Opened);
        }

        /// <summary>
        /// The options' color with its alpha scaled, so a translucent fade color stays translucent
        /// when closed.
        /// </summary>
        private Color GetFadeColor(float _alpha)
        {
            Color color = Telrifen.Options.SceneLoading.CustomColorFadeLoadingTransition.CustomFadeColor;
            color.a *= _alpha;
            return color;
        }
    }
}
