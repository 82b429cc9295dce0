/*
 * Walks the game from the title into the home menu, then into offline setup, room creation,
 * joining by name, free battle, the lobby's waiting room and the race, checking the scene index,
 * the network room and visible labels along the way. Home always starts a Play on the title, can
 * save a name first, and taps through, so every case begins on the home scene. CreateRoom fills in
 * and submits the host form. Other players and their rooms are created on demand, through the
 * otherplayer command or JoinAsOtherPlayer, so each network branch can be reached offline.
 */
using System.Linq;
using MonobitEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The home menu (scene 1) and the lobby (scene 5), each run from the title.</summary>
public class HomeTests
{
    const string Stages = "UIRoot/UIStageSelect/";
    const string Machines = "UIRoot/UIMachineSelect/";
    const string Host = "UIRoot/UICreateHost/";
    const string Guest = "UIRoot/UIGuest/";
    const string Room = "UIRoot/UIWaitingRoom/";

    /// <summary>
    /// GameObject.Find returns only active objects, so this tells whether a panel is showing.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>The title, its touch and the home menu, with a saved name unless null.</summary>
    static Play Home(string name = "Ann")
    {
        var play = new Play(UnityConstants.Scenes.TitleScene);
        // With no saved name, the home scene opens on name entry instead of the room menu.
        if (name != null) GlobalData.Instance.SavePlayerName(name);
        // The title gets 2 seconds, and the home scene gets 3 seconds to load after the touch.
        play.Run("wait 2", "click Canvas/TouchArea", "wait 3");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        return play;
    }

    static void CreateRoom(Play play, string name, string password = "")
    {
        // The 3-second wait covers the scene change on success; when the form is refused, the home
        // scene stays.
        play.Run("click UIRoot/UIMyRoom/Button2", $"type {Host}Window/InputHostName {name}", $"type {Host}Window/InputPasswd {password}",
            $"click {Host}ButtonDecision", "wait 3");
    }

    [Fact]
    public void FirstPlaySavesTheNameThenRunsTheTutorialAndShowsItInTheHeaderOfTheRootMenu()
    {
        using var play = Home(null);
        Assert.True(Active("UIRoot/UICreateName"));
        // Before a name exists, neither the room menu nor the header is shown.
        Assert.False(Active("UIRoot/UIMyRoom") || Active("UIRoot/UIHeaderMenu"));
        play.Run("type UIRoot/UICreateName/Input Taro", "click UIRoot/UICreateName/ButtonDecision");
        Assert.Equal("Taro", PlayerPrefs.GetString("plname"));
        // Saving the name leads straight into the tutorial and the beta notice, without the
        // scrolling ground.
        Assert.True(Active("UIRoot/UITutorial") && Active("UIRoot/OpenBetaNotice"));
        Assert.False(Active("UIRoot/ScrollGround"));
        play.Run("click UIRoot/UITutorial/ButtonNext", "click UIRoot/UITutorial/ButtonNext", "click UIRoot/UITutorial/ButtonSkip");
        Assert.True(Active("UIRoot/UIMyRoom"));
        Assert.False(Active("UIRoot/UITutorial"));
        // The header shows the name that was just saved.
        Assert.Contains("UIRoot/UIHeaderMenu/WindowName/Label: Taro", play.Run("show"));
    }

