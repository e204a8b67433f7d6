/*
 * Lets an object be turned to face a given direction vector.
 */
using UnityEngine;

public interface ILook
{
    void LookDir(Vector3 dir);
}
