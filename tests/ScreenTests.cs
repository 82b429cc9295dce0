/*
 * Opens UI screen prefabs in a Play session on the debug settings scene, clicks their buttons by
 * object path and reads back the "show" text, sprites, colours and active states. Select screens
 * report through a public callback field, which OpenReportingTo points at a Receiver that records
 * each call, so taps can be matched to what the scene is told. Other checks set GlobalData or
 * Screen values first and see what the screens draw from them, and the aspect test puts the screen
 * size back when done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI screens, each opened from its prefab as the editor drops one into a scene.
/// </summary>
public class ScreenTests
{
    /// <summary>The scene object that machine and stage select report to.</summary>
    class Receiver : MonoBehaviour
    {
        /// <summary>
        /// Each call is recorded as its kind and argument, in the order received.
        /// </summary>
        public readonly List<string> calls = new List<string>();
        /// <summary>
        /// Named for the messages the select screens send; each records its argument as text.
        /// </summary>
        void OnTouch_MachineButton(int id) => calls.Add("machine " + id);
        void OnTouch_CourseButton(int index) => calls.Add("course " + index);
    }

    /// <summary>
    /// Opens one screen, runs a frame, and hands back the text of "show" through the out parameter.
    /// </summary>
    static Play Open(string screen, out string shown)
    {
        var play = new Play(UnityConstants.Scenes.DebugSettings);
        shown = play.Run("open Prefabs/UI/" + screen, "frames 1", "show");
        return play;
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this reports whether the object at path is
    /// active.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>Opens a screen whose callback (set as in the inspector) is a receiver in the scene.</summary>
    static Receiver OpenReportingTo<T>(Play play, string screen) where T : MonoBehaviour
    {
        var receiver = new GameObject("Scene").AddComponent<Receiver>();
        T controller = Resources.Load<GameObject>("Prefabs/UI/" + screen).GetComponent<T>();
        // GetField finds only a public field named callback; with none, SetValue throws.
        System.Reflection.FieldInfo callback = typeof(T).GetField("callback");
        // Set on the loaded prefab before opening, so the opened copy starts with the receiver.
        callback.SetValue(controller, receiver);
        play.Run("open Prefabs/UI/" + screen, "frames 1");
        // Cleared afterwards so the loaded prefab keeps no reference to this scene's receiver.
        callback.SetValue(controller, null);
        return receiver;
    }

    [Fact]
    public void TheTutorialShowsOnePageAtATimeWithTheMascotAndSkipWhereTheCodeSays()
    {
        using var play = Open("UITutorial", out _);
        var tutorial = Object.FindObjectOfType<UI.UITutorialController>();
        int ended = 0, skipped = 0;
        tutorial.onEndTutorial.AddListener(() => ended++);
        tutorial.onClickSkip.AddListener(() => skipped++);
        // Thirteen pages: each shows exactly its own page object, the skip button from page 3 on,
        // and the mascot on pages 1 to 3 and 13.
        for (int page = 1; page <= 13; page++)
        {
            var shownPages = Enumerable.Range(1, 13).Where(i => Active($"UITutorial/Pages/{i:000}")).ToArray();
            Assert.Equal(new[] { page }, shownPages);
            Assert.Equal(page > 2, Active("UITutorial/ButtonSkip"));
            Assert.Equal(page <= 3 || page == 13, Active("UITutorial/UITutorialMogChanAni"));
            play.Run("click UITutorial/ButtonNext");
        }
        // Thirteen Next clicks end the tutorial once, on the last page.
        Assert.Equal(1, ended);
        play.Run("click UITutorial/ButtonSkip");
        Assert.Equal(1, skipped);
    }

    [Fact]
    public void TheHeaderShowsNameGoldWithinBoundsLitHeartsAndTheTimerAndRedrawsOnRequest()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData data = GlobalData.Instance;
        data.PlayerName = "Ann";
        // -5 coins and 5 lives test the bounds: the coin label shows 0 and all three hearts are
        // lit.
        data.totalCoin = -5;
        data.life = 5;
        string shown = play.Run("open Prefabs/UI/UIHeaderMenu", "frames 1", "show");
        Assert.Contains("UIHeaderMenu/WindowName/Label: Ann", shown);
        Assert.Contains("UIHeaderMenu/WindowMoney/Label: 0 gold", shown);
        // 15:00 is the recovery time shown right after opening.
        Assert.Contains("UIHeaderMenu/WindowPre/LabelLifeRecoveryTime: 15:00", shown);
        string[] Hearts() => Enumerable.Range(1, 3).Select(i => Play.Find<UI2DSprite>("UIHeaderMenu/WindowLife/Hart" + i).sprite2D.name).ToArray();
        // UISys_0102 is the lit heart: with 5 lives all three use it.
        Assert.Equal(new[] { "UISys_0102", "UISys_0102", "UISys_0102" }, Hearts());

        data.PlayerName = "Bo";
        data.totalCoin = 2000000000;
        data.life = 1;
        // Values changed after opening show only after Redraw and a frame.
        Object.FindObjectOfType<UI.UIHeaderMenuController>().Redraw();
        shown = play.Run("frames 1", "show");
        Assert.Contains("UIHeaderMenu/WindowName/Label: Bo", shown);
        // 2000000000 coins are shown as 999999999, and 1 life lights only the first heart.
        Assert.Contains("UIHeaderMenu/WindowMoney/Label: 999999999 gold", shown);
        Assert.Equal(new[] { "UISys_0102", "UISys_0101", "UISys_0101" }, Hearts());
    }

    [Fact]
    public void MachineSelectShowsATappedMachineAndTellsTheSceneWhileTheOthersStayShut()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        Receiver receiver = OpenReportingTo<UI.UIMachineSelectController>(play, "UIMachineSelect");

        string shown = play.Run("click UIMachineSelect/TabMachineFrame/ScrollView/Grid/0002/ButtonBg", "show");
        Assert.Contains("UIMachineSelect/MoreDetail/LabelName: モグマシン / AT", shown);
        Assert.Contains("UIMachineSelect/MoreDetail/LabelStatusPara2: ★★★", shown);
        // Tapping machine 0002 fills the detail panel and reports machine 2.
        Assert.Equal(new[] { "machine 2" }, receiver.calls);
        play.Run("click UIMachineSelect/TabMachineFrame/ScrollView/Grid/0007/ButtonBg");
        // Tapping 0007 adds no report, and its image carries DisableMulColor.
        Assert.Equal(new[] { "machine 2" }, receiver.calls);
        Assert.Equal(MySetting.DisableMulColor, Play.Find<UI2DSprite>("UIMachineSelect/TabMachineFrame/ScrollView/Grid/0007/Img").color);
        // Machine 0002's sprite is named from its four-digit id.
        Assert.Equal("Machine0002", Play.Find<UI2DSprite>("UIMachineSelect/TabMachineFrame/ScrollView/Grid/0002/Img").sprite2D.name);
    }

    [Fact]
    public void StageSelectShowsTheTappedStageAndTellsTheSceneItsCourse()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        Receiver receiver = OpenReportingTo<UI.UIStageSelectController>(play, "UIStageSelect");
        // Before any tap, the detail panel shows the 2030 map.
        Assert.Equal("Des2030", Play.Find<UI2DSprite>("UIStageSelect/MoreDetail/MapImg").sprite2D.name);

        string shown = play.Run("click UIStageSelect/TabStageFrame/ScrollView/Grid/2020/ButtonStageImg",
            "click UIStageSelect/TabStageFrame/ScrollView/Grid/2030/ButtonStageImg", "show");
        Assert.Contains("UIStageSelect/MoreDetail/LabelName: 白壁の戦い", shown);
        Assert.Contains("UIStageSelect/MoreDetail/LabelDescription: どこまでも続く白い壁", shown);
        // Tapping 2020 then 2030 gives a single report, course 0.
        Assert.Equal(new[] { "course 0" }, receiver.calls);
    }

    [Fact]
    public void TheShopsShowTheirGoodsAndTheirMessagesForATappedOne()
    {
        using (var play = Open("UIBuyColorSelect", out string shown))
        {
            // Colour 6's price label shows 60000000.
            Assert.Contains("UIBuyColorSelect/TabMachineFrame/ScrollView/Grid/6/Label: 60000000", shown);
            play.Run("click UIBuyColorSelect/TabMachineFrame/ScrollView/Grid/2/Frame");
            // Tapping colour 2 shows its message; choosing colour 1 and then Decision shows a
            // different message and logs the button.
            Assert.Contains("Msg2/Label: 「桃色」は\n    購入済みです。", play.Run("show"));
            play.Run("click UIBuyColorSelect/TabMachineFrame/ScrollView/Grid/1/Frame", "click UIBuyColorSelect/ButtonDecision");
            Assert.Contains("Msg2/Label: 選択中の「水色」を\n    購入しますか？", play.Run("show"));
            Assert.Contains("Log: 決定", play.Log);
        }
        using (var play = Open("UIBuyMachineSelect", out string shown))
        {
            Assert.Contains("Grid/0003/Label: 3000000gold", shown);
            // Machine 0006 shows question marks in place of a price.
            Assert.Contains("Grid/0006/Label: ??????", shown);
            play.Run("click UIBuyMachineSelect/TabMachineFrame/ScrollView/Grid/0003/ButtonBg", "click UIBuyMachineSelect/TabMachineFrame/ScrollView/Grid/0006/ButtonBg");
            Assert.Contains("UIBuyMachineSelect/Msg2/Label: 「ウッディーワンダー」を\n    購入しますか？", play.Run("show"));
        }
        using (var play = Open("UIBuyRuby", out string shown))
        {
            Assert.Contains("UIBuyRuby/TabMachineFrame/RubyNow1/LabelNow: 05 個", shown);
            // The ruby icon shows first; tapping the coin button swaps it for the coin icon and
            // turns that button's background red.
            Assert.True(Active("UIBuyRuby/ImgRuby") && !Active("UIBuyRuby/ImgCoin"));
            play.Run("click UIBuyRuby/TabMachineFrame/Coin/ButtonCoin");
            Assert.True(!Active("UIBuyRuby/ImgRuby") && Active("UIBuyRuby/ImgCoin"));
            Assert.Contains("UIBuyRuby/Msg/Label: goldと交換できます。", play.Run("show"));
            Assert.Equal(new Color(1f, 0f, 0f), Play.Find<UI2DSprite>("UIBuyRuby/TabMachineFrame/Coin/ButtonCoin/bg").color);
        }
    }

    [Fact]
    public void ListsBuiltOnShowDoNotGrowWhenTheirScreenReopens()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run("open Prefabs/UI/UIColorSelect", "open Prefabs/UI/UIGuestList", "frames 1");
        foreach (string screen in new[] { "UIColorSelect", "UIGuestList" })
        {
            GameObject go = GameObject.Find(screen);
            // Toggling each screen off and on makes it run its show-time setup again.
            go.SetActive(false);
            go.SetActive(true);
        }
        string shown = play.Run("frames 1", "show");
        // Both lists still have 8 rows after the reopen, and the room list holds 8 entries, not
        // 16.
        Assert.Equal(8, Play.Find<Transform>("UIColorSelect/Colors/ScrollView/Grid").childCount);
        Assert.Equal(8, Play.Find<Transform>("UIGuestList/RoomList/ScrollView/Grid").childCount);
        Assert.Equal(8, Object.FindObjectOfType<UI.UIGuestListController>().roomList.Count);
        // Room7 is the eighth row, so its label carries the number 8.
        Assert.Contains("UIGuestList/RoomList/ScrollView/Grid/Room7/Button/Label: ルーム８", shown);
        // A locked colour (row 1) shows its lock; an unlocked one (row 2) does not.
        Transform colors = Play.Find<Transform>("UIColorSelect/Colors/ScrollView/Grid");
        Assert.True(colors.GetChild(1).Find("Ban").gameObject.activeSelf);
        Assert.False(colors.GetChild(2).Find("Ban").gameObject.activeSelf);
    }

    [Fact]
    public void TheWaitingRoomShowsPlayersAndTheCountdownItIsGiven()
    {
        using var play = Open("UIWaitingRoom", out string shown);
        Assert.Contains("UIWaitingRoom/FrontUIPanel/Countdown/LabelTime: 01:00", shown);
        var room = Object.FindObjectOfType<UI.UIWaitingRoomController>();
        room.SetPlayerName(0, "Ann");
        room.SetPlayerName(5, "Bo");
        room.SetCountdownTime(75.5f);
        shown = play.Run("show");
        Assert.Contains("Grid/test1/BottomLabel/LabelPlayer: Player 01/Ann", shown);
        Assert.Contains("Grid/test1/BottomLabel/LabelWait: 同期中", shown);
        Assert.Contains("Grid/test6/UpLabel/LabelPlayer: Player 06/Bo", shown);
        Assert.Contains("UIWaitingRoom/FrontUIPanel/Countdown/LabelTime: 01:15", shown);
        room.RemovePlayerName(0);
        Assert.Contains("Grid/test1/BottomLabel/LabelWait: 参加待ち", play.Run("show"));
    }

    [Fact]
    public void TheFormsShowTheirLabelsAndTheirButtonsLog()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        string shown = play.Run("open Prefabs/UI/UICreateName", "open Prefabs/UI/UICreateHost", "open Prefabs/UI/UIGuest", "open Prefabs/UI/UIMyRoom", "frames 1", "show");
        Assert.Contains("UICreateName/Input/Label: お名前", shown);
        Assert.Contains("UICreateHost/Window/InputHostName/Label: ", shown);
        play.Run("click UICreateHost/ButtonRoomCreate", "click UIGuest/ButtonCancel", "click UIMyRoom/ButtonGarage");
        // The last three log entries follow the click order: create room, cancel, garage.
        Assert.Equal(new[] { "Log: ルーム作成", "Log: キャンセル", "Log: ガレージ" }, play.Log.Skip(play.Log.Count - 3));
    }

    [Fact]
    public void TheAspectAdjusterMovesItsObjectByTheOffsetSetForTheScreensRatio()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        // Sets the screen size, then builds an adjuster for it and returns the y it moved to.
        float Moved(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
            var go = new GameObject("Adjusted");
            // Kept inactive until the settings are assigned, so the adjuster starts with them when
            // enabled.
            go.SetActive(false);
            go.AddComponent<UI.UIAspectAdjuster>().AdjustSettings = new[]
            {
                new UI.AspectPosYAdjustData { AspectRatio = eAspectRatio.ratio16_9, AddPosYValue = 10f },
                new UI.AspectPosYAdjustData { AspectRatio = eAspectRatio.ratio16_10, AddPosYValue = 20f },
                new UI.AspectPosYAdjustData { AspectRatio = eAspectRatio.ratio4_3, AddPosYValue = 30f },
            };
            go.SetActive(true);
            play.Run("frames 1");
            return go.transform.localPosition.y;
        }
        try
        {
            // 1920x1080 is 16:9 and moves 10, 1280x800 is 16:10 and moves 20, 1024x768 is 4:3 and
            // moves 30; 1000x1000 matches none and stays at 0.
            Assert.Equal(new[] { 10f, 20f, 30f, 0f }, new[] { Moved(1920, 1080), Moved(1280, 800), Moved(1024, 768), Moved(1000, 1000) });
        }
        finally
        {
            // Puts the screen size back to 1334x750, even if an assert fails.
            Screen.width = 1334;
            Screen.height = 750;
        }
    }
}
