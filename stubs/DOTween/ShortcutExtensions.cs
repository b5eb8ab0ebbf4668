// Stand-in for DOTween's shortcut extensions (DO* tweens and DOKill on Transform, RectTransform, CanvasGroup, Image, SpriteRenderer, TMP_Text, LineRenderer, Material, Camera).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(object target, DOGetter<float> g, DOSetter<float> s, float end, float d, bool snapping = false)
            => DOTween.To(g, snapping ? (x => s(Mathf.Round(x))) : s, end, d).SetTarget(target);
        static Tweener C(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float d) => DOTween.To(g, s, end, d).SetTarget(target);
        static Color A(Color c, float a) { c.a = a; return c; }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOColor(this Camera target, Color endValue, float duration)
            => C(target, () => target.backgroundColor, x => target.backgroundColor = x, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => F(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => C(target, () => target.color, x => target.color = x, endValue, duration);
        public static Tweener DOFade(this Image target, float endValue, float duration)
            => F(target, () => target.color.a, x => target.color = A(target.color, x), endValue, duration);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => F(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => F(target, () => target.color.a, x => target.color = A(target.color, x), endValue, duration);

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => F(target, () => target.color.a, x => target.color = A(target.color, x), endValue, duration);

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
            => DOTween.To(() => startValue, x => { target.startColor = x.ca; target.endColor = x.cb; }, endValue, duration,
                (a, b, e) => new Color2(EaseCurve.Lerp(a.ca, b.ca, e), EaseCurve.Lerp(a.cb, b.cb, e))).SetTarget(target);
        // Tweens both the start and the end width to the value.
        public static Tweener DOSetWidth(this LineRenderer target, float endValue, float duration)
            => F(target, () => target.startWidth, x => { target.startWidth = x; target.endWidth = x; }, endValue, duration);

        public static Tweener DOFade(this Material target, float endValue, float duration)
            => F(target, () => target.color.a, x => target.color = A(target.color, x), endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.anchoredPosition,
                x => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(x.x), Mathf.Round(x.y)) : x, endValue, duration).SetTarget(target);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode);

        // Euler angles move by the shortest way (Fast), the plain difference (FastBeyond360) or by the end value added (AxisAdd modes).
        static Tweener Rotate(Transform target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d, RotateMode mode)
            => DOTween.To(g, s, end, d, (a, b, e) => a + Delta(a, b, mode) * e).SetTarget(target);
        /// <summary>
        /// In this stub, WorldAxisAdd and LocalAxisAdd both add the end value to the Euler angles,
        /// so they act the same. DOTween instead combines that rotation with the current one, about
        /// world or local axes.
        /// </summary>
        static Vector3 Delta(Vector3 a, Vector3 b, RotateMode mode)
            => mode == RotateMode.Fast ? new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z))
                : mode == RotateMode.FastBeyond360 ? b - a : b;

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => F(target, () => target.localScale.x, x => { var p = target.localScale; p.x = x; target.localScale = p; }, endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => F(target, () => target.localScale.y, y => { var p = target.localScale; p.y = y; target.localScale = p; }, endValue, duration);
    }
}
