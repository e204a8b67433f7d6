/*
 * Holds the current hero group as two parallel lists, hero data and spawned instances, which must
 * stay aligned by index. GenerateGroup fills the data list from the guild's wave, and SpawnGroup
 * creates one instance per entry. Removals drop both lists at the same index and destroy the
 * instance. When combat starts, each instance switches from its Hero component to its Enemy
 * component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroGroupService : BaseService
{
    [HideInInspector] public List<HeroDataSO> currentGroup = new List<HeroDataSO>();
    [HideInInspector] public List<GameObject> currentGroupInstances = new List<GameObject>();

    protected override void Register()
    {
        base.Register();
        StartCoroutine(WaitForGameManager());
    }

    private IEnumerator WaitForGameManager()
    {
        while (GameManager.Instance == null)
        {
            yield return null;
        }

        GameEvents<OnCombatStarted>.Subscribe(SetupForCombat);
    }

    protected override void Unregister()
    {
        base.Unregister();
        GameEvents<OnCombatStarted>.Unsubscribe(SetupForCombat);
    }

    public bool GenerateGroup()
    {
        // Only the data list is cleared here, while the instances stay; ClearGroup removes both.
        currentGroup.Clear();

        Wave wave = ServiceLocator.Instance.AccessService<GuildService>().GetWave();

        for (int i = 0; i < wave.heroes.Count; i++)
        {
            currentGroup.Add(wave.heroes[i]);
        }

        return wave.isCaravan;
    }

    public void SpawnGroup(List<Transform> spawnPoints)
    {
        GuildService guildService = ServiceLocator.Instance.AccessService<GuildService>();
        GuildSO guild = guildService.CurrentGuild;
        Wave wave = guildService.CurrentWave;

        // spawnPoints needs at least as many entries as the group has heroes, and hero i spawns at
        // point i.
        for (int i = 0; i < currentGroup.Count; i++)
        {
            GameObject instance = Instantiate(currentGroup[i].prefab, spawnPoints[i].position, spawnPoints[i].rotation);
            currentGroupInstances.Add(instance);

            if (instance.TryGetComponent(out HeroGenerator heroGenerator))
            {
                // Normal waves get randomized looks from the guild's colour and spawn chances,
                // while boss waves force the stats from the hero data.
                if (!wave.isBoss)
                {
                    heroGenerator.RandomizeCharacter(guild.guildColor, guild.spawnChances);
                }
                else
                {
                    heroGenerator.ForceStats(currentGroup[i]);
                }
            }
        }
    }

    public void ClearGroup()
    {
        while (currentGroup.Count > 0)
        {
            // This always removes index 0, so the loop ends when the list is empty. inCombat is
            // false, so no round end is triggered.
            RemoveHeroFromGroup(0, false);
        }
    }

    public void RemoveHeroFromGroup(GameObject hero, bool inCombat)
    {
        int index = currentGroupInstances.IndexOf(hero);
        // An instance that is not in the group is ignored.
        if (index != -1)
            RemoveHeroFromGroup(index, inCombat);
    }

    public void RemoveHeroFromGroup(int index, bool inCombat)
    {
        currentGroup.RemoveAt(index);
        Destroy(currentGroupInstances[index]);
        currentGroupInstances.RemoveAt(index);

        // Losing the last hero during combat ends the round.
        if (inCombat && currentGroup.Count == 0)
        {
            GameManager.Instance.EndRound();
        }
    }

    public int GetTotalGroupStat(string stat)
    {
        switch (stat)
        {
            case "speed":
                // Speed is summed as a float and then truncated, so 2.6 + 3.7 = 6.3 gives 6. An
                // unknown stat name returns 0.
                return (int)currentGroupInstances.Sum(h => h.GetComponent<Hero>().Stats.speed);
            case "damage":
                return currentGroupInstances.Sum(h => h.GetComponent<Hero>().Stats.damage);
            case "defense":
                return currentGroupInstances.Sum(h => h.GetComponent<Hero>().Stats.defense);
            case "exploration":
                return currentGroupInstances.Sum(h => h.GetComponent<Hero>().Stats.exploration);
            default:
                return 0;
        }
    }

    public void SetupForCombat()
    {
        foreach (GameObject hero in currentGroupInstances.ToList())
        {
            // Every instance needs both an Enemy and a Hero component, or this line throws.
            hero.GetComponent<Enemy>().enabled = true;
            hero.GetComponent<Hero>().enabled = false;
        }
    }
}
