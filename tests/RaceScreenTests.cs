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
        play.Run("open Prefabs/Others/MainCamera");
        var go = new GameObject("PCharacter");
        go.SetActive(false);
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
        typeof(EntityCharacter).GetField("soundManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, SoundManager.Instance);
        player.maxHPProperty.Value = 100f;
        player.currentHPProperty.Value = 40f;
        player.mgmProperty.Value = 500;
        GameSceneData data = GameSceneData.Instance;
        data.itemSpriteLoader = new SpriteLoader(MySetting.AtlasItemPath);
        data.hudMarkerSpriteLoader = new SpriteLoader(MySetting.AtlasMarkerPath);
        data.DoNotForgetToSetField(player, new ReactiveProperty<int>(65), new int[0], new int[0]);
        return player;
    }

    static GameObject New(string path, GameObject root)
    {
        int slash = path.LastIndexOf('/');
        var go = new GameObject(path.Substring(slash + 1));
        go.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash)), false);
        return go;
    }

    static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>A field that the class keeps to itself or its subclasses.</summary>
    static object Field(object target, System.Type owner, string name) => owner.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

    [Fact]
    public void TheCountdownClosesAndThenTheRaceIsReadyToStart()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GameSceneData.Instance.isReadyToStart = false;
        UIHandler.Push(eUI.game_start);
        play.Run("wait 4");
        Assert.True(Active("UIRoot/game_start/Ani"));
        Assert.False(GameSceneData.Instance.isReadyToStart);
        play.Run("wait 1");
        Assert.False(Active("UIRoot/game_start"));
        Assert.True(GameSceneData.Instance.isReadyToStart);
    }

    [Fact]
    public void ThePadSteersShiftsDrivesByTheDragAndIgnoresTouchesDuringTheCooldownAndWhileLocked()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        player.gearTypeProperty.Value = (eGearType)5;
        player.nowGearProperty.Value = 1;
        player.actorComponent.driveYMax = 2f;
        UIHandler.Push<UIUserInputController>(eUI.game_userinput);
        play.Run("frames 1");
        Assert.True(Active("UIRoot/game_userinput/CrossPad/DigAndGearRoot/RightButton"));
        Assert.False(Active("UIRoot/game_userinput/CrossPadAuto"));

        // Right (gear up) acts once a touch, however long it is held.
        play.Run("touch 1237 175", "frames 3", "release", "frames 1", "touch 1237 175", "release");
        Assert.Equal(3, player.nowGearProperty.Value);

        // A touch starting in the open shows the steering pad there; moving up onto Up steers
        // upward, and the drive grows with the square of the drag.
        play.Run("press UIRoot/game_userinput", "touch 667 475");
        Assert.True(Active("UIRoot/game_userinput/CrossPad/SteeringRoot"));
        Assert.Equal("Upward", Field(player, typeof(PCharacter), "movingDir").ToString());
        float drag = Mathf.Clamp01(100f / GlobalData.Instance.DebugDriveYLength);
        Assert.Equal(drag * drag * 2f, player.actorComponent.driveYScale, 4);
        play.Run("release");
        Assert.False(Active("UIRoot/game_userinput/CrossPad/SteeringRoot"));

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
        Assert.False(Active("UIRoot/game_userinput/CrossPad"));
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
        UIHandler.Push(eUI.game_main_hud);
        data.coinProperty.Value = 12;
        player.nowTerrainProperty.Value = eTerrain.nendo;
        string shown = play.Run("frames 2", "show");
        Assert.Contains("game_main_hud/Coin/Label: 12", shown);
        Assert.Contains("game_main_hud/Time/Label: 01:05", shown);
        Assert.Contains("game_main_hud/Course/Label: 2000m", shown);
        Assert.Contains("game_main_hud/Stratum/Label: nendo", shown);
        Assert.Contains("game_main_hud/Gear/Label: AT", shown);
        Assert.Equal(0.4f, Play.Find<UI2DSprite>("UIRoot/game_main_hud/HP/Gauge").fillAmount, 4);
        Assert.Equal("item-slot-005", Play.Find<UI2DSprite>("UIRoot/game_main_hud/Items/Item1").sprite2D.name);
        Assert.False(Active("UIRoot/game_main_hud/Items/Item2"));

        player.currentHPProperty.Value = 80f;
        play.Run("frames 1");
        Assert.Equal(0.8f, Play.Find<UI2DSprite>("UIRoot/game_main_hud/HP/Gauge").fillAmount, 4);

        // No rival to aim at: the missile stays. The giant works and is used up.
        play.Run("click UIRoot/game_main_hud/Items/Item0");
        Assert.Equal(new[] { 1, 5 }, data.itemList);
        play.Run("click UIRoot/game_main_hud/Items/Item1");
        Assert.True(player.isBig);
        Assert.Equal(new[] { 1 }, data.itemList);
        Assert.False(Active("UIRoot/game_main_hud/Items/Item1"));
    }

    [Fact]
    public void ThePitRechargesTheShownHpOverFiveSecondsWithMogsMessagesAndExitLetsThePlayerGo()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        PCharacter player = Race(play);
        UIHandler.Push(eUI.game_pit);
        play.Run("frames 1");
        Assert.Equal(100f, player.currentHPProperty.Value);
        Assert.True(player.isLock);
        string shown = play.Run("wait 2.5", "show");
        Assert.Contains("game_pit/LimitTime/Label: 3", shown);
        Assert.Contains("game_pit/Message/Label: エネルギーを充電中だよ", shown);
        Assert.Equal(0.7f, Play.Find<UI2DSprite>("UIRoot/game_pit/HP/Gauge").fillAmount, 1);
        shown = play.Run("wait 3", "show");
        Assert.Contains("game_pit/LimitTime/Label: 0", shown);
        Assert.Contains("game_pit/Message/Label: よしっ、充電完了", shown);
        Assert.Equal(1f, Play.Find<UI2DSprite>("UIRoot/game_pit/HP/Gauge").fillAmount);

        play.Run("click UIRoot/game_pit/ButtonExit", "frames 1");
        Assert.False(Active("UIRoot/game_pit"));
        Assert.False(player.isLock);
    }
}
