/*
 * Computes a boid's next waypoint by summing the steering vectors of every active IFlocking
 * component on the same object, using neighbours found with a physics overlap sphere. The sum is
 * normalized and projected flockDistance ahead of the boid. The result is cached and reused until
 * flockRecalcInterval has passed. Until Start has collected the behaviours, no steering is added
 * and the waypoint is the boid's own position.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class FlockingManager : MonoBehaviour
{
    [Header("Flocking Settings")]
    [Tooltip("Maximum number of nearby boids to consider")]
    [Min(1)] public int maxNeighbors = 10;
    [Tooltip("Radius to search for nearby boids")]
    [Min(0.1f)] public float neighborRadius = 10f;

    [Tooltip("Layers to include as boids")]
    public LayerMask boidLayerMask;

    [Tooltip("How far ahead (world units) to project the flocking waypoint")]
    public float flockDistance = 2f;

    [Header("Caching")]
    [Tooltip("Seconds between flock waypoint recalculations (per boid).")]
    [Min(0f)] public float flockRecalcInterval = 0.15f;

    private IFlocking[] _behaviors;
    private IBoid _selfBoid;
    private Collider[] _neighborBuffer;

    private readonly List<IBoid> _neighbors = new List<IBoid>();
    private Vector3 _lastFlockWaypoint;
    private float _lastFlockTime = float.NegativeInfinity;

    public IBoid SetSelfBoid { set => _selfBoid = value; }

    private void Start()
    {
        _behaviors = GetComponents<IFlocking>();
        _selfBoid = GetComponent<IBoid>();
        EnsureBuffer();
    }

    private void EnsureBuffer()
    {
        // The buffer is reallocated if maxNeighbors changes at runtime. Overlap hits beyond its
        // length are dropped, so maxNeighbors caps how many neighbours are considered.
        if (_neighborBuffer == null || _neighborBuffer.Length != maxNeighbors)
            _neighborBuffer = new Collider[Mathf.Max(1, maxNeighbors)];
    }

    public Vector3 GetNextPosition(IBoid selfBoid)
    {
        if (selfBoid == null) return transform.position;
        EnsureBuffer();

        // ========= CACHING =========
        if (Time.time - _lastFlockTime <= flockRecalcInterval)
            return _lastFlockWaypoint;

        // ========= COLLECT NEIGHBORS =========
        CollectNeighbors(selfBoid);
        _neighbors.Remove(selfBoid);
        
        // ========= COMPUTE AVERAGED DIRECTION =========
        Vector3 avgDirection = Vector3.zero;

        if (_behaviors != null)
        {
            foreach (var behavior in _behaviors)
            {
                if (behavior == null || !behavior.IsActive) continue;

                avgDirection += behavior.GetDir(_neighbors, selfBoid);
            }
        }
        
        // When the behaviour vectors cancel, the waypoint is the boid's current position, and that
        // result is cached like any other.
        if (avgDirection.sqrMagnitude < Mathf.Epsilon)
        {
            _lastFlockWaypoint = selfBoid.Position;
            _lastFlockTime = Time.time;
            return _lastFlockWaypoint;
        }

        // ========= GENERATE FLOCKING WAYPOINT =========
        Vector3 normDirFlock = avgDirection.normalized;
        // Only the direction of the sum matters, because the waypoint always lies flockDistance
        // ahead (2 units by default). Weights therefore set each behaviour's share, not the step
        // length.
        Vector3 distantWaypoint = selfBoid.Position + normDirFlock * flockDistance;
        
        // ========= CACHE RESULT & RETURN =========
        _lastFlockWaypoint = distantWaypoint;
        _lastFlockTime = Time.time;
        return _lastFlockWaypoint;
    }

    private void CollectNeighbors(IBoid selfBoid)
    {
        _neighbors.Clear();
        // Colliders on boidLayerMask that carry no IBoid are ignored below.
        int count = Physics.OverlapSphereNonAlloc(selfBoid.Position, neighborRadius, _neighborBuffer, boidLayerMask);

        for (int i = 0; i < count; i++)
        {
            Collider col = _neighborBuffer[i];
            if (col == null) continue;

            IBoid detected = col.GetComponent<IBoid>();

            if (detected != null && detected != selfBoid)
                _neighbors.Add(detected);
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the neighbour search radius only once a boid is known.
        if (_selfBoid == null) return;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(_selfBoid.Position, neighborRadius);
    }
}
