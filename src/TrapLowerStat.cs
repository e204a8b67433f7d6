/*
 * Trap that, after the base activation, lowers one hero stat chosen by name and adds an effect
 * icon. Any other name changes no stat but still adds the icon.
 */
using UnityEngine;

public class TrapLowerStat : TrapController
{
    [SerializeField] private string statName;
    [SerializeField] private int lowerAmount;
    [SerializeField] private Sprite iconRepresentation;

    protected override void Activate(Hero hero)
    {
        base.Activate(hero);
        SimulableStats stats = hero.Stats;
        switch (statName)
        {
            case "speed":
                // Each stat is floored at 0, so a speed of 3 lowered by 5 becomes 0.
                stats.speed =
                    Mathf.Clamp(stats.speed - lowerAmount, 0, int.MaxValue);
                break;
            case "damage":
                stats.damage =
                    Mathf.Clamp(stats.damage - lowerAmount, 0, int.MaxValue);
                break;
            case "defense":
                stats.defense =
                    Mathf.Clamp(stats.defense - lowerAmount, 0, int.MaxValue);
                break;
            case "exploration":
                stats.exploration =
                    Mathf.Clamp(stats.exploration - lowerAmount, 0, int.MaxValue);
                break;
        }
        // The modified copy is written back through the Stats property.
        hero.Stats = stats;
        hero.AddEffect(iconRepresentation);
    }
}
