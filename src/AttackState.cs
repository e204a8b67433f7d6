/*
 * Runs timed combo attacks: each Tick past the cooldown calls model.Attack with the combo index,
 * one second apart, until Stats.attackTimes hits land; then it waits attackDelay and restarts at
 * index 0.
 */
using UnityEngine;

public class AttackState : State
{
    private float _attackDelay;
    private float _nextAttackTime;
    private int _comboIndex;

    public override void Enter()
    {
        _attackDelay = model.Stats.attackDelay;
        // Keeps a combo in progress if the state is re-entered before its cooldown ends.
        if (Time.time >= _nextAttackTime) _comboIndex = 0;
        model.StopMovement();
    }

    public override void Tick()
    {
        float now = Time.time;
        if (now < _nextAttackTime) return;
        model.Attack(_comboIndex);
        _comboIndex++;

        if (_comboIndex < model.Stats.attackTimes) _nextAttackTime = now + 1f;
        else
        {
            _nextAttackTime = now + _attackDelay;
            _comboIndex = 0;
        }
    }

    public bool IsWaitingToAttackAgain()
    {
        return Time.time < _nextAttackTime;
    }

    public override void Exit()
    {
        
    }
}
