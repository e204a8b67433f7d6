/*
 * Checks that the builder music fades up from a low volume to 1.00 within about two seconds, that
 * PlaySFX plays only names it knows, and that SFXPlayer.PlayClip picks a clip by its list index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
    [Fact]
    public void BuildingSoundsPlayByNameClipsByIndexAndMusicFadesIn()
    {
        string output = Play.Run("game", "wait 0.3\nstate\nwait 2\nstate\n");
        Assert.Matches(@"music builder volume 0\.[1-9]", output);
        Assert.Contains("music builder volume 1.00", Play.Last(output));

        // Earlier plays are cleared so that only the one-shots below are counted. "unknown" adds
        // nothing, and index 1 is the error clip.
        AudioSource.played.Clear();
        ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("unknown");
        ServiceLocator.Instance.AccessService<BuildingStateService>().PlaySFX("rotate");
        SFXPlayer player = B.Add<SFXPlayer>(new GameObject("sfx"), "clips", new List<AudioClip> { Content.Clips["place"], Content.Clips["error"] });
        Host.Frames(1);
        player.PlayClip(1);
        Assert.Equal(new[] { "rotate", "error" }, AudioSource.played.Where(p => p.oneShot).Select(p => p.clip.name));
    }
}
