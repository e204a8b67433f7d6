/*
 * Computes a steering vector that pushes a boid away from neighbours inside a radius, stronger
 * when closer, and lets its settings be replaced or reweighted with a change event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class Separation : MonoBehaviour, IFlocking
{
    [SerializeField] private SeparationSettings settings;
    public event Action OnSettingsChanged;
    public bool IsActive { get; set; } = true;
    public object CurrentSettings => settings;

    private IBoid _self;
    private Transform _transform;
    void Awake()
    {
        _self = GetComponent<IBoid>();
        _transform = transform;
    }

    public Vector3 GetDir(List<IBoid> boids, IBoid self)
    {
        // Positions are measured from the IBoid cached in Awake, so a missing one yields zero.
        if (!IsActive || _self == null) return Vector3.zero;

        Vector3 accum = Vector3.zero;
        int count = 0;

        foreach (IBoid b in boids)
        {
            Vector3 diff = b.Position - _self.Position;
            float sqrDist = diff.sqrMagnitude;
            // Zero distance covers this boid itself and exact overlaps, where normalizing would
            // fail.
            if (sqrDist <= 0f) continue;

            if (sqrDist < settings.separationRadius * settings.separationRadius)
            {
                // With radius 2 and distance 0.5, normalizedDist is 0.25 and strength 0.75;
                // strength falls to 0 at the radius.
                float normalizedDist = Mathf.Clamp01(Mathf.Sqrt(sqrDist) / settings.separationRadius);
                float strength = 1f - normalizedDist; // stronger when closer
                accum -= diff.normalized * strength;
                count++;
            }
        }

        // Averaging keeps many close neighbours from summing past one push; no neighbours returns
        // zero before dividing.
        if (count == 0) return Vector3.zero;
        return (accum / count) * settings.weight;
    }

    public void ChangeValues(SeparationSettings sep)
    {
        // The event fires only when a value actually differs.
        if (sep.weight != settings.weight || sep.separationRadius != settings.separationRadius)
        {
            settings.weight = sep.weight;
            settings.separationRadius = sep.separationRadius;
            OnSettingsChanged?.Invoke();
        }
    }
    
    public void SetWeight(float newWeight)
    {
        // This raises the event even when the weight is unchanged.
        settings.weight = newWeight;
        OnSettingsChanged?.Invoke();
    }
}
