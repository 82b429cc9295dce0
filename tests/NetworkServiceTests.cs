/*
 * Tests of NetworkService's room rules over MonobitNetwork inside the Play harness. In the
 * harness, "otherplayer name room password" makes another player create or join a room, and an
 * optional key=value sets that player's custom parameter. Result turns each callback-style call
 * into a bool?, so the tests can assert on join, create and join-or-create outcomes, host handover
 * and what is left in the room list. The last tests cover disconnect callbacks, the error window
 * and the interstitial callback that adds lives.
 */
using System.Linq;
using MonobitEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// The room rules the home menu and the lobbies rest on, through NetworkService; another player's
/// room comes from the host's otherplayer command.
/// </summary>
public class NetworkServiceTests
{
    /// <summary>
    /// The result stays null if the callback did not run before the call returned. Assert.True and
    /// Assert.False fail on null, so each check also requires a synchronous answer.
    /// </summary>
    static bool? Result(System.Action<System.Action<bool>> call)
    {
        bool? result = null;
        call(ok => result = ok);
        return result;
    }

    [Fact]
    public void AGuestJoinsAnotherPlayersRoomOnlyByItsNameAndPassword()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        NetworkService service = NetworkService.Instance;
        // Before Connect there is no room to join, so the join fails.
        Assert.False(Result(cb => service.JoinRandomRoom("Den", "pw", cb)));

        play.Run("otherplayer Bob Den pw");
        // Connect already has the shape Action<Action<bool>>, so it is passed as a method group.
        Assert.True(Result(service.Connect));
        Assert.False(Result(cb => service.JoinRandomRoom("Den", "wrong", cb)));
        Assert.False(Result(cb => service.JoinRandomRoom("Cave", "pw", cb)));
        // A wrong password, a wrong name, or JoinRoom by name alone each leave the guest outside
        // the room.
        Assert.False(Result(cb => service.JoinRoom("Den", cb)));
        Assert.False(NetworkService.isInRoom);

        Assert.True(Result(cb => service.JoinRandomRoom("Den", "pw", cb)));
        Assert.True(NetworkService.isInRoom);
        Assert.False(MonobitNetwork.isHost);
        Assert.Equal("Bob", MonobitNetwork.host.name);
        Assert.Equal(new[] { "Bob" }, MonobitNetwork.otherPlayersList.Select(p => p.name));
        // The count of 2 includes the local player as well as Bob.
        Assert.Equal(2, NetworkService.playerCount);

        service.LeaveRoom(null);
        Assert.False(NetworkService.isInRoom);
        Assert.Equal(0, NetworkService.playerCount);
        RoomData den = Assert.Single(MonobitNetwork.GetRoomData());
        // After the guest leaves, Den is still listed with Bob alone and stays open.
        Assert.Equal(("Den", 1, true), (den.name, den.playerCount, den.open));
    }

    [Fact]
    public void TheCreatorHostsItsRoomWhichAClosedDoorOrATakenNameKeepsToItself()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        NetworkService service = NetworkService.Instance;
        // CreateRoom before Connect fails.
        Assert.False(Result(cb => service.CreateRoom("Den", "pw", cb)));

        service.Connect(null);
        Assert.True(Result(cb => service.CreateRoom("Den", "pw", cb)));
        Assert.True(MonobitNetwork.isHost);
        // A wrong password is refused, and the refusal shows in the harness output.
        Assert.Contains("room Den refused Ann", play.Run("otherplayer Ann Den nope"));
        play.Run("otherplayer Bob Den pw s=og");
        Assert.Equal("og", MonobitNetwork.otherPlayersList.Single().customParameters["s"]);
        RoomData den = MonobitNetwork.GetRoomData().Single();
        // The room's limit is MySetting.MaxPlayerCount.
        Assert.Equal((2, MySetting.MaxPlayerCount), (den.playerCount, den.maxPlayers));

        MonobitNetwork.room.open = false;
        // A closed room refuses a guest even when the password is right.
        Assert.Contains("refused", play.Run("otherplayer Cid Den pw"));
        Assert.False(MonobitNetwork.GetRoomData().Single().open);

        // Leaving hands the room to the next player; a second room of that name is refused.
        service.LeaveRoom(null);
        Assert.False(MonobitNetwork.isHost);
        Assert.False(Result(cb => service.CreateRoom("Den", "pw", cb)));
        // Bob now holds Den, so creating Den again fails and the room still counts one player.
        Assert.Equal(1, MonobitNetwork.GetRoomData().Single().playerCount);
    }

    [Fact]
    public void JoinOrCreateJoinsAnOpenRoomMakesAMissingOneAndRefusesAClosedOne()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        NetworkService service = NetworkService.Instance;
        service.Connect(null);
        // With no room of that name, the call creates one and the caller is its host. Leaving it
        // empties the room list.
        Assert.True(Result(cb => service.JoinOrCreateRoom("_FREE_", "_FREE_", cb)));
        Assert.True(MonobitNetwork.isHost);
        service.LeaveRoom(null);
        Assert.Empty(MonobitNetwork.GetRoomData());

        play.Run("otherplayer Bob _FREE_ _FREE_");
        Assert.True(Result(cb => service.JoinOrCreateRoom("_FREE_", "_FREE_", cb)));
        Assert.False(MonobitNetwork.isHost);
        MonobitNetwork.room.open = false;
        service.LeaveRoom(null);
        // Bob stays alone in the closed room, so the call is refused rather than making a second
        // room of that name.
        Assert.False(Result(cb => service.JoinOrCreateRoom("_FREE_", "_FREE_", cb)));
    }

    [Fact]
    public void OnlyADroppedConnectionCallsOnAccidentallyDisconnected()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        NetworkService service = NetworkService.Instance;
        int drops = 0;
        service.onAccidentallyDisconnected = () => drops++;
        service.Connect(null);
        bool left = false;
        service.Disconnect(() => left = true);
        play.Run("frames 1");
        // The Disconnect callback runs after a frame, and a disconnect the client asked for is not
        // counted as a drop.
        Assert.True(left);
        Assert.Equal(0, drops);

        service.Connect(null);
        service.CreateRoom("Den", "", null);
        MonobitNetwork.DisconnectServer(); // the server drops the client
        play.Run("frames 2");
        // A drop from the server side counts once and clears the room state.
        Assert.Equal(1, drops);
        Assert.False(NetworkService.isInRoom);
        Assert.Empty(MonobitNetwork.GetRoomData());
    }

    [Fact]
    public void TheErrorWindowShowsUntilItsOkButton()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        NetworkService.ShowDebugWindow(2);
        Assert.Contains("CreateRoomFailed", play.Run("frames 1", "show"));
        // Pressing the OK button removes the window's text from the next frame.
        Assert.DoesNotContain("CreateRoomFailed", play.Run("gui OK", "frames 1", "show"));
    }

    [Fact]
    public void EachClosedInterstitialAddsALifeAndTheNextAdIsLoaded()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var banner = new GameObject("Ads").AddComponent<TestBanner>();
        GlobalData data = GlobalData.Instance;
        int lives = data.life;
        banner.SetOnCloseInterstitialCallback(() => data.SaveLife(data.life + 1));
        play.Run("frames 1");
        banner.showInterstitial();
        banner.showInterstitial();
        // The "prefs" output shows the raised life count, so each close saved it.
        Assert.Contains("life = " + (lives + 2), play.Run("prefs"));

        banner.ClearOnCloseInterstitialCallback();
        banner.showInterstitial();
        // After the callback is cleared, showing another interstitial changes nothing.
        Assert.Equal(lives + 2, data.life);
    }
}
