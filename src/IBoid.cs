/*
 * Minimal read-only view of a flock member: its position and facing direction.
 */
using UnityEngine;

public interface IBoid
{
    Vector3 Position { get; }
    Vector3 Forward { get; }
}
