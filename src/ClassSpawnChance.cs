/// <summary>
/// Serializable pair of a hero class and a spawn chance that the Inspector keeps within 0 to 100.
/// </summary>
[System.Serializable]
public struct ClassSpawnChance
{
    public HeroClasses heroClass;
    [UnityEngine.Range(0f, 100f)] public float spawnChance;
}
