/*
 * Steering that points straight from the transform toward a stored point, which ChangeTarget can
 * move.
 */
using UnityEngine;

public class Seek : ISteering
{
    private Transform _self;
    private Vector3 _target;

    public Seek(Transform self, Vector3 target)
    {
        _self = self;
        _target = target;
    }

    public void ChangeTarget(Vector3 target)
    {
        _target = target;
    }

    public Vector3 GetDir()
    {
        // Unit length, or the zero vector when the transform already sits on the target.
        return (_target - _self.position).normalized;
    }
}
