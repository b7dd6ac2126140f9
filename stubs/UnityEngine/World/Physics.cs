// Stand-in for UnityEngine.Physics and RaycastHit (Unity engine; Unity can't run here): rays, sphere casts
// and overlaps against the world bounds of the enabled colliders of active scene objects, by layer mask;
// trigger enter/exit messages once per frame. No dynamics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Trigger pairs that overlapped in the last step: (trigger, other).</summary>
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void SyncTransforms()
        {
        }

        /// <summary>The enabled colliders of active scene objects (prefabs are not in a scene).</summary>
        internal static List<Collider> SceneColliders()
        {
            return Engine.SceneObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).ToList();
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0)
                return false;
            return !c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
        }

        /// <summary>Where a ray enters a box and the face normal there; a ray that starts inside hits nothing, as in Unity.</summary>
        private static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 lo = b.min, hi = b.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                        return false;
                    continue;
                }
                float t0 = (lo[i] - origin[i]) / dir[i], t1 = (hi[i] - origin[i]) / dir[i];
                if (t0 > t1)
                    (t0, t1) = (t1, t0);
                if (t0 > tMin)
                {
                    tMin = t0;
                    axis = i;
                }
                tMax = Mathf.Min(tMax, t1);
                if (tMin > tMax)
                    return false;
            }
            if (axis < 0 || tMin < 0f)
                return false;
            distance = tMin;
            normal[axis] = dir[axis] > 0f ? -1f : 1f;
            return true;
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
                return hits;
            foreach (Collider c in SceneColliders())
            {
                if (!Accepts(c, layerMask, q))
                    continue;
                Bounds b = c.bounds;
                if (b.size == Vector3.zero)
                    continue;
                if (radius > 0f)
                    b.Expand(radius * 2f);
                if (RayBox(origin, dir, b, out float d, out Vector3 n) && d <= maxDistance)
                {
                    Vector3 p = origin + dir * d;
                    hits.Add(new RaycastHit { m_Collider = c, distance = d, normal = n, point = radius > 0f ? p - n * radius : p });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>A sphere swept along the ray, taken as the ray against each box grown by the radius.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        /// <summary>The Rigidbody or CharacterController that the collider moves with (on it or in its parents), if any:
        /// only such colliders wake triggers.</summary>
        private static Object Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                foreach (Component k in t.GetComponents<Component>())
                    if (k is Rigidbody || k is CharacterController)
                        return k;
            return null;
        }

        /// <summary>Called by the Engine once per frame: Animators move on (Animator.Tick; the frame loop has no
        /// other hook for engine components), then OnTriggerEnter/OnTriggerExit when a trigger starts or stops
        /// overlapping a collider, one of the two moving with a body. A collider that is disabled, deactivated or
        /// destroyed leaves its pairs without a message, as in Unity.</summary>
        internal static void Step()
        {
            Animator.Tick();
            List<Collider> all = SceneColliders();
            if (all.Count == 0 && touching.Count == 0)
                return;
            Bounds[] box = all.Select(c => c.bounds).ToArray();
            Object[] body = all.Select(Body).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int t = 0; t < all.Count; t++)
            {
                if (!all[t].isTrigger || box[t].size == Vector3.zero)
                    continue;
                for (int o = 0; o < all.Count; o++)
                {
                    if (o == t || box[o].size == Vector3.zero || body[t] == null && body[o] == null || body[t] != null && body[t] == body[o])
                        continue;
                    if (all[o].isTrigger && now.Contains((all[o], all[t])))
                        continue;
                    if (box[t].Intersects(box[o]))
                        now.Add((all[t], all[o]));
                }
            }
            HashSet<Collider> live = new HashSet<Collider>(all);
            foreach ((Collider trigger, Collider other) in touching)
                if (!now.Contains((trigger, other)) && live.Contains(trigger) && live.Contains(other))
                    Notify(trigger, other, "OnTriggerExit");
            foreach ((Collider trigger, Collider other) in now)
                if (!touching.Contains((trigger, other)))
                    Notify(trigger, other, "OnTriggerEnter");
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(Collider trigger, Collider other, string message)
        {
            SendTo(trigger, other, message);
            SendTo(other, trigger, message);
        }

        /// <summary>The message goes to the collider's object and to its rigidbody's object when that is another one.</summary>
        private static void SendTo(Collider self, Collider other, string message)
        {
            if (self == null || other == null)
                return;
            WorldUtil.Send(self.gameObject, message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
                WorldUtil.Send(rb.gameObject, message, other);
        }
    }
}
