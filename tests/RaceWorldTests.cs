/*
 * Drives the race world's parts inside a Play session on the debug settings scene, stepping frames
 * or waiting seconds through Play.Run and then checking positions, sizes, layers or hits. The
 * camera test feeds a player transform and reactive speed values to CameraManager. The terrain
 * test moves the main camera so TerrainManagerSwitcher adds and releases chunks, which it reports
 * through two callbacks. The hole tests trail a transform through DrawHoleManager or call MakeHole
 * on PhysicsHoleManager and probe points. The effects test creates effects through FxHandler and
 * lets them run out.
 */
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
    /// <summary>
    /// Turns each prefab path into an "open" command, so Open("A", "B") runs "open A" then "open B"
    /// in one Run call; the caller owns the returned Play and disposes it through a using
    /// declaration.
    /// </summary>
    static Play Open(params string[] prefabs)
    {
        var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run(prefabs.Select(p => "open " + p).ToArray());
        return play;
    }

    /// <summary>
    /// Samples the active manager's layer at (x, y) with z fixed at -20, the same z the hole probes
    /// below use.
    /// </summary>
    static eTerrain SoilAt(TerrainManagerSwitcher switcher, float x, float y) => switcher.currentManager.TerrainEnum(new Vector3(x, y, -20f));

    [Fact]
    public void TheCameraFollowsItsTargetZoomsOutForSpeedMissilesAndJumpsAndStopsAtTheGoal()
    {
        using var play = Open("Prefabs/Others/MainCamera");
        var cameraManager = Object.FindObjectOfType<CameraManager>();
        Camera camera = Camera.main;
        Transform player = new GameObject("Player").transform;
        Transform ground = new GameObject("Ground").transform;
        var speed = new ReactiveProperty<float>(0f);
        // The second reactive value, 10, is the orthographic size the first check expects while
        // speed is 0.
        cameraManager.SetTarget(player, ground, speed, new ReactiveProperty<float>(10f));
        player.position = new Vector3(100f, 30f, 0f);
        play.Run("frames 1");
        // A player at (100, 30) puts the camera at (105, 30, -30), 5 ahead in x at the same y, and
        // the ground transform is moved to the camera's x; Unity's Vector3 == compares
        // approximately, so small float error still passes.
        Assert.True(camera.transform.position == new Vector3(105f, 30f, -30f));
        Assert.Equal(105f, ground.position.x);
        Assert.Equal(10f, camera.orthographicSize);

        speed.Value = 5f;
        cameraManager.JumpZoomOut(1f);
        cameraManager.MissileZoomOut();
        play.Run("frames 1");
        // 10 + 1 + 3 + 3 = 17 is the base size with one zoom term each for the speed, the jump and
        // the missile stacked on it; precision 4 allows for float rounding.
        Assert.Equal(10f + 1f + 3f + 3f, camera.orthographicSize, 4);
        cameraManager.JumpZoomOut(0f);
        play.Run("wait 2.5");
        // 11 is the base 10 plus a single unit: the jump and missile terms have gone after 2.5 s,
        // while speed is still 5.
        Assert.Equal(11f, camera.orthographicSize, 4);

        cameraManager.Stop();
        player.position = new Vector3(150f, 20f, 0f);
        play.Run("frames 1");
        // After Stop, moving the player to x 150 leaves the camera at 105, where it last followed.
        Assert.Equal(105f, camera.transform.position.x);
    }

    [Fact]
    public void TerrainChunksAreAddedAheadReleasedBehindAndRecoveredWithTheirLayer()
    {
        using var play = Open("Prefabs/Others/MainCamera");
        Transform camera = Camera.main.transform;
        var switcher = new GameObject("Terrains").AddComponent<TerrainManagerSwitcher>();
        var added = new List<(eTerrain, GameObject)>();
        var deleted = new List<(eTerrain, GameObject)>();
        // Records every added and deleted chunk with its layer, so the checks below can match each
        // deletion to an earlier addition.
        switcher.onNewChunkAdded = (terrain, chunk, terrain2D) => added.Add((terrain, chunk));
        switcher.onChunkDeleted = (terrain, chunk) => deleted.Add((terrain, chunk));
        // Fixed hills, so that the sample points below lie in the layers named.
        Random.InitState(1);
        switcher.Switch(2010);
        // 20 frames build the first chunks before any check; the camera has not moved yet, so
        // nothing is deleted.
        play.Run("frames 20");

        var layers = new[] { eTerrain.magma, eTerrain.nendo, eTerrain.tsuchi, eTerrain.suna };
        // Distinct().OrderBy sorts by the enum's value, so the expected array has to be in that
        // order; a missing or extra layer fails.
        Assert.Equal(layers, added.Select(a => a.Item1).Distinct().OrderBy(t => t));
        Assert.Empty(deleted);
        // Sampling x 0 from the top down: 50 lies above the ground, then suna, tsuchi, nendo and
        // magma are stacked top to bottom, and -20 lies below the lowest layer.
        Assert.Equal(new[] { eTerrain.none, eTerrain.suna, eTerrain.tsuchi, eTerrain.nendo, eTerrain.magma, eTerrain.none },
            new[] { 50f, 39f, 28f, 16f, 0f, -20f }.Select(y => SoilAt(switcher, 0f, y)));
        // 41.5 sits just above the suna sample at 39 and counts as close or above; 39 itself is
        // inside the soil.
        Assert.True(switcher.currentManager.IsCloseOrAboveGround(new Vector3(0f, 41.5f, 0f)));
        Assert.False(switcher.currentManager.IsCloseOrAboveGround(new Vector3(0f, 39f, 0f)));

        // 40 steps of 10 carry the camera 400 to the right, one frame each, so chunks stream in
        // and out as it goes.
        for (int i = 0; i < 40; i++)
        {
            camera.position += new Vector3(10f, 0f, 0f);
            play.Run("frames 1");
        }
        Assert.Equal(eTerrain.suna, SoilAt(switcher, 400f, 39f));
        Assert.Equal(layers, deleted.Select(d => d.Item1).Distinct().OrderBy(t => t));
        // Each deleted pair must be one reported as added, with the same chunk object and the same
        // layer.
        Assert.All(deleted, d => Assert.Contains(d, added));
        // Soil at x 0 is gone once its chunks are released behind the camera.
        Assert.Equal(eTerrain.none, SoilAt(switcher, 0f, 39f));

        for (int i = 0; i < 40; i++)
        {
            camera.position -= new Vector3(10f, 0f, 0f);
            play.Run("frames 1");
        }
        // After the camera returns, x 0 has suna at y 39 again, as in the first sample.
        Assert.Equal(eTerrain.suna, SoilAt(switcher, 0f, 39f));

        // The magma curve is the bottom edge: one flat line, in order, over exactly the shown curves.
        Terrain2D magma = switcher.currentManager.layers.Single(l => l.terrain == eTerrain.magma).terrain2D;
        EdgeCollider2D edge = magma.GetComponentInChildren<EdgeCollider2D>();
        // Indices of the magma chunks currently shown, used to bound the edge's first and last
        // points.
        int[] shown = magma.chunks.Select(c => c.Index).ToArray();
        float[] xs = edge.points.Select(p => p.x).ToArray();
        Assert.Equal(UnityConstants.Layers.BottomEdge, edge.gameObject.layer);
        // The edge starts where the lowest shown chunk starts (t 0) and ends where the highest one
        // ends (t 1), to 3 places.
        Assert.Equal(magma.GetPoint(shown.Min(), 0f).x, xs.First(), 3);
        Assert.Equal(magma.GetPoint(shown.Max(), 1f).x, xs.Last(), 3);
        // Pairs each point with its neighbour; <= allows equal x where two chunks join.
        Assert.True(xs.Zip(xs.Skip(1)).All(pair => pair.First <= pair.Second));
    }

    [Fact]
    public void AMovingPointLeavesHolesThatCloseAfterTheirSoilsDuration()
    {
        using var play = Open("Prefabs/Others/MainCamera", "Prefabs/Others/Hole");
        var holes = Object.FindObjectOfType<DrawHoleManager>();
        // Only suna (2 s) and tsuchi (4 s) get durations.
        holes.DebugSetUpFields(new[]
        {
            new DrawHoleManager.HoleDurationModel { terrain = eTerrain.suna, duration = 2f },
            new DrawHoleManager.HoleDurationModel { terrain = eTerrain.tsuchi, duration = 4f },
        });
        // No duration is set for magma, so the last holes stay until cleared.
        holes.onHoleAdded = hole => hole.position.x < 5f ? eTerrain.suna : hole.position.x < 9.5f ? eTerrain.tsuchi : eTerrain.magma;
        Transform machine = new GameObject("Machine").transform;
        machine.position = new Vector3(0f, 30f, 0f);
        // While registered, the machine leaves holes along its path each frame.
        holes.AddTransform(machine, DrawHoleManager.DrawHoleType.character, machine);
        // Ten steps of 1 take the machine from x 1 to x 10 at y 30.
        for (int i = 0; i < 10; i++)
        {
            machine.position += new Vector3(1f, 0f, 0f);
            play.Run("frames 1");
        }
        holes.RemoveTransform(machine);
        // After the trail stops, one extra hole is added at the machine's last position, x 10.
        holes.OneShot(machine, 2f);

        Assert.True(holes.IsHit(new Vector3(2f, 31f, -20f)));
        // (2, 31) is hit and (2, 31.5) is not, so a trail hole reaches more than 1 but less than
        // 1.5 above its centre.
        Assert.False(holes.IsHit(new Vector3(2f, 31.5f, -20f)));
        Assert.True(holes.IsHit(new Vector3(10f, 28.5f, -20f)));
        play.Run("wait 2.5");
        // After 2.5 s the suna hole at x 2 has closed, past its 2 s, while the tsuchi hole at x 8
        // still holds its 4 s.
        Assert.False(holes.IsHit(new Vector3(2f, 30f, -20f)));
        Assert.True(holes.IsHit(new Vector3(8f, 30f, -20f)));
        play.Run("wait 2");
        // At 4.5 s in all, the tsuchi hole has closed too; the magma hole at x 10 has no duration
        // and stays.
        Assert.False(holes.IsHit(new Vector3(8f, 30f, -20f)));
        Assert.True(holes.IsHit(new Vector3(10f, 28.5f, -20f)));
        // ClearHoles also removes holes that have no duration.
        holes.ClearHoles();
        Assert.False(holes.IsHit(new Vector3(10f, 28.5f, -20f)));
    }

    [Fact]
    public void ABlastCutsTheGroundStripOnBothSidesOfASeamAndItIsRefilledLater()
    {
        using var play = Open("Prefabs/Others/MainCamera", "Prefabs/Others/Hole");
        var strip = Object.FindObjectOfType<PhysicsHoleManager>();
        // True when any collider on the physics hole layers covers the point.
        bool Solid(float x, float y) => Physics2D.OverlapPoint(new Vector2(x, y), UnityConstants.Layers.PhysicsHoleMask) != null;
        play.Run("frames 1");
        // 19.5 and 20.5 lie on the two sides of the seam at x 20.
        Assert.True(Solid(19.5f, 35f) && Solid(20.5f, 35f));

        // A ground sensor driving over the seam touches both segments, then the second alone.
        var sensor = new GameObject("Sensor");
        // Zero gravity keeps the sensor where it is placed; two frames after each move give
        // contacts time to register.
        sensor.AddComponent<Rigidbody2D>().gravityScale = 0f;
        sensor.AddComponent<CircleCollider2D>().radius = 0.5f;
        var ground = sensor.AddComponent<Collider2DEvent>();
        sensor.transform.position = new Vector3(20f, 35f, 0f);
        play.Run("frames 2");
        sensor.transform.position = new Vector3(25f, 35f, 0f);
        play.Run("frames 2");
        // Still colliding after the move, so leaving the first segment is not taken as leaving the
        // ground while the second is touched.
        Assert.True(ground.IsColliding);
        Object.Destroy(sensor);

        strip.MakeHole(new Vector3(19.5f, 35f, 0f), 2f, 1f);
        play.Run("frames 4");
        // The blast at 19.5 with 2 clears both sides of the seam at y 35.
        Assert.False(Solid(19.5f, 35f) || Solid(20.5f, 35f));
        // 2.5 below the blast is still solid, so the cut does not reach that deep.
        Assert.True(Solid(19.5f, 32.5f));
        play.Run("wait 1.2");
        // 1.2 s later, past the 1 passed as the last argument, both points are solid again.
        Assert.True(Solid(19.5f, 35f) && Solid(20.5f, 35f));

        // Once the first segment is out of view on the left, it is moved to the right end, whole.
        strip.MakeHole(new Vector3(10f, 35f, 0f), 2f, 10f);
        Camera.main.transform.position = new Vector3(45f, 42f, -30f);
        play.Run("frames 4");
        // (10, 30) lies 5 below the blast and outside its cut, so it is empty only because the
        // segment has left that place.
        Assert.False(Solid(10f, 30f));
        Assert.True(Solid(90f, 35f));
    }

    [Fact]
    public void EffectsFollowTheirTargetAndGoBackToThePoolWhenTheyEndOnePerTargetIfAsked()
    {
        using var play = Open("Prefabs/Others/FxHandler");
        // One frame runs before the first Create call.
        play.Run("frames 1");
        Transform machine = new GameObject("Machine").transform;
        machine.position = new Vector3(10f, 30f, 0f);
        // Given a transform, the effect follows it; given a position, the coin effect stays where
        // it was put.
        GameObject hit = FxHandler.Create(eFx.fx_hit_2, machine);
        GameObject coin = FxHandler.Create(eFx.fx_get_1, new Vector3(5f, 5f, 0f));
        GameObject dig = FxHandler.CreateIfNotCreated(eFx.fx_dig_1, machine);
        GameObject brake = FxHandler.CreateIfNotCreated(eFx.fx_brake_1, machine);
        // A second dig on the same machine returns null while the first still exists.
        Assert.Null(FxHandler.CreateIfNotCreated(eFx.fx_dig_1, machine));
        machine.position = new Vector3(12f, 31f, 0f);
        play.Run("frames 1");
        // The hit effect has moved with the machine, placed at z -1.
        Assert.True(hit.transform.position == new Vector3(12f, 31f, -1f));
        Assert.True(coin.transform.position == new Vector3(5f, 5f, -1f));

        play.Run("wait 0.7");
        // After 0.7 s the hit, coin and dig effects are inactive; the brake stays active until
        // Stop.
        Assert.False(hit.activeSelf || coin.activeSelf || dig.activeSelf);
        Assert.True(brake.activeSelf);
        // Once the first dig has ended, CreateIfNotCreated hands back the same object from the
        // pool.
        Assert.Same(dig, FxHandler.CreateIfNotCreated(eFx.fx_dig_1, machine));
        FxHandler.Stop(eFx.fx_brake_1, machine);
        Assert.False(brake.activeSelf);
    }
}
