// Stand-in for UnityEngine.Physics scene queries and RaycastHit (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Always the collider's own transform in this stub; Unity's RaycastHit.transform gives the
        /// attached Rigidbody's transform when the collider has one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
        public static bool queriesHitTriggers = true;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static bool Accepts(Collider c, QueryTriggerInteraction q) =>
            (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            hit = default;
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in PhysicsWorld.Colliders(mask))
            {
                if (!Accepts(c, q)) continue;
                if (Geo.Ray(c.GetShape(), origin, d, out float t, out Vector3 n) && t <= maxDistance && (!found || t < hit.distance))
                {
                    found = true;
                    hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(start, end - start, out _, (end - start).magnitude, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        static IEnumerable<Collider> InSphere(Vector3 position, float radius, int mask, QueryTriggerInteraction q)
        {
            Shape s = new Shape { c = position, p0 = position, p1 = position, r = radius };
            foreach (Collider c in PhysicsWorld.Colliders(mask))
                if (Accepts(c, q) && Geo.Overlap(s, c.GetShape())) yield return c;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            new List<Collider>(InSphere(position, radius, layerMask, queryTriggerInteraction)).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (Collider c in InSphere(position, radius, layerMask, queryTriggerInteraction))
            {
                if (n >= results.Length) break;
                results[n++] = c;
            }
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider _ in InSphere(position, radius, layerMask, queryTriggerInteraction)) return true;
            return false;
        }
    }
}
