// Stand-in for Unity's UnityEngine.AnimationCurve/Keyframe and Gradient: curves (Hermite between keys) and colour gradients that evaluate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = (Keyframe[])keys.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        public float Evaluate(float time)
        {
            var k = m_Keys; int n = k.Length;
            if (n == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[n - 1].time) return k[n - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            // This is plain Hermite on the tangents; Unity also honours per-key tangent weights,
            // which these keyframes do not carry, so weighted keys evaluate differently there.
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode { get; set; }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone(); Array.Sort(m_ColorKeys, (x, y) => x.time.CompareTo(y.time));
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone(); Array.Sort(m_AlphaKeys, (x, y) => x.time.CompareTo(y.time));
        }
        public Color Evaluate(float time)
        {
            var c = Pick(m_ColorKeys, time, k => k.time, k => k.color);
            float a = Pick(m_AlphaKeys, time, k => k.time, k => new Vector4(k.alpha, 0)).x;
            return new Color(c.x, c.y, c.z, a);
        }
        Vector4 Pick<T>(T[] keys, float t, Func<T, float> time, Func<T, Vector4> val)
        {
            if (keys.Length == 0) return new Vector4(1, 1, 1, 1);
            if (t <= time(keys[0])) return val(keys[0]);
            for (int i = 1; i < keys.Length; i++)
                if (t <= time(keys[i]))
                {
                    if (mode == GradientMode.Fixed) return val(keys[i]);
                    float t0 = time(keys[i - 1]), t1 = time(keys[i]);
                    return Vector4.Lerp(val(keys[i - 1]), val(keys[i]), t1 > t0 ? (t - t0) / (t1 - t0) : 1f);
                }
            return val(keys[keys.Length - 1]);
        }
    }
}
