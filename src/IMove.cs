/*
 * Exposes a position and moves along a direction, with a running flag.
 */
using UnityEngine;

public interface IMove
{
    Vector3 Position {get;}
    void Move(Vector3 dir, bool isRunning);
}
