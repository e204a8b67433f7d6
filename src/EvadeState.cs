/*
 * Moves the enemy toward its flocking waypoint for two seconds, bending around obstacles by
 * following the first corner of a short NavMesh path, and turns the body toward the last movement
 * direction. Enter zeroes the agent's stopping distance and disables its rotation, and Exit
 * restores both, so Exit must run for the agent to behave normally again.
 */
using UnityEngine;
using UnityEngine.AI;

public class EvadeState : State
{
    private float evadeEndTime;
    private float evadeDuration = 2f;
    private Vector3 lastMovementDirection;
    private NavMeshPath path;

    public override void Enter()
    {
        if (model == null) return;

        evadeEndTime = Time.time + evadeDuration;
        lastMovementDirection = model.transform.forward;

        path = new NavMeshPath();
        if (model.agent != null)
        {
            model.agent.stoppingDistance = 0;
            model.agent.updateRotation = false;
        }
    }

    public override void Tick()
    {
        if (!IsEvading())
        {
            model.StopMovement();
            return;
        }

        Vector3 intendedDir = (model.GetFlockingWaypoint() - model.transform.position).normalized;

        Vector3 dir = intendedDir;
        // Probes only three units ahead; if a complete path exists, the first corner after the
        // start gives a direction that follows the NavMesh, otherwise the straight line to the
        // waypoint is used.
        Vector3 probeTarget = model.transform.position + intendedDir * 3f;
        if (model.agent.enabled && NavMesh.CalculatePath(model.transform.position, probeTarget, NavMesh.AllAreas, path)
            && path.status == NavMeshPathStatus.PathComplete && path.corners.Length > 1)
        {
            dir = (path.corners[1] - model.transform.position).normalized;
        }

        // Skips moving when the direction is near zero, such as when standing on the waypoint, and
        // keeps the old heading for rotation.
        if (dir.sqrMagnitude > 0.01f)
        {
            Vector3 movement = dir * model.Stats.speed * Time.deltaTime;
            model.MoveTo(movement);
            lastMovementDirection = dir;
        }
        else
        {
            model.StopMovement();
        }

        RotateTowardsMovement();
    }

    private void RotateTowardsMovement()
    {
        if (lastMovementDirection.sqrMagnitude > 0.01f)
        {
            Quaternion targetRotation = Quaternion.LookRotation(lastMovementDirection);
            model.transform.rotation = Quaternion.Slerp(model.transform.rotation, targetRotation, Time.deltaTime * 10f);
        }
    }

    public override void Exit()
    {
        model.StopEvading();
        model.StopMovement();
        if (model?.agent != null) {
            model.agent.updateRotation = true;
            model.agent.stoppingDistance = model.Stats.attackRadius - 0.3f;
        }
    }

    /// <summary>
    /// Inclusive comparison, so evading still reports true at the exact end time.
    /// </summary>
    public bool IsEvading() => Time.time <= evadeEndTime;
}
