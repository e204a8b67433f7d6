// Stand-in for UnityEngine.Rigidbody and CharacterController (Unity engine), written for this project.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        [NonSerialized] public Vector3 linearVelocity;
        [NonSerialized] public Vector3 angularVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Moves at once; Unity applies MovePosition and MoveRotation during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: linearVelocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: linearVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / m; break;
                default: linearVelocity += force; break;
            }
        }

        // One fixed step: gravity, frozen axes, then the move; gravity never takes a body below the ground plane y = 0.
        internal void Step(float dt)
        {
            if (isKinematic) return;
            Vector3 v = linearVelocity;
            if (useGravity) v += Physics.gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            Vector3 p = transform.position;
            Vector3 next = p + v * dt;
            // The y = 0 floor is this stub's own: Unity has no built-in ground, and a body stops
            // only against colliders, which this step never tests.
            if (useGravity && v.y < 0f && next.y < 0f) { next.y = Mathf.Max(next.y, Mathf.Min(0f, p.y)); v.y = 0f; }
            linearVelocity = v;
            if (next != p) transform.position = next;
            Vector3 w = angularVelocity;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.sqrMagnitude > 1e-12f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Unity's isGrounded reports whether the last Move touched something below; here it only
        /// checks the height above y = 0.
        /// </summary>
        public bool isGrounded => transform.position.y <= 0.01f;

        internal override Shape GetShape() => Geo.Capsule(transform, center, radius, height, 1);

        // Moves the transform by motion, never below the ground plane y = 0.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 p = transform.position;
            Vector3 next = p + motion;
            CollisionFlags flags = CollisionFlags.None;
            if (motion.y < 0f && next.y < 0f) { next.y = Mathf.Max(next.y, Mathf.Min(0f, p.y)); flags = CollisionFlags.Below; }
            transform.position = next;
            velocity = Time.deltaTime > 0f ? (next - p) / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }
}
