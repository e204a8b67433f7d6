/*
 * Runs a timed camp for the hero group. Enter snapshots the heroes and zeroes the camping chance.
 * Execute sets camp state on for four seconds, then off for four more, and hands over to path
 * choice. Exit heals each hero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CampingState : ISimulationState
{
    List<Hero> heroes;

    public void Enter(HeroGroupAI heroGroup)
    {
        Debug.Log(heroGroup.currentRoom);
        heroes = ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroupInstances.Select(h => h.GetComponent<Hero>()).ToList();
        heroGroup.campingChance = 0f;
    }

    public IEnumerator Execute(HeroGroupAI heroGroup)
    {
        yield return new WaitForSeconds(0.5f);

        foreach (var hero in heroes)
        {
            hero.CampState(true);
        }

        yield return new WaitForSeconds(4f);

        foreach (var hero in heroes)
        {
            hero.CampState(false);
        }

        yield return new WaitForSeconds(4f);

        heroGroup.ChangeState(new DecidePathState());
    }

    public void Exit(HeroGroupAI heroGroup)
    {
        Debug.Log(heroGroup.currentRoom);
        foreach (var hero in heroes)
        {
            // The heal is a share of max health: at 25 percent, a hero with 80 max health gets 20.
            hero.Heal(Mathf.RoundToInt(hero.Stats.maxHealth * (heroGroup.campingHealPercentage / 100f)));
        }
    }
}
