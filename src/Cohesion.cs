/*
 * Pulls a boid toward the mean position of the neighbours it is given, scaled by the configured
 * weight. It starts inactive, so it returns zero until IsActive is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class Cohesion : MonoBehaviour, IFlocking
{
    [SerializeField] private CohesionSettings settings;
    private IBoid _self;
    public bool IsActive { get; set; } = false;
    public event Action OnSettingsChanged;
    public object CurrentSettings => settings;

    private void Awake()
    {
        _self = GetComponent<IBoid>();
    }

    public Vector3 GetDir(List<IBoid> boids, IBoid self)
    {
        if (!IsActive || _self == null || boids.Count == 0)
            return Vector3.zero;
        
        Vector3 centerOfMass = Vector3.zero;
        
        int counted = 0;
        foreach (IBoid boid in boids)
        {
            centerOfMass += boid.Position;
            counted++;
        }
        
        if (counted == 0) return Vector3.zero;
        
        centerOfMass /= counted;
        // Normalizing makes the pull strength independent of distance. If the boid sits exactly on
        // the centre, the vector is zero and nothing is added.
        return (centerOfMass - _self.Position).normalized * settings.weight;
    }
    public void ChangeValues(CohesionSettings settings)
    {
        if (settings.weight != this.settings.weight) {
            this.settings.weight = settings.weight;
        }
        // Unlike the weight assignment above, the event fires on every call, even when nothing
        // changed.
        OnSettingsChanged?.Invoke();
    }
    public void SetWeight(float newWeight)
    {
        settings.weight = newWeight;
        OnSettingsChanged?.Invoke();
    }
}
