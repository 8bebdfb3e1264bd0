// Stand-in for UnityEngine's 2D physics: layers, colliders, ray and point queries, trigger enter/exit messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the project's Layermasks names from user layer 8 on.
        private static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            string[] project = { "Blockable", "Floor", "BlockBox", "DrainJoint", "Player", "MovingMoveBox" };
            for (int i = 0; i < project.Length; i++)
            {
                names[8 + i] = project[i];
            }
        }

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// The velocity is only stored, and nothing in this stub moves the body by it. Unity's
        /// physics step moves a Rigidbody2D by its velocity.
        /// </summary>
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Collider2D()
        {
            Physics2D.Init();
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // A collider in world space: a circle, or a box with unit axes ax/ay and half sizes hx/hy.
        private struct Shape
        {
            public Collider2D col;
            public bool circle;
            public Vector2 c, ax, ay, min, max;
            public float hx, hy, r;
        }

        private sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q)
            {
                return (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2))
                    || (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));
            }

            public int GetHashCode((Collider2D, Collider2D) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }

        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        static Physics2D()
        {
            Host.PlayerLoop.PhysicsUpdate += UpdateTriggers;
            Host.PlayerLoop.Resetting += () => touching.Clear();
        }

        internal static void Init()
        {
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        // Every enabled collider of an active object on the mask that the ray (or, for a zero direction,
        // the point) meets within distance, nearest first; a ray that starts inside a collider hits it at 0.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            bool point = direction.sqrMagnitude < 1e-12f;
            Vector2 d = point ? Vector2.zero : direction.normalized;
            if (distance < 0)
            {
                distance = 0;
            }
            foreach (Shape s in Shapes())
            {
                if ((layerMask & (1 << s.col.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (Contains(s, origin))
                {
                    hits.Add(new RaycastHit2D { collider = s.col, point = origin, normal = -d, distance = 0 });
                }
                else if (!point && Cast(s, origin, d, distance, out float t, out Vector2 normal))
                {
                    hits.Add(new RaycastHit2D { collider = s.col, point = origin + d * t, normal = normal, distance = t });
                }
            }
            // At the same distance (a point inside several colliders) the one in front, with the lowest z, comes first.
            hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.collider.transform.position.z.CompareTo(b.collider.transform.position.z));
            return hits.ToArray();
        }

        private static List<Shape> Shapes()
        {
            var shapes = new List<Shape>();
            foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
            {
                if (col != null && col.enabled && col.gameObject.activeInHierarchy && (col is BoxCollider2D || col is CircleCollider2D))
                {
                    shapes.Add(ToShape(col));
                }
            }
            return shapes;
        }

        private static Shape ToShape(Collider2D col)
        {
            Transform t = col.transform;
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            var s = new Shape { col = col, c = t.position + rot * new Vector3(col.offset.x * scale.x, col.offset.y * scale.y, 0) };
            if (col is CircleCollider2D circle)
            {
                s.circle = true;
                s.r = Math.Abs(circle.radius) * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                s.min = s.c - new Vector2(s.r, s.r);
                s.max = s.c + new Vector2(s.r, s.r);
                return s;
            }
            Vector2 size = ((BoxCollider2D)col).size, ax = rot * Vector3.right, ay = rot * Vector3.up;
            s.hx = Math.Abs(size.x * scale.x) * 0.5f * ax.magnitude;
            s.hy = Math.Abs(size.y * scale.y) * 0.5f * ay.magnitude;
            s.ax = ax.normalized;
            s.ay = ay.normalized;
            var ext = new Vector2(Math.Abs(s.ax.x) * s.hx + Math.Abs(s.ay.x) * s.hy, Math.Abs(s.ax.y) * s.hx + Math.Abs(s.ay.y) * s.hy);
            s.min = s.c - ext;
            s.max = s.c + ext;
            return s;
        }

        private static float Eps(Shape s) => 1e-5f * (1f + Math.Abs(s.c.x) + Math.Abs(s.c.y) + s.hx + s.hy + s.r);

        private static bool Contains(Shape s, Vector2 p)
        {
            Vector2 o = p - s.c;
            float e = Eps(s);
            if (s.circle)
            {
                return o.magnitude <= s.r + e;
            }
            return Math.Abs(Vector2.Dot(o, s.ax)) <= s.hx + e && Math.Abs(Vector2.Dot(o, s.ay)) <= s.hy + e;
        }

        // Entry distance of a ray that starts outside the shape.
        private static bool Cast(Shape s, Vector2 origin, Vector2 d, float maxDist, out float t, out Vector2 normal)
        {
            Vector2 o = origin - s.c;
            t = 0;
            normal = Vector2.zero;
            if (s.circle)
            {
                float b = Vector2.Dot(o, d), disc = b * b - (o.sqrMagnitude - s.r * s.r);
                if (disc < 0)
                {
                    return false;
                }
                t = -b - MathF.Sqrt(disc);
                normal = (o + d * t).normalized;
                return t >= 0 && t <= maxDist + Eps(s);
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2[] axes = { s.ax, s.ay };
            float[] half = { s.hx, s.hy };
            for (int i = 0; i < 2; i++)
            {
                float lo = Vector2.Dot(o, axes[i]), ld = Vector2.Dot(d, axes[i]);
                if (Math.Abs(ld) < 1e-9f)
                {
                    if (Math.Abs(lo) > half[i] + Eps(s))
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - lo) / ld, t2 = (half[i] - lo) / ld;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = ld > 0 ? -axes[i] : axes[i];
                }
                tmax = Math.Min(tmax, t2);
            }
            t = tmin;
            return tmin <= tmax + Eps(s) && tmin >= 0 && tmin <= maxDist + Eps(s);
        }

        // Distance between two shapes, negative when they overlap.
        private static float Separation(Shape a, Shape b)
        {
            if (a.circle && b.circle)
            {
                return (a.c - b.c).magnitude - a.r - b.r;
            }
            if (a.circle || b.circle)
            {
                Shape box = a.circle ? b : a, circle = a.circle ? a : b;
                Vector2 o = circle.c - box.c;
                float lx = Vector2.Dot(o, box.ax), ly = Vector2.Dot(o, box.ay);
                var gap = new Vector2(lx - Math.Clamp(lx, -box.hx, box.hx), ly - Math.Clamp(ly, -box.hy, box.hy));
                return gap.magnitude - circle.r;
            }
            float sep = float.NegativeInfinity;
            foreach (Vector2 n in new[] { a.ax, a.ay, b.ax, b.ay })
            {
                float ra = a.hx * Math.Abs(Vector2.Dot(a.ax, n)) + a.hy * Math.Abs(Vector2.Dot(a.ay, n));
                float rb = b.hx * Math.Abs(Vector2.Dot(b.ax, n)) + b.hy * Math.Abs(Vector2.Dot(b.ay, n));
                sep = Math.Max(sep, Math.Abs(Vector2.Dot(b.c - a.c, n)) - ra - rb);
            }
            return sep;
        }

        // Each frame: pairs of overlapping colliders (one at least a trigger) are compared with last frame's.
        // Shapes that only touch do not overlap.
        private static void UpdateTriggers()
        {
            List<Shape> shapes = Shapes();
            shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape a = shapes[i];
                for (int j = i + 1; j < shapes.Count && shapes[j].min.x < a.max.x; j++)
                {
                    Shape b = shapes[j];
                    // No Rigidbody2D is needed here. In Unity, a pair gets trigger messages only
                    // when at least one of the two colliders is attached to a Rigidbody2D.
                    // OnTriggerStay2D is never sent here, while Unity keeps sending it as long as
                    // the pair overlaps.
                    if ((a.col.isTrigger || b.col.isTrigger) && a.col.gameObject != b.col.gameObject
                        && b.min.y < a.max.y && a.min.y < b.max.y && Separation(a, b) < -Math.Max(Eps(a), Eps(b)))
                    {
                        now.Add((a.col, b.col));
                    }
                }
            }
            var exits = new List<(Collider2D, Collider2D)>();
            foreach (var p in touching)
            {
                if (!now.Contains(p))
                {
                    exits.Add(p);
                }
            }
            var enters = new List<(Collider2D, Collider2D)>();
            foreach (var p in now)
            {
                if (!touching.Contains(p))
                {
                    enters.Add(p);
                }
            }
            touching = now;
            foreach (var (a, b) in exits)
            {
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in enters)
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
        }

        // The message goes to every script of the collider's object (disabled ones too, as in Unity).
        private static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to == null || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour script in to.gameObject.GetComponents<MonoBehaviour>())
            {
                if (script != null)
                {
                    Lifecycle.Send(script, message, other);
                }
            }
        }
    }
}
