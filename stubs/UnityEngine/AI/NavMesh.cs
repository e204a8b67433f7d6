// Stand-in for UnityEngine.AI (NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit) and Unity.AI.Navigation.NavMeshSurface (Unity AI navigation package), written for this project.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    // The whole world is walkable: paths are straight lines and every point is on the mesh.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        /// <summary>
        /// Only speed, angularSpeed, stoppingDistance and updateRotation shape movement here;
        /// acceleration, autoBraking, radius, height and avoidance are ignored, so agents start and
        /// stop at full speed and pass through each other, unlike Unity.
        /// </summary>
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f;
        public bool autoBraking = true, updateRotation = true;
        public int avoidancePriority = 50, areaMask = NavMesh.AllAreas;

        [System.NonSerialized] bool pathSet, stopped;
        [System.NonSerialized] Vector3 dest, vel;

        public bool isStopped { get => stopped; set => stopped = value; }
        public bool hasPath => pathSet && isActiveAndEnabled;
        /// <summary>
        /// Always false because paths are set at once here, whereas Unity may compute them over
        /// several frames.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public Vector3 destination { get => pathSet ? dest : transform.position; set => SetDestination(value); }
        /// <summary>
        /// A velocity that is set is only stored and is overwritten by the next Step; in Unity,
        /// setting it drives the agent.
        /// </summary>
        public Vector3 velocity { get => isActiveAndEnabled ? vel : Vector3.zero; set => vel = value; }
        // Distance on the ground plane, as the agent walks.
        public float remainingDistance => hasPath ? Flat(dest - transform.position).magnitude : 0f;

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (hasPath) NavMesh.CalculatePath(transform.position, dest, areaMask, p);
                return p;
            }
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        // Like Unity: only an active, enabled agent takes a destination.
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            dest = target;
            pathSet = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) =>
            NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);

        public void ResetPath()
        {
            pathSet = false;
            vel = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        void OnDisable() => ResetPath();

        // Walks straight to the destination on the ground plane at speed; stops within stoppingDistance; the path
        // ends at the destination itself.
        internal void Step(float dt)
        {
            if (!isActiveAndEnabled) { ResetPath(); return; }
            if (!pathSet || stopped || dt <= 0f) { vel = Vector3.zero; return; }
            Vector3 pos = transform.position;
            Vector3 to = Flat(dest - pos);
            float dist = to.magnitude;
            if (dist <= 1e-4f) { ResetPath(); return; }
            if (dist <= stoppingDistance) { vel = Vector3.zero; return; }
            Vector3 dir = to / dist;
            float step = Mathf.Min(speed * dt, dist);
            transform.position = pos + dir * step;
            vel = dir * (step / dt);
            if (dist - step <= 1e-4f) pathSet = false;
            if (updateRotation)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
        }
    }
}

namespace Unity.AI.Navigation
{
    using UnityEngine;

    public class NavMeshSurface : MonoBehaviour
    {
        public int BuildCount { get; private set; }
        /// <summary>
        /// Bakes nothing, unlike the navigation package; it only counts calls in BuildCount.
        /// </summary>
        public void BuildNavMesh() => BuildCount++;
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void NavStep()
        {
            float dt = Time.deltaTime;
            foreach (AI.NavMeshAgent a in PhysicsWorld.Live<AI.NavMeshAgent>()) if (a) a.Step(dt);
        }
    }
}
