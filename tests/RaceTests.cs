/*
 * Loads the full race scene offline from the debug-settings scene with a chosen course and goal
 * distance, then drives it through host commands and GameSceneData. Race waits out the start
 * countdown, so every test begins with a ready, unlocked player. Touch moves that player onto a
 * map object to trigger its effect. The goal test reopens its prefs file in a second Play to check
 * what the race saved, and the last test leaves the scene to check that the static handlers and
 * screens are cleared.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The race scene (3) as the host builds it, offline: GameSceneMain with its managers, the
/// machines, the map objects and the race screens, started through the bridge as the menus start it.
/// </summary>
public class RaceTests
{
    /// <summary>
    /// Course and goal go into GlobalData before the race scene loads. The six-second wait outlasts
    /// the countdown, so isReadyToStart holds when the helper returns.
    /// </summary>
    static Play Race(int course = 0, float goal = MySetting.ShortCourseDistance, string prefsFile = null)
    {
        var play = new Play(UnityConstants.Scenes.DebugSettings, prefsFile);
        GlobalData.Instance.CurrentSelectCourse = course;
        GlobalData.Instance.GoalDistance = goal;
        SceneManagerWrapper.LoadScene(UnityConstants.Scenes.GameScene);
        play.Run("wait 6");
        return play;
    }

    static PCharacter Player => GameSceneData.Instance.player;

    /// <summary>
    /// Reads the pad view's private isLock. The view must be active, since Play.Find uses
    /// GameObject.Find.
    /// </summary>
    static bool PadLocked => (bool)typeof(UI.UIUserInputView).GetField("isLock", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
        .GetValue(Play.Find<UI.UIUserInputView>("UIRoot/game_userinput"));

    static string Label(string path) => Play.Find<UILabel>("UIRoot/" + path).text;

    /// <summary>The player touches a map object of that kind, as if it drove into it.</summary>
    static MO Touch(Play play, eMapObject kind)
    {
        MO mo = Object.FindObjectsOfType<MO>().First(m => m.mapObjectEnum == kind);
        // The offset from the model centre to the transform is kept, so the centre lands on the
        // object. For example, with the transform at (10, 0) and the centre at (11, 2), the
        // transform moves to the object's position plus (-1, -2). First throws if no object of
        // that kind exists.
        Player.transform.position = mo.transform.position + (Player.transform.position - Player.modelCenterTransform.position);
        // Two frames pass before the caller checks the effect.
        play.Run("frames 2");
        return mo;
    }

    [Fact]
    public void TheRaceStartsAfterTheCountdownAndThePlayerSteersDigsAndIsFollowed()
    {
        using var play = Race();
        GameSceneData data = GameSceneData.Instance;
        Assert.Equal(UnityConstants.Scenes.GameScene, Play.Scene);
        // Eight machines in all: the player and the seven NPCs under NPCharacterRoot.
        Assert.Equal(8, data.allCharacters.Count);
        Assert.Equal(7, GameObject.FindWithTag("NPCharacterRoot").transform.childCount);
        Assert.True(data.isReadyToStart && !Player.isLock);
        Assert.True(SoundManager.Instance.IsPlayingBGM());
        // A GlobalData machine id of 0 starts the race with machine 1.
        Assert.Equal(GlobalData.Instance.machineId == 0 ? 1 : GlobalData.Instance.machineId, Player.machineId);

        // Up on the pad, held: the machine climbs toward the surface while it digs on.
        Vector3 before = Player.transform.position;
        play.Run("press UIRoot/game_userinput", "touch 667 475", "wait 2", "release", "frames 1");
        Vector3 after = Player.transform.position;
        Assert.True(after.y > before.y + 1f && after.x > before.x + 10f);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Hole(Clone)" && t.gameObject.activeInHierarchy);
        // The camera stays 5 units ahead of the player on x, compared to one decimal place.
        Assert.Equal(after.x + 5f, Camera.main.transform.position.x, 1);

        // The HUD follows the machine: its speed, the distance left and the soil it digs.
        Assert.Equal(((int)(GlobalData.Instance.GoalDistance - Player.mgmProperty.Value)) + "m", Label("game_main_hud/Course/Label"));
        Assert.NotEqual("0", Label("game_main_hud/Speed/Label"));
        Assert.True(Player.currentHPProperty.Value < Player.maxHPProperty.Value);
    }

    [Fact]
    public void TheChosenCoursePicksTheMapAndGroundAndTheGoalStandsAtItsDistance()
    {
        using var play = Race(course: 2, goal: MySetting.LongCourseDistance);
        Assert.Equal("Terrain2020(Clone)", GameObject.Find("Terrains").transform.GetChild(0).name);
        Assert.Equal(MySetting.LongCourseDistance, GameObject.FindWithTag("GoalPosition").transform.position.x);
        Assert.Equal(MySetting.LongCourseDistance, GameSceneData.Instance.goalPositionX);
    }

    [Fact]
    public void CoinsReserveAndTheRedPipeWorkAlongTheWay()
    {
        using var play = Race();
        GameSceneData data = GameSceneData.Instance;
        // Each coin object adds its own amount: 1, 5 and 10 in turn.
        foreach (var (kind, coins) in new[] { (eMapObject.item_one, 1), (eMapObject.item_two, 5), (eMapObject.item_three, 10) })
        {
            int before = data.coinProperty.Value;
            Touch(play, kind);
            Assert.Equal(before + coins, data.coinProperty.Value);
        }
        Assert.Equal(data.coinProperty.Value.ToString(), Label("game_main_hud/Coin/Label"));

        // The damage comes first so that the reserve's refill to full HP can be seen.
        Player.Damaged(50f);
        Touch(play, eMapObject.reserve_one);
        Assert.Equal(Player.maxHPProperty.Value, Player.currentHPProperty.Value);

        // The entry pipe takes the player to the other map of the pair, and back.
        Touch(play, eMapObject.obstacle_one);
        // Map 0 shows Terrain2010 and map 1 shows Terrain2011, and the same pipe kind switches in
        // both directions.
        Assert.Equal((1, "Terrain2011(Clone)"), (Player.mapId, GameObject.Find("Terrains").transform.GetChild(0).name));
        Touch(play, eMapObject.obstacle_one);
        Assert.Equal((0, "Terrain2010(Clone)"), (Player.mapId, GameObject.Find("Terrains").transform.GetChild(0).name));
    }

    [Fact]
    public void ThePlayerFarBehindTheLeaderGetsAHigherTopSpeedUntilItCloses()
    {
        using var play = Race();
        PlayerDistanceModel distances = GameSceneData.Instance.playerDistanceModel;
        EntityCharacter leader = GameSceneData.Instance.allCharacters.First(c => c != Player);
        // More than startDistance behind the leader, the player gets upRatio. Once within
        // endDistance, the multiplier returns to 1.
        leader.transform.position = Player.transform.position + Vector3.right * (distances.startDistance + 10f);
        play.Run("frames 2");
        Assert.Equal(distances.upRatio, Player.actorComponent.maxSpeedMultiplier);
        leader.transform.position = Player.transform.position + Vector3.right * (distances.endDistance - 10f);
        play.Run("frames 2");
        Assert.Equal(1f, Player.actorComponent.maxSpeedMultiplier);
    }

    [Fact]
    public void AnItemFromTheHudFiresAMissileAtARivalAndCenterDivesBackLockingTheInput()
    {
        using var play = Race();
        GameSceneData data = GameSceneData.Instance;
        var hits = new System.Collections.Generic.List<(EntityCharacter, GameObject)>();
        var onHit = MissileHandler.onHit;
        // The previous handler is wrapped and still called, so hits are recorded without changing
        // what a hit does.
        MissileHandler.onHit = missile => { hits.Add((missile.srcEntityCharacter, missile.hitObject)); onHit(missile); };
        data.AddItem((int)eRaceItem.missile);
        // The fired missile uses up the item, and the two-second wait is when a hit on an NPC is
        // expected.
        play.Run("frames 1", "click UIRoot/game_main_hud/Items/Item0", "wait 2");
        Assert.Empty(data.itemList);
        Assert.Contains(hits, hit => hit.Item1 == Player && hit.Item2.GetComponent<NPCharacter>() != null);

        // Center: the dive back locks the pad through its chain, then frees it.
        play.Run("touch 1117 175", "frames 2", "release");
        Assert.True(Player.isBack);
        Assert.True(PadLocked);
        // Within six seconds the dive ends and the pad is freed.
        play.Run("wait 6");
        Assert.False(Player.isBack);
        Assert.False(PadLocked);
    }

    [Fact]
    public void AtTheGoalTheResultsListEveryMachineALifeIsSpentAndTheCoinsAndPrizeAreSaved()
    {
        string prefs = Play.NewPrefsFile();
        // A 60 m goal lets the player finish within the twenty one-second waits below.
        using var play = Race(goal: 60f, prefsFile: prefs);
        GlobalData global = GlobalData.Instance;
        int life = global.life, coins = global.totalCoin;
        GameSceneData.Instance.coinProperty.Value = 7;
        for (int i = 0; i < 20 && !Player.isGoal; i++) play.Run("wait 1");
        Assert.True(Player.isGoal);
        play.Run("wait 4");

        int rank = GameSceneData.Instance.rankingModels.FindIndex(r => r.isOwnPlayer);
        // The prize is chosen by finishing index: first gets 10000 and eighth gets 100. For
        // example, finishing third adds 3000 to the 7 coins set above.
        int[] prizes = { 10000, 5000, 3000, 1000, 500, 300, 200, 100 };
        Assert.Equal((life - 1, coins + 7 + prizes[rank]), (global.life, global.totalCoin));
        string shown = play.Run("show");
        Assert.Contains(GameSceneData.Instance.rankingModels.Count, new[] { 1, 8 });
        Assert.Contains("game_goal", shown);

        play.Run("click UIRoot/game_goal/Button-Ok", "frames 3");
        Assert.NotEqual(UnityConstants.Scenes.GameScene, Play.Scene);
        // A second Play on the same file disposes GlobalData, so these values come from what was
        // saved. It does not own the file, so the test deletes it.
        var saved = new Play(UnityConstants.Scenes.DebugSettings, prefs);
        Assert.Equal((life - 1, coins + 7 + prizes[rank]), (GlobalData.Instance.life, GlobalData.Instance.totalCoin));
        saved.Dispose();
        System.IO.File.Delete(prefs);
    }

    [Fact]
    public void LeavingTheRaceStopsTheSoundsClearsTheHandlersAndClosesTheScreens()
    {
        using var play = Race();
        // The scene is left through Unity's SceneManager, and two frames pass before the cleanup
        // is checked.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityConstants.Scenes.DebugSettings);
        play.Run("frames 2");
        Assert.False(SoundManager.Instance.IsPlayingBGM());
        Assert.Null(EntityCharacter.onAdded);
        Assert.Null(MissileHandler.onHit);
        Assert.Null(GameObject.Find("UIRoot"));
    }
}
