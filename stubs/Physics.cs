// Stand-in for Unity's physics and navigation, plain: colliders (BoxCollider, CharacterController) are axis-aligned
// boxes placed by their transform;
// raycasts and overlap tests; trigger and collision messages after each frame's updates; Rigidbody gravity,
// impulses and a stop on the first solid met; CharacterController moves stopped by walls and standing on the
// ground; and a NavMeshAgent that walks straight to its destination.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalExtents => Vector3.one * 0.5f;

        // World axis-aligned box around the rotated, scaled local box.
        internal virtual (Vector3 min, Vector3 max) Box
        {
            get
            {
                var t = transform;
                var c = t.TransformPoint(LocalCenter);
                var e = Vector3.Scale(LocalExtents, t.lossyScale);
                Vector3 ax = t.rotation * new Vector3(e.x, 0, 0), ay = t.rotation * new Vector3(0, e.y, 0), az = t.rotation * new Vector3(0, 0, e.z);
                var w = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return (c - w, c + w);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalExtents => size / 2f;
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }

        // A capsule turns with its body and keeps its width.
        internal override (Vector3 min, Vector3 max) Box
        {
            get
            {
                var c = transform.TransformPoint(center);
                var e = new Vector3(radius, Math.Max(height / 2f, radius), radius);
                return (c - e, c + e);
            }
        }

        // Moves; sideways, an axis at a time, it stops at the face of a solid it would go into, unless that solid's
        // top is within stepOffset of its feet; going down, it stands on top of the highest solid beneath that it passed.
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            const float eps = 0.001f;
            var solids = Physics.All(-1).Where(c => !c.isTrigger && c.gameObject != gameObject).Select(c => c.Box).ToList();
            float oldBottom = Box.min.y;
            foreach (int i in new[] { 0, 2 })
            {
                var b = Box;
                int k = 2 - i;
                float d = motion[i];
                foreach (var o in solids)
                {
                    if (o.max.y <= oldBottom + stepOffset || o.min.y >= b.max.y || o.min[k] >= b.max[k] - eps || o.max[k] <= b.min[k] + eps) continue;
                    if (motion[i] > 0 && b.max[i] <= o.min[i] + eps) d = Math.Min(d, o.min[i] - b.max[i]);
                    if (motion[i] < 0 && b.min[i] >= o.max[i] - eps) d = Math.Max(d, o.max[i] - b.min[i]);
                }
                var p = transform.position;
                p[i] += d;
                transform.position = p;
            }
            transform.position += Vector3.up * motion.y;
            isGrounded = false;
            if (motion.y > 0) return;
            var box = Box;
            float top = float.NegativeInfinity;
            foreach (var o in solids)
                if (o.min.x < box.max.x && o.max.x > box.min.x && o.min.z < box.max.z && o.max.z > box.min.z
                    && o.max.y <= oldBottom + stepOffset && o.max.y >= box.min.y - eps) top = Math.Max(top, o.max.y);
            if (float.IsNegativeInfinity(top)) return;
            transform.position += Vector3.up * (top - box.min.y);
            isGrounded = true;
        }
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        internal Vector3 impact;
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 linearVelocity { get; set; }
        /// <summary>
        /// The velocity changes at once, and Force uses this frame's deltaTime, while Unity applies
        /// added forces during the next physics step with the fixed timestep.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            linearVelocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.deltaTime;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        internal static IEnumerable<Collider> All(int layerMask) =>
            Engine.Live<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        // Where a segment from o along d first enters the box, as a fraction of d; a box holding o is missed, and so is
        // one whose face the segment runs along.
        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float near = 0f, far = 1f;
            t = 0f;
            if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] <= min[i] || o[i] >= max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            t = near;
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);

        /// <summary>
        /// Ray length is capped at 10000 here, and the default mask of -1 also hits the Ignore
        /// Raycast layer, which Unity's default mask leaves out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hit = default;
            var d = direction.normalized * Math.Min(maxDistance, 1e4f);
            float best = float.PositiveInfinity;
            foreach (var c in All(layerMask))
            {
                var b = c.Box;
                if (Enter(origin, d, b.min, b.max, out float t) && t < best)
                {
                    best = t;
                    hit = new RaycastHit { point = origin + d * t, collider = c };
                }
            }
            return hit.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) => All(layerMask).Where(c =>
        {
            var b = c.Box;
            var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
            return Vector3.Distance(closest, position) <= radius;
        }).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) => OverlapSphere(position, radius, layerMask).Length > 0;

        static bool Touch((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            const float eps = 0.01f;
            for (int i = 0; i < 3; i++)
                if (a.min[i] > b.max[i] + eps || a.max[i] < b.min[i] - eps) return false;
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (var agent in Engine.Live<AI.NavMeshAgent>().ToList()) agent.Tick(dt);
            foreach (var rb in Engine.Live<Rigidbody>().ToList())
            {
                rb.impact = Vector3.zero;
                if (rb.isKinematic) continue;
                var v = rb.linearVelocity + (rb.useGravity ? gravity * dt : Vector3.zero);
                var d = v * dt;
                float hit = 1f;
                var col = rb.GetComponent<Collider>();
                if (col != null && d.magnitude > 0f)
                {
                    var box = col.Box;
                    Vector3 half = (box.max - box.min) / 2f, center = (box.max + box.min) / 2f;
                    foreach (var o in All(-1))
                    {
                        if (o.isTrigger || o.gameObject == rb.gameObject) continue;
                        var ob = o.Box;
                        if (Enter(center, d, ob.min - half, ob.max + half, out float t) && t < hit) hit = t;
                    }
                }
                rb.impact = v;
                rb.transform.position += d * hit;
                rb.linearVelocity = hit < 1f ? Vector3.zero : v;
            }
            Contacts();
        }

        static bool Mover(Collider c) => c is CharacterController || c.GetComponent<Rigidbody>() != null;

        // OnTriggerEnter/Exit and OnCollisionEnter to both objects, where one of the pair can move.
        static void Contacts()
        {
            // Only enter messages and trigger exits are sent here, while Unity also sends
            // OnTriggerStay, OnCollisionStay and OnCollisionExit.
            var all = All(-1).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(Mover))
                foreach (var b in all)
                {
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (a.gameObject == b.gameObject || now.Contains(key) || !Touch(a.Box, b.Box)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var ra = a.GetComponent<Rigidbody>();
                    var rb = b.GetComponent<Rigidbody>();
                    if (!trigger && ra == null && rb == null) continue;
                    now.Add(key);
                    if (_touching.Contains(key)) continue;
                    if (trigger)
                    {
                        Engine.Send(a.gameObject, "OnTriggerEnter", b);
                        Engine.Send(b.gameObject, "OnTriggerEnter", a);
                        continue;
                    }
                    var rel = (ra != null ? ra.impact : Vector3.zero) - (rb != null ? rb.impact : Vector3.zero);
                    Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = rel });
                    Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = -rel });
                }
            foreach (var (a, b) in _touching)
                if (!now.Contains((a, b)) && a && b && (a.isTrigger || b.isTrigger))
                {
                    Engine.Send(a.gameObject, "OnTriggerExit", b);
                    Engine.Send(b.gameObject, "OnTriggerExit", a);
                }
            _touching = now;
        }

        internal static void Reset()
        {
            _touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        bool _hasPath;
        public float speed { get; set; } = 3.5f;
        /// <summary>
        /// Here destination can only change through SetDestination, while in Unity the property can
        /// also be set directly.
        /// </summary>
        public Vector3 destination { get; private set; }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;

        /// <summary>
        /// This always succeeds, and isOnNavMesh only checks that the agent is enabled and active,
        /// while in Unity SetDestination returns false and isOnNavMesh is false when the agent is
        /// not on a baked NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            _hasPath = true;
            return true;
        }

        internal void Tick(float dt)
        {
            if (!_hasPath || !enabled) return;
            var to = destination - transform.position;
            to.y = 0f;
            float step = speed * dt;
            if (to.magnitude <= step) _hasPath = false;
            transform.position += to.magnitude <= step ? to : to.normalized * step;
        }
    }
}
