// Stand-in for Unity's 2D physics. Not Unity's code, and plain: colliders are boxes (a capsule counts as its
// box) and circles, without rotation; queries see active colliders on the layers of the mask, triggers too,
// as Unity's do by default. Each frame a dynamic Rigidbody2D falls under gravity, is pushed out of the
// colliders that have no Rigidbody2D, and gets OnTriggerStay2D for each trigger it touches until it sleeps,
// after 0.5 s at rest, as Unity's bodies do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries and the per-frame Step read the same host object list; RigidbodyType2D here has no
    /// Static type, which Unity's has.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic }

    /// <summary>
    /// Only None exists and Step never reads constraints, so nothing can be frozen; Unity offers
    /// FreezePositionX, FreezePositionY and FreezeRotation.
    /// </summary>
    public enum RigidbodyConstraints2D { None }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;
        internal Vector3 lastPosition;
        internal float stillTime;

        /// <summary>A force acts for one fixed step of 0.02 s, as a force added between two of Unity's steps does.</summary>
        public void AddForce(Vector2 force) => velocity += force / mass * 0.02f;
    }

    /// <summary>
    /// Nothing reads the anchor, so this joint holds no body; Unity's hinge pins its body to a
    /// connected body or a point.
    /// </summary>
    public class HingeJoint2D : Behaviour
    {
        public Vector2 anchor;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        /// <summary>Half the box, in world units.</summary>
        internal abstract Vector2 Half { get; }
        /// <summary>A circle's radius, in world units.</summary>
        internal virtual float Round => 0;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale => new Vector2(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        internal bool Overlaps(Vector2 center, Vector2 half, float round)
        {
            Vector2 d = Center - center, h = Half + half;
            float x = Math.Max(Math.Abs(d.x) - h.x, 0), y = Math.Max(Math.Abs(d.y) - h.y, 0);
            return x * x + y * y <= (Round + round) * (Round + round);
        }

        /// <summary>How far along the ray the shape begins: 0 from inside, -1 if the ray misses it.</summary>
        internal float Cast(Vector2 origin, Vector2 direction)
        {
            Vector2 o = origin - Center, h = Half;
            if (Round > 0)
            {
                float b = Vector2.Dot(o, direction), q = Vector2.Dot(o, o) - Round * Round, disc = b * b - q;
                return q <= 0 ? 0 : b > 0 || disc < 0 ? -1 : -b - MathF.Sqrt(disc);
            }
            float near = 0, far = float.MaxValue;
            for (int axis = 0; axis < 2; axis++)
            {
                float from = axis == 0 ? o.x : o.y, step = axis == 0 ? direction.x : direction.y, half = axis == 0 ? h.x : h.y;
                if (Math.Abs(step) < 1e-9f)
                {
                    if (Math.Abs(from) > half)
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (-half - from) / step, t2 = (half - from) / step;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Half => new Vector2(size.x * Scale.x, size.y * Scale.y) / 2;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Half => new Vector2(size.x * Scale.x, size.y * Scale.y) / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Half => Vector2.zero;
        internal override float Round => radius * Math.Max(Scale.x, Scale.y);
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Colliders(int layerMask) => EngineHost.objects
            .Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)
            .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            direction = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float t = c.Cast(origin, direction);
                if (t >= 0 && t <= distance && t < nearest)
                {
                    nearest = t;
                    hit = new RaycastHit2D { collider = c, point = origin + direction * t };
                }
            }
            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.Overlaps(point, Vector2.zero, radius)).ToArray();

        /// <summary>
        /// The angle is ignored and the box stays axis-aligned; Unity turns the box by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Colliders(layerMask).Where(c => c.Overlaps(point, size / 2, 0)).ToArray();

        internal static void Step()
        {
            var all = Colliders(~0);
            foreach (var body in EngineHost.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).ToList())
            {
                // Kinematic bodies are skipped, velocity and all; Unity still moves a kinematic
                // body by its velocity, only without gravity.
                if (body == null || body.bodyType != RigidbodyType2D.Dynamic || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                body.stillTime = body.velocity.magnitude > 0.01f || body.transform.position != body.lastPosition ? 0 : body.stillTime + Time.deltaTime;
                // Gravity is a fixed 9.81 downward, where Unity uses the settable
                // Physics2D.gravity, whose default has the same size.
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                foreach (var own in body.gameObject.components.OfType<Collider2D>().Where(c => c.enabled && !c.isTrigger))
                {
                    foreach (var other in all.Where(c => c.gameObject != body.gameObject && own.Overlaps(c.Center, c.Half, c.Round)))
                    {
                        if (other.isTrigger && body.stillTime < 0.5f)
                        {
                            body.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => EngineHost.Send(b, "OnTriggerStay2D", other));
                            other.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => EngineHost.Send(b, "OnTriggerStay2D", own));
                        }
                        else if (other.GetComponent<Rigidbody2D>() == null)
                        {
                            PushOut(body, own, other);
                        }
                    }
                }
                body.lastPosition = body.transform.position;
            }
        }

        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Vector2 d = own.Center - other.Center, h = own.Half + other.Half + Vector2.one * (own.Round + other.Round);
            float x = h.x - Math.Abs(d.x), y = h.y - Math.Abs(d.y);
            if (y <= x)
            {
                body.transform.position += new Vector3(0, Mathf.Sign(d.y) * y);
                body.velocity.y = Mathf.Sign(d.y) * body.velocity.y > 0 ? body.velocity.y : 0;
            }
            else
            {
                body.transform.position += new Vector3(Mathf.Sign(d.x) * x, 0);
                body.velocity.x = Mathf.Sign(d.x) * body.velocity.x > 0 ? body.velocity.x : 0;
            }
        }
    }
}
