// Stand-in for Unity's UnityEngine.Physics2D: queries answered from the live colliders' geometry; the fixed step moves bodies and sends trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int AllLayers = -1, DefaultRaycastLayers = -5;

        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        static HashSet<Pair> touching = new HashSet<Pair>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook() { Engine.FixedStepped += Simulate; Engine.Resetting += () => touching.Clear(); }
#pragma warning restore CA2255

        static List<Collider2D> Query(int layerMask) =>
            Object.FindAll<Collider2D>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        static Collider2D[] Overlapping(Shape2D s, int layerMask) => Query(layerMask).Where(c => Geo2D.Overlap(c.WorldShape(), s)).ToArray();

        static int Fill(Collider2D[] found, Collider2D[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        static Shape2D Point(Vector2 p, float r = 0f) => new Shape2D(new[] { p }, false, r);
        static Shape2D Area(Vector2 a, Vector2 b) => Geo2D.Box((a + b) / 2f, new Vector2(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y)), 0f);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => Overlapping(Point(point), layerMask).FirstOrDefault();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Overlapping(Point(point, radius), layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Overlapping(Point(point, radius), layerMask);
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(Overlapping(Point(point, radius), layerMask), results);
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) => Overlapping(Area(pointA, pointB), layerMask).FirstOrDefault();
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(Overlapping(Geo2D.Box(point, size, angle), layerMask), results);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Query(layerMask))
            {
                float t = Geo2D.Ray(c.WorldShape(), origin, dir, distance);
                if (t >= 0f) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + dir * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>
        /// The hit point is the hit collider's point nearest the moved box centre, not the contact
        /// point that Unity reports.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var box = Geo2D.Box(origin, size, angle);
            var hits = new List<RaycastHit2D>();
            foreach (var c in Query(layerMask))
            {
                var s = c.WorldShape();
                float t = Geo2D.Cast(box, s, dir, distance);
                if (t >= 0f) hits.Add(new RaycastHit2D { collider = c, distance = t, point = Geo2D.ClosestPoint(s, origin + dir * t) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // One fixed step: bodies move by velocity, then trigger pairs (one trigger, one body at least) get Enter/Stay/Exit.
        static void Simulate()
        {
            foreach (var rb in Object.FindAll<Rigidbody2D>())
                if (rb && rb.gameObject.activeInHierarchy) rb.Simulate(Time.fixedDeltaTime);
            var cols = Object.FindAll<Collider2D>().Where(c => c.Live).ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var shapes = cols.Select(c => c.WorldShape()).ToList();
            var boxes = shapes.Select(s => Geo2D.Bounds(s)).ToList();
            var now = new HashSet<Pair>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!(cols[i].isTrigger || cols[j].isTrigger) || (bodies[i] == null && bodies[j] == null) || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))) continue;
                    Rect p = boxes[i], q = boxes[j];
                    const float e = 1e-5f;
                    if (p.xMin > q.xMax + e || q.xMin > p.xMax + e || p.yMin > q.yMax + e || q.yMin > p.yMax + e) continue;
                    if (Geo2D.Overlap(shapes[i], shapes[j])) now.Add(new Pair(cols[i], cols[j]));
                }
            var before = touching;
            var exits = before.Where(p => !now.Contains(p)).ToList();
            touching = now;
            foreach (var p in now.ToList()) if (touching.Contains(p)) Send(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in exits) Send(p, "OnTriggerExit2D");
        }

        // A collider that stops (disabled, deactivated, destroyed) ends its pairs at once, as the engine calls back on disable.
        internal static void Forget(Collider2D c)
        {
            foreach (var p in touching.Where(p => ReferenceEquals(p.a, c) || ReferenceEquals(p.b, c)).ToList())
                if (touching.Remove(p)) Send(p, "OnTriggerExit2D");
        }

        static void Send(Pair p, string message)
        {
            Deliver(p.a, p.b, message);
            Deliver(p.b, p.a, message);
        }

        static void Deliver(Collider2D to, Collider2D other, string message)
        {
            if (!to) return;
            var go = to.gameObject;
            go.SendMessageInternal(message, other);
            var rb = to.attachedRigidbody;
            if (rb && rb.gameObject != go) rb.gameObject.SendMessageInternal(message, other);
        }

    }
}
