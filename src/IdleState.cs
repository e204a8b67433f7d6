/*
 * Stops the enemy on entry and then does nothing each Tick.
 */
using UnityEngine;

public class IdleState : State
{
    public override void Enter() => model.StopMovement();
    public override void Exit() { }

    public override void Tick() { }
}
