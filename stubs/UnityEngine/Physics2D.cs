// Stand-in for the engine's 2D physics, plain: bodies move by their velocity without gravity; a
// moving body's circle that meets a solid collider sends OnCollisionEnter2D to both objects and
// bounces off it; an enabled trigger overlapping an enabled collider gets OnTriggerStay2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class EdgeCollider2D : Collider2D
    {
        /// <summary>
        /// Starts with no points here, so it collides with nothing until points are set, unlike
        /// Unity's new EdgeCollider2D, which starts with a two-point segment.
        /// </summary>
        public Vector2[] points { get; set; } = new Vector2[0];
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    internal static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            var colliders = EngineHost.All<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in EngineHost.All<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                if (body.destroyed || body.velocity.magnitude == 0 && body.angularVelocity == 0) continue;
                var t = body.transform;
                t.position = t.position + (Vector3)(body.velocity * dt);
                t.rotation = Quaternion.Euler(t.rotation.eulerAngles.z + body.angularVelocity * dt);
                var me = body.GetComponent<CircleCollider2D>();
                if (me == null || !me.enabled || me.isTrigger) continue;
                // The nearest solid collider met in this step is the one the body strikes.
                Collider2D hit = null; Vector2 normal = default, point = default; float best = float.MaxValue;
                foreach (var other in colliders.Where(c => c.gameObject != body.gameObject && !c.isTrigger))
                    if (Overlap(me, other, out var n, out var p, out var depth) && depth < best) { hit = other; normal = n; point = p; best = depth; }
                if (hit == null) continue;
                touching.Add((me, hit));
                if (_touching.Contains((me, hit))) continue;
                float into = Vector2.Dot(body.velocity, normal);
                if (into < 0) body.velocity = body.velocity - normal * (2 * into);
                var contacts = new[] { new ContactPoint2D { point = point } };
                Send(body.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = hit.gameObject, contacts = contacts });
                Send(hit.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = body.gameObject, contacts = contacts });
            }
            _touching = touching;
            foreach (var trigger in colliders.Where(c => c.isTrigger && c.enabled && !c.destroyed))
                foreach (var other in colliders.Where(c => c != trigger && c.enabled && !c.destroyed && c.gameObject != trigger.gameObject))
                    if (Overlap(other, trigger, out _, out _, out _)) Send(trigger.gameObject, "OnTriggerStay2D", other);
        }

        private static void Send(GameObject go, string method, object arg)
        {
            foreach (var c in go.components.ToList()) EngineHost.Call(c, method, arg);
        }

        // a is a circle (or the method gives false); normal points from b towards a's centre.
        private static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out Vector2 point, out float distance)
        {
            normal = point = default; distance = 0;
            if (!(a is CircleCollider2D circle)) return false;
            Vector2 centre = a.transform.position;
            float r = circle.radius * a.transform.lossyScale.x;
            if (b is CircleCollider2D other)
            {
                Vector2 oc = b.transform.position;
                float or = other.radius * b.transform.lossyScale.x;
                distance = (centre - oc).magnitude;
                if (distance >= r + or) return false;
                normal = distance > 0 ? (centre - oc) * (1 / distance) : new Vector2(0, -1);
                point = oc + normal * or;
                return true;
            }
            var edge = (EdgeCollider2D)b;
            distance = float.MaxValue;
            var pts = edge.points.Select(p => (Vector2)edge.transform.TransformPoint(p)).ToArray();
            for (int i = 0; i + 1 < pts.Length; i++)
            {
                Vector2 seg = pts[i + 1] - pts[i];
                float len2 = Vector2.Dot(seg, seg);
                float k = len2 == 0 ? 0 : System.Math.Clamp(Vector2.Dot(centre - pts[i], seg) / len2, 0, 1);
                Vector2 q = pts[i] + seg * k;
                float d = (centre - q).magnitude;
                if (d < distance) { distance = d; point = q; normal = d > 0 ? (centre - q) * (1 / d) : new Vector2(0, -1); }
            }
            return distance < r;
        }
    }
}
