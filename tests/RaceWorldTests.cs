using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The race world's parts, built as the race scene holds them: the camera, a terrain switcher, the
/// holes and the effects, each from its prefab or as a scene object.
/// </summary>
public class RaceWorldTests
{
    static Play Open(params string[] prefabs)
    {
        var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run(prefabs.Select(p => "open " + p).ToArray());
        return play;
    }

    [Fact]
    public void TheBootDataHoldsTheRowsThatTheReadersIndex()
    {
        // The machines read a gear table at gear - 1 (0 for the automatic) and a penalty table at the gear, 0 to 5.
        int[] Gears<T>(string path) => JsonUtilityWrapper.LoadFromJsonArray<T>(path).Select(m => (int)typeof(T).GetField("gear").GetValue(m)).ToArray();
        Assert.Equal(new[] { 0 }, Gears<GearMaxSpeedRatioModel>("Json/Gear0"));
        Assert.Equal(new[] { 1, 2, 3 }, Gears<GearMaxSpeedRatioModel>("Json/Gear3"));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Gears<GearMaxSpeedRatioModel>("Json/Gear5"));
        Assert.Equal(Enumerable.Range(0, 6), Gears<GearChisouPenltyModel>("Json/GearChisouPenalty"));
        Assert.Equal(Enumerable.Range(0, 6), Gears<GearSpeedPenaltyModel>("Json/GearSpeedPenalty.json"));
        PlayerDistanceModel distance = JsonUtilityWrapper.LoadFromJson<PlayerDistanceModel>("Json/PlayerDistanceData");
        Assert.True(distance.startDistance > distance.endDistance && distance.upRatio > 1f);
        Assert.NotEmpty(JsonUtilityWrapper.LoadFromJson<MiscModels>("Json/Misc").pitBoundModel.appearingDistances);
        // A debug table comes as the downloaded text of such a file.
        Assert.Equal(new[] { 1, 2 }, JsonUtilityWrapper.getJsonArray<GearMaxSpeedRatioModel>("[{\"gear\":1},{\"gear\":2}]").Select(m => m.gear));
    }

    [Fact]
    public void TheCameraFollowsItsTargetZoomsOutForSpeedMissilesAndJumpsAndStopsAtTheGoal()
    {
        using var play = Open("Prefabs/Others/MainCamera");
        var cameraManager = Object.FindObjectOfType<CameraManager>();
        Camera camera = Camera.main;
        Transform player = new GameObject("Player").transform;
        Transform ground = new GameObject("Ground").transform;
        var speed = new ReactiveProperty<float>(0f);
        cameraManager.SetTarget(player, ground, speed, new ReactiveProperty<float>(10f));
        player.position = new Vector3(100f, 30f, 0f);
        play.Run("frames 1");
        Assert.True(camera.transform.position == new Vector3(105f, 30f, -30f));
        Assert.Equal(105f, ground.position.x);
        Assert.Equal(10f, camera.orthographicSize);

        speed.Value = 5f;
        cameraManager.JumpZoomOut(1f);
        cameraManager.MissileZoomOut();
        play.Run("frames 1");
        Assert.Equal(10f + 1f + 3f + 3f, camera.orthographicSize, 4);
        cameraManager.JumpZoomOut(0f);
        play.Run("wait 2.5");
        Assert.Equal(11f, camera.orthographicSize, 4);

        cameraManager.Stop();
        player.position = new Vector3(150f, 20f, 0f);
        play.Run("frames 1");
        Assert.Equal(105f, camera.transform.position.x);
    }
}
