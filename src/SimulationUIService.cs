using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the exploring heroes and the units they fight, each entry with a picture, a health bar
/// and a mana bar kept up to date from the entity's events.
/// </summary>
public class SimulationUIService : BaseService
{
    [SerializeField] private Transform explorersContainer;
    [SerializeField] private Transform unitsContainer;
    // Entry prefab: the picture is its first Image, the health and mana bars its first two Sliders.
    [SerializeField] private GameObject entryPrefab;

    private readonly List<(Hero hero, Action remove)> explorerEntries = new();
    private readonly List<Action> unitEntries = new();

    public void RegisterExplorer(Hero hero, Sprite picture)
    {
        explorerEntries.Add((hero, CreateEntry(hero, picture, explorersContainer)));
    }

    public void RegisterUnit(UnitController unit, Sprite picture)
    {
        unitEntries.Add(CreateEntry(unit, picture, unitsContainer));
    }

    public void ClearUnitsContainer()
    {
        foreach (Action remove in unitEntries)
            remove();
        unitEntries.Clear();
    }

    private void Update()
    {
        // Heroes are destroyed when they die or the party is cleared; their entries go with them.
        for (int i = explorerEntries.Count - 1; i >= 0; i--)
        {
            if (explorerEntries[i].hero == null)
            {
                explorerEntries[i].remove();
                explorerEntries.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns the action that unsubscribes the entry from the entity and destroys it.
    /// </summary>
    private Action CreateEntry(ICombatSimulable entity, Sprite picture, Transform container)
    {
        GameObject entry = Instantiate(entryPrefab, container);
        entry.GetComponentInChildren<Image>(true).sprite = picture;
        Slider[] bars = entry.GetComponentsInChildren<Slider>(true);
        Slider healthBar = bars[0];
        Slider manaBar = bars[1];

        Action showHealth = () =>
        {
            SimulableStats stats = entity.Stats;
            healthBar.value = stats.maxHealth > 0 ? Mathf.Clamp01((float)stats.health / stats.maxHealth) : 0f;
        };
        Action showMana = () =>
        {
            SimulableStats stats = entity.Stats;
            manaBar.value = stats.maxMana > 0f ? Mathf.Clamp01(stats.mana / stats.maxMana) : 0f;
        };

        entity.OnHealthModified += showHealth;
        entity.OnManaModified += showMana;
        showHealth();
        showMana();

        return () =>
        {
            entity.OnHealthModified -= showHealth;
            entity.OnManaModified -= showMana;
            Destroy(entry);
        };
    }
}
