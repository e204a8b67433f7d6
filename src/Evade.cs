/*
 * Flips the x and z of the Pursuit direction, so the agent steers away on the horizontal plane
 * while keeping the vertical part.
 */
using UnityEngine;

public class Evade : Pursuit
{
    private float _stoppingDistance;

    public Evade(Transform self, Rigidbody target, float timePrediction = 0.5f, float errorRange = 0.1f) : base(self, target, timePrediction, errorRange)
    {
    }

    public override Vector3 GetDir()
    {
        Vector3 dir = base.GetDir();
        return new Vector3(-dir.x, dir.y, -dir.z);
    }
}