    [Fact]
    public void OfflineTheCourseSetsTheGoalTheMachineItsStatsAndSpinningPreviewAndStartLoadsTheRace()
    {
        using var play = Home();
        play.Run("click UIRoot/UIMyRoom/Button3");
        // Button3 is the offline entry, and it sets the global offline flag at once.
        Assert.True(GlobalData.Instance.isOfflineSinglePlayMode);
        Assert.Equal(new[] { "2010", "2020", "2030", "2040" }, Play.Find<Dropdown>(Stages + "Course").options.Select(o => o.text));
        play.Run("choose " + Stages + "Course 1", $"click {Stages}TabStageFrame/ScrollView/Grid/2030/ButtonStageImg");
        // After the dropdown and a tap on stage 2030's image, the expected course is 0 with a goal
        // of 2500.
        Assert.Equal((0, 2500f), (GlobalData.Instance.CurrentSelectCourse, GlobalData.Instance.GoalDistance));
        // The dropdown alone and Decide: the goal follows the course.
        play.Run("choose " + Stages + "Course 1", "click " + Stages + "ButtonStart", "wait 1");
        Assert.Equal((2, 6800f), (GlobalData.Instance.CurrentSelectCourse, GlobalData.Instance.GoalDistance));
        // Machine select replaces both the stage select and the header.
        Assert.True(Active("UIRoot/UIMachineSelect") && !Active("UIRoot/UIStageSelect") && !Active("UIRoot/UIHeaderMenu"));

        // Tapping machine 0002 and then picking dropdown index 5 ends on machine id 6, so the
        // dropdown choice wins and is one higher than its index.
        play.Run($"click {Machines}TabMachineFrame/ScrollView/Grid/0002/ButtonBg", "choose " + Machines + "Machine 5", "wait 1");
        Assert.Equal(6, GlobalData.Instance.machineId);
        string shown = play.Run("show");
        Assert.Contains(Machines + "MoreDetail/LabelName: モグマシン / AT", shown);
        Assert.Contains(Machines + "Params1: ギア:gear_3\n    防御力:55", shown);
        // Exactly one preview character exists, and it carries the chosen machine and the saved
        // name at double scale.
        var preview = Object.FindObjectsOfType<GameEntryCharacter>().Single();
        Assert.Equal((6, "Ann"), (preview.machineId, preview.name));
        Assert.Equal(new Vector3(2f, 2f, 2f), preview.transform.localScale);
        float turn = preview.fbxObj.transform.localEulerAngles.y;
        play.Run("wait 1");
        // One second of waiting turns the preview's model by 18 degrees about y.
        Assert.Equal(18f, preview.fbxObj.transform.localEulerAngles.y - turn, 1);

        play.Run("click " + Machines + "ButtonStart", "wait 3");
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
        Assert.False(NetworkService.isConnect);
        // Offline, the race runs with no connection, and the player's machine has no instantiation
        // data, unlike the online race below where it carries a machine id and a name.
        Assert.Null(GameObject.Find("PCharacters").GetComponentInChildren<PCharacter>().monobitView.instantiationData);
    }

    [Fact]
    public void HostRefusesAnEmptyOrFreeNameOffTheNetworkShowsAFailureAndCreatesTheRoomIntoTheLobby()
    {
        using var play = Home();
        CreateRoom(play, "");
        // An empty name and the reserved free-battle name are both refused before any connection
        // is made.
        CreateRoom(play, "_FREE_");
        Assert.False(NetworkService.isConnect);
        // Another player already holds a room with this name, so creating it fails with the IMGUI
        // failure notice.
        play.Run("otherplayer Bob Taken");
        CreateRoom(play, "Taken");
        Assert.Contains("NetworkService (IMGUI): CreateRoomFailed", play.Run("show"));
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        // The failure notice is dismissed before the next try.
        play.Run("gui OK");
        // A room still held refuses the tap; once it is left, the next tap goes through.
        MonobitNetwork.JoinRoom("Taken", "");
        CreateRoom(play, "Mine", "pw");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        MonobitNetwork.LeaveRoom();
        CreateRoom(play, "Mine", "pw");
        // Once the room is left, the same form creates the room, moves to the lobby scene, and
        // makes this client the host.
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        Assert.Equal(("Mine", true), (MonobitNetwork.room.name, MonobitNetwork.isHost));
        // A join with the wrong password is expected to return null.
        Assert.Null(MonobitNetwork.JoinAsOtherPlayer("Mine", "other", "Bob"));
    }

    [Fact]
    public void GuestJoinsARoomByNameAndPasswordIntoMachineSelectAndAWrongNameShowsTheError()
    {
        using var play = Home();
        // The other player holds RoomB with the password secret, and RoomX does not exist, so the
        // join fails with the same notice that create shows.
        play.Run("otherplayer Bob RoomB secret", "click UIRoot/UIMyRoom/Button1", $"type {Guest}InputRoomName RoomX",
            $"type {Guest}InputPasswd secret", $"click {Guest}ButtonDecision");
        Assert.Contains("NetworkService (IMGUI): CreateRoomFailed", play.Run("show"));
        play.Run("gui OK");
        // A room still held refuses the tap; once it is left, the next tap goes through.
        MonobitNetwork.JoinRoom("RoomB", "secret");
        play.Run($"type {Guest}InputRoomName RoomB", $"click {Guest}ButtonDecision");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        MonobitNetwork.LeaveRoom();
        // The name and password are still in the form, so a second tap retries RoomB without
        // typing again.
        play.Run($"click {Guest}ButtonDecision", "wait 3");
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        Assert.Equal(("RoomB", false), (MonobitNetwork.room.name, MonobitNetwork.isHost));
        Assert.True(Active("UIRoot/UIMachineSelect"));
        // A guest's machine select has no stage tab.
        Assert.False(Active(Machines + "TabMachineFrame/TabStage"));
        Assert.Equal("og", MonobitNetwork.player.customParameters["s"]);
    }

