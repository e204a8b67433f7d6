using UnityEngine;

public static class GameFormulas
{
    /// <summary>
    /// Defense is taken off the damage, but every hit does at least 1.
    /// </summary>
    public static int CalculateDamage(int damage, int defense)
    {
        return Mathf.Max(1, damage - defense);
    }

    /// <summary>
    /// Speed plus a 1 to 20 roll; the trap is deactivated when this beats its difficulty.
    /// </summary>
    public static int CalculateTrapDeactivation(int speed)
    {
        // The upper bound of the integer Range is exclusive.
        return speed + Random.Range(1, 21);
    }
}
