// Stand-in for Unity's 2D physics, plain: each fixed step a Rigidbody2D moves by its velocity, gravity
// and added forces (no collision response); then Circle, Box, Polygon and Edge colliders are
// overlap-tested, where one of a pair has a Rigidbody2D, sending OnTriggerEnter2D/Stay2D/Exit2D, or
// OnCollisionEnter2D/Stay2D/Exit2D with a Collision2D when neither is a trigger. Physics2D.OverlapPoint
// finds a collider with an area at a point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        void OnEnable() => Physics2D.colliders.Add(this);
        void OnDisable() => Physics2D.colliders.Remove(this);

        internal Vector2 World(Vector2 local) => transform.localToWorldMatrix.MultiplyPoint3x4(local + offset);

        /// <summary>The outline in world space: closed loops, or open lines when there is no area.</summary>
        internal abstract List<Vector2[]> Paths();
        internal virtual bool HasArea => true;

        /// <summary>Even-odd rule over every loop, so a loop inside another is a hole.</summary>
        internal virtual bool Contains(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] path in Paths())
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x) inside = !inside;
                }
            }
            return HasArea && inside;
        }

        internal IEnumerable<(Vector2, Vector2)> Segments()
        {
            foreach (Vector2[] path in Paths())
            {
                for (int i = 0; i + 1 < path.Length; i++) yield return (path[i], path[i + 1]);
                if (HasArea && path.Length > 2) yield return (path[path.Length - 1], path[0]);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector2 Center => World(Vector2.zero);
        internal float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
        internal override List<Vector2[]> Paths() => new List<Vector2[]>();
        internal override bool Contains(Vector2 p) => (p - Center).magnitude <= WorldRadius;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override List<Vector2[]> Paths()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new List<Vector2[]> { new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) } };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount
        {
            get => paths.Count;
            set
            {
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
                while (paths.Count < value) paths.Add(new Vector2[0]);
            }
        }

        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();
        internal override List<Vector2[]> Paths() => paths.Select(p => p.Select(World).ToArray()).ToList();
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        /// <summary>Back to the default line of two points.</summary>
        public void Reset() => points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override bool HasArea => false;
        internal override List<Vector2[]> Paths() => new List<Vector2[]> { points.Select(World).ToArray() };
    }

    /// <summary>
    /// Only the other collider is carried, unlike Unity's Collision2D, which also gives contact
    /// points, relative velocity and the rigidbodies involved.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float mass = 1f;
        [NonSerialized] Vector2 force;

        public void AddForce(Vector2 force) => this.force += force;

        void OnEnable() => Physics2D.bodies.Add(this);
        void OnDisable() => Physics2D.bodies.Remove(this);

        internal void Step(float dt)
        {
            velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>The project's layer collision matrix: the pairs of layers whose colliders never touch.</summary>
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        static (int, int) LayerPair(int layer1, int layer2) => (System.Math.Min(layer1, layer2), System.Math.Max(layer1, layer2));

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignoredLayers.Add(LayerPair(layer1, layer2));
            else ignoredLayers.Remove(LayerPair(layer1, layer2));
        }

        static Physics2D()
        {
            PlayerLoop.FixedStepped += Step;
            PlayerLoop.Resetting += () => contacts.Clear();
        }

        /// <summary>The first active collider on the layers of layerMask whose area holds the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = ~0) =>
            colliders.FirstOrDefault(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(point));

        static void Step()
        {
            foreach (Rigidbody2D body in bodies.ToArray()) body.Step(Time.fixedDeltaTime);
            Collider2D[] active = colliders.Where(c => c.isActiveAndEnabled).ToArray();
            Rigidbody2D[] attached = active.Select(c => c.GetComponentInParent<Rigidbody2D>()).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < active.Length; i++)
            {
                for (int j = i + 1; j < active.Length; j++)
                {
                    if ((attached[i] == null && attached[j] == null) || attached[i] == attached[j]
                        || ignoredLayers.Contains(LayerPair(active[i].gameObject.layer, active[j].gameObject.layer)) || !Overlap(active[i], active[j])) continue;
                    touching.Add(active[i].GetInstanceID() < active[j].GetInstanceID() ? (active[i], active[j]) : (active[j], active[i]));
                }
            }
            foreach (var pair in touching) Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !touching.Contains(p)).ToArray()) Send(pair, "Exit");
            contacts = touching;
        }

        static void Send((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (!self) continue;
                object argument = trigger ? (object)other : new Collision2D { collider = other };
                self.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
                Rigidbody2D body = self.GetComponentInParent<Rigidbody2D>();
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb) return (ca.Center - cb.Center).magnitude <= ca.WorldRadius + cb.WorldRadius;
            if (b is CircleCollider2D) (a, b) = (b, a);
            if (a is CircleCollider2D c) return b.Contains(c.Center) || b.Segments().Any(s => Distance(c.Center, s) <= c.WorldRadius);
            var segments = b.Segments().ToArray();
            // Two EdgeCollider2Ds whose lines cross count as touching here, unlike Unity, where
            // edge colliders never collide with each other.
            return a.Segments().Any(s => segments.Any(t => Cross(s, t)))
                || a.Paths().Any(p => p.Any(b.Contains)) || b.Paths().Any(p => p.Any(a.Contains));
        }

        static float Distance(Vector2 p, (Vector2 a, Vector2 b) s)
        {
            Vector2 d = s.b - s.a;
            float t = d.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - s.a, d) / d.sqrMagnitude) : 0f;
            return (s.a + d * t - p).magnitude;
        }

        static bool Cross((Vector2 a, Vector2 b) s, (Vector2 a, Vector2 b) t)
        {
            float Side(Vector2 o, Vector2 p, Vector2 q) => Mathf.Sign((p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x));
            return Side(s.a, s.b, t.a) != Side(s.a, s.b, t.b) && Side(t.a, t.b, s.a) != Side(t.a, t.b, s.b);
        }
    }
}
