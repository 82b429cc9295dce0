/*
 * Builds a minimal race player by hand in the debug-settings scene, pushes one race screen at a
 * time through UIHandler, and checks what the screen shows as host wait and frames commands pass
 * time. Race wires the player into a freshly disposed GameSceneData, so the screens see only this
 * player. Tests then change the player's reactive properties and read the result, using reflection
 * where the needed values are private. Active and Find look under UIRoot; GameObject.Find sees
 * only active objects, which is how Active detects a hidden screen part.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The race screens, pushed through UIHandler as GameSceneMain pushes them, for a player whose
/// state a test sets directly.
/// </summary>
public class RaceScreenTests
{
    /// <summary>The race's camera and a local player of 100 HP with the parts its Awake looks up.</summary>
    static PCharacter Race(Play play)
    {
        // Play disposes GlobalData and SaveDataManager but not this singleton, so it is cleared
        // here to keep earlier race data away from the screens.
        GameSceneData.Instance.Dispose();
        play.Run("open Prefabs/Others/MainCamera");
        var go = new GameObject("PCharacter");
        // The object is kept inactive so that AddComponent<PCharacter> holds back Awake until
        // SetActive(true) below. By then the child objects and colliders it looks up already
        // exist.
        go.SetActive(false);
        // Parents come before children in these lists, because New finds each parent by its path.
        foreach (string path in new[] { "HoleDrawPoint", "HoleDrawPoint/Hit", "Colliders" }) New(path, go);
        foreach (string path in new[] { "Colliders/GroundEventPhysics", "Colliders/BottomEdgePhysicsEvent", "Colliders/ModelEventPhysics" })
        {
            New(path, go).AddComponent<CircleCollider2D>();
            go.transform.Find(path).gameObject.AddComponent<Collider2DEvent>();
        }
        go.AddComponent<Rigidbody2D>();
        var player = go.AddComponent<PCharacter>();
        go.SetActive(true);
        // Its machine data is the machines' part: the race's state is set here instead.
        player.enabled = false;
        // soundManager is a private field declared on EntityCharacter, so reflection sets it on
        // the disabled player.
        typeof(EntityCharacter).GetField("soundManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, SoundManager.Instance);
        player.maxHPProperty.Value = 100f;
        // 40 of 100 HP is what the HUD test reads as a gauge of 0.4 and where the pit test's
        // refill starts.
        player.currentHPProperty.Value = 40f;
        // A distance of 500 is the base for the marker gaps (a rival at 530 shows +30) and for the
        // HUD course label (a 2500 goal shows 2000m).
        player.mgmProperty.Value = 500;
        GameSceneData data = GameSceneData.Instance;
        data.itemSpriteLoader = new SpriteLoader(MySetting.AtlasItemPath);
        data.hudMarkerSpriteLoader = new SpriteLoader(MySetting.AtlasMarkerPath);
        // The reactive 65 passed here is what the HUD time label shows as 01:05.
        data.DoNotForgetToSetField(player, new ReactiveProperty<int>(65), new int[0], new int[0]);
        return player;
    }

    /// <summary>
    /// Creates the last path segment under root. For "Colliders/GroundEventPhysics" the slash is at
    /// index 9, so GroundEventPhysics is made under root's Colliders child. For "Colliders" the
    /// slash is -1, so the whole path names a direct child of root. SetParent with false keeps the
    /// new object's local values.
    /// </summary>
    static GameObject New(string path, GameObject root)
    {
        int slash = path.LastIndexOf('/');
        var go = new GameObject(path.Substring(slash + 1));
        go.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash)), false);
        return go;
    }

    /// <summary>
    /// Returns false both when the object is missing and when it or any parent is inactive.
    /// </summary>
    static bool Active(string path) => GameObject.Find("UIRoot/" + path) != null;

    static T Find<T>(string path) where T : Component => Play.Find<T>("UIRoot/" + path);

    /// <summary>
    /// The field must be declared on owner itself. GetField with these flags does not return
    /// private fields inherited from a base class, which is why the brake test passes
    /// EntityCharacter.
    /// </summary>
    static object Field(object target, System.Type owner, string name) => owner.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

    [Fact]
    public void TheCountdownClosesItselfAndThenTheRaceIsReadyToStart()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        Race(play);
        // The HUD goes under the countdown, so it is the screen left open when the countdown
        // closes itself.
        UIHandler.Push(eUI.game_main_hud);
        UIHandler.Push(eUI.game_start);
        // At 4 s the countdown animation is still running and the race is not ready. By 5 s the
        // screen has closed and isReadyToStart is set.
        play.Run("wait 4");
        Assert.True(Active("game_start/Ani"));
        Assert.False(GameSceneData.Instance.isReadyToStart);
        play.Run("wait 1");
        Assert.False(Active("game_start"));
        Assert.True(Active("game_main_hud"));
        Assert.True(GameSceneData.Instance.isReadyToStart);
        UIHandler.PopAll();
        play.Run("frames 1");
        Assert.False(Active("game_main_hud"));
    }

    [Fact]
    public void MarkersShowRivalsOffScreenAtTheirSideWithTheGapAndRivalsOnScreenWithHpAndRank()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        GameSceneData.Instance.orderedCharacters.Add(player);
        var markers = UIHandler.Push<UIMarkerManager>(eUI.game_marker);
        // The player's own target is added first. The rival's marker is then found by its name
        // Npc, and its mini HP bar as the manager's last child.
        markers.AddTraget(player.modelCenterTransform, 2, player.mgmProperty, player.currentHPProperty, 100f, "Me", eMachineColor.Color01);
        Transform rival = new GameObject("Rival").transform;
        var rivalMgm = new ReactiveProperty<int>(530);
        var rivalHp = new ReactiveProperty<float>(50f);
        markers.AddTraget(rival, 1003, rivalMgm, rivalHp, 100f, "Npc", eMachineColor.Color00);
        Transform marker = markers.transform.Find("Npc"), bar = markers.transform.Cast<Transform>().Last();
        // The sprite is chosen when the target is added: id 1003 with Color00 is expected as
        // marker_3_0.
        Assert.Equal("marker_3_0", marker.GetComponent<UI2DSprite>().sprite2D.name);

        rival.position = new Vector3(100f, 42f, 0f);
        // 530 against the player's 500 gives the +30 gap. At x 100 the marker is active on the
        // right side while the bar stays hidden.
        play.Run("frames 1");
        Assert.True(marker.gameObject.activeSelf && !bar.gameObject.activeSelf);
        Assert.Equal("+30", marker.GetComponent<UIHUDMarker>().text);
        Assert.True(marker.localPosition.x > 0f);

        rival.position = new Vector3(2f, 42f, 0f);
        // Close to the player, the marker hides and the bar shows 50 of 100 HP as 0.5.
        play.Run("frames 30");
        Assert.True(!marker.gameObject.activeSelf && bar.gameObject.activeSelf);
        Assert.Equal(0.5f, bar.GetComponent<UIHUDMiniHPBar>().fillAmount, 2);
        Assert.Equal("3", bar.Find("Label-Ranking").GetComponent<UILabel>().text);

        // A rival out of sight sits on the side its distance puts it.
        rivalMgm.Value = 450;
        // Deactivating the rival counts as out of sight even where it stands. 450 against 500
        // gives -50, placed on the left.
        rival.gameObject.SetActive(false);
        play.Run("frames 1");
        Assert.Equal("-50", marker.GetComponent<UIHUDMarker>().text);
        Assert.True(marker.localPosition.x < 0f);
    }

    [Fact]
    public void TheRouletteDrawsFromTheBoxsTableOneBoxAtATime()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        Race(play);
        var slot = UIHandler.Push<UITreasureSlotManager>(eUI.game_slot);
        var got = new List<eRaceItem>();
        // The fixed seed makes the draw repeatable, although the assertion accepts any of the four
        // listed items.
        Random.InitState(2);
        // Both boxes are queued at once; the second waits while the first opens.
        slot.AddTreasure(eMapObject.treasure_one, got.Add);
        slot.AddTreasure(eMapObject.treasure_two, got.Add);
        play.Run("frames 1");
        Assert.True(Active("game_slot/BoxOpenRed") && Active("game_slot/BoxWaitBlue2"));
        play.Run("wait 1.3");
        Assert.True(Active("game_slot/BoxRed") && !Active("game_slot/BoxOpenRed"));
        play.Run("wait 4");
        string shownItem = Find<UI2DSprite>("game_slot/BoxGet/Item").sprite2D.name;
        Assert.Empty(got);
        // The picture is already shown 5.3 s in, but the callback fires only during the following
        // second, so got is checked empty first.
        play.Run("wait 1");
        Assert.Single(got);
        Assert.Contains(got[0], new[] { eRaceItem.missile, eRaceItem.dash, eRaceItem.net, eRaceItem.giant });
        // The sprite name is item-slot-00 followed by the item number. The giant, 5 in the HUD
        // test's item list, shows as item-slot-005.
        Assert.Equal("item-slot-00" + (int)got[0], shownItem);
        // The second box then delivers its item within a further 6.5 s.
        play.Run("wait 6.5");
        Assert.Equal(2, got.Count);
    }

    [Fact]
    public void TheWipeWindowFollowsTheMissileAndHidesAfterItOrAfterTheFallback()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        UIHandler.Push(eUI.game_wipewindow);
        var shot = new GameObject("Missile");
        // Inactive, so Missile01's Awake does not run. The test moves the shot only through its
        // Rigidbody2D.
        shot.SetActive(false);
        Rigidbody2D body = shot.AddComponent<Rigidbody2D>();
        EntityMissile missile = shot.AddComponent<Missile01>();
        play.Run("frames 1");
        Assert.False(Active("game_wipewindow/Rader"));

        body.position = new Vector2(10f, 20f);
        // Reporting the shot opens the radar. Each frame the wipe camera takes the body's
        // position, so (30, 25) becomes (30, 25, 0).
        player.onShootForWipeWindow(missile);
        play.Run("frames 1");
        Assert.True(Active("game_wipewindow/Rader"));
        body.position = new Vector2(30f, 25f);
        play.Run("frames 1");
        Assert.Equal(new Vector3(30f, 25f, 0f), Find<Camera>("game_wipewindow/Camera").transform.position);
        // After the missile resets, the window closes within 2.1 s.
        missile.onReset();
        play.Run("wait 2.1");
        Assert.False(Active("game_wipewindow/Rader"));

        var net = new GameObject("Net");
        net.SetActive(false);
        net.transform.position = new Vector3(50f, 30f, 0f);
        // The net is never reset, so the camera holds at the net's position until the fallback
        // closes the window between 9.8 s and 10.1 s after use.
        player.onUseNetForWipeWindow(net.AddComponent<Net>());
        play.Run("frames 1", "wait 9.8");
        Assert.Equal(new Vector3(50f, 30f, 0f), Find<Camera>("game_wipewindow/Camera").transform.position);
        play.Run("wait 0.3");
        Assert.False(Active("game_wipewindow/Rader"));
    }

    [Fact]
    public void TheResultsRowsSlideInWithRankTimeGoldAndIconAndTheOwnRowLit()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        UIHandler.Push(eUI.game_goal);
        // A frame passes so the pushed view exists before it is looked up.
        play.Run("frames 1");
        var ok = 0;
        var view = Object.FindObjectOfType<UIGoalView>();
        view.Show(new UIGoalView.Model { playerMax = 3, onButtonOkClicked = () => ok++ });
        // The same two rows are sent seventeen times, and the assertions then read them by their
        // index names, TimeRecord-0 and TimeRecord-1.
        for (int i = 0; i < 17; i++)
        {
            view.ShowLine(0, "Npc", 61, 1004, false);
            view.ShowLine(1, "Me", 65, 2, true);
        }
        string shown = play.Run("frames 1", "show");
        // 61 seconds shows as 01:01, and first place shows 10000gold, the first entry of the prize
        // table in RaceTests. The own row (last argument true) gets the colour prefix on its
        // labels, its Fx, and a one-based rank of 2.
        Assert.Contains("Grid/TimeRecord-0/Label/Record: 01:01", shown);
        Assert.Contains("Grid/TimeRecord-0/Label/Gold: 10000gold", shown);
        Assert.Contains("Grid/TimeRecord-1/Label/Num: [6EFFF6]2", shown);
        Assert.Contains("Grid/TimeRecord-1/Label/Name: [6EFFF6]Me", shown);
        Transform own = Find<Transform>("game_goal/Record-Scroll/Grid/TimeRecord-1");
        Assert.True(own.Find("Fx").gameObject.activeSelf);
        // At (0, -15, 0) the second row has finished sliding in.
        Assert.True(own.localPosition == new Vector3(0f, -15f, 0f));
        // Icons follow the ids passed: 2 for the own row gives marker_2_1, and 1004 gives
        // marker_4_0.
        Assert.Equal("marker_2_1", own.Find("Label/Icon").GetComponent<UI2DSprite>().sprite2D.name);
        Assert.Equal("marker_4_0", Find<UI2DSprite>("game_goal/Record-Scroll/Grid/TimeRecord-0/Label/Icon").sprite2D.name);
        Assert.False(Active("game_goal/Record-Scroll/Grid/TimeRecord-0/Fx"));
        play.Run("click UIRoot/game_goal/Button-Ok");
        Assert.Equal(1, ok);
    }

    [Fact]
    public void ThePadSteersShiftsDrivesByTheDragAndIgnoresTouchesDuringTheCooldownAndWhileLocked()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        // The gear type is cast from 5. With it the pad shows the cross pad with its gear buttons,
        // not CrossPadAuto.
        player.gearTypeProperty.Value = (eGearType)5;
        player.nowGearProperty.Value = 1;
        // driveYMax of 2 is the top of the drive scale asserted below.
        player.actorComponent.driveYMax = 2f;
        UIHandler.Push<UIUserInputController>(eUI.game_userinput);
        play.Run("frames 1");
        Assert.True(Active("game_userinput/CrossPad/DigAndGearRoot/RightButton"));
        Assert.False(Active("game_userinput/CrossPadAuto"));

        // Right (gear up) acts once a touch, however long it is held.
        play.Run("touch 1237 175", "frames 3", "release", "frames 1", "touch 1237 175", "release");
        Assert.Equal(3, player.nowGearProperty.Value);

        // A touch starting in the open shows the steering pad there; moving up onto Up steers
        // upward, and the drive grows with the square of the drag.
        play.Run("press UIRoot/game_userinput", "touch 667 475");
        Assert.True(Active("game_userinput/CrossPad/SteeringRoot"));
        Assert.Equal("Upward", Field(player, typeof(PCharacter), "movingDir").ToString());
        // For example, if DebugDriveYLength were 200, drag would be 0.5 and the expected scale 0.5
        // × 0.5 × 2 = 0.5. A length of 100 or less clamps drag to 1, which gives 2.
        float drag = Mathf.Clamp01(100f / GlobalData.Instance.DebugDriveYLength);
        Assert.Equal(drag * drag * 2f, player.actorComponent.driveYScale, 4);
        play.Run("release");
        Assert.False(Active("game_userinput/CrossPad/SteeringRoot"));

        // Locked while any reason holds.
        UIHandler.Lock("net");
        UIHandler.Lock("back");
        UIHandler.UnLock("net");
        play.Run("touch 1237 175", "release", "frames 1");
        Assert.Equal(3, player.nowGearProperty.Value);
        UIHandler.UnLock("back");
        play.Run("touch 1237 175", "release", "frames 1");
        Assert.Equal(4, player.nowGearProperty.Value);

        // Center dives back, then nothing works for the four cooldown frames (1 s).
        var chain = new List<int>();
        player.onGoBackChain = chain.Add;
        player.transform.position = new Vector3(0f, 20f, 0f);
        // The center touch adds 0 to chain. The Right touch that follows falls inside the cooldown
        // and leaves gear at 4; only after the 1 s wait does gear reach 5.
        play.Run("touch 1117 175", "release", "frames 1", "touch 1237 175", "release", "frames 1");
        Assert.Equal(new[] { 0 }, chain);
        Assert.Equal(4, player.nowGearProperty.Value);
        play.Run("wait 1", "touch 1237 175", "release");
        Assert.Equal(5, player.nowGearProperty.Value);
    }

    [Fact]
    public void TheAutomaticPadHoldsTheBrakeWhileLeftIsTouched()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        player.gearTypeProperty.Value = eGearType.auto;
        UIHandler.Push<UIUserInputController>(eUI.game_userinput);
        play.Run("frames 1");
        Assert.False(Active("game_userinput/CrossPad"));
        // The brake is held after five frames and read through its private ReactiveProperty on
        // EntityCharacter.
        play.Run("touch 997 175", "frames 5");
        Assert.True(((ReactiveProperty<bool>)Field(player, typeof(EntityCharacter), "isBrakeProperty")).Value);
        play.Run("release", "frames 1");
        Assert.False(((ReactiveProperty<bool>)Field(player, typeof(EntityCharacter), "isBrakeProperty")).Value);
    }

    [Fact]
    public void TheHudFollowsThePlayerAndItsItemButtonsUseTheItemsThatWork()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        GameSceneData data = GameSceneData.Instance;
        data.goalPositionX = 2500f;
        data.AddItem((int)eRaceItem.missile);
        data.AddItem((int)eRaceItem.giant);
        // Pushed before the scene data has its player, it shows once the player is there.
        data.player = null;
        UIHandler.Push(eUI.game_main_hud);
        play.Run("frames 1");
        // The player is set only after the first frame, to check that the HUD binds later. The
        // labels then trace as: the 2500 goal minus 500 shows 2000m, 65 shows 01:05, and 40 of 100
        // HP gives 0.4.
        data.player = player;
        data.coinProperty.Value = 12;
        string shown = play.Run("frames 2", "show");
        Assert.Contains("game_main_hud/Coin/Label: 12", shown);
        Assert.Contains("game_main_hud/Time/Label: 01:05", shown);
        Assert.Contains("game_main_hud/Course/Label: 2000m", shown);
        Assert.Contains("game_main_hud/Gear/Label: AT", shown);
        Assert.Equal(0.4f, Find<UI2DSprite>("game_main_hud/HP/Gauge").fillAmount, 4);
        // Item1 holds the giant (5). With only two items, Item2 stays hidden.
        Assert.Equal("item-slot-005", Find<UI2DSprite>("game_main_hud/Items/Item1").sprite2D.name);
        Assert.False(Active("game_main_hud/Items/Item2"));

        // No rival to aim at: the missile stays. The giant works and is used up.
        play.Run("click UIRoot/game_main_hud/Items/Item0");
        Assert.Equal(new[] { 1, 5 }, data.itemList);
        play.Run("click UIRoot/game_main_hud/Items/Item1");
        Assert.True(player.isBig);
        // Only the missile, item 1, is left, and the slot the giant used is hidden.
        Assert.Equal(new[] { 1 }, data.itemList);
        Assert.False(Active("game_main_hud/Items/Item1"));
    }

    [Fact]
    public void ThePitRechargesTheShownHpOverFiveSecondsWithMogsMessagesAndExitLetsThePlayerGo()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        UIHandler.Push(eUI.game_pit);
        // On its first frame the pit sets the real HP to 100 and locks the player; only the shown
        // gauge rises over time.
        play.Run("frames 1");
        Assert.Equal(100f, player.currentHPProperty.Value);
        Assert.True(player.isLock);
        string shown = play.Run("wait 2.5", "show");
        Assert.Contains("game_pit/LimitTime/Label: 3", shown);
        Assert.Contains("game_pit/Message/Label: エネルギーを充電中だよ", shown);
        // At 2.5 s, halfway through the five seconds, the gauge is halfway from 0.4 to 1: 0.4 +
        // 0.6 × 0.5 = 0.7, checked to one decimal.
        Assert.Equal(0.7f, Find<UI2DSprite>("game_pit/HP/Gauge").fillAmount, 1);
        shown = play.Run("wait 3", "show");
        Assert.Contains("game_pit/LimitTime/Label: 0", shown);
        Assert.Contains("game_pit/Message/Label: よしっ、充電完了", shown);
        Assert.Equal(1f, Find<UI2DSprite>("game_pit/HP/Gauge").fillAmount);

        // Exit closes the screen and releases the player's lock within one frame.
        play.Run("click UIRoot/game_pit/ButtonExit", "frames 1");
        Assert.False(Active("game_pit"));
        Assert.False(player.isLock);
    }
}
