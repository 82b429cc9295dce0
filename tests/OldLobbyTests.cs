/*
 * Drives the old lobby scenes through host commands. Each test starts in the player scene with a
 * saved player name, clicks IMGUI buttons with gui (by label, or by the machine number), and reads
 * the printed scene tree that show returns. CreateRoom types a room name into the user-data menu
 * and presses the host button, so tests that need a room call it after Lobby. The otherplayer
 * command adds another player's room or membership, which the room-list and Game Start tests
 * depend on.
 */
using System.Linq;
using MonobitEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// The old lobbies: scene 2 (IMGUI machine, offline and room buttons with the machine's card) and
/// scene 4 (the room's roster with Leave Room and the host's Game Start), entered from scene 2.
/// </summary>
public class OldLobbyTests
{
    const string Card = "UIRoot/menu_userdata/UIUserData/";
    const string Roster = "UIRoot/menu_multi_userdata/";

    /// <summary>
    /// The name is saved after the host has started the scene, and the one-second wait lets the
    /// lobby show it and connect before any assertion. The caller owns the returned Play and
    /// disposes it.
    /// </summary>
    static Play Lobby()
    {
        var play = new Play(UnityConstants.Scenes.PlayerScene);
        GlobalData.Instance.SavePlayerName("Ann");
        play.Run("wait 1");
        return play;
    }

    /// <summary>
    /// Only the output of the final show is returned, because Play.Run clears the output first. The
    /// wait covers the room call, so scene checks made afterwards see its result.
    /// </summary>
    static string CreateRoom(Play play, string name) =>
        play.Run("type UIRoot/menu_userdata " + name, "gui Create Room as a Host", "wait 1", "show");

    [Fact]
    public void AMachineButtonChoosesTheMachineAndItsCardReplacesThePreview()
    {
        using var play = Lobby();
        string shown = play.Run("show");
        Assert.Contains(Card + "UserName: Ann", shown);
        Assert.Contains("(IMGUI): Player : 5", shown);
        Assert.Contains("(IMGUI): [Offline Play]", shown);

        // gui 3 picks machine 3. Only the first lines of its card are asserted, and exactly one
        // preview character must remain after the choice.
        string card = play.Run("gui 3", "wait 1", "show");
        Assert.Equal(3, GlobalData.Instance.machineId);
        Assert.Contains("(IMGUI): Player : 3", card);
        Assert.Contains(Card + "UserData1: ギア:gear_5\n    防御力:45", card);
        Assert.Contains("最大速度:30", card);
        Assert.Single(Object.FindObjectsOfType<GameEntryCharacter>());
    }

    [Fact]
    public void OfflinePlayDisconnectsAndLoadsTheRaceOffline()
    {
        using var play = Lobby();
        Assert.True(NetworkService.isConnect);
        play.Run("gui Offline Play", "wait 1");
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
        Assert.True(GlobalData.Instance.isOfflineSinglePlayMode);
        Assert.False(NetworkService.isConnect);
        // Offline, the race has seven NPCs, against six in the hosted start below that has a
        // second member.
        Assert.Equal(7, Object.FindObjectsOfType<NPCharacter>().Length);
    }

    [Fact]
    public void AnOpenRoomIsEnteredFromTheListAsAGuestWithoutGameStart()
    {
        using var play = Lobby();
        // A room made by another player is listed with its name and member count before anyone
        // enters it.
        Assert.Contains("(IMGUI): [Enter Room : Den(1/-)]", play.Run("otherplayer Bob Den", "show"));
        string room = play.Run("gui Enter Room : Den(1/-)", "wait 1", "show");
        Assert.Equal(UnityConstants.Scenes.GameEntryScene, Play.Scene);
        Assert.Contains(Roster + "RoomName: Den", room);
        Assert.DoesNotContain("Host: Host", room);
        Assert.DoesNotContain("[Game Start]", room);
        Assert.False(MonobitNetwork.isHost);
    }

    [Fact]
    public void CreateRoomMakesTheTypedRoomAndATakenNameShowsTheErrorAndAllowsAnother()
    {
        using var play = Lobby();
        play.Run("otherplayer Bob Den");
        // A taken name keeps the player in the lobby, so a second CreateRoom with a fresh name
        // still goes through.
        Assert.Contains("(IMGUI): CreateRoomFailed", CreateRoom(play, "Den"));
        Assert.Equal(UnityConstants.Scenes.PlayerScene, Play.Scene);

        CreateRoom(play, "Cave");
        Assert.Equal(UnityConstants.Scenes.GameEntryScene, Play.Scene);
        Assert.Equal("Cave", MonobitNetwork.room.name);
        Assert.True(MonobitNetwork.isHost);
    }

    [Fact]
    public void TheRosterShowsTheRoomNameAndTheHostsCard()
    {
        using var play = Lobby();
        string room = CreateRoom(play, "Cave");
        Assert.Contains(Roster + "RoomName: Cave", room);
        Assert.Contains(Roster + "ScrollView/Grid/UIUserData(Clone)/UserName: Ann", room);
        Assert.Contains(Roster + "ScrollView/Grid/UIUserData(Clone)/Host: Host", room);
        Assert.Contains("GameEntrySceneMain (IMGUI): [Game Start]", room);
    }

    [Fact]
    public void LeaveRoomReturnsToTheOldLobbyAndTheEmptyRoomIsGone()
    {
        using var play = Lobby();
        CreateRoom(play, "Cave");
        string lobby = play.Run("gui Leave Room", "wait 1", "show");
        Assert.Equal(UnityConstants.Scenes.PlayerScene, Play.Scene);
        Assert.True(NetworkService.isConnect);
        Assert.False(NetworkService.isInRoom);
        // The room had no other member, so after leaving it no longer appears in the list.
        Assert.DoesNotContain("Cave", lobby);
        Assert.Single(Object.FindObjectsOfType<GameEntryCharacter>());
    }

    [Fact]
    public void TheHostsGameStartClosesTheRoomAndLoadsTheRaceOnline()
    {
        using var play = Lobby();
        CreateRoom(play, "Cave");
        // A second member joins before the start. With them the race has six NPCs, one fewer than
        // offline.
        play.Run("otherplayer Bob Cave", "gui Game Start", "wait 1");
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
        Assert.False(MonobitNetwork.room.open);
        Assert.False(GlobalData.Instance.isOfflineSinglePlayMode);
        Assert.Equal(6, Object.FindObjectsOfType<NPCharacter>().Length);
    }
}
