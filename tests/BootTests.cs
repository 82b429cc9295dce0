/*
 * Opening the boot prefab over the debug-settings scene is expected to preload the object pool,
 * fill the race data with the gear, penalty, distance and pit tables, and copy the machine id and
 * online mode from the global data. Destroying the boot object is expected to kill running tweens
 * and leave a fresh, unloaded race data instance. The second case sets debug gear fields in two
 * rounds, and the packaged tables give way only after the second round.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void TheRaceBootPreloadsItsPoolsFillsTheGameDataAndClearsUpWhenItGoes()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        // These are set before the boot prefab opens, because the race data is expected to carry
        // them afterwards.
        GlobalData.Instance.machineId = 5;
        GlobalData.Instance.isOfflineSinglePlayMode = false;
        play.Run("open Prefabs/Others/BootStrap");

        Transform pool = ObjectPoolService.Instance.transform;
        // Only inactive clones parented under the pool's transform are counted, so 20 holes and 4
        // smoke effects must be both preloaded and idle.
        Assert.Equal(20, pool.Cast<Transform>().Count(t => t.name == "Hole(Clone)" && !t.gameObject.activeSelf));
        Assert.Equal(4, pool.Cast<Transform>().Count(t => t.name == "fx_smoke_1(Clone)" && !t.gameObject.activeSelf));
        GameSceneData data = GameSceneData.Instance;
        // The machines read a gear table at gear - 1 (0 for the automatic) and a penalty table at the gear, 0 to 5.
        Assert.Equal(new[] { 0 }, data.automodels.Select(m => m.gear));
        Assert.Equal(new[] { 1, 2, 3 }, data.gear3models.Select(m => m.gear));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, data.gear5models.Select(m => m.gear));
        Assert.Equal(Enumerable.Range(0, 6), data.gearChisouPenaltyModels.Select(m => m.gear));
        Assert.Equal(Enumerable.Range(0, 6), data.gearSpeedPenaltyModels.Select(m => m.gear));
        Assert.True(data.playerDistanceModel.startDistance > 0f);
        Assert.NotEmpty(data.pitBoundModel.appearingDistances);
        Assert.Equal(5, data.selectedMachineId);
        Assert.False(data.isOfflineSinglePlayMode);

        // A running tween is killed and the data dropped when the boot object goes.
        var spin = new GameObject("Spin").transform.DOScale(2f, 10f).Play();
        Object.Destroy(GameObject.Find("BootStrap"));
        play.Run("frames 1");
        Assert.Contains("Log: <color=green># of tweening killed = 1</color>", play.Log);
        // A different instance means the old data was dropped, and its null gear table shows the
        // new one was not loaded again.
        Assert.NotSame(data, GameSceneData.Instance);
        Assert.Null(GameSceneData.Instance.gear3models);
    }

    [Fact]
    public void DebugGearTablesReplaceThePackagedOnesOnlyWhenAllThreeAreSet()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData global = GlobalData.Instance;
        global.DebugJsonURLGear0Params = "[{\"gear\":0}]";
        global.DebugJsonURLGear3Params = "[{\"gear\":7}]";
        play.Run("open Prefabs/Others/BootStrap");
        // With only the gear-0 and gear-3 debug fields set, the packaged gear-3 table (gears 1 to
        // 3) stays in place instead of the debug entry with gear 7.
        Assert.Equal(new[] { 1, 2, 3 }, GameSceneData.Instance.gear3models.Select(m => m.gear));

        // DestroyImmediate removes the first boot object at once instead of at the end of the
        // frame, before the next open.
        Object.DestroyImmediate(GameObject.Find("BootStrap"));
        global.DebugJsonURLGear5Params = "[{\"gear\":9}]";
        global.DebugJsonURLGearAccelSpeedAdjParams = "[{\"gear\":4}]";
        play.Run("open Prefabs/Others/BootStrap");
        GameSceneData data = GameSceneData.Instance;
        Assert.Equal(new[] { 7 }, data.gear3models.Select(m => m.gear));
        Assert.Equal(new[] { 9 }, data.gear5models.Select(m => m.gear));
        Assert.Equal(new[] { 4 }, data.gearSpeedPenaltyModels.Select(m => m.gear));
        // The accel-speed debug field fills the speed penalty table, while the other penalty table
        // keeps its six packaged rows for gears 0 to 5.
        Assert.Equal(6, data.gearChisouPenaltyModels.Length);
    }
}
