// Stand-in for Unity's 2D physics (not Unity's code): axis-aligned boxes and circles at their
// objects' positions, ray and overlap queries, bodies moved by their velocity, and trigger and
// collision messages. No collision response. Layer names come from the project's TagManager.asset,
// which layers meet from its Physics2DSettings.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new() { mask = m };

        static string[] layers;

        public static int NameToLayer(string layerName) =>
            string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers ??= ReadLayers(), layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);

        // The trimmed lines of one of the project's settings files, copied beside the build.
        internal static IEnumerable<string> Settings(string file) =>
            File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", file)).Select(l => l.Trim());

        // The "layers:" list of the settings in Unity's format, one "- name" line per layer.
        static string[] ReadLayers()
        {
            var lines = Settings("TagManager.asset").SkipWhile(l => l != "layers:").Skip(1).TakeWhile(l => l.StartsWith("-"));
            return lines.Select(l => l.Substring(1).Trim()).ToArray();
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Vector2 center => transform.position;
        internal float scale => Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The point of the collider nearest to position: position itself when inside.</summary>
        public abstract Vector2 ClosestPoint(Vector2 position);

        // Distance along a unit direction to the collider: 0 from inside, infinity on a miss.
        internal abstract float Ray(Vector2 origin, Vector2 dir);

        internal bool Touches(Vector2 point, float radius)
        {
            float d = (ClosestPoint(point) - point).magnitude;
            return d == 0 || d < radius;
        }

        internal bool Overlaps(Collider2D other) => other switch
        {
            CircleCollider2D c => Touches(c.center, c.radius * c.scale),
            _ when this is CircleCollider2D c => other.Touches(c.center, c.radius * c.scale),
            BoxCollider2D b => Mathf.Abs(center.x - b.center.x) < ((BoxCollider2D)this).half.x + b.half.x &&
                               Mathf.Abs(center.y - b.center.y) < ((BoxCollider2D)this).half.y + b.half.y,
            _ => false
        };

        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            results.AddRange(Physics2D.Colliders(contactFilter.useLayerMask ? contactFilter.layerMask : ~0)
                .Where(c => c != this && Overlaps(c)));
            return results.Count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);

        internal Vector2 half => new(Mathf.Abs(size.x * transform.lossyScale.x) / 2, Mathf.Abs(size.y * transform.lossyScale.y) / 2);

        public override Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 c = center, h = half;
            return new Vector2(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y));
        }

        internal override float Ray(Vector2 origin, Vector2 dir)
        {
            float near = 0, far = float.PositiveInfinity;
            foreach (var (o, d, lo, hi) in new[] { (origin.x, dir.x, center.x - half.x, center.x + half.x), (origin.y, dir.y, center.y - half.y, center.y + half.y) })
            {
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Vector2 ClosestPoint(Vector2 position)
        {
            var d = position - center;
            float r = radius * scale;
            return d.magnitude <= r ? position : center + d.normalized * r;
        }

        internal override float Ray(Vector2 origin, Vector2 dir)
        {
            var m = origin - center;
            float r = radius * scale, b = m.x * dir.x + m.y * dir.y, c = m.sqrMagnitude - r * r;
            if (c <= 0) return 0;
            float disc = b * b - c;
            return b > 0 || disc < 0 ? float.PositiveInfinity : -b - Mathf.Sqrt(disc);
        }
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

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        /// <summary>The other object's collider.</summary>
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        internal static List<(Collider2D a, Collider2D b)> contacts = new();
        static uint[] matrix;

        // Whether two layers meet in the layer collision matrix: one row of 32 bits per layer,
        // written in Unity's format as the little-endian hex of each row.
        static bool Meet(int a, int b)
        {
            if (matrix == null)
            {
                var hex = LayerMask.Settings("Physics2DSettings.asset").First(l => l.StartsWith("m_LayerCollisionMatrix:")).Split(':')[1].Trim();
                var bytes = Convert.FromHexString(hex);
                matrix = Enumerable.Range(0, 32).Select(i => System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan(i * 4))).ToArray();
            }
            return (matrix[a] >> b & 1) != 0;
        }

        // Colliders in the order they were made, so that equal hits resolve the same way each time.
        internal static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Host.Live<Collider2D>().Where(c => c.enabled && (layerMask >> c.gameObject.layer & 1) != 0).OrderBy(c => c.GetInstanceID());

        /// <summary>The first collider along the ray within distance; one the ray starts in is hit at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask))
            {
                float d = c.Ray(origin, dir);
                if (d <= distance && d < hit.distance) hit = new RaycastHit2D { collider = c, point = origin + dir * d, distance = d };
            }
            return hit.collider != null ? hit : default;
        }

        /// <summary>A circle swept along direction in steps of half its radius; a zero direction tests the overlap at origin.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            for (float d = 0; ; d += Mathf.Max(radius / 2, 0.01f))
            {
                var p = origin + dir * Mathf.Min(d, distance);
                var c = OverlapCircle(p, radius, layerMask);
                if (c != null) return new RaycastHit2D { collider = c, point = c.ClosestPoint(p), distance = Mathf.Min(d, distance) };
                if (d >= distance || dir == Vector2.zero) return default;
            }
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).FirstOrDefault(c => c.Touches(point, radius));

        /// <summary>
        /// Moves the bodies by their velocity, then sends OnTriggerEnter2D/Stay2D/Exit2D for pairs
        /// with a trigger and OnCollisionEnter2D for solid pairs, where either side has a body and
        /// the two layers meet.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in Host.Live<Rigidbody2D>().ToList())
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);

            var colliders = Colliders(~0).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (bodies[i] != bodies[j] && Meet(colliders[i].gameObject.layer, colliders[j].gameObject.layer) &&
                        colliders[i].Overlaps(colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach (var pair in now)
            {
                bool trigger = pair.a.isTrigger || pair.b.isTrigger, touching = contacts.Contains(pair);
                if (!touching) Send(pair, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
                else if (trigger) Send(pair, "OnTriggerStay2D");
            }
            foreach (var pair in contacts.Except(now).ToList())
                if ((pair.a.isTrigger || pair.b.isTrigger) && pair.a.gameObject.activeInHierarchy && pair.b.gameObject.activeInHierarchy)
                    Send(pair, "OnTriggerExit2D");
            contacts = now;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (self.gameObject.pendingDestroy || other.gameObject.pendingDestroy || !self.gameObject.activeInHierarchy) continue;
                object arg = message == "OnCollisionEnter2D" ? new Collision2D { collider = other } : other;
                foreach (var script in self.GetComponents<MonoBehaviour>()) Host.Call(script, message, arg);
            }
        }
    }
}
