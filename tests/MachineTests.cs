using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The machines as the race scene joins them, offline: the race's services opened from their
/// prefabs into a scene, the machines placed and wired as GameSceneMain places and wires them, and
/// GameSceneMain's per-frame calls made between frames.
/// </summary>
public class MachineTests
{
    static Play Race(params string[] prefabs)
    {
        var play = new Play(UnityConstants.Scenes.DebugSettings);
        GlobalData.Instance.isOfflineSinglePlayMode = true;
        play.Run(new[] { "BootStrap", "MainCamera", "FxHandler" }.Concat(prefabs).Select(p => "open Prefabs/Others/" + p).ToArray());
        new GameObject("PCharacters").tag = "PCharactersRoot";
        GameSceneData data = GameSceneData.Instance;
        EntityCharacter.onAdded = c => data.allCharacters.Add(c);
        EntityCharacter.onRemoved = c => data.allCharacters.Remove(c);
        return play;
    }

    static PCharacter Player(Play play, int machineId, float x, float y)
    {
        Transform root = GameObject.FindWithTag("PCharactersRoot").transform;
        var player = Object.Instantiate(ResourcesWrapper.Load<GameObject>("Prefabs/Machines/PCharacter"),
            new Vector3(x, y, 0f), Quaternion.identity, root).GetComponent<PCharacter>();
        player.machineId = machineId;
        player.name = "Player" + machineId;
        play.Run("frames 2");
        return player;
    }

    /// <summary>GameSceneMain's per-frame speed and HP calls for one machine, with a held key.</summary>
    static void Drive(Play play, EntityCharacter machine, float seconds, eTerrain terrain, Action key = null)
    {
        for (int i = 0; i < seconds * PlayerLoop.FramesPerSecond; i++)
        {
            key?.Invoke();
            machine.CalculateMeterPerSecondOnUpdate(terrain);
            machine.HPDecreaseOnUpdate(terrain);
            play.Run("frames 1");
        }
    }

    [Fact]
    public void AMachineLoadsItsModelAndDrivesByGearTerrainAndSteering()
    {
        using var play = Race();
        PCharacter player = Player(play, 3, 0f, 30f);
        Assert.True(player.isStartDone);
        Assert.Equal(90f, player.maxHPProperty.Value);
        Assert.Equal(eGearType.gear_5, player.gearTypeProperty.Value);
        Assert.Equal(1, player.nowGearProperty.Value);
        Assert.NotNull(player.transform.Find("root"));
        Assert.Equal("Player", player.tag);

        // Gear 1 on sand: 30 × 0.4 (the gear table) × 1.1 (the machine's sand).
        Drive(play, player, 3f, eTerrain.suna);
        Assert.Equal(13.2f, player.currentSpeedProperty.Value, 2);
        Assert.InRange(player.transform.position.x, 25f, 40f);
        player.RightKeyClicked();
        Drive(play, player, 3f, eTerrain.suna);
        Assert.Equal(2, player.nowGearProperty.Value);
        Assert.Equal(30f * 0.55f * 1.1f, player.currentSpeedProperty.Value, 2);
        // Shifting down cuts the speed at once to gear 1's sand cap.
        player.LeftKeyClicked();
        Assert.Equal(12f, player.actorComponent.currentSpeed, 2);

        float y = player.transform.position.y;
        Drive(play, player, 1f, eTerrain.suna, player.UpKeyMotionOnUpdate);
        Assert.True(player.transform.position.y > y + 1f);
        y = player.transform.position.y;
        Drive(play, player, 2f, eTerrain.suna, player.DownKeyMotionOnUpate);
        Assert.True(player.transform.position.y < y - 1f);
    }
}
