/*
 * Steers a boid toward the average heading of the neighbours it is given, scaled by the configured
 * weight. The heading is smoothed across calls, so the output turns gradually rather than
 * snapping. Changes made through ChangeValues or SetWeight raise OnSettingsChanged for listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class Alignment : MonoBehaviour, IFlocking
{
    [SerializeField] private AlignmentSettings settings;
    private IBoid _self;
    public event Action OnSettingsChanged;
    public object CurrentSettings => settings;
    public bool IsActive { get; set; } = true;

    private Vector3 _smoothedDir = Vector3.zero;

    private void Awake()
    {
        _self = GetComponent<IBoid>();
        // Seeds the smoothed heading with the current facing, so the first Slerp starts from where
        // the boid points instead of from zero.
        _smoothedDir = _self != null ? _self.Forward : transform.forward;
    }
    
    public Vector3 GetDir(List<IBoid> boids, IBoid self)
    {
        if (!IsActive || _self == null || boids == null || boids.Count == 0)
            return Vector3.zero;

        Vector3 avgDirection = Vector3.zero;
        int counted = 0;

        foreach (IBoid boid in boids)
        {
            Vector3 dir = boid.Forward;
            // Headings near zero are skipped so they don't dilute the average, and each counted
            // heading is normalized so speed carries no weight.
            if (dir.sqrMagnitude > 0.0001f)
            {
                avgDirection += dir.normalized;
                counted++;
            }
        }

        if (counted == 0)
            return Vector3.zero;

        avgDirection /= counted;
        // Opposite headings cancel: one boid facing +z and one facing -z average to zero, leaving
        // nothing to align to.
        if (avgDirection.sqrMagnitude <= 0.0001f)
            return Vector3.zero;

        Vector3 target = avgDirection.normalized;

        // A smoothing of 0 jumps straight to the target, while 0.8 moves 20% of the way per call.
        _smoothedDir = Vector3.Slerp(_smoothedDir, target, 1 - settings.smoothing);
        return _smoothedDir.normalized * settings.weight;
    }

    public void ChangeValues(AlignmentSettings align)
    {
        // Only notifies listeners when weight or smoothing actually differs.
        if (align.weight != settings.weight || align.smoothing != settings.smoothing)
        {
            settings.weight = align.weight;
            settings.smoothing = align.smoothing;
            OnSettingsChanged?.Invoke();
        }
    }
    public void SetWeight(float newWeight)
    {
        settings.weight = newWeight;
        OnSettingsChanged?.Invoke();
    }
}