    [Fact]
    public void FreeBattleJoinsTheOpenFreeRoomAndCountsDownThirtySecondsToTheRace()
    {
        using var play = Home();
        // The other player sits in an open room named _FREE_ with s set to og, so free battle
        // joins that room, which then holds two players.
        play.Run("otherplayer Bob _FREE_ _FREE_ s=og", "click UIRoot/UIMyRoom/ButtonFreeBattle", "wait 2");
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        Assert.Equal(("_FREE_", 2), (MonobitNetwork.room.name, MonobitNetwork.room.playerCount));
        play.Run("wait 2", "click " + Machines + "ButtonStart");
        // Start leaves the room's t parameter unset.
        Assert.Null(MonobitNetwork.room.customParameters["t"]);
        // 00:28 after the second 2-second wait means the thirty-second count runs from joining; 27
        // more seconds leaves it short of zero, and 3 more passes zero and loads the race.
        Assert.Equal("00:28", Play.Find<UILabel>(Room + "FrontUIPanel/Countdown/LabelTime").text);
        play.Run("wait 27");
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        play.Run("wait 3");
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
    }

    [Fact]
    public void FreeBattleWithNoRoomMakesTheFreeRoom()
    {
        using var play = Home();
        play.Run("click UIRoot/UIMyRoom/ButtonFreeBattle", "wait 2");
        // With no free room to join, this client makes the room itself and is its host.
        Assert.Equal(("_FREE_", true), (MonobitNetwork.room.name, MonobitNetwork.isHost));
        Assert.True(GlobalData.Instance.isFreeBattle);
    }

    [Fact]
    public void LobbyHostPicksCourseAndMachineFillsTheWaitingRoomStartsTheOnlineRaceAndItsOkComesBack()
    {
        using var play = Home();
        CreateRoom(play, "Mine");
        Assert.True(Active("UIRoot/UIStageSelect"));
        play.Run("choose " + Stages + "Course 1", "click " + Stages + "ButtonStart", "wait 1");
        // The host's course goes into the room's rc parameter: dropdown index 1 gives course 2,
        // the same as offline.
        Assert.Equal(2, MonobitNetwork.room.customParameters["rc"]);
        // Inactive previews can exist in the lobby too, so the single active one is taken; its
        // network view belongs to this client and has an assigned id.
        var preview = Object.FindObjectsOfType<GameEntryCharacter>().Single(c => c.gameObject.activeSelf);
        Assert.True(preview.monobitView.isMine && preview.monobitView.viewID > 0);
        Assert.Equal(new Vector3(2f, 2f, 2f), preview.transform.localScale);

        play.Run("click " + Machines + "ButtonStart");
        Assert.True(Active("UIRoot/UIWaitingRoom") && Active("UIRoot/OnlineRoomBG") && !Active("UIRoot/ScrollGround"));
        Assert.Equal("Player 01/Ann", Play.Find<UILabel>(Room + "ScrollView/Grid/test1/BottomLabel/LabelPlayer").text);
        // Entering the waiting room moves the preview to its slot at (43, 127, 0).
        Assert.Equal(new Vector3(43f, 127f, 0f), preview.transform.position);

        play.Run("click " + Room + "FrontUIPanel/ButtonStart", "wait 1");
        // Starting closes the room to new joins, and the race scene follows about 5 seconds after
        // the click.
        Assert.False(MonobitNetwork.room.open);
        Assert.True(Active(Room + "FrontUIPanel/Countdown"));
        play.Run("wait 4");
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
        play.Run("wait 6");
        var machine = GameObject.Find("PCharacters").GetComponentInChildren<PCharacter>();
        Assert.Equal((MonobitNetwork.player.ID, true), (machine.monobitView.ownerId, machine.monobitView.isMine));
        // The machine's instantiation data is a machine id followed by the saved name, the same
        // layout the network NPC in MachineTests reads.
        Assert.Equal(new object[] { 2, "Ann" }, machine.monobitView.instantiationData);
        Assert.Equal("ig", MonobitNetwork.player.customParameters["s"]);

        // The goal popup is pushed directly instead of driving to the goal; its OK returns to the
        // lobby and reopens the room.
        UIHandler.Push(eUI.game_goal);
        play.Run("frames 1", "click UIRoot/game_goal/Button-Ok", "frames 3");
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        Assert.True(MonobitNetwork.room.open);
        // Return on the stage select leaves the room and goes back to the home scene.
        play.Run("wait 2", "click " + Stages + "ButtonReturn", "frames 3");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        Assert.False(MonobitNetwork.inRoom);
    }

