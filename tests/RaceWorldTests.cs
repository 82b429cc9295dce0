using System.Collections.Generic;
using System.Linq;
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
}
