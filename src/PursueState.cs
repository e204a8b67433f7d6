/*
 * Moves an enemy toward the player by blending a pursuit direction with a flocking offset every
 * updateInterval seconds, in a coroutine running on the enemy. Enter builds the pursuit steering
 * from the player's Rigidbody and starts the loop, and returns early if there is no player or
 * Rigidbody. Exit stops the loop and halts movement.
 */
using System.Collections;
using UnityEngine;

public class PursueState : State
{
    [SerializeField] private float pursuitWeight = 1f;
    [SerializeField] private float flockWeight = 0.7f;
    [SerializeField] private float updateInterval = 0.25f;
    [SerializeField] private float flockSmoothing = 0.15f;

    private Coroutine pursueRoutine;
    private Pursuit steering;
    private Vector3 _smoothedFlockOffset = Vector3.zero;

    public override void Enter()
    {
        if (model == null || model.Player == null)
            return;

        var rb = model.Player.GetComponent<Rigidbody>();

        if (rb == null)
            return;

        steering = new Pursuit(model.transform, rb);

        // Reset before the routine starts, since its first step runs inside StartCoroutine.
        _smoothedFlockOffset = Vector3.zero;

        pursueRoutine = model.StartCoroutine(Pursue());
    }

    private IEnumerator Pursue()
    {
        while (true)
        {
            if (model == null)
            {
                yield return new WaitForSeconds(updateInterval);
                continue;
            }
            
            Vector3 pursuitDir = steering.GetDir();
            Vector3 flockWaypoint = model.GetFlockingWaypoint();
            Vector3 flockOffset = flockWaypoint - model.transform.position;
            flockOffset.y = 0f;

            // The lerp factor is 1 - flockSmoothing, so at 0.15 each step moves 85 percent of the
            // way to the new offset.
            _smoothedFlockOffset = Vector3.Lerp(
                _smoothedFlockOffset, 
                flockOffset, 
                Mathf.Clamp01(1f - flockSmoothing)
            );

            Vector3 blended = Vector3.zero;

            // Each part adds a unit vector times its weight. Near-zero parts are skipped so that
            // normalizing never divides by almost zero.
            if (pursuitDir.sqrMagnitude > 0.0001f)
                blended += pursuitDir.normalized * pursuitWeight;

            if (_smoothedFlockOffset.sqrMagnitude > 0.0001f)
                blended += _smoothedFlockOffset.normalized * flockWeight;

            if (blended.sqrMagnitude < 0.0001f)
            {
                blended = pursuitDir;
            }
            else
            {
                // The blend keeps its direction but takes the longer of the two raw lengths, so a
                // pursuit of length 3 and a flock offset of length 5 give length 5.
                float maxMag = Mathf.Max(
                    pursuitDir.magnitude,
                    _smoothedFlockOffset.magnitude
                );
                blended = blended.normalized * maxMag;
            }
            
            if (model.isAttacking)
            {
                model.StopMovement();
            }
            else if (blended.magnitude > 1)
            {
                model.MoveTo(blended);
            }

            yield return new WaitForSeconds(updateInterval);
        }
    }

    public override void Tick() { }

    public override void Exit()
    {
        if (pursueRoutine != null)
            model.StopCoroutine(pursueRoutine);

        pursueRoutine = null;
        model.StopMovement();
    }
}
