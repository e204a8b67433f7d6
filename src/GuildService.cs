/*
 * Cycles guild assets as a queue: each draw takes the front asset, works on a runtime copy made
 * with Instantiate, and moves the asset to usedGuilds; an empty queue is refilled from usedGuilds
 * in the same order. Waves are consumed from the copy at each OnRoundEnd, leaving the asset's list
 * intact. usedGuildSet marks assets drawn before, and a repeat draw is flagged cleared with its
 * dialogs removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class GuildService : BaseService
{
    [SerializeField] List<GuildSO> guilds;
    List<GuildSO> usedGuilds = new List<GuildSO>();
    HashSet<GuildSO> usedGuildSet = new HashSet<GuildSO>();

    GuildSO currentGuild;
    public GuildSO CurrentGuild => currentGuild;

    Wave currentWave;
    public Wave CurrentWave => currentWave;

    private void Awake()
    {
        GenerateGuild();
    }

    protected override void Register()
    {
        base.Register();
        GameEvents<OnRoundEnd>.Subscribe(HandleRoundEnd);
    }

    protected override void Unregister()
    {
        base.Unregister();
        GameEvents<OnRoundEnd>.Unsubscribe(HandleRoundEnd);
    }

    void HandleRoundEnd()
    {
        // The finished wave is the front one; a missing or exhausted guild is replaced at once.
        if (currentGuild != null)
            currentGuild.waves.RemoveAt(0);
        if (currentGuild == null || currentGuild.waves.Count == 0)
            GenerateGuild();
    }

    public void AddGuild(GuildSO guild)
    {
        guilds.Add(guild);
    }

    public Wave GetWave()
    {
        // Needs a current guild with at least one wave; the front wave becomes CurrentWave.
        currentWave = currentGuild.waves[0];
        return currentWave;
    }

    public Wave GetNextWave()
    {
        // Peeks without storing, returning null when nothing is left.
        if (currentGuild == null || currentGuild.waves.Count == 0)
            return null;

        return currentGuild.waves[0];
    }

    void GenerateGuild()
    {
        // Ciclando los guildes
        if (guilds.Count == 0)
        {
            guilds = new List<GuildSO>(usedGuilds);
            usedGuilds.Clear();
        }

        currentGuild = Instantiate(guilds[0]);

        usedGuilds.Add(guilds[0]);
        guilds.RemoveAt(0);

        // The set holds the assets, so a guild drawn again is cleared and its dialogs dropped.
        if (usedGuildSet.Contains(usedGuilds.Last()))
        {
            foreach (var w in currentGuild.waves) 
                w.dialog = null;

            currentGuild.cleared = true;
        }

        else
            usedGuildSet.Add(usedGuilds.Last());
    }

    public void DiscardCurrentGuild()
    {
        // Got to get the same instance of the guild, that's why I'm using this method
        var cachedGuild = usedGuilds.LastOrDefault(g => g.guildName == currentGuild.guildName);
        // A guild discarded on its first draw leaves the set, so drawing it again counts as a
        // first run with dialogs kept; with guilds [A, B], drawing A then discarding it restores
        // guilds [A, B], used [] and an empty set.
        if (!currentGuild.cleared)
            usedGuildSet.Remove(cachedGuild);

        usedGuilds.Remove(cachedGuild);
        guilds.Insert(0, cachedGuild);
        currentGuild = null;
        currentWave = null;
    }
}
