/*
 * Operates the debug-settings screen by typing, sliding and clicking, then reads the global data
 * and saved prefs. Back is expected to commit the edited values and open the title. Of the two
 * reset buttons, the coin reset saves zero at once, and the full reset deletes saved data only
 * after an IMGUI confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugSettingsTests
{
    [Fact]
    public void BackKeepsTheTypedNumbersSliderAndTogglesAndOpensTheTitle()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        // A debug machine entry is added first, so the empty list expected after Back shows that
        // leaving the screen clears it.
        GlobalData.Instance.DebugJsonURLMachineParams[1] = "{}";
        string shown = play.Run("frames 1", "show");
        Assert.Contains("Canvas/CurrentCoin: Current Coin: 0", shown);
        // 20 is the drive length shown before editing, and it is expected to survive the
        // non-numeric entry typed below.
        Assert.Contains("Canvas/DriveYLength: 20", shown);

        play.Run("type TurnAngleScale 2.5", "type IgnoreTouchMachineHeight 7", "type DriveYLength abc",
            "slide ALONELerpValue 0.25", "click UseJsonURL", "click NoJump");
        // The slider's label shows the value as soon as it moves, before Back is pressed.
        Assert.Equal("0.25", Play.Find<Text>("Canvas/ALONELerpValueText").text);
        play.Run("click Back", "frames 3");

        GlobalData data = GlobalData.Instance;
        Assert.Equal(2.5f, data.DebugTurnAngleScale);
        Assert.Equal(7f, data.DebugIgnoreTouchMachineHeight);
        Assert.Equal(20f, data.DebugDriveYLength);
        Assert.Equal(0.25f, data.DebugFingerSliedeLerpValue);
        Assert.False(data.bDebugUseJsonURL);
        Assert.Empty(data.DebugJsonURLMachineParams);
        Assert.True(data.bNoJump);
        Assert.Equal(UnityConstants.Scenes.TitleScene, Play.Scene);
    }

    [Fact]
    public void ResetCoinSavesZeroAndResetAllDeletesOnlyAfterConfirming()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData.Instance.SaveCoin(120);
        GlobalData.Instance.SavePlayerName("Ann");
        play.Run("frames 1");
        play.Run("click ResetAll");
        Assert.Contains("DebugSettingsMain (IMGUI): [RESET ALL DATA?]", play.Run("show"));
        // Cancel must leave the saved data alone, including the player-name key.
        play.Run("gui Cancel", "frames 1");
        Assert.DoesNotContain("RESET ALL DATA?", play.Run("show"));
        Assert.True(PlayerPrefs.HasKey("plname"));

        play.Run("click ResetCoin");
        Assert.Contains("Canvas/CurrentCoin: Current Coin: 0", play.Run("show"));
        // The coin label and the saved coin both read 0 right after the click.
        Assert.Equal(0, SaveDataManager.Instance.LoadCoin());

        play.Run("click ResetAll", "gui RESET ALL DATA?");
        Assert.True(SaveDataManager.Instance.IsFirstPlay());
        // After confirming, the coin key is deleted outright rather than set to zero, and the save
        // reports a first play again.
        Assert.False(PlayerPrefs.HasKey("coin"));
    }
}
