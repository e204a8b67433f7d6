/*
 * Makes the enemy back away from the player, pause, then close in again, turning to face the
 * player throughout. Enter sets phase times from Stats.attackDelay: retreat for half the delay,
 * stand still for two seconds, then advance until within OrbitRadius of the player or until three
 * times the delay has passed. Once the return completes or the deadline passes, Tick does nothing
 * and IsMeasuring turns false.
 */
using UnityEngine;
using UnityEngine.AI;

public class MeasureState : State
{

    private const float OrbitRadius = 15f;
    private const float WaitDuration = 2f;

    private Transform _player;
    private NavMeshAgent _agent;

    private float _startTime;
    private float _backPhaseEnd;
    private float _idlePhaseEnd;
    private float _deadline;

    private bool _hasReturned;

    private Evade _evadeSteer;

    public override void Enter()
    {
        _player = model.Player.transform;
        _agent = model.agent;

        float delay = model.Stats.attackDelay;
        _startTime = Time.time;
        // Example with attackDelay 2: retreat until start+1, idle until start+3, deadline start+6;
        // with attackDelay 0.5 the deadline (start+1.5) falls before the idle phase ends
        // (start+2.25), so the advance never starts.
        _backPhaseEnd = _startTime + delay * 0.5f;
        _idlePhaseEnd = _backPhaseEnd + WaitDuration;
        _deadline = _startTime + delay * 3f;
        _hasReturned = false;

        _evadeSteer = new Evade(
            model.transform,
            model.Player.GetComponent<Rigidbody>(),
            timePrediction: 0.5f,
            errorRange: 0.1f);


        // Manual rotation and zero stopping distance let FacePlayer and MoveTo control the body;
        // Exit restores both.
        _agent.updateRotation = false;
        _agent.stoppingDistance = 0f;
        _agent.ResetPath();
        model.StopMovement();
    }

    public override void Tick()
    {
        if (_hasReturned || Time.time >= _deadline) return;
        BackAndReturn();
        FacePlayer();
    }

    public override void Exit()
    {
        _agent.updateRotation = true;
        _agent.stoppingDistance = model.Stats.attackRadius - 0.3f;
    }

    public bool IsMeasuring() => !_hasReturned && Time.time < _deadline;

    private void BackAndReturn()
    {
        float time = Time.time;

        if (time < _backPhaseEnd)
        {
            MoveAway(_evadeSteer, model.Stats.speed);
            return;
        }

        if (time < _idlePhaseEnd)
        {
            // Espera 2 segundos
            model.StopMovement();
            return;
        }

        MoveTowardPlayer(model.Stats.speed);
        CheckReturnComplete();
    }


    private void MoveAway(Evade steer, float speed)
    {
        Vector3 dir = steer.GetDir();
        // Flattens the steering direction so the retreat stays on the ground plane.
        dir.y = 0;
        model.GoBackwards();
        model.MoveTo(dir.normalized * (speed * Time.deltaTime));
    }


    private void MoveTowardPlayer(float speed)
    {
        Vector3 direction = _player.position - model.transform.position;
        direction.y = 0;

        model.MoveTo(direction.normalized * (speed * Time.deltaTime));
    }


    private void CheckReturnComplete()
    {
        float distance = Vector3.Distance(_player.position, model.transform.position);
        if (distance <= OrbitRadius + 0.1f || Time.time >= _deadline)
            _hasReturned = true;
    }


    private void FacePlayer()
    {
        Vector3 direction = _player.position - model.transform.position;
        direction.y = 0;
        if (direction.sqrMagnitude < 0.01f) return;

        Quaternion targetRotation = Quaternion.LookRotation(direction);
        model.transform.rotation = Quaternion.Slerp(model.transform.rotation, targetRotation, Time.deltaTime * 5f);
    }

}
