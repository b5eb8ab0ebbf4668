// Stand-in for Unity's 2D colliders and Rigidbody2D: world shapes from the transform, bodies moved by velocity on the fixed step.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => this && enabled && gameObject.activeInHierarchy;
        internal abstract Shape2D WorldShape();
        internal override void OnEngineDisable() => Physics2D.Forget(this);

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);
        // Largest world scale of the transform's axes, for radii.
        internal float WorldScale()
        {
            Vector2 o = World(Vector2.zero);
            return Math.Max((World(Vector2.right) - o).magnitude, (World(Vector2.up) - o).magnitude);
        }

        /// <summary>
        /// These bounds are computed from the shape even when the collider is disabled or its
        /// object is inactive; Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get { Rect r = Geo2D.Bounds(WorldShape()); return new Bounds(new Vector3(r.center.x, r.center.y, transform.position.z), r.size); }
        }

        public Vector2 ClosestPoint(Vector2 position) => Geo2D.ClosestPoint(WorldShape(), position);
        public bool OverlapPoint(Vector2 point) => Live && Geo2D.Overlap(WorldShape(), new Shape2D(new[] { point }, false, 0f));
        public bool IsTouching(Collider2D collider) => Live && collider != null && collider.Live && Geo2D.Overlap(WorldShape(), collider.WorldShape());
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Shape2D WorldShape()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new Shape2D(new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) }, true, 0f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Shape2D WorldShape() => new Shape2D(new[] { World(Vector2.zero) }, false, radius * WorldScale());
    }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction { get; set; }
        internal override Shape2D WorldShape()
        {
            bool v = direction == CapsuleDirection2D.Vertical;
            float r = (v ? size.x : size.y) / 2f, h = Math.Max(0f, (v ? size.y : size.x) / 2f - r);
            Vector2 d = v ? new Vector2(0, h) : new Vector2(h, 0);
            return new Shape2D(new[] { World(-d), World(d) }, false, r * WorldScale());
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Shape2D WorldShape() => new Shape2D(Array.ConvertAll(points, World), true, 0f);
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public float edgeRadius { get; set; }
        internal override Shape2D WorldShape() => new Shape2D(Array.ConvertAll(points, World), false, edgeRadius * WorldScale());
    }

    public sealed class Rigidbody2D : Component
    {
        Vector2? moveTo; Vector2 force;
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void MovePosition(Vector2 position) => moveTo = position;
        public void AddForce(Vector2 force) => this.force += force;

        /// <summary>
        /// Velocity changes only through AddForce here, with no gravity, drag or collision
        /// response, so bodies pass through solid colliders; in Unity a dynamic Rigidbody2D falls
        /// under gravity and is pushed out of non-trigger colliders.
        /// </summary>
        internal void Simulate(float dt)
        {
            if (!isKinematic && mass > 0f) velocity += force / mass * dt;
            force = Vector2.zero;
            Vector2 p = moveTo ?? position + velocity * dt;
            moveTo = null;
            position = p;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
