/*
 * A steering behaviour reduced to a single call that returns a direction vector.
 */
using UnityEngine;

public interface ISteering
{
    public Vector3 GetDir();
}
