/*
 * Asset holding one hero class's stats, drops, enemy stats and the name of an Enemy-derived script
 * to attach. Static helpers sort HeroClasses values into melee, magician, cleric and archer
 * families.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/New Hero")]
public class HeroDataSO : ScriptableObject
{
    public HeroClasses heroClass;
    public string heroName;
    public GameObject prefab;
    public SimulableStats heroStats;
    public HeroDrops heroDrops;
    public EnemyStats enemyStats;

    /// <summary>
    /// The script is stored as a type name picked among Enemy subclasses in the inspector.
    /// HeroGenerator resolves it to a Type when it builds a hero.
    /// </summary>
    [SerializeField, TypeSelector(typeof(Enemy))]
    private string enemyScriptToAttach;

    public string EnemyScriptToAttach => enemyScriptToAttach;

    public static bool IsMelee(HeroClasses selectedClass)
    {
        switch (selectedClass)
        {
            case HeroClasses.Fighter:
            case HeroClasses.Knight:
            case HeroClasses.Rogue:
            case HeroClasses.Swordsman:
                return true;
            // Any class not listed here counts as not melee; the other helpers follow the same
            // rule for their own lists.
            default:
                return false;
        }
    }
    public static bool IsMagician(HeroClasses selectedClass)
    {
        switch (selectedClass)
        {
            case HeroClasses.Mage:
            case HeroClasses.Warlock:
                return true;
            default:
                return false;
        }
    }

    public static bool IsCleric(HeroClasses selectedClass)
    {
        return selectedClass == HeroClasses.Cleric;
    }

    public static bool IsArcher(HeroClasses selectedClass)
    {
        switch (selectedClass)
        {
            case HeroClasses.Archer:
            case HeroClasses.Hunter:
                return true;
            default:
                return false;
        }
    }
}
