/*
 * Checks SoundManager against the mute and volume values in GlobalData, then how effect sources
 * are reused, capped at MySetting.MaxSEReuseCount, stopped by kind and freed when their clip ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundManagerTests
{
    [Fact]
    public void MutedSoundsDoNotPlayAndVolumesComeFromTheSettings()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData.Instance.bMuteBGM = true;
        GlobalData.Instance.bMuteSE = true;
        SoundManager sound = SoundManager.Instance;
        sound.PlayBGM(eBGM.ID001_Home, true);
        Assert.False(sound.IsPlayingBGM());
        // A muted effect returns no source.
        Assert.Null(sound.PlaySE(eSoundEffect.ID002_Touch));

        GlobalData.Instance.bMuteBGM = false;
        GlobalData.Instance.bMuteSE = false;
        GlobalData.Instance.VolBGM = 0.3f;
        GlobalData.Instance.VolSE = 0.6f;
        sound.PlayBGM(eBGM.ID001_Home, true);
        // The BGM volume is taken from GlobalData when playback starts.
        Assert.Equal(0.3f, sound.VolBGM);
        Assert.Equal(0.6f, sound.PlaySE(eSoundEffect.ID002_Touch).volume);
        sound.VolBGM = 0.9f;
        play.Run("wait 5");
        Assert.True(sound.IsPlayingBGM());
        // A volume set on the manager holds through 5 s of playback.
        Assert.Equal(0.9f, sound.VolBGM);
        sound.StopBGM();
        Assert.False(sound.IsPlayingBGM());
    }

    [Fact]
    public void EffectsAreReusedCappedAndStoppedByKind()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        SoundManager sound = SoundManager.Instance;
        AudioSource engine = sound.PlaySE(eSoundEffect.ID006_EngineIdol_4v, true);
        // A looping effect already playing is handed back as the same source.
        Assert.Same(engine, sound.PlaySEIfNotPlaying(eSoundEffect.ID006_EngineIdol_4v, true));

        var coins = Enumerable.Range(0, MySetting.MaxSEReuseCount).Select(_ => sound.PlaySEReuse(eSoundEffect.ID025_GetCoin)).ToList();
        // Up to MaxSEReuseCount coin effects each get their own source; the next one reuses the
        // first.
        Assert.Equal(MySetting.MaxSEReuseCount, coins.Distinct().Count());
        Assert.Same(coins[0], sound.PlaySEReuse(eSoundEffect.ID025_GetCoin));

        AudioSource brake = sound.PlaySE(eSoundEffect.ID011_Brake);
        // Stops only engine sounds: the brake keeps playing.
        sound.StopAllEngineSE();
        Assert.False(engine.isPlaying);
        Assert.True(brake.isPlaying);
        sound.StopSE(eSoundEffect.ID011_Brake);
        Assert.False(brake.isPlaying);
        // Stopping the brake leaves the coin effects playing.
        Assert.True(coins[1].isPlaying);
        sound.StopAllSE();
        Assert.False(coins[1].isPlaying);

        // A one-shot effect ends with its clip (one second); its source is then free for the next one.
        AudioSource touch = sound.PlaySE(eSoundEffect.ID002_Touch);
        play.Run("wait 1.1");
        Assert.False(touch.isPlaying);
        // The next effect takes one of the sources already made.
        Assert.Contains(sound.PlaySE(eSoundEffect.ID001_Select), new[] { touch, engine, brake }.Concat(coins));
    }
}
