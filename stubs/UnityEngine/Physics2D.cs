// Stand-in for Unity's 2D physics (UnityEngine): Rigidbody2D, the 3D Rigidbody's velocity,
// Collider2D with its circle and box shapes (boxes axis-aligned), Physics2D queries, RaycastHit2D,
// ContactFilter2D, LayerMask and ForceMode2D. A step moves bodies (forces, drag, position), then
// sends OnTriggerEnter2D for pairs that begin to overlap. No gravity, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse,
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Step never reads this, so a body here does not turn, while Unity rotates a body by its
        /// angular velocity.
        /// </summary>
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        [NonSerialized] private Vector2 force;
        [NonSerialized] private Vector2? target;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // A force acts at the next step; an impulse changes the velocity at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                this.force += force;
            }
        }

        public void MovePosition(Vector2 position)
        {
            target = position;
        }

        internal void Step(float dt)
        {
            velocity += force / mass * dt;
            force = Vector2.zero;
            velocity *= 1f / (1f + dt * drag);
            position = target ?? position + velocity * dt;
            target = null;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Only this velocity moves the body, once per step; no gravity acts, unlike Unity's
        /// Rigidbody, which uses gravity by default.
        /// </summary>
        public Vector3 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center => transform.position + transform.rotation * offset;
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
        internal bool InMask(int layerMask) => enabled && (layerMask & (1 << gameObject.layer)) != 0;

        // The point of this shape nearest to p (p itself when inside).
        internal virtual Vector2 Nearest(Vector2 p) => Center;
        internal virtual float Radius => 0f;

        internal bool Overlaps(Collider2D other)
        {
            if (other is BoxCollider2D box && !(this is BoxCollider2D))
            {
                return box.Overlaps(this);
            }
            if (this is BoxCollider2D self && other is BoxCollider2D them)
            {
                Vector2 d = self.Center - them.Center;
                return Math.Abs(d.x) < (self.size.x + them.size.x) / 2f && Math.Abs(d.y) < (self.size.y + them.size.y) / 2f;
            }
            return OverlapsCircle(other.Center, other.Radius);
        }

        internal bool OverlapsCircle(Vector2 point, float radius)
        {
            return Vector2.Distance(Nearest(point), point) < radius + Radius;
        }

        // The fraction of the segment from a to b where it enters this shape, or null.
        internal virtual float? Enter(Vector2 a, Vector2 b, out Vector2 normal)
        {
            Vector2 d = b - a;
            Vector2 f = a - Center;
            normal = f.normalized;
            float qa = Vector2.Dot(d, d);
            float qb = 2f * Vector2.Dot(f, d);
            float qc = Vector2.Dot(f, f) - Radius * Radius;
            if (qc <= 0f)
            {
                // A segment that starts inside the circle gets a normal pointing from the centre
                // to the start, and zero at the exact centre; Unity gives the reverse of the ray
                // direction in this case.
                return 0f;
            }
            float disc = qb * qb - 4f * qa * qc;
            if (qa == 0f || disc < 0f)
            {
                return null;
            }
            float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
            normal = (a + d * t - Center).normalized;
            return t >= 0f && t <= 1f ? t : null;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 Nearest(Vector2 p)
        {
            Vector2 c = Center;
            return new Vector2(Math.Clamp(p.x, c.x - size.x / 2f, c.x + size.x / 2f), Math.Clamp(p.y, c.y - size.y / 2f, c.y + size.y / 2f));
        }

        internal override float? Enter(Vector2 a, Vector2 b, out Vector2 normal)
        {
            Vector2 c = Center;
            Vector2 d = b - a;
            float enter = 0f;
            float exit = 1f;
            normal = -d.normalized;
            float[] from = { a.x, a.y };
            float[] step = { d.x, d.y };
            float[] low = { c.x - size.x / 2f, c.y - size.y / 2f };
            float[] high = { c.x + size.x / 2f, c.y + size.y / 2f };
            for (int axis = 0; axis < 2; axis++)
            {
                if (step[axis] == 0f)
                {
                    if (from[axis] < low[axis] || from[axis] > high[axis])
                    {
                        return null;
                    }
                    continue;
                }
                float t1 = (low[axis] - from[axis]) / step[axis];
                float t2 = (high[axis] - from[axis]) / step[axis];
                float near = Math.Min(t1, t2);
                if (near > enter)
                {
                    enter = near;
                    float side = step[axis] > 0f ? -1f : 1f;
                    normal = axis == 0 ? new Vector2(side, 0f) : new Vector2(0f, side);
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit ? enter : null;
        }
    }

    /// <summary>
    /// Unlike Unity's RaycastHit2D, this struct has no implicit bool conversion, so a miss shows
    /// only as a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.layers, layerName);

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Enabled colliders on active objects.
        private static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        // The nearest collider the segment touches; one the ray starts inside counts at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 end = origin + direction.normalized * distance;
            RaycastHit2D nearest = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (Collider2D collider in Colliders().Where(c => c.InMask(layerMask)))
            {
                float? t = collider.Enter(origin, end, out Vector2 normal);
                if (t.HasValue && t.Value < best)
                {
                    best = t.Value;
                    nearest = new RaycastHit2D { collider = collider, normal = normal };
                }
            }
            return nearest;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().Where(c => c.InMask(layerMask) && c.OverlapsCircle(point, radius)).ToArray();
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D other in Colliders().Where(c => c != collider && c.Overlaps(collider)))
            {
                if ((!contactFilter.useLayerMask || other.InMask(contactFilter.layerMask)) && count < results.Length)
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        // One step: bodies move, then pairs that begin to overlap, where one collider is a trigger
        // and one side has a body, get OnTriggerEnter2D on both objects.
        internal static void Simulate(float dt)
        {
            Object.FindObjectsOfType<Rigidbody2D>().ToList().ForEach(b => b.Step(dt));
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.transform.position += body.velocity * dt;
            }
            List<Collider2D> colliders = Colliders();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<Rigidbody2D> bodies = colliders.Select(c => c.Body).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && bodies[i] != bodies[j] && a.Overlaps(b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            // Only entering is reported; Unity also sends OnTriggerStay2D and OnTriggerExit2D,
            // which this stub never does.
            foreach ((Collider2D a, Collider2D b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Tell(a, b);
                Tell(b, a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Tell(Collider2D self, Collider2D other)
        {
            // Disabled behaviours are skipped here, while Unity also sends trigger messages to
            // disabled MonoBehaviours.
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
            {
                Engine.Send(behaviour, "OnTriggerEnter2D", other);
            }
        }
    }
}
