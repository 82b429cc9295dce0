/*
 * Loads the title scene and checks its home BGM, its single shown ground, the fade image's alpha
 * over time, and the path a touch takes to the next scene through the bridge scene. The ground
 * tests follow one hill and one evening sprite as time passes and after StopScroll.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Alpha of the full-screen fade image: near 1 covers the screen, 0 leaves it clear.
    /// </summary>
    static float FadeAlpha => Play.Find<Image>("Canvas/Fade").color.a;

    [Fact]
    public void TitlePlaysHomeBgmShowsOneGroundFadesInAndATouchLeavesForThePlayerScene()
    {
        using var play = new Play(UnityConstants.Scenes.TitleScene);
        play.Run("frames 1");
        Assert.True(SoundManager.Instance.IsPlayingBGM());
        eGroundType ground = GlobalData.Instance.currentBGGround;
        var shown = Enumerable.Range(1, 4).Where(i => GameObject.Find("GroundManager/Ground" + i) != null).ToArray();
        // Only the ground numbered by currentBGGround (1 to 4) is active.
        Assert.Equal(new[] { (int)ground }, shown);
        Assert.True(FadeAlpha > 0.9f);

        play.Run("wait 1.5");
        Assert.Equal(0f, FadeAlpha);
        // A touch after the fade-in starts a fade-out: half done at 0.5 s, with the new scene
        // loaded after another second.
        play.Run("click Canvas/TouchArea", "wait 0.5");
        Assert.Equal(UnityConstants.Scenes.TitleScene, Play.Scene);
        Assert.True(FadeAlpha > 0.4f && FadeAlpha < 0.6f);
        play.Run("wait 1");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
    }

    [Fact]
    public void ATouchDuringTheFadeInOnlyEndsTheFade()
    {
        using var play = new Play(UnityConstants.Scenes.TitleScene);
        // A touch at frame 3, during the fade-in, only clears the fade; after 2 s the title is
        // still shown.
        play.Run("frames 3", "click Canvas/TouchArea", "frames 1");
        Assert.Equal(0f, FadeAlpha);
        play.Run("wait 2");
        Assert.Equal(UnityConstants.Scenes.TitleScene, Play.Scene);
        Assert.Equal(0f, FadeAlpha);
    }

    [Fact]
    public void TheBridgeSceneOpensTheSceneThatIsPending()
    {
        using var play = new Play(UnityConstants.Scenes.TitleScene);
        // The requested scene does not open at once: the bridge scene comes first, then the
        // pending scene two frames later.
        SceneManagerWrapper.LoadScene(UnityConstants.Scenes.DebugSettings);
        play.Run("frames 1");
        Assert.Equal(UnityConstants.Scenes.SceneBridgeScene, Play.Scene);
        play.Run("frames 2");
        Assert.Equal(UnityConstants.Scenes.DebugSettings, Play.Scene);
    }

    [Fact]
    public void TheShownGroundScrollsUntilStoppedAndItsSkyTurnsToEvening()
    {
        using var play = new Play(UnityConstants.Scenes.TitleScene);
        play.Run("frames 1");
        int ground = (int)GlobalData.Instance.currentBGGround;
        Transform hill = GameObject.Find($"GroundManager/Ground{ground}/Hills/Hill0").transform;
        var evening = GameObject.Find($"GroundManager/Ground{ground}/DayNight(Clone)/color_evening").GetComponent<SpriteRenderer>();
        float x = hill.localPosition.x;
        play.Run("wait 1");
        // The hill moves left by the ground's number each second: ground 3 moves 3 in 1 s.
        Assert.Equal(x - ground, hill.localPosition.x, 3);
        Assert.Equal(0f, evening.color.a);

        // 240 s a day on a 2.4 curve: 130 s is 1.3, the evening colour's peak.
        play.Run("wait 129");
        Assert.Equal(1f, evening.color.a, 2);

        Object.FindObjectsOfType<GroundManager>()[0].StopScroll();
        x = hill.localPosition.x;
        play.Run("wait 1");
        // After StopScroll the hill no longer moves.
        Assert.Equal(x, hill.localPosition.x);
    }
}
