/*
 * Describes a guild as an asset: its look, class spawn chances and an ordered list of waves, each
 * a hero list with an optional dialog and caravan or boss flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Custom/New Guild")]
public class GuildSO : ScriptableObject
{
    public string guildName;
    public Color guildColor;
    public Image guildIcon;
    public List<ClassSpawnChance> spawnChances;

    public List<Wave> waves;
    [HideInInspector] public bool cleared;
}

[System.Serializable]
public class Wave
{
    public List<HeroDataSO> heroes;
    public DialogSO dialog;
    public bool isCaravan;
    public bool isBoss;
}
