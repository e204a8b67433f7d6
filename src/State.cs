/*
 * Base for enemy states: Enter, Tick and Exit act on the Enemy model.
 */
using UnityEngine;

public abstract class State
{
    [HideInInspector]
    public Enemy model;

    public abstract void Enter();
    public abstract void Tick();
    public abstract void Exit();
}
