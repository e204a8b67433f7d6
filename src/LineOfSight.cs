/*
 * Static checks for whether one transform can see another: within range, inside a view cone, and
 * not blocked by colliders on the obstacle mask. LOS requires all three and stops at the first one
 * that fails.
 */
using UnityEngine;

public class LineOfSight
{
    public static bool CheckRange(Transform self, Transform target, float range)
    {
        return (target.position - self.position).magnitude <= range;
    }

    public static bool CheckAngle(Transform self, Transform target, float angle)
    {
        return CheckAngle(self, target, self.forward, angle);
    }

    public static bool CheckAngle(Transform self, Transform target, Vector3 front, float angle)
    {
        Vector3 targetDir = target.position - self.position;
        // angle is the full width of the cone, so 90 allows up to 45 degrees either side of front.
        return Vector3.Angle(front, targetDir) <= angle/2;
    }

    public static bool CheckView(Transform self, Transform target, LayerMask obsMask)
    {
        Vector3 targetDir = target.position - self.position;
        return !Physics.Raycast(self.position, targetDir.normalized, targetDir.magnitude, obsMask);
    }

    public static bool LOS(Transform self, Transform target, float range, float angle, LayerMask obsMask)
    {
        return CheckRange(self, target, range) && CheckAngle(self, target, angle) && CheckView(self, target, obsMask);
    }
}
