// Stand-in for DOTween's core (DG.Tweening): tweens, tweeners and sequences stepped on the engine's frame loop, with eases, delays, loops and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, delayLeft, pos;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, active = true, started, complete;
        internal Sequence parent;
        internal TweenCallback onComplete, onUpdate, onKill, onStart;

        // Length of all loops (one loop when infinite, as a sequence child).
        internal float Length => duration * Math.Max(loops, 1);
        internal virtual void Startup() { }
        internal virtual void Restarted() { }
        internal abstract void Render(int k, float t);

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
            onStart?.Invoke();
        }

        internal void Advance(float dt)
        {
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            Begin();
            Goto(pos + dt);
        }

        // Moves to a position (time since the delay ended, over all loops) and renders it.
        internal void Goto(float np)
        {
            bool done = loops >= 0 && np >= Length;
            int k = done ? Math.Max(loops, 1) - 1 : duration > 0 ? (int)(np / duration) : 0;
            float t = done ? duration : np - k * duration;
            if (k != loop)
            {
                if (k > loop) Render(loop, duration);
                Restarted();
                loop = k;
            }
            pos = done ? Length : np;
            Render(k, t);
            onUpdate?.Invoke();
            if (done && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (parent == null) Kill();
            }
        }

        internal float Eased(int k, float t)
        {
            if (loopType == LoopType.Yoyo && (k & 1) == 1) t = duration - t;
            return duration > 0 ? EaseCurve.Evaluate(ease, t / duration) : 1f;
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            DOTween.running.Remove(this);
            onKill?.Invoke();
        }

        public void Complete()
        {
            if (!active || loops < 0) return;
            delayLeft = 0;
            Begin();
            Goto(Length);
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T end;
        readonly Func<T, T, float, T> lerp;
        T start;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp;
        }

        internal override void Startup() => start = getter();

        internal override void Render(int k, float t)
        {
            float e = Eased(k, t);
            if (loopType == LoopType.Incremental) e += k;
            setter(lerp(start, end, e));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastAt, lastSt = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                DOTween.running.Remove(t);
                t.parent = this;
                duration = Math.Max(duration, at + t.delay + t.Length);
            }
            else duration = Math.Max(duration, at);
            items.Add(new Item { at = at, tween = t, callback = cb });
            lastAt = at;
            return this;
        }

        public Sequence Append(Tween t) => Add(duration, t, null);
        public Sequence Join(Tween t) => Add(lastAt, t, null);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t, null);
        public Sequence AppendInterval(float interval) { lastAt = duration; duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => Add(duration, null, callback);

        internal override void Restarted()
        {
            if (loopType != LoopType.Yoyo) lastSt = -1f;
            foreach (var i in items)
                if (i.tween != null) { i.tween.complete = false; i.tween.loop = 0; i.tween.pos = 0; }
        }

        internal override void Render(int k, float t)
        {
            float st = duration * Eased(k, t), from = lastSt;
            lastSt = st;
            foreach (var i in items)
            {
                float ct = st - i.at;
                if (i.callback != null)
                {
                    // Fires when the timeline passes it, either way (a Yoyo loop plays backwards).
                    if ((from < i.at && i.at <= st) || (st <= i.at && i.at < from)) i.callback();
                    continue;
                }
                var c = i.tween;
                ct -= c.delay;
                if (!c.active || (ct < 0 && !c.started)) continue;
                c.Begin();
                c.Goto(Math.Clamp(ct, 0f, c.Length));
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween() { Engine.Updated += Update; Engine.Resetting += Clear; }

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; running.Remove(t); continue; }
                try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.active = false; running.Remove(t); }
            }
        }

        // Kills every tween without callbacks (on Engine.Reset).
        internal static void Clear() { foreach (var t in running) t.active = false; running.Clear(); }

        internal static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener<T>(getter, setter, endValue, duration, lerp);
            running.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => To(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => To(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => To(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => To(getter, setter, endValue, duration, EaseCurve.Lerp);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            running.Add(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in running.ToArray())
                if (t.active && (t.target == targetOrId || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// This stub ignores the update type, so Late, Fixed and Manual tweens are all stepped on
        /// Engine.Updated, like Normal ones, and only the independent-update flag takes effect.
        /// DOTween runs Fixed tweens in FixedUpdate and Manual tweens only when
        /// DOTween.ManualUpdate is called.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    // Robert Penner's easing curves on t in [0,1]; Out and InOut are derived from each family's In curve.
    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            int i = ease - Ease.InSine, family = i / 3, mode = i % 3;
            if (mode == 0) return In(family, t, false);
            if (mode == 1) return 1f - In(family, 1f - t, false);
            return t < 0.5f ? In(family, 2f * t, true) / 2f : 1f - In(family, 2f - 2f * t, true) / 2f;
        }

        static float In(int family, float t, bool inOut)
        {
            switch (family)
            {
                case 0: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case 1: case 2: case 3: case 4: return MathF.Pow(t, family + 1);
                case 5: return t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    if (t == 0f || t == 1f) return t;
                    float p = inOut ? 0.45f : 0.3f;
                    return -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1f - p / 4f) * 2f * MathF.PI / p);
                case 8:
                    float s = inOut ? 1.70158f * 1.525f : 1.70158f;
                    return t * t * ((s + 1f) * t - s);
                default: return 1f - OutBounce(1f - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        internal static Color Lerp(Color a, Color b, float t)
            => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
