// Stand-in for Unity's 2D physics: bodies with velocity and gravity that land on static ground,
// axis-aligned box colliders, trigger messages, a layer collision matrix, Raycast, BoxCast and OverlapCircle.
// Plain and small: no rotation, no collision response between bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        public bool simulated = true;

        /// <summary>Impulse adds force / mass to the velocity; Force acts over one physics step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal abstract (Vector2 min, Vector2 max) Bounds { get; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    /// <summary>An axis-aligned box: offset and size scaled by the transform's scale.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override (Vector2 min, Vector2 max) Bounds
        {
            get
            {
                var s = transform.lossyScale;
                Vector2 c = transform.position + Vector3.Scale(s, offset);
                var half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2;
                return (c - half, c + half);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>The layer collision matrix of the project settings.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        internal static void Reset()
        {
            ignored.Clear();
            contacts = new HashSet<(Collider2D, Collider2D)>();
            gravity = new Vector2(0, -9.81f);
        }

        static List<Collider2D> Colliders() =>
            Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        internal static void Step(float dt)
        {
            var colliders = Colliders();
            var body = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var statics = colliders.Where(c => body[c] == null && !c.isTrigger).ToList();
            foreach (var rb in Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                if (!rb.simulated) continue;
                if (!rb.isKinematic) rb.velocity += gravity * rb.gravityScale * dt;
                rb.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.isKinematic || rb.velocity.y > 0) continue;
                // Lands the body on a static non-trigger collider that its own colliders reached this step.
                foreach (var own in colliders.Where(c => body[c] == rb && !c.isTrigger))
                    foreach (var ground in statics)
                    {
                        var a = own.Bounds; var g = ground.Bounds;
                        if (!Overlap(a, g) || a.min.y < g.max.y + rb.velocity.y * dt - 0.01f) continue;
                        rb.transform.position += new Vector3(0, g.max.y - a.min.y, 0);
                        rb.velocity = new Vector2(rb.velocity.x, 0);
                    }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    var ra = body[a]; var rb = body[b];
                    if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || ra == rb) continue;
                    if ((ra != null && !ra.simulated) || (rb != null && !rb.simulated)) continue;
                    if (ignored.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)))) continue;
                    if (Overlap(a.Bounds, b.Bounds)) now.Add((a, b));
                }
            var before = contacts;
            contacts = now;
            // Only enter and stay messages are sent, so a pair that stops overlapping gets no
            // OnTriggerExit2D here. Unity sends one.
            foreach (var (a, b) in now)
            {
                if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                string message = before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                // Messages go only to the collider's own GameObject. Unity also sends them to the
                // GameObject of the attached Rigidbody2D when that is a different object.
                foreach (var c in a.gameObject.components.ToList()) Host.Call(c, message, b);
                foreach (var c in b.gameObject.components.ToList()) Host.Call(c, message, a);
            }
        }

        /// <summary>A collider holding the origin counts as hit at distance 0, as in Unity.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            BoxCast(origin, Vector2.zero, 0, direction, distance, layerMask);

        /// <summary>Sweeps an axis-aligned box of the given size (the angle is not used): a ray against
        /// each collider grown by half the box.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            var d = direction.normalized;
            // Colliders under a body whose simulated flag is false are still hit here, while Unity
            // leaves them out of queries.
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var (min, max) = c.Bounds;
                (min, max) = (min - size / 2, max + size / 2);
                float t0 = 0, t1 = distance;
                bool hit = Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1);
                // The point stored is the cast shape's centre at contact, which equals the contact
                // point only for a zero-size ray. Unity's BoxCast puts the contact point on the
                // collider surface in point and the box centre in centroid.
                if (hit && t0 < best.distance) best = new RaycastHit2D { collider = c, distance = t0, point = origin + d * t0 };
            }
            return best.collider == null ? default : best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders().FirstOrDefault(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                var (min, max) = c.Bounds;
                var closest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return (closest - point).magnitude <= radius;
            });
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing in this stub, while Unity draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
