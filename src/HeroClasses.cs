/// <summary>
/// Nine hero classes, used by spawn chances, class sprites and combatants.
/// </summary>
public enum HeroClasses
{
    Archer,
    Fighter,
    Hunter,
    Knight,
    Mage,
    Rogue,
    Cleric,
    Swordsman,
    Warlock
}
