/*
 * Tests of the race's map objects, driven through a Play harness that opens the map-object prefab
 * and advances frames or seconds from text commands. Open records every switcher listener call as
 * a "category kind" string in the heard list and then deploys a map by number. Racer builds a
 * trigger body parked far from the map, and Touch sets it onto one map object and then takes it
 * away again, so each Touch is one separate contact. Each test then checks which listener heard
 * what, which objects went inactive, and what redeploying, generating or switching brings back or
 * clears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The race's map objects as the race scene holds them (Prefabs/Others/MapObjects), with the
/// switcher's listeners wired as GameSceneMain wires them.
/// </summary>
public class MapObjectTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this list starts empty in every test and holds
    /// only that test's calls, in order.
    /// </summary>
    readonly List<string> heard = new List<string>();

    /// <summary>
    /// The listeners are assigned before Switch, so every hit after the map is deployed is
    /// recorded.
    /// </summary>
    MapObjectManagerSwitcher Open(Play play, int map)
    {
        play.Run("open Prefabs/Others/MapObjects");
        var switcher = Object.FindObjectOfType<MapObjectManagerSwitcher>();
        switcher.onGetItem = mo => heard.Add("item " + mo.mapObjectEnum);
        switcher.onGetTreasure = mo => heard.Add("treasure " + mo.mapObjectEnum);
        switcher.onHitObstacle = mo => heard.Add("obstacle " + mo.mapObjectEnum);
        switcher.onHitReserve = mo => heard.Add("reserve " + mo.mapObjectEnum);
        switcher.Switch(map);
        return switcher;
    }

    /// <summary>A racer's collider: a body that moves, tagged as the race tags its machines.</summary>
    static Transform Racer(string tag)
    {
        // Unity rejects a tag that is not in the project's tag list, so only "Player" and "NPC"
        // are passed here.
        var go = new GameObject(tag) { tag = tag };
        // In 2D physics at least one collider of a pair needs a Rigidbody2D to raise trigger
        // events. Zero gravity keeps the body where Touch puts it.
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        // The park position is far from every map object, so a racer touches nothing between calls
        // to Touch.
        go.transform.position = new Vector3(-500f, -500f, 0f);
        return go.transform;
    }

    /// <summary>
    /// LINQ First throws if the deployed map has no object of that kind.
    /// </summary>
    static MO First(MapObjectManagerSwitcher switcher, eMapObject kind) =>
        switcher.editableMapObjectManager.mapObjects.First(mo => mo.mapObjectEnum == kind);

    static void Touch(Play play, Transform racer, MO mo)
    {
        // Two frames on the object and two frames away give physics time to report both the enter
        // and the exit. This lets a second Touch of the same object count as a new hit, as the
        // repeated beam hit below expects.
        racer.position = mo.transform.position;
        play.Run("frames 2");
        racer.position = new Vector3(-500f, -500f, 0f);
        play.Run("frames 2");
    }

    [Fact]
    public void HitsGoToTheirCategorysListenerAndWhatARacerPicksUpGoesUntilTheMapIsDeployedAgain()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var switcher = Open(play, 2010);
        Transform player = Racer("Player"), npc = Racer("NPC");
        MO coin = First(switcher, eMapObject.item_two), beam = First(switcher, eMapObject.obstacle_three);
        MO treasure = First(switcher, eMapObject.treasure_one), reserve = First(switcher, eMapObject.reserve_one);

        Touch(play, player, coin);
        Touch(play, npc, beam);
        // The beam is heard twice and stays active, while the coin, treasure and reserve go
        // inactive after one hit each.
        Touch(play, npc, beam);
        Touch(play, player, treasure);
        Touch(play, player, reserve);
        Assert.Equal(new[] { "item item_two", "obstacle obstacle_three", "obstacle obstacle_three", "treasure treasure_one", "reserve reserve_one" }, heard);
        Assert.False(coin.gameObject.activeSelf || treasure.gameObject.activeSelf || reserve.gameObject.activeSelf);
        Assert.True(beam.gameObject.activeSelf);

        // Something that is no racer (the ground's edge, say) takes nothing away.
        var ground = new GameObject("Ground").AddComponent<BoxCollider2D>();
        // This collider has no racer tag and no body of its own, and item_one must stay active
        // under it.
        ground.size = new Vector2(1f, 1f);
        ground.transform.position = First(switcher, eMapObject.item_one).transform.position;
        play.Run("frames 2");
        Assert.True(First(switcher, eMapObject.item_one).gameObject.activeSelf);

        // The position is saved to check that redeploying restores the coin in place rather than
        // somewhere new.
        Vector3 where = coin.transform.position;
        switcher.editableMapObjectManager.DeployFirstObjects();
        Assert.True(coin.gameObject.activeSelf && treasure.gameObject.activeSelf);
        Assert.Equal(where, coin.transform.position);
        // Map 2010 puts its red docans at x 300, 1200 and 2100, and map 2011 puts each one 50
        // further along.
        Assert.Equal(new[] { 300f, 1200f, 2100f }, switcher.GetRedDocanPositions().Select(p => p.x));

        switcher.Switch(2011);
        Assert.Equal(new[] { 350f, 1250f, 2150f }, switcher.GetRedDocanPositions().Select(p => p.x));
        switcher.Switch(9999);
        // With map number 9999, after one frame no active MO is left and there are no red docan
        // positions at all.
        play.Run("frames 1");
        Assert.Empty(Object.FindObjectsOfType<MO>());
        Assert.Null(switcher.GetRedDocanPositions());
    }

    [Fact]
    public void ABonusBoxOpensOnAHitAndLetsItsCoinsOutOneByOne()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var switcher = Open(play, 2010);
        Transform player = Racer("Player");
        var bonus = (MOBonusItem)First(switcher, eMapObject.bonus_one);
        // Passing true includes inactive children, so the box's coins are found while they are
        // still hidden.
        MO[] coins = bonus.GetComponentsInChildren<MO>(true).Where(mo => mo != bonus).ToArray();
        Assert.All(coins, c => Assert.False(c.gameObject.activeSelf));

        Touch(play, player, bonus);
        Assert.False(bonus.gameObject.activeSelf);
        // Hitting the box adds nothing to heard, and no coin is out yet.
        Assert.Equal(0, coins.Count(c => c.gameObject.activeInHierarchy));
        // After 0.3 s one coin is out, and after another 1.3 s (1.6 s in all) every coin is out.
        play.Run("wait 0.3");
        Assert.Equal(1, coins.Count(c => c.gameObject.activeInHierarchy));
        play.Run("wait 1.3");
        Assert.All(coins, c => Assert.True(c.gameObject.activeInHierarchy));

        Touch(play, player, coins[0]);
        // A released coin reports through the item listener as item_one.
        Assert.Equal(new[] { "item item_one" }, heard);
        Assert.False(coins[0].gameObject.activeInHierarchy);

        // Two racers hit it in the same step; deployed again and hit once more, it lets its coins
        // out again.
        switcher.editableMapObjectManager.DeployFirstObjects();
        // A second body tagged "Player" lets two racers enter the box in the same physics step.
        Transform other = Racer("Player");
        player.position = other.position = bonus.transform.position;
        play.Run("frames 2");
        player.position = other.position = new Vector3(-500f, -500f, 0f);
        play.Run("wait 2");
        switcher.editableMapObjectManager.DeployFirstObjects();
        Touch(play, player, bonus);
        play.Run("wait 1.6");
        // After the double hit, a redeploy and a single hit, the box still lets every coin out
        // within 1.6 s.
        Assert.All(coins, c => Assert.True(c.gameObject.activeInHierarchy));
    }

    [Fact]
    public void RandomBeamsAreMadeForTerrainChunksAndGoWithTheirChunk()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var switcher = Open(play, 2010);
        // A fixed seed makes the random beam count the same on every run.
        Random.InitState(3);
        var chunks = Enumerable.Range(0, 20).Select(i => new GameObject("Chunk" + i)).ToArray();
        foreach (var chunk in chunks)
        {
            // Every chunk name is 6 or 7 characters long, so x is 60 or 70 and y is 5. The beams
            // are expected at y 8.
            switcher.GenerateRandomObjects(new RandomMapObjectManager.Parameter { terrain = eTerrain.magma, position = new Vector3(chunk.name.Length * 10f, 5f, 0f), chunkObject = chunk });
        }
        // Only randomly generated objects carry a chunk, so this leaves out the prefab's own map
        // objects.
        MO[] Beams() => Object.FindObjectsOfType<MO>().Where(mo => mo.belongingChunkObject != null).ToArray();
        MO[] made = Beams();
        // Out of 20 magma chunks, between 2 and 12 beams are expected with this seed.
        Assert.InRange(made.Length, 2, 12);
        Assert.All(made, mo => Assert.Equal(eMapObject.obstacle_eight, mo.mapObjectEnum));
        Assert.All(made, mo => Assert.Equal(8f, mo.transform.position.y));

        GameObject withBeam = made[0].belongingChunkObject;
        // Deleting by chunk leaves none of that chunk's beams active, while other chunks' beams
        // still take hits.
        switcher.DeleteRandomObjects(withBeam);
        Assert.DoesNotContain(Beams(), mo => mo.belongingChunkObject == withBeam && mo.gameObject.activeSelf);

        Transform npc = Racer("NPC");
        Touch(play, npc, Beams().First(mo => mo.gameObject.activeSelf));
        Assert.Equal(new[] { "obstacle obstacle_eight" }, heard);

        switcher.Switch(2011);
        // Switching maps also leaves no random beam active.
        Assert.DoesNotContain(Beams(), mo => mo.gameObject.activeSelf);
    }
}
