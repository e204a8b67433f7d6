/*
 * Serializable amounts of souls, heroic souls, experience and gold tied to a hero's death.
 */
using UnityEngine;

[System.Serializable]
public struct HeroDrops
{
    public int soulsOnDeath;
    public int heroicSoulsOnDeath;
    public int xpOnDeath;
    public int goldOnDeath;
}
