// Stand-in for UnityEngine.Collider and its kinds, CharacterController, Rigidbody, Collision and
// ControllerColliderHit (Unity engine; Unity can't run here). Colliders are the world-space boxes that
// hold their shapes; bodies keep their values and are not simulated.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Collider boxes drive CharacterController's hit reports, which stop early once a receiver
    /// destroys or disables the controller.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public float contactOffset { get; set; } = 0.01f;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb)
                        return rb;
                return null;
            }
        }

        /// <summary>The shape's box in the object's local space.</summary>
        internal abstract Bounds LocalBounds { get; }

        internal virtual Bounds WorldBounds => WorldUtil.TransformBounds(LocalBounds, transform.localToWorldMatrix);

        /// <summary>World-space box of the shape; empty when the collider is disabled or its object inactive, as in Unity.</summary>
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds : default;

    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        [field: SerializeField] public bool convex { get; set; }

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;
    }

    /// <summary>Moves its transform by what it is given, with no walls; the floor is the height at which it was
    /// last placed from outside (it falls back to it after a jump, and is grounded there).</summary>
    public class CharacterController : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;

        [NonSerialized] private bool placed;
        [NonSerialized] private Vector3 lastPosition;
        [NonSerialized] private float floorY;

        public Vector3 velocity { get; private set; }

        public CollisionFlags collisionFlags { get; private set; } = CollisionFlags.Below;

        /// <summary>
        /// This is true before the first Move and whenever the transform was moved from outside
        /// since the last one; Unity's isGrounded reports only whether the last Move touched
        /// ground.
        /// </summary>
        public bool isGrounded => !placed || transform.position != lastPosition || lastPosition.y <= floorY + 1e-4f;

        internal override Bounds LocalBounds => new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            Vector3 from = transform.position;
            if (!placed || from != lastPosition)
                floorY = from.y;
            placed = true;
            Vector3 to = from + motion;
            collisionFlags = CollisionFlags.None;
            if (to.y <= floorY)
            {
                to.y = floorY;
                collisionFlags = CollisionFlags.Below;
            }
            transform.position = to;
            lastPosition = transform.position;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
            ReportHits(motion);
            return collisionFlags;
        }

        /// <summary>OnControllerColliderHit for each solid collider that the controller's box touches after a move.</summary>
        private void ReportHits(Vector3 motion)
        {
            Bounds box = bounds;
            foreach (Collider c in Physics.SceneColliders().Where(c => !c.isTrigger && c != this && !c.transform.IsChildOf(transform)))
            {
                Bounds cb = c.bounds;
                if (!cb.Intersects(box))
                    continue;
                Vector3 point = cb.ClosestPoint(box.center);
                Vector3 normal = (box.center - point).sqrMagnitude > 1e-8f ? (box.center - point).normalized : Vector3.up;
                WorldUtil.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit
                {
                    controller = this, collider = c, point = point, normal = normal, moveDirection = motion.normalized, moveLength = motion.magnitude
                });
                if (this == null || !enabled)
                    return;
            }
        }
    }

    public class Rigidbody : Component
    {
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public RigidbodyConstraints constraints { get; set; }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>The velocity that the force would give; nothing moves.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            // Constraints are not consulted, so forces also change velocity on frozen axes; in
            // Unity, frozen axes never move.
            float m = Mathf.Max(mass, 1e-6f), dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * dt; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = position - explosionPosition;
            if (explosionRadius > 0f && d.magnitude > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - d.magnitude / explosionRadius : 1f;
            // Unity shifts the explosion's apparent position down by upwardsModifier; here
            // upwardsModifier is added to the unit direction instead, and with 0 both push
            // straight away from the explosion.
            AddForce((d.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * falloff, mode);
        }

        /// <summary>
        /// Unity recomputes the tensor from the attached colliders and the mass; here it is reset
        /// to one on each axis.
        /// </summary>
        public void ResetInertiaTensor() => inertiaTensor = Vector3.one;

        /// <summary>
        /// Unity recomputes this from the attached colliders; here it is always the origin.
        /// </summary>
        public void ResetCenterOfMass() => centerOfMass = Vector3.zero;
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public sealed class Terrain : Behaviour
    {
    }
}
