/*
 * Checks saved player data: the defaults GlobalData and SaveDataManager give when nothing is
 * saved, values written through their Save methods and read back by a second Play on the same
 * prefs file, and a Disposable freeing its managed part only once.
 */
using UnityEngine;
using Xunit;

public class SavedDataTests
{
    [Fact]
    public void NothingSavedGivesTheDefaultsTheCodeNames()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData data = GlobalData.Instance;
        Assert.Equal(string.Empty, data.PlayerName);
        Assert.Equal(0, data.totalCoin);
        Assert.Equal(eMachineType.Mogu, data.currentMachineType);
        Assert.Equal(eMachineColor.Color01, data.currentMachineColor);
        Assert.Equal(1f, data.VolBGM);
        Assert.Equal(1f, data.VolSE);
        Assert.False(data.bMuteBGM);
        Assert.False(data.bMuteSE);
        Assert.Equal(MySetting.DefaultLifeNum, data.life);
        // A fresh prefs store counts as a first play.
        Assert.True(SaveDataManager.Instance.IsFirstPlay());
    }

    [Fact]
    public void SavedValuesSurviveARestart()
    {
        // Both Play sessions below open this same file, so the second reads what the first saved;
        // it is deleted once both are closed.
        string file = Play.NewPrefsFile();
        using (var first = new Play(UnityConstants.Scenes.DebugSettings, file))
        {
            GlobalData data = GlobalData.Instance;
            data.SavePlayerName("Ann");
            data.SaveCoin(42);
            data.SaveCurrentMachineType(eMachineType.Takoashi);
            data.SaveCurrentMachineColor(eMachineColor.Color05);
            data.SaveLife(3);
            SaveDataManager.Instance.SaveBGMVol(0.5f, false);
            SaveDataManager.Instance.SaveBGMMute(true, false);
            SaveDataManager.Instance.SaveSEVol(0.25f, false);
            SaveDataManager.Instance.SaveSEMute(true);
            // Quits the first run before the second opens the same file.
            first.Host.Quit();
        }
        using (var second = new Play(UnityConstants.Scenes.DebugSettings, file))
        {
            GlobalData data = GlobalData.Instance;
            Assert.Equal("Ann", data.PlayerName);
            Assert.Equal(42, data.totalCoin);
            Assert.Equal(eMachineType.Takoashi, data.currentMachineType);
            Assert.Equal(eMachineColor.Color05, data.currentMachineColor);
            Assert.Equal(3, data.life);
            Assert.Equal(0.5f, data.VolBGM);
            Assert.True(data.bMuteBGM);
            Assert.Equal(0.25f, data.VolSE);
            Assert.True(data.bMuteSE);
            // Once values are saved, the second run is no longer a first play.
            Assert.False(SaveDataManager.Instance.IsFirstPlay());
        }
        System.IO.File.Delete(file);
    }

    /// <summary>A Disposable, as GlobalData and SaveDataManager are, with a managed part.</summary>
    sealed class Held : Disposable
    {
        public int managedFreed;
        /// <summary>
        /// Counts calls, so the test can see how often the managed part was freed.
        /// </summary>
        protected override void DisposeManaged() => managedFreed++;
    }

    [Fact]
    public void DisposeFreesTheManagedPartOnce()
    {
        var held = new Held();
        held.Dispose();
        held.Dispose();
        // The second Dispose leaves the count at 1.
        Assert.Equal(1, held.managedFreed);
    }
}
