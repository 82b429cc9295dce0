/*
 * Runs the options scene through host commands and reads its NGUI controls directly. The first
 * test shares one prefs file between two Play instances. Values saved before the first frame must
 * appear on the menu, changes made there must reach SoundManager at once, and Back must write
 * them; the second instance reopens the file to confirm this. The second test checks that an early
 * click only ends the fade, and that the tutorial takes the menu's place until it is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionTests
{
    /// <summary>
    /// GameObject.Find sees only active objects, so a hidden control makes this throw instead of
    /// returning null.
    /// </summary>
    static T Menu<T>(string name) where T : Component => Play.Find<T>("UIRoot/Menu/" + name);

    [Fact]
    public void OptionsShowTheSavedSettingsPlayWithThemAndBackSavesThemAndLeaves()
    {
        // The test keeps this file itself. Play deletes only files it created, so both instances
        // read the same data, and the file is removed at the end of the test.
        string file = Play.NewPrefsFile();
        using (var play = new Play(UnityConstants.Scenes.OptionScene, file))
        {
            SaveDataManager.Instance.SaveBGMVol(0.3f);
            SaveDataManager.Instance.SaveSEVol(0.6f);
            SaveDataManager.Instance.SaveSEMute(true);
            GlobalData.Instance.SavePlayerName("Ann");
            // The settings are saved after the scene has started, so one frame passes before the
            // menu is read.
            play.Run("frames 1");
            Assert.Equal(0.3f, Menu<UIScrollBar>("BGMVolume").value);
            Assert.False(Menu<UIToggle>("BGMMute").value);
            Assert.Equal(0.6f, Menu<UIScrollBar>("SEVolume").value);
            Assert.True(Menu<UIToggle>("SEMute").value);
            Assert.Contains("UIRoot/Menu/PlayerName: Ann", play.Run("show"));
            Assert.False(SoundManager.Instance.IsPlayingBGM());

            // Two mute clicks leave BGM unmuted, which starts it at the saved volume of 0.3.
            play.Run("wait 1.5", "click UIRoot/Menu/BGMMute", "click UIRoot/Menu/BGMMute");
            Assert.True(SoundManager.Instance.IsPlayingBGM());
            Assert.Equal(0.3f, SoundManager.Instance.VolBGM);
            play.Run("slide UIRoot/Menu/BGMVolume 0.8");
            Assert.Equal(0.8f, SoundManager.Instance.VolBGM);
            play.Run("click UIRoot/Menu/BGMMute");
            Assert.False(SoundManager.Instance.IsPlayingBGM());
            play.Run("click UIRoot/Menu/Manual", "click UIRoot/Menu/PrivacyPolicy");
            Assert.Contains("Log: OpenURL http://studio.example/game/manual.html", play.Log);
            Assert.Contains("Log: OpenURL http://studio.example/privacy.html", play.Log);

            play.Run("click UIRoot/Menu/Back", "wait 1.5");
            Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
            // Quitting ends this host run before the second Play opens the same file.
            play.Host.Quit();
        }
        using (var again = new Play(UnityConstants.Scenes.OptionScene, file))
        {
            again.Run("frames 1");
            Assert.Equal(0.8f, Menu<UIScrollBar>("BGMVolume").value);
            Assert.True(Menu<UIToggle>("BGMMute").value);
            Assert.True(Menu<UIToggle>("SEMute").value);
            Assert.Contains("UIRoot/Menu/PlayerName: Ann", again.Run("show"));
        }
        System.IO.File.Delete(file);
    }

    [Fact]
    public void ATouchDuringTheFadeInOnlyEndsTheFadeAndTheTutorialReturnsToTheMenu()
    {
        using var play = new Play(UnityConstants.Scenes.OptionScene);
        play.Run("frames 3", "click UIRoot/Menu/Back", "frames 1");
        // Back during the fade-in only clears the fade image. Because the scene is not left, no
        // volume key is written.
        Assert.Equal(0f, Play.Find<Image>("Canvas/Fade").color.a);
        play.Run("wait 2");
        Assert.Equal(UnityConstants.Scenes.OptionScene, Play.Scene);
        Assert.False(PlayerPrefs.HasKey("bgmvol"));

        play.Run("click UIRoot/Menu/Tutorial");
        Assert.Null(GameObject.Find("UIRoot/Menu"));
        Assert.NotNull(GameObject.Find("UIRoot/UITutorial/Pages/001"));
        play.Run("click UIRoot/UITutorial/ButtonNext", "click UIRoot/UITutorial/ButtonNext", "click UIRoot/UITutorial/ButtonSkip");
        Assert.NotNull(GameObject.Find("UIRoot/Menu"));
        Assert.Null(GameObject.Find("UIRoot/UITutorial"));
    }
}
