/*
 * A flocking rule that returns a direction for self from a boid list, with a weight, an on/off
 * toggle and a change event.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IFlocking
{
    event System.Action OnSettingsChanged;
    Vector3 GetDir(List<IBoid> boids, IBoid self);
    void SetWeight(float newWeight);
    object CurrentSettings { get; }
    bool IsActive { get; set; }
}
