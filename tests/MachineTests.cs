/*
 * Exercises the race machines offline, without the race scene's main script. Race must come first:
 * it sets offline mode, opens the boot, camera, effect and any requested service prefabs, makes
 * the tagged player root, and hooks the static add and remove callbacks so every machine lands in
 * the race data's character list. Machine places a machine prefab, and Npcs builds the spawner and
 * regulator; both rely on that root and on the race data instance that Race captured. Drive and
 * the second Race overload then make the per-frame calls between frames, and the cases check
 * speed, items, pits, NPC lanes, goals, RPCs, HP, missiles, nets and steering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using UniRx;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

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
        // Set before BootStrap opens, so the boot copies offline mode into the race data.
        GlobalData.Instance.isOfflineSinglePlayMode = true;
        play.Run(new[] { "BootStrap", "MainCamera", "FxHandler" }.Concat(prefabs).Select(p => "open Prefabs/Others/" + p).ToArray());
        // Machine parents players under this tagged root, and Npcs hands it to the regulator as
        // the players' parent.
        new GameObject("PCharacters").tag = "PCharactersRoot";
        GameSceneData data = GameSceneData.Instance;
        // The lambdas capture this data instance, so a race data replaced later would not get
        // these additions or removals.
        EntityCharacter.onAdded = c => data.allCharacters.Add(c);
        EntityCharacter.onRemoved = c => data.allCharacters.Remove(c);
        return play;
    }

    /// <summary>A machine placed as GameSceneMain (the player) and NPCSpawnerManager place them offline.</summary>
    static T Machine<T>(Play play, int machineId, float x, float y, string name) where T : EntityCharacter
    {
        // Only players get a parent; an NPC placed here stays at the scene root, outside the
        // NPCharacters root that Npcs makes.
        Transform root = typeof(T) == typeof(PCharacter) ? GameObject.FindWithTag("PCharactersRoot").transform : null;
        var machine = Object.Instantiate(ResourcesWrapper.Load<GameObject>("Prefabs/Machines/" + typeof(T).Name),
            new Vector3(x, y, 0f), Quaternion.identity, root).GetComponent<T>();
        machine.machineId = machineId;
        machine.name = name;
        // Two frames let the machine start and load its model before the caller reads its state.
        play.Run("frames 2");
        return machine;
    }

    /// <summary>GameSceneMain's per-frame speed and HP calls for one machine, with a held key.</summary>
    static void Drive(Play play, EntityCharacter machine, float seconds, eTerrain terrain, Action key = null)
    {
        // Runs seconds times the frame rate iterations, truncated by the less-than test: at 30
        // frames a second, 0.1 s runs i = 0, 1, 2, which is three frames.
        for (int i = 0; i < seconds * PlayerLoop.FramesPerSecond; i++)
        {
            // The key action runs before the speed and HP updates in each frame, as if the key
            // were held down.
            key?.Invoke();
            machine.CalculateMeterPerSecondOnUpdate(terrain);
            machine.HPDecreaseOnUpdate(terrain);
            play.Run("frames 1");
        }
    }

    /// <summary>The item wiring of GameSceneMain: missiles, nets and dropped items.</summary>
    static void WireItems(params EntityCharacter[] machines)
    {
        // Only an object carrying a character takes damage: the attack is doubled when the shooter
        // is big, and the target then drops an item to the shooter.
        MissileHandler.onHit = missile =>
        {
            var target = missile.hitObject.GetComponent<EntityCharacter>();
            if (target == null) return;
            target.Damaged(missile.attack * (missile.srcEntityCharacter.isBig ? 2f : 1f));
            target.DropItem(missile.srcEntityCharacter);
        };
        NetHandler.onHitCharacter = (net, character) =>
        {
            character.DropItem(net.srcEntityCharacter);
            // A caught character drops an item to the net's user and is slowed to 0.3 for 3
            // seconds; the net case below sees the release between 2.9 and 3.1 seconds.
            character.CapturedByNet(0.3f, 3);
        };
        foreach (EntityCharacter c in machines)
        {
            // Since C# 5, each foreach pass has its own c, so each machine's callbacks act on that
            // machine.
            c.onShoot = target => MissileHandler.Shoot(MissileHandler.eMissile.m01, c.rigidbody2d.velocity, c, target, c.transform.localScale.x);
            c.onUseNet = position => NetHandler.UseNet(c, position, c.modelCenterTransform.localScale.x);
            c.onDropItem = (thief, item) =>
            {
                // The dropped item's icon flies from the victim to the thief, then the item is
                // given to the thief.
                ItemGetHandler.Absorb(thief.modelCenterTransform, c.modelCenterTransform, item);
                thief.GetItem(item);
            };
        }
    }

    /// <summary>
    /// Returns the first active object with exactly this name, clones included, or null when there
    /// is none.
    /// </summary>
    static GameObject Active(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    [Fact]
    public void AMachineLoadsItsModelAndDrivesByGearTerrainAndKeys()
    {
        using var play = Race();
        PCharacter player = Machine<PCharacter>(play, 3, 0f, 30f, "Player");
        // Machine 3 is expected to have 90 max HP and a five-gear box that starts in gear 1.
        Assert.Equal((true, 90f, eGearType.gear_5, 1, "Player"), (player.isStartDone, player.maxHPProperty.Value,
            player.gearTypeProperty.Value, player.nowGearProperty.Value, player.tag));
        Assert.NotNull(player.transform.Find("root"));

        // Gear 1 on sand: 30 × 0.4 (the gear table) × 1.1 (the machine's sand).
        Drive(play, player, 3f, eTerrain.suna);
        Assert.Equal(13.2f, player.currentSpeedProperty.Value, 2);
        // Three seconds at no more than 13.2 moves the machine at most 39.6 from x 0, so the 25 to
        // 40 range expects it to be close to full speed for most of that time.
        Assert.InRange(player.transform.position.x, 25f, 40f);
        player.RightKeyClicked();
        Drive(play, player, 3f, eTerrain.suna);
        Assert.Equal(2, player.nowGearProperty.Value);
        // 30 × 0.55 × 1.1 = 18.15 in gear 2.
        Assert.Equal(30f * 0.55f * 1.1f, player.currentSpeedProperty.Value, 2);
        // Shifting down cuts the speed at once to gear 1's sand cap.
        player.LeftKeyClicked();
        // The speed is read without running a frame and equals 30 × 0.4 = 12.
        Assert.Equal(12f, player.actorComponent.currentSpeed, 2);

        float y = player.transform.position.y;
        // Holding up for 1 second raises y by more than 1, and holding down for 2 seconds lowers
        // it by more than 1.
        Drive(play, player, 1f, eTerrain.suna, player.UpKeyMotionOnUpdate);
        Assert.True(player.transform.position.y > y + 1f);
        y = player.transform.position.y;
        Drive(play, player, 2f, eTerrain.suna, player.DownKeyMotionOnUpate);
        Assert.True(player.transform.position.y < y - 1f);
    }

    [Fact]
    public void ItemsMissileDashNetAndGiant()
    {
        using var play = Race("MissileHandler", "NetHandler", "ItemGetHandler");
        PCharacter player = Machine<PCharacter>(play, 1, 0f, 30f, "Player");
        NPCharacter npc = Machine<NPCharacter>(play, 1, 15f, 30f, "NPC0");
        GameSceneData data = GameSceneData.Instance;
        // Item 3 is the one the player is expected to receive when the NPC is hit.
        data.npcItemList.Add(3);
        WireItems(player, npc);
        // A fixed seed makes any random choice in the shot or the drop repeat from run to run.
        Random.InitState(2);

        Assert.True(player.Shoot());
        // Allows up to 45 frames for the missile to reach the NPC 15 units ahead, stopping early
        // once it is gone.
        for (int i = 0; i < 45 && Active("Missile01(Clone)") != null; i++) play.Run("frames 1");
        Assert.Null(Active("Missile01(Clone)"));
        // 100 / defence 50 × attack 20; the NPC drops its item to the shooter.
        Assert.Equal((60f, 3), (npc.currentHPProperty.Value, data.itemList.Single()));
        Assert.NotNull(Active("DropItemIcon(Clone)"));
        play.Run("wait 1");
        // The drop icon's flight finishes within a second.
        Assert.Null(Active("DropItemIcon(Clone)"));

        Assert.True(player.Dash(MySetting.MaxDashDuration));
        play.Run("frames 3");
        // Three frames into the dash, the speed is the sand cap times the dash multiplier.
        Assert.Equal(player.sunaMaxSpeed * MySetting.DashSpeedMultiplier, player.actorComponent.currentSpeed, 2);

        Assert.True(player.UseNet());
        play.Run("frames 2");
        // The net's user keeps full speed, since it is not caught by its own net.
        Assert.Equal(1f, player.actorComponent.currentSpeedMultiplier);
        Transform nets = GameObject.Find("NetHandler").transform;
        // Moving the NPC onto the first net catches it within two frames, and the net is then
        // removed.
        npc.transform.position = nets.GetChild(0).position;
        play.Run("frames 2");
        Assert.Equal(0.3f, npc.actorComponent.currentSpeedMultiplier);
        Assert.Empty(nets.Cast<Transform>());

        Assert.True(player.Giant());
        // A second Giant while the first is still running is refused.
        Assert.False(player.Giant());
        play.Run("wait 3");
        // The machine is big at scale 3 after 3 seconds and back to scale 1 by 7.5 seconds.
        Assert.Equal((true, 3f), (player.isBig, player.transform.localScale.x));
        play.Run("wait 4.5");
        Assert.Equal((false, 1f), (player.isBig, player.transform.localScale.x));
    }

    [Fact]
    public void PitsAppearTakeThePlayerInTimeOutAndTheSupplyRestoresAStoppedMachine()
    {
        using var play = Race("EmergencyPitHandler");
        PCharacter player = Machine<PCharacter>(play, 1, 0f, 30f, "Player");
        // The race data gets the player and empty values before the pit controller is opened.
        GameSceneData.Instance.DoNotForgetToSetField(player, new UniRx.ReactiveProperty<int>(), new int[0], new int[0]);
        play.Run("open Prefabs/Others/EmergencyPitController", "frames 2");

        player.transform.position = new Vector3(601f, 30f, 0f);
        play.Run("frames 1");
        GameObject first = Active("EmergencyPit(Clone)");
        // Vector3's == compares within a small tolerance, which an exact Assert.Equal on floats
        // would not.
        Assert.True(first.transform.position == new Vector3(606f, 35f, 0f));
        // Two pits at once: entering the second leaves the first to go after its own time-out.
        player.transform.position = new Vector3(1201f, 30f, 0f);
        play.Run("frames 1");
        GameObject second = Object.FindObjectsOfType<EmergencyPit>().Single(p => p.gameObject != first).gameObject;
        player.transform.position = second.transform.position;
        // Entering the second pit opens the pit-in UI and hides that pit, while the first waits
        // for its own time-out within the next 10 seconds.
        play.Run("frames 2");
        Assert.NotNull(Object.FindObjectOfType<UI.UIPitinController>());
        Assert.True(first.activeSelf && !second.activeSelf);
        play.Run("wait 10");
        Assert.False(first.activeSelf);
        // The pit UI is closed before the supply part.
        UIHandler.Pop();
        play.Run("frames 1");

        // A stopped machine gets the supply animation, and full HP when it ends (GameSceneMain's wiring).
        player.isStayProperty.Where(stay => stay)
            .SelectMany(_ => EmergencyPitHandler.SupplyEnergy(player.modelCenterTransform, true))
            .Subscribe(_ => player.HPRecover(1));
        player.Pressed();
        play.Run("frames 2");
        Assert.NotNull(Active("PitEmergency(Clone)"));
        // The supply effect is gone within 5.5 seconds.
        play.Run("wait 5.5");
        Assert.Null(Active("PitEmergency(Clone)"));
        Assert.Equal(100f, player.currentHPProperty.Value);
    }

    /// <summary>
    /// Sets a public or non-public instance field by name; if the field does not exist, GetField
    /// returns null and SetValue throws a NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

    /// <summary>The NPC parts of the race scene: their root, the start, the spawner on the terrain and the survey.</summary>
    static (NPCSpawnerManager, NPCRegulator) Npcs(float goalX, params int[] machines)
    {
        var root = new GameObject("NPCharacters") { tag = "NPCharacterRoot" };
        // The start's y of 30 is the base for the lanes checked below: 26.5, 23 and 16 are 3.5, 7
        // and 14 under it.
        new GameObject("Start") { tag = "StartPosition" }.transform.position = new Vector3(0f, 30f, 0f);
        var terrains = new GameObject("Terrains").AddComponent<TerrainManagerSwitcher>();
        // Course 2010's terrain, whose first trap is used in the last steering check.
        terrains.Switch(2010);
        var spawner = new GameObject("NPCSpawner").AddComponent<NPCSpawnerManager>();
        Set(spawner, "terrainManagerSwitcher", terrains);
        // One NPC is spawned per machine id given, named NPC0 onward, with the goal at goalX.
        spawner.DebugSetUpField(machines, false, goalX);
        var regulator = new GameObject("NPCRegulator").AddComponent<NPCRegulator>();
        regulator.CamerasParent = Camera.main.gameObject;
        regulator.PlayersParent = GameObject.FindWithTag("PCharactersRoot");
        regulator.NPCsParent = root;
        // The net handler, when opened, becomes the objects parent, otherwise a new empty object
        // does.
        regulator.ObjectsParent = GameObject.Find("NetHandler") ?? new GameObject("Objects");
        regulator.TerrainsParent = new GameObject("MapObjects");
        // A fresh clock starting at 0, which the second Race overload advances.
        GameSceneData.Instance.gameTimeProperty = new ReactiveProperty<int>();
        return (spawner, regulator);
    }

    /// <summary>GameSceneMain's per-frame NPC update and race clock.</summary>
    static void Race(Play play, NPCSpawnerManager spawner, float seconds)
    {
        for (int i = 0; i < seconds * PlayerLoop.FramesPerSecond; i++)
        {
            spawner.OnUpdate();
            // The clock holds whole seconds of Time.time, truncated, so 7.9 s reads 7.
            GameSceneData.Instance.gameTimeProperty.Value = (int)Time.time;
            play.Run("frames 1");
        }
    }

    [Fact]
    public void NpcsStartLockedOnTheirLanesDriveReachTheGoalAndAreRanked()
    {
        using var play = Race();
        var (spawner, _) = Npcs(250f, 1, 5, 3);
        Random.InitState(3);
        spawner.SpawnOnStartPosition();
        play.Run("frames 2");
        NPCharacter[] npcs = Object.FindObjectsOfType<NPCharacter>().OrderBy(n => n.name).ToArray();
        Assert.Equal(new[] { "NPC0", "NPC1", "NPC2" }, npcs.Select(n => n.name));
        // Two lanes under the start, then behind the player's lane.
        Assert.Equal(new[] { 26.5f, 23f, 16f }, npcs.Select(n => n.transform.position.y));
        Assert.All(npcs, n => Assert.True(n.isLock && n.isStartDone && n.tag == "NPC"));
        Race(play, spawner, 2f);
        // While locked, every NPC stays at x 0 for 2 seconds.
        Assert.All(npcs, n => Assert.Equal(0f, n.transform.position.x));

        spawner.UnLockAll();
        Race(play, spawner, 12f);
        // Surveyed from 7 s on, each holds its cruising depth, 2 to 12 under the ground line.
        Assert.All(npcs, n => Assert.InRange(n.transform.position.y, 29.4f, 40.6f));
        List<RankingModel> ranking = GameSceneData.Instance.rankingModels;
        // Adds a second at a time, at most 20 times, until all three have passed the goal at x
        // 250.
        for (int i = 0; i < 20 && ranking.Count < 3; i++) Race(play, spawner, 1f);
        Assert.Equal(3, ranking.Count);
        // The ranking list is kept in goal-time order.
        Assert.Equal(ranking.OrderBy(r => r.goalTime).Select(r => r.name), ranking.Select(r => r.name));
        // NPC1 came from machine 5, the second id given, and is not the player.
        Assert.Equal((5, false), ranking.Where(r => r.name == "NPC1").Select(r => (r.machineId, r.isOwnPlayer)).Single());
    }

    [Fact]
    public void DoGoalRanksByGoalTimeOnceAndTheRpcsReachTheMachine()
    {
        using var play = Race();
        GameSceneData data = GameSceneData.Instance;
        // The clock reads 40 when the player reaches the goal.
        data.gameTimeProperty = new ReactiveProperty<int>(40);
        PCharacter player = Machine<PCharacter>(play, 2, 0f, 30f, "Player");
        // Online a machine comes from the network with its machine and name in the instantiation data.
        var rival = MonobitEngineBase.MonobitNetwork.Instantiate("Prefabs/Machines/NPCharacter", new Vector3(5f, 25f, 0f),
            Quaternion.identity, 0, new object[] { 4, "Rival" }).GetComponent<NPCharacter>();
        play.Run("frames 2");
        // Distinct view ids show that the player and the network instance were registered
        // separately.
        Assert.Equal((4, "Rival", true), (rival.machineId, rival.name, player.monobitView.viewID != rival.monobitView.viewID));

        player.DoGoal();
        data.gameTimeProperty.Value = 35;
        rival.DoGoal();
        // The rival is ranked first at 35 although it reached the goal after the player, and its
        // second DoGoal adds no entry, so the ranking is by time with each machine listed once.
        rival.DoGoal();
        Assert.Equal(new[] { ("Rival", 35, false), ("Player", 40, true) }, data.rankingModels.Select(r => (r.name, r.goalTime, r.isOwnPlayer)));
        Assert.True(player.isGoal && rival.isGoal);

        // The RPCs target all clients including this one, and their values are checked at once
        // without running a frame.
        player.monobitView.RPC("RPCUpdateStatus", MonobitEngine.MonobitTargets.All, 50f, 123, false);
        player.monobitView.RPC("RPCMapChanged", MonobitEngine.MonobitTargets.All, player.monobitView.viewID, 2);
        Assert.Equal((50f, 123, 2), (player.currentHPProperty.Value, player.mgmProperty.Value, player.mapId));
    }

    [Fact]
    public void HpDrainsStaminaCountsFromTheStartAndTheDiveBackWaitsForANetToEnd()
    {
        using var play = Race();
        // Machine 1: stamina 40, 24 a second on plain ground; placed at x 100.
        PCharacter player = Machine<PCharacter>(play, 1, 100f, 30f, "Player");
        Drive(play, player, 1.5f, eTerrain.none);
        // At 24 a second, 1.5 seconds uses 36 of the 40 stamina, so HP stays full; by 3 seconds
        // the stamina has run out and HP is down to 99.
        Assert.Equal(100f, player.currentHPProperty.Value);
        Drive(play, player, 1.5f, eTerrain.none);
        Assert.Equal(99f, player.currentHPProperty.Value);
        Drive(play, player, 0.1f, eTerrain.magma);
        // 0.1 s is three frames on magma, each taking 1.2 HP.
        Assert.Equal(99f - 3 * 1.2f, player.currentHPProperty.Value, 3);

        var chain = new List<int>();
        player.onGoBackChain = chain.Add;
        player.CapturedByNet(0.3f, 1f);
        // Caught for 1 second, so a dive-back press during the catch is refused.
        player.CenterKeyClicked();
        Assert.False(player.isBack);
        play.Run("wait 1.1");
        // After 1.1 seconds the catch is over and the press is taken; 1.5 seconds later the
        // machine is back at z 20.
        player.CenterKeyClicked();
        play.Run("wait 1.5");
        Assert.Equal((true, 20f), (player.isBack, player.transform.position.z));
        play.Run("wait 3");
        // The chain callback gets 0, 1, 2 and 3 in that order over the dive and the return.
        Assert.Equal((false, 0f, "0123"), (player.isBack, player.transform.position.z, string.Concat(chain)));

        // Steering up near the ground line jumps out; it lands on the line, losing HP above ground.
        player.transform.position = new Vector3(200f, 41f, 0f);
        Drive(play, player, 0.5f, eTerrain.suna, player.UpKeyMotionOnUpdate);
        Assert.True(player.transform.position.y > 42f && player.actorComponent.isMoreThanEqualGround);
        Drive(play, player, 3f, eTerrain.suna);
        Assert.Equal(42.5f, player.transform.position.y, 2);
        Assert.True(player.currentHPProperty.Value < 90f);
    }

    [Fact]
    public void AMissileThatLosesItsTargetOrTimeEndsWithoutAHit()
    {
        using var play = Race("MissileHandler");
        PCharacter player = Machine<PCharacter>(play, 1, 0f, 30f, "Player");
        // With no other machine present, Shoot finds no target and returns false.
        Assert.False(player.Shoot());
        NPCharacter far = Machine<NPCharacter>(play, 1, 300f, 30f, "Far");
        NPCharacter near = Machine<NPCharacter>(play, 1, 20f, 10f, "Near");
        WireItems(player, far, near);
        var ends = new List<string>();
        // These replace the hit handler that WireItems set, so hits and time-outs are only
        // recorded.
        MissileHandler.onTimedOut = m => ends.Add("out");
        MissileHandler.onHit = m => ends.Add("hit");
        Assert.True(player.Shoot());
        play.Run("frames 3");
        // Destroying the target ends its missile as a time-out and not as a hit.
        Object.Destroy(near.gameObject);
        play.Run("frames 2");
        Assert.Equal(new[] { "out" }, ends);
        player.transform.position = new Vector3(0f, 30f, 0f);
        Assert.True(player.Shoot());
        // The second missile reaches no one and times out between 3.9 and 4.1 seconds, leaving the
        // far NPC at full HP.
        play.Run("wait 3.9");
        Assert.Single(ends);
        play.Run("wait 0.2");
        Assert.Equal(new[] { "out", "out" }, ends);
        Assert.Equal(100f, far.currentHPProperty.Value);
    }

    [Fact]
    public void ANetSparesItsUserHoldsItsCatchForItsTimeAndGoesAfterItsOwn()
    {
        using var play = Race("NetHandler");
        PCharacter player = Machine<PCharacter>(play, 1, 0f, 30f, "Player");
        NPCharacter npc = Machine<NPCharacter>(play, 1, 50f, 30f, "NPC0");
        WireItems(player, npc);
        bool released = false;
        npc.onUnCapturedByNet = () => released = true;
        player.UseNet();
        player.transform.position = new Vector3(0f, 10f, 0f);
        // The second net is laid at y 10, away from the first; after the catch one net remains,
        // and it goes within another 27 seconds.
        player.UseNet();
        play.Run("frames 2");
        Assert.Equal(1f, player.actorComponent.currentSpeedMultiplier);
        Transform nets = GameObject.Find("NetHandler").transform;
        npc.transform.position = nets.GetChild(0).position;
        // 2.9 seconds into the 3-second catch, the NPC is still slowed and not released.
        play.Run("wait 2.9");
        Assert.Equal((1, 0.3f, false), (nets.childCount, npc.actorComponent.currentSpeedMultiplier, released));
        play.Run("wait 0.2");
        Assert.Equal((1f, true), (npc.actorComponent.currentSpeedMultiplier, released));
        play.Run("wait 27");
        Assert.Equal(0, nets.childCount);
    }

    [Fact]
    public void TheSurveyGoesOnWhenAnNpcIsGoneAndNpcsSteerAroundWhatIsAhead()
    {
        using var play = Race("NetHandler");
        var (spawner, regulator) = Npcs(1000f, 1, 1);
        // The traps of course 2010 are read on a phone set to a comma-decimal language.
        new GameObject("Terrain2010(Clone)").transform.SetParent(regulator.TerrainsParent.transform);
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The culture is switched only around the spawn and restored right after, so only what is
        // read while spawning sees the comma decimal separator.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        spawner.SpawnOnStartPosition();
        play.Run("frames 2");
        System.Globalization.CultureInfo.CurrentCulture = culture;
        NPCharacter back = GameObject.Find("NPCharacters/NPC0").GetComponent<NPCharacter>();
        NPCharacter ahead = GameObject.Find("NPCharacters/NPC1").GetComponent<NPCharacter>();
        // NPC1 is moved 10 ahead on the second lane.
        ahead.transform.position = new Vector3(10f, 23f, 0f);
        Camera.main.transform.position = new Vector3(100f, 30f, -30f);
        // 7.3 seconds passes the 7-second start of the survey.
        play.Run("wait 7.3");
        // The camera far ahead speeds up the one behind, not the leader.
        Assert.Equal((1.2f, 1f), (back.actorComponent.maxSpeedMultiplier, ahead.actorComponent.maxSpeedMultiplier));
        Object.Destroy(ahead.gameObject);
        play.Run("wait 0.3");
        // Once the leader is destroyed, the survey goes on and the remaining NPC falls back to the
        // normal speed multiplier of 1.
        Assert.Equal(1f, back.actorComponent.maxSpeedMultiplier);
        Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception"));

        // A hazard ahead and below: it passes over it; above: under it.
        back.isLock = false;
        back.SetSurvey(0, 0f, 0f, 0, 0f, 0f, 0x04, back.transform.position.x + 4f, back.transform.position.y - 1f);
        play.Run("frames 1");
        Assert.Equal(Actor.MovingMotion.Upward, back.actorComponent.currentMovingMotion);
        back.SetSurvey(0, 0f, 0f, 0, 0f, 0f, 0x04, back.transform.position.x + 4f, back.transform.position.y + 1f);
        play.Run("frames 1");
        Assert.Equal(Actor.MovingMotion.Downward, back.actorComponent.currentMovingMotion);

        // Just under and before the map's first trap (240.8, 26.8), found by the survey, it dives
        // under it, where its cruising depth would take it up.
        back.transform.position = new Vector3(236f, 26f, 0f);
        play.Run("wait 0.2");
        Assert.Equal(Actor.MovingMotion.Downward, back.actorComponent.currentMovingMotion);
    }
}
