// Stand-in for Unity's Physics: ray/line/sphere queries against colliders taken as world-space bounds,
// and OnTriggerEnter/Exit sent each fixed step. No simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This is always the collider's transform. In Unity, when the hit collider has a
        /// Rigidbody, this gives the Rigidbody's transform.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly List<Collider> colliders = new List<Collider>();
        static List<(Collider a, Collider b)> touching = new List<(Collider, Collider)>();
        const float overlapEpsilon = 1e-4f;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterHooks()
        {
            Host.fixedStepHook += UpdateTriggers;
            Host.resetHook += () => { colliders.Clear(); touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true; };
        }

        internal static void Register(Collider c) => colliders.Add(c);

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (c.destroyed || ReferenceEquals(c.gameObject, null) || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers) || !c.Queryable) continue;
                yield return c;
            }
        }

        // A ray against one collider's bounds; a ray starting inside a collider does not hit it, as in Unity.
        internal static bool HitCollider(Collider c, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            Bounds b = c.bounds;
            if (dir == Vector3.zero || !b.IntersectRayDistance(origin, dir, out float d) || d < 0f || d > maxDistance) return false;
            Vector3 normal = Vector3.zero;
            float best = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f) continue;
                float t = ((dir[i] > 0f ? b.min[i] : b.max[i]) - origin[i]) / dir[i];
                if (t > best) { best = t; normal = Vector3.zero; normal[i] = dir[i] > 0f ? -1f : 1f; }
            }
            hit = new RaycastHit { point = origin + dir * d, normal = normal, distance = d, collider = c };
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (HitCollider(c, origin, direction, maxDistance, out var h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        static bool Overlaps(Bounds a, Bounds b)
        {
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            for (int i = 0; i < 3; i++)
                if (alo[i] >= bhi[i] - overlapEpsilon || ahi[i] <= blo[i] + overlapEpsilon) return false;
            return true;
        }

        // Each fixed step: pairs (one a trigger, one with a Rigidbody) that start or stop overlapping get
        // OnTriggerEnter / OnTriggerExit. As in Unity, a collider disabled, deactivated or destroyed sends no exit.
        static void UpdateTriggers()
        {
            // Only Enter and Exit are sent. Unity also sends OnTriggerStay every step a pair stays
            // overlapping, and it sends collision messages for pairs of non-trigger colliders,
            // which get nothing here.
            colliders.RemoveAll(c => c.destroyed);
            var live = colliders.Where(c => c.Queryable).ToList();
            var bodies = new Dictionary<Collider, Rigidbody>();
            var boxes = new Dictionary<Collider, Bounds>();
            foreach (var c in live) { bodies[c] = c.attachedRigidbody; boxes[c] = c.bounds; }
            var now = new List<(Collider, Collider)>();
            var seen = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                Rigidbody ra = bodies[a];
                if (ra == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider b = live[j];
                    if (i == j || !(a.isTrigger || b.isTrigger)) continue;
                    Rigidbody rb = bodies[b];
                    if (rb == ra || (rb != null && j < i)) continue;
                    var pair = i < j ? (a, b) : (b, a);
                    if (Overlaps(boxes[a], boxes[b]) && seen.Add(pair)) now.Add(pair);
                }
            }
            var before = new HashSet<(Collider, Collider)>(touching);
            var exits = touching.Where(p => !seen.Contains(p) && p.a.Queryable && p.b.Queryable).ToList();
            var enters = now.Where(p => !before.Contains(p)).ToList();
            touching = now;
            foreach (var (a, b) in exits) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
            foreach (var (a, b) in enters) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (!to.Queryable || !Object.IsAlive(other)) return;
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
