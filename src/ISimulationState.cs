/*
 * A hero-group state with enter and exit hooks and an execute step that returns an enumerator.
 */
using System.Collections;

public interface ISimulationState
{ 
    void Enter(HeroGroupAI heroGroup);
    IEnumerator Execute(HeroGroupAI heroGroup);
    void Exit(HeroGroupAI heroGroup);
}
