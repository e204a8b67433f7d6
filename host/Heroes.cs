// What the guild, wave, hero-data and hero prefab assets would hold, built in code.
using System.Collections.Generic;
using UnityEngine;

public static partial class Content
{
    public static List<GuildSO> Guilds()
    {
        var wave = new Wave { heroes = new List<HeroDataSO>() };
        return new List<GuildSO> { B.Asset<GuildSO>("Guild", "guildName", "Guild", "waves", new List<Wave> { wave }, "spawnChances", new List<ClassSpawnChance>()) };
    }
}