    [Fact]
    public void TheHostsOnlineRaceUnlocksItsNpcsWhichDriveAheadAndAreRankedAtTheGoal()
    {
        using var play = Home();
        CreateRoom(play, "Mine");
        play.Run("click " + Stages + "ButtonStart", "click " + Machines + "ButtonStart");
        // The host starts alone with the default course and machine.
        play.Run("click " + Room + "FrontUIPanel/ButtonStart", "wait 5");
        Assert.Equal((UnityConstants.Scenes.GameScene, true), (Play.Scene, NetworkService.isConnect));
        NPCharacter[] npcs = Object.FindObjectsOfType<NPCharacter>();
        // Seven NPCs fill the race beside the host.
        Assert.Equal(7, npcs.Length);
        float startX = npcs[0].transform.position.x;

        play.Run("wait 9");
        // After 9 more seconds, every NPC is unlocked and more than 5 units past the first NPC's
        // starting x.
        Assert.All(npcs, n => Assert.True(!n.isLock && n.transform.position.x > startX + 5f));
        var ranking = GameSceneData.Instance.rankingModels;
        // Online the room's course sets the goal at 2500.
        for (int i = 0; i < 30 && ranking.Count(r => !r.isOwnPlayer) < 7; i++) play.Run("wait 5");
        // Names are compared after sorting, because the ranking is in goal order and not spawn
        // order.
        Assert.Equal(npcs.Select(n => n.name).OrderBy(n => n), ranking.Where(r => !r.isOwnPlayer).Select(r => r.name).OrderBy(n => n));
    }

    [Fact]
    public void TheLobbyCountsDownOnlyOnceEveryOtherPlayerIsReady()
    {
        using var play = Home();
        CreateRoom(play, "Mine");
        MonobitPlayer bob = MonobitNetwork.JoinAsOtherPlayer("Mine", "", "Bob");
        // The other player is in the room but has not set s, so even 5 seconds after the host's
        // start no countdown shows.
        play.Run("click " + Stages + "ButtonStart", "click " + Machines + "ButtonStart", "click " + Room + "FrontUIPanel/ButtonStart", "wait 5");
        Assert.Equal(UnityConstants.Scenes.GameEntrySceneNew, Play.Scene);
        Assert.False(Active(Room + "FrontUIPanel/Countdown"));
        // Once the other player's s is set to og, the countdown appears within two frames.
        bob.customParameters["s"] = "og";
        play.Run("frames 2");
        Assert.True(Active(Room + "FrontUIPanel/Countdown"));
    }

    [Fact]
    public void TheClosedInterstitialAddsASavedAndShownLife()
    {
        using var play = Home();
        int life = GlobalData.Instance.life;
        play.Run("click Canvas/ShowAd");
        // Closing the ad saves the life count to prefs and updates the label, each one more than
        // the value read before.
        Assert.Equal(life + 1, PlayerPrefs.GetInt("life"));
        Assert.Equal("LIFE:" + (life + 1), Play.Find<Text>("Canvas/Life").text);
    }

    [Fact]
    public void OptionAndBackReturnHomeBackToTitleOpensTheTitleAndOldMenuTheOldScene()
    {
        using var play = Home();
        play.Run("click UIRoot/UIMyRoom/ButtonSet", "wait 2");
        Assert.Equal(UnityConstants.Scenes.OptionScene, Play.Scene);
        play.Run("wait 1", "click UIRoot/Menu/Back", "wait 2");
        Assert.Equal(UnityConstants.Scenes.PlayerSceneNew, Play.Scene);
        play.Run("wait 2", "click UIRoot/UIMyRoom/ButtonBackToTitle", "wait 2");
        Assert.Equal(UnityConstants.Scenes.TitleScene, Play.Scene);
        play.Run("wait 2", "click Canvas/TouchArea", "wait 5", "click UIRoot/UIMyRoom/ButtonOldMenu", "wait 2");
        // The old menu loads build index 2, which the host may not have; the case passes either
        // when that scene is open or when the logged error shows the load was tried and the scene
        // kept.
        Assert.True(Play.Scene == (int)eSceneID.Select || play.Log.Contains("Error: Scene with build index 2 is not registered in this host; the scene stays."));
    }

    [Fact]
    public void EscapeShowsTheQuitPopupCancelHidesItAndQuitEndsTheProgram()
    {
        using var play = Home();
        play.Run("key Escape");
        Assert.True(Active("UIRoot/Popup"));
        play.Run("click UIRoot/Popup/ButtonCancel");
        Assert.False(Active("UIRoot/Popup"));
        play.Run("key Escape", "click UIRoot/Popup/ButtonQuit");
        // Quit is seen through PlayerLoop.QuitRequested.
        Assert.True(PlayerLoop.QuitRequested);
    }
}
