// Stand-in helper for Unity's 2D physics: plain geometry of world-space collider shapes (no Unity type of this name).
using System;

namespace UnityEngine
{
    // A world shape: points forming a closed polygon, an open polyline or a single point, inflated by radius r.
    internal struct Shape2D
    {
        public Vector2[] p; public bool closed; public float r;
        public Shape2D(Vector2[] points, bool closed, float r) { p = points; this.closed = closed && points.Length > 2; this.r = r; }
        public int EdgeCount => p.Length < 2 ? 1 : closed ? p.Length : p.Length - 1;
        public void Edge(int i, out Vector2 a, out Vector2 b) { a = p[i]; b = p.Length < 2 ? p[0] : p[(i + 1) % p.Length]; }
    }

    internal static class Geo2D
    {
        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
        static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        static float Len(Vector2 a) => MathF.Sqrt(a.x * a.x + a.y * a.y);

        public static Vector2 ClosestOnSeg(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a; float l2 = Dot(ab, ab);
            float t = l2 <= 0f ? 0f : Math.Clamp(Dot(p - a, ab) / l2, 0f, 1f);
            return new Vector2(a.x + ab.x * t, a.y + ab.y * t);
        }

        static bool SegsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        static float SegDist(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (SegsCross(a, b, c, d)) return 0f;
            return MathF.Min(MathF.Min(Len(a - ClosestOnSeg(a, c, d)), Len(b - ClosestOnSeg(b, c, d))),
                             MathF.Min(Len(c - ClosestOnSeg(c, a, b)), Len(d - ClosestOnSeg(d, a, b))));
        }

        // Crossing-number test; points on the border count as inside.
        public static bool Inside(in Shape2D s, Vector2 q)
        {
            if (!s.closed) return false;
            bool inside = false;
            for (int i = 0, j = s.p.Length - 1; i < s.p.Length; j = i++)
            {
                Vector2 a = s.p[i], b = s.p[j];
                if (Len(q - ClosestOnSeg(q, a, b)) < 1e-6f) return true;
                if ((a.y > q.y) != (b.y > q.y) && q.x < (b.x - a.x) * (q.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        // Distance between the cores (radius ignored); 0 when they cross or one holds the other.
        static float CoreDist(in Shape2D s, in Shape2D o)
        {
            if (Inside(s, o.p[0]) || Inside(o, s.p[0])) return 0f;
            float best = float.MaxValue;
            for (int i = 0; i < s.EdgeCount; i++)
            {
                s.Edge(i, out var a, out var b);
                for (int j = 0; j < o.EdgeCount; j++) { o.Edge(j, out var c, out var d); best = MathF.Min(best, SegDist(a, b, c, d)); }
            }
            return best;
        }

        public static float Distance(in Shape2D s, in Shape2D o) => CoreDist(s, o) - s.r - o.r;
        public static bool Overlap(in Shape2D s, in Shape2D o) => Distance(s, o) <= 1e-5f;

        public static Vector2 ClosestPoint(in Shape2D s, Vector2 q)
        {
            if (Inside(s, q)) return q;
            Vector2 best = s.p[0]; float bd = float.MaxValue;
            for (int i = 0; i < s.EdgeCount; i++)
            {
                s.Edge(i, out var a, out var b);
                Vector2 c = ClosestOnSeg(q, a, b); float d = Len(q - c);
                if (d < bd) { bd = d; best = c; }
            }
            if (bd <= s.r) return q;
            return s.r > 0f ? best + (q - best) * (s.r / bd) : best;
        }

        // First distance along the ray (dir normalised) where it meets the shape, or -1.
        public static float Ray(in Shape2D s, Vector2 o, Vector2 dir, float max)
        {
            if (Overlap(s, new Shape2D(new[] { o }, false, 0f))) return 0f;
            float best = float.MaxValue;
            Vector2 n = new Vector2(-dir.y, dir.x);
            for (int i = 0; i < s.EdgeCount; i++)
            {
                s.Edge(i, out var a, out var b);
                best = MathF.Min(best, RaySeg(o, dir, a, b));
                if (s.r <= 0f) continue;
                best = MathF.Min(best, RayCircle(o, dir, a, s.r));
                Vector2 e = b - a; float el = Len(e);
                if (el <= 0f) continue;
                Vector2 off = new Vector2(-e.y, e.x) * (s.r / el);
                best = MathF.Min(best, MathF.Min(RaySeg(o, dir, a + off, b + off), RaySeg(o, dir, a - off, b - off)));
            }
            if (s.r > 0f) best = MathF.Min(best, RayCircle(o, dir, s.p[s.p.Length - 1], s.r));
            return best <= max ? best : -1f;
        }

        static float RaySeg(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a; float den = Cross(d, e);
            if (MathF.Abs(den) < 1e-9f) return float.MaxValue;
            float t = Cross(a - o, e) / den, u = Cross(a - o, d) / den;
            return t >= 0f && u >= 0f && u <= 1f ? t : float.MaxValue;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c; float b = Dot(m, d), k = Dot(m, m) - r * r, disc = b * b - k;
            if (disc < 0f) return float.MaxValue;
            float t = -b - MathF.Sqrt(disc);
            return t >= 0f ? t : float.MaxValue;
        }

        // Axis-aligned box around the shape, radius included.
        public static Rect Bounds(in Shape2D s)
        {
            Vector2 min = s.p[0], max = s.p[0];
            foreach (var q in s.p) { min = Vector2.Min(min, q); max = Vector2.Max(max, q); }
            return Rect.MinMaxRect(min.x - s.r, min.y - s.r, max.x + s.r, max.y + s.r);
        }

        public static Shape2D Moved(in Shape2D s, Vector2 by)
        {
            var q = new Vector2[s.p.Length];
            for (int i = 0; i < q.Length; i++) q[i] = s.p[i] + by;
            return new Shape2D(q, s.closed, s.r);
        }

        // First distance along dir where shape s, moved, touches o (exact for convex shapes), or -1.
        public static float Cast(in Shape2D s, in Shape2D o, Vector2 dir, float max)
        {
            Shape2D a = s, b = o;
            float F(float t) => Distance(Moved(a, dir * t), b);
            if (F(0f) <= 1e-5f) return 0f;
            float lo = 0f, hi = MathF.Min(max, 1e5f);
            for (int i = 0; i < 60 && hi - lo > 1e-5f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (F(m1) <= F(m2)) hi = m2; else lo = m1;
            }
            float tmin = (lo + hi) / 2f;
            if (F(tmin) > 1e-5f) return -1f;
            lo = 0f; hi = tmin;
            for (int i = 0; i < 40; i++) { float m = (lo + hi) / 2f; if (F(m) <= 1e-5f) hi = m; else lo = m; }
            return hi;
        }

        public static Shape2D Box(Vector2 center, Vector2 size, float angleDeg)
        {
            float rad = angleDeg * MathF.PI / 180f, c = MathF.Cos(rad), s = MathF.Sin(rad);
            var p = new Vector2[4]; float hx = size.x / 2f, hy = size.y / 2f;
            float[] xs = { -hx, hx, hx, -hx }, ys = { -hy, -hy, hy, hy };
            for (int i = 0; i < 4; i++) p[i] = new Vector2(center.x + xs[i] * c - ys[i] * s, center.y + xs[i] * s + ys[i] * c);
            return new Shape2D(p, true, 0f);
        }
    }
}
