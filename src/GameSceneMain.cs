/*
 * Runs one race scene, from spawning the local player to saving coins at the goal. Start creates
 * the player, through Monobit when in a room or with a plain Instantiate offline, and wires
 * callbacks on characters, missiles, nets, terrain chunks and map objects. It then waits until the
 * player, every room player and gameData.isReadyToStart are in place before unlocking movement.
 * Each frame, Update handles disconnection, goal crossing, terrain-based speed, dig effects and
 * HP, and LateUpdate re-sorts characters by mgmProperty for rubber-band speed. mapModels is
 * assigned only in DebugSetUpField, so that must run before Start indexes it; touching
 * obstacle_one switches maps through Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MonobitEngine;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UI;

public class GameSceneMain : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Scene managers assigned in the inspector; they are dereferenced without null checks.
	/// </summary>
	[SerializeField] private TerrainManagerSwitcher  terrainManagerSwitcher;
	[SerializeField] private DrawHoleManager         drawHoleManager;
	[SerializeField] private MapObjectManagerSwitcher mapObjectManagerSwitcher;
	[SerializeField] private CameraManager           cameraManager;
	[SerializeField] private PhysicsHoleManager       physicsHoleManager;
	[SerializeField] private NPCSpawnerManager       npcSpawnerManager;
	[SerializeField] private GroundManager groundManager;

	private GameSceneData                  gameData;
	/// <summary>
	/// Local player's character, created in Start; Update, LateUpdate and ShouldPlaySE return early
	/// while it is still null.
	/// </summary>
	private PCharacter                     player;

	private UnityEngine.Transform                    startPositionTransform;

	/// <summary>
	/// Whole seconds since gameData.gameStartTime, written every Update once started; handed to
	/// gameData in Start.
	/// </summary>
	private ReactiveProperty<int> gameTimeProperty = new ReactiveProperty<int>();

	private MapModel[] mapModels;

	/// <summary>
	/// One parameter object, refilled and reused for every new terrain chunk.
	/// </summary>
	private RandomMapObjectManager.Parameter cacheRandomMapObjectManagerParameter;
	private UIMarkerManager uiMarkerManager;
	private UITreasureSlotManager uiTreasureSlotManager;

	/// <summary>
	/// Per-frame scratch fields shared by several methods and callbacks; cacheCharacter in
	/// particular is overwritten by the collision handler and the sort loops, so its value means
	/// nothing between calls.
	/// </summary>
	private Vector3 cachePosition;
	private eTerrain cacheTerrain;
	private eFx      cacheDiggingFx;
	private EntityCharacter cacheCharacter;
	private int             cacheIndex;

	/// <summary>
	/// Position of the obstacle_one object last touched; Reset uses it when fewer than three
	/// characters are ordered.
	/// </summary>
	private Vector3 enterDocanPosition;
	/// <summary>
	/// X coordinate past which the local player counts as finished; also the base for the post-goal
	/// lock distance.
	/// </summary>
	private float goalPositionX;
	/// <summary>
	/// Prize coins per finishing place, with index 0 for first; places beyond its length get
	/// nothing.
	/// </summary>
	private int[] goalPrizeCoinSetting;

	/// <summary>
	/// Index into mapModels for the current map, taken from the room's "rc" parameter or the
	/// offline course selection and stepped by obstacle_one.
	/// </summary>
	private int mapModelsIndex;

	private SoundManager soundManager;

	private GlobalData globalData;
	private List<SDamageLog> debugDamageLog = new List<SDamageLog>();

	[SerializeField] private Material lightMaterial;
	/// <summary>
	/// Every value pushed here is written to lightMaterial.color by the subscription made in Start.
	/// </summary>
	private ReactiveProperty<Color>             lightColorProperty;

	public GameSceneMain()
	{
	}

	private void OnOnCharacterIsAdded(EntityCharacter character)
	{
		// No duplicate check, so a character added twice is listed twice.
		gameData.allCharacters.Add(character);
		if (character is PCharacter) {
			gameData.allPlayers.Add(character);
		}
	}		       
	private void OnOnCharacterIsRemoved(EntityCharacter character)
	{
		// List.Remove drops only the first matching entry.
		gameData.allCharacters.Remove(character);
		if (gameData.allPlayers.Contains(character)) {
			gameData.allPlayers.Remove(character);
		}

	}
	private void OnReset()
	{
		// Shows only characters, and their UI markers, whose mapId matches the player's; Reset
		// calls this after MapChanged, so the new map id is already in place.
		gameData.allCharacters.ForEach((c) =>
		{
			c.AppearOrDisapper(c.mapId == player.mapId);
			uiMarkerManager.AppearOrDisappear(c.modelCenterTransform, c.mapId == player.mapId);
		});
	}

private void OnUpdate()
{
	// Walks backwards over all characters. A finished character is locked while its mgm exceeds
	// goalPositionX plus the lock distance, e.g. goal 1000 and distance D locks it above 1000 + D.
	// Because isLock is reassigned every frame, it would unlock again if mgm fell back below that
	// line.
	var i = gameData.allCharacters.Count;
	while (--i >= 0) {
		cacheCharacter = gameData.allCharacters[i];
		if (cacheCharacter.isGoal) {
			cacheCharacter.isLock = cacheCharacter.mgmProperty.Value > goalPositionX + MySetting.CharacterLockDistanceAfterGoal;
		}
		// 自動ロック処理
	}
}
private void OnLateUpdate()
{
	// Ordering starts only once the player exists and the race is ready.
	if (player == null || !gameData.isReadyToStart) {
		return;
	}
	
	// The shared gameData lists are cleared and refilled in place, so other readers see the new
	// order. This is an insertion sort, ascending by mgm: each character goes before the first
	// entry with a larger value, otherwise at the end. Example: allCharacters [A=5, B=2, C=8],
	// read from the end, gives [C], then [B, C], then [B, A, C]. The last entry is the leader, and
	// a tie lands after the equal entries already placed.
	var aorderedCharacters = gameData.orderedCharacters;
	aorderedCharacters.Clear();
	var i = gameData.allCharacters.Count;
	while (--i >= 0) {
		cacheCharacter = gameData.allCharacters[i];
		for (var j = 0; j < aorderedCharacters.Count; j++) {
			if (cacheCharacter.mgmProperty.Value < aorderedCharacters[j].mgmProperty.Value) {
				aorderedCharacters.Insert(j, cacheCharacter);
				break;
			}
		}
		if (!aorderedCharacters.Contains(cacheCharacter)) {
			aorderedCharacters.Add(cacheCharacter);
		}
	}
	// Same ascending insertion sort, limited to player characters.
	var aorderedPlayers = gameData.orderedPlayers;
	aorderedPlayers.Clear();
	i = gameData.allPlayers.Count;
	while (--i >= 0) {
		cacheCharacter = gameData.allPlayers[i];
		for (var j = 0; j < aorderedPlayers.Count; j++) {
			if (cacheCharacter.mgmProperty.Value < aorderedPlayers[j].mgmProperty.Value) {
				aorderedPlayers.Insert(j, cacheCharacter);
				break;
			}
		}
		if (!aorderedPlayers.Contains(cacheCharacter)) {
			aorderedPlayers.Add(cacheCharacter);
		}
	}
	// スピード調整
	if (player.bUsePositionSpeedAdjust) {
		// Rubber-band speed with hysteresis. If the leader (last entry) is the player, the
		// multiplier is 1. If the leader is ahead by more than startDistance, the player gets
		// upRatio; once the gap drops below endDistance, the multiplier goes back to 1. In
		// between, the previous multiplier is kept. Example with start 50 and end 20: a gap of 60
		// sets upRatio, 35 leaves it as it is, and 10 resets it to 1.
		cacheCharacter = gameData.orderedCharacters[gameData.orderedCharacters.Count - 1];
		if (cacheCharacter == player) {
			// 自機が一位なら
			player.SetMaxSpeedMultiplier(1f); // スピードチェンジ解除
		} else if (cacheCharacter.mgmProperty.Value - player.mgmProperty.Value > gameData.playerDistanceModel.startDistance)
		{
			// 後ろとの距離が開始距離を超えたら広げるだけ広げてキープ
			player.SetMaxSpeedMultiplier(gameData.playerDistanceModel.upRatio); 
		} else if (cacheCharacter.mgmProperty.Value - player.mgmProperty.Value < gameData.playerDistanceModel.endDistance)
		{
			// 縮まったら通常に戻す
			player.SetMaxSpeedMultiplier(1f);
		}
	}
}



	public void DebugSetUpField(int[] npcNos, bool isDisableSpawn, MapModel[] mapModels, float goalPositionX, int[] goalPrizeCoin)
	{
		// In a room with an "rc" parameter, that value picks the course and replaces the
		// goalPositionX argument: 2 gives the long course and any other value the short one.
		// Without "rc", mapModelsIndex is left as it is and the argument is used. Offline, the
		// course comes from GlobalData and the argument is kept.
		if (MonobitNetwork.isConnect && MonobitNetwork.inRoom) {
			if (MonobitNetwork.room.customParameters["rc"] != null) {
				// Unboxing cast; the room value must be stored as an int.
				mapModelsIndex = (int) MonobitNetwork.room.customParameters["rc"];
				if (mapModelsIndex == 2) {
					goalPositionX = MySetting.LongCourseDistance;
				}else{
					goalPositionX = MySetting.ShortCourseDistance;
				}
			}
		}else{
			mapModelsIndex = GlobalData.Instance.CurrentSelectCourse;
		}

		// Course 6 disables jumping; every other course clears the flag, so a value from an
		// earlier race is overwritten.
		if (mapModelsIndex == 6) {
			GlobalData.Instance.bNoJump = true;
		}else{
			GlobalData.Instance.bNoJump = false;
		}
		
		// The final goal X goes to the NPC spawner, this object, gameData and the tagged goal
		// marker, so they all agree.
		npcSpawnerManager.DebugSetUpField(npcNos, isDisableSpawn, goalPositionX);
		this.mapModels = mapModels;
		this.goalPositionX = goalPositionX;
		gameData = GameSceneData.Instance;
		gameData.goalPositionX = goalPositionX;
		GameObject.FindWithTag("GoalPosition").transform.SetXPos(goalPositionX);
		this.goalPrizeCoinSetting = goalPrizeCoin;
	}

	private void Reset(int mapmodelIndex)
	{
		// Clears holes, missiles and effects and switches ground and map objects before the player
		// is placed on the new map.
		var current = mapModels[mapmodelIndex];
		drawHoleManager.ClearHoles();
		groundManager.Switch(current.groundType);
		MissileHandler.Clear();
		FxHandler.Clear();
		

		mapObjectManagerSwitcher.Switch(current.terrainAndMapObjectsNumber);
		var reappearPosition = Vector3.zero;
		var redDocanPositions = mapObjectManagerSwitcher.GetRedDocanPositions();
		// Without red docans, the player reappears at the start position.
		if (redDocanPositions == null) {
			// Debug 用
			Debug.LogError("no red docan");
			reappearPosition = startPositionTransform.position;
		}
		else
		{
			// 一番遠いキャラクターの後ろから一つ手前 の一番近いドカンから登場
			var aorderedCharacter = gameData.orderedCharacters;
			// Puts the player at index 0 of the shared ordered list, which LateUpdate rebuilds
			// next frame. Index Count-2 then names the second-highest mgm among the others.
			// Example: [B, P, C, D] becomes [P, B, C, D], and index 2 gives C.
			gameData.orderedCharacters.Remove(player);
			gameData.orderedCharacters.Insert(0, player);
			Vector3 latecomerPosition;
			// With fewer than three entries, the docan the player entered is the reference point.
			if (aorderedCharacter.Count < 3) {
				latecomerPosition = enterDocanPosition;
			}
			else
			{
				latecomerPosition = gameData.orderedCharacters[aorderedCharacter.Count - 2].modelCenterTransform.position;
			}

			// Linear scan for the red docan nearest the reference point; on equal distances the
			// first one found is kept.
			var minDistance = float.PositiveInfinity;
			var distance = 0f;
			var dropPosition = Vector3.zero;
			foreach (var position in redDocanPositions) {
				distance = Vector3.Distance(position, latecomerPosition);
				if (minDistance > distance) {
					minDistance = distance;
					dropPosition = position;
				}
			}
			reappearPosition = dropPosition;
		}
		// Adds the root-minus-model-center offset, turning a model-center target into a
		// root-transform position.
		reappearPosition += player.transform.position - player.modelCenterTransform.position;
		// Depth matches the PCharactersRoot, as in the spawn in Start.
		reappearPosition.z = GameObject.FindWithTag("PCharactersRoot").transform.position.z;
		player.MapChanged(reappearPosition, mapmodelIndex);
		cameraManager.SetTarget(player.transform, groundManager.transform, player.currentSpeedProperty, player.maxSpeedProperty);
		mapObjectManagerSwitcher.editableMapObjectManager.DeployFirstObjects();
		terrainManagerSwitcher.Switch(current.terrainAndMapObjectsNumber);


		// Start位置の親を隠す
		startPositionTransform.parent.gameObject.SetActive(player.mapId == 0);
		OnReset();
	}


	/// <summary>
	/// character がインスタンス化(Monobit や Localで)された
	/// </summary>
	/// <param name="character"></param>
	private void OnCharacterIsAdded(EntityCharacter character)
	{
		// Starts hole drawing at the character, records it in the gameData lists, then attaches
		// its callbacks and marker.
		drawHoleManager.AddTransform(character.holeDrawPointTransform, DrawHoleManager.DrawHoleType.character, character.transform);
		OnOnCharacterIsAdded(character);

		/// ミサイル発射
		character.onShoot += (targetCharacter) =>
		{
			// The missile inherits the shooter's velocity and facing (localScale.x) and digs holes
			// as it flies.
			var missile = MissileHandler.Shoot(MissileHandler.eMissile.m01, character.rigidbody2d.velocity, character, targetCharacter, character.transform.localScale.x);
			drawHoleManager.AddTransform(missile.transform, DrawHoleManager.DrawHoleType.missile, character.transform);
			cameraManager.MissileZoomOut();
			character.onShootForWipeWindow.Call(missile);
		};

		// キャラクター同士の衝突
		character.onCollided += (Collider2D collider2d) =>
		{
			// A Car crushes this character. Another character's collider damages it at that
			// character's attack per second, doubled when the attacker is big and scaled by
			// deltaTime. Example: attack 10, big, at 60 fps gives about 0.33 per frame.
			switch (collider2d.gameObject.tag)
			{
				case "Car":
					character.Pressed();
					break;
				case "NPC":
				case "Player":
				case "NetworkPlayer":
					if (character.gameObject.tag == "Player") {
						if (ShouldPlaySE()) {
							soundManager.PlaySEIfNotPlaying(eSoundEffect.ID019_Crash);	
						}
					}
					// The hit collider sits two levels below the EntityCharacter root.
					cacheCharacter = collider2d.transform.parent.parent.GetComponent<EntityCharacter>();
					FxHandler.CreateIfNotCreated(eFx.fx_hit_2, character.modelCenterTransform, 1);

					var damage = cacheCharacter.attack * (cacheCharacter.isBig ? 2.0f : 1.0f);
					damage *= Time.deltaTime;
					character.Damaged(damage);
					break;
			}
		};
		
		// Only a change from false to true starts the pit supply sequence; every value it emits
		// restores 1 HP. The bool argument tells whether this is the local player, by viewID. The
		// subscription is disposed with the character's commonDisposables.
		character.isStayProperty
			.DistinctUntilChanged()
			.Where(isstay => isstay)
			.SelectMany(_ => EmergencyPitHandler.SupplyEnergy(character.modelCenterTransform, character.monobitView.viewID == player.monobitView.viewID))
			.Subscribe(_ =>
			{
				character.HPRecover(1);
			}, err =>
			{
				Debug.LogError(err);
			})
			.AddTo(character.commonDisposables);
			
			// NPC markers use Color00 and all other characters Color01.
			var machineColor = eMachineColor.Color01;
			if (character.gameObject.tag == "NPC") {
				machineColor = eMachineColor.Color00;
			}

		uiMarkerManager.AddTraget(character.modelCenterTransform, character.machineId, character.mgmProperty, character.currentHPProperty, character.maxHPProperty.Value, character.name, machineColor);



		/// Net発射しつかまりました
		character.onUseNet = (networksorucepos) =>
		{
			// The onUseNet, onUnCapturedByNet and onDropItem handlers are assigned with "=", so
			// they replace earlier handlers, unlike the "+=" used for onShoot and onCollided.
			var net = NetHandler.UseNet(character, networksorucepos, character.modelCenterTransform.localScale.x);
			character.onUseNetForWipeWindow.Call(net);

		};

		character.onUnCapturedByNet = () =>
		{
			Debug.Log("onUnCapturedByNet");
			// Only the local player's net lock is released, matching the Lock("net") in
			// NetHandler.onHitCharacter.
			if (character.Equals(player)) {
				UIHandler.UnLock("net");
			}
		};
		


		character.onDropItem = (EntityCharacter srcChara, int itemid) =>
		{
			// This character is the one dropping the item; srcChara, the missile or net owner
			// passed to DropItem, receives it through GetItem.
			soundManager.PlaySE(eSoundEffect.ID026_DropItem);

			ItemGetHandler.Absorb(srcChara.modelCenterTransform, character.modelCenterTransform, itemid);
			srcChara.GetItem(itemid);
		};
	}

	/// <summary>
	/// キャラクターが削除された(Monobitやpause menu上のロードで)
	/// </summary>
	/// <param name="character"></param>
	private void OnCharacterIsRemoved(EntityCharacter character)
    {
	    // Clearing these delegates also drops the handlers Start added to the player.
	    character.onShoot = null;
	    character.onCollided = null;
	    character.onUseNet = null;
	    character.onUnCapturedByNet = null;
	    character.onDropItem = null;

		try
		{
		    // Any exception is swallowed, so the steps after a throwing call, list removal
		    // included, are skipped.
		    drawHoleManager.RemoveTransform(character.holeDrawPointTransform);
		    uiMarkerManager.RemoveTarget(character.modelCenterTransform);
		    OnOnCharacterIsRemoved(character);
		    FxHandler.Stop(character.modelCenterTransform);
		}
		catch
		{
			// probably something is already destroyed by scene-change, before EntityCharacter.onRemoved in EntityCharacter.OnDestroy()
			Debug.LogWarning("probably something is already destroyed by scene-change, before EntityCharacter.onRemoved in EntityCharacter.OnDestroy() by Ixsario");
		}
    }

    private void OnCharacterIsAppeared(EntityCharacter character)
    {
	    // Resumes hole drawing for a character shown again; the disappear handler below undoes it.
	    drawHoleManager.AddTransform(character.holeDrawPointTransform, DrawHoleManager.DrawHoleType.character, character.transform);
    }

    private void OnCharacterIsDisppeared(EntityCharacter character)
    {
	    try
	    {
		    drawHoleManager.RemoveTransform(character.holeDrawPointTransform);
		    FxHandler.Stop(character.modelCenterTransform);		    
	    }
	    catch
	    {
		    // probably something is already destroyed by scene-change, before EntityCharacter.disappearWrapper in EntityCharacter.OnDestroy()
		    Debug.LogWarning("probably something is already destroyed by scene-change, before EntityCharacter.OnCharacterIsDisppeared by Ixsario");
	    }
    }

	private void Awake()
	{
		gameData = GameSceneData.Instance;
		// Copies whatever goalPositionX holds now; DebugSetUpField writes the final value again.
		gameData.goalPositionX = goalPositionX;

		globalData = GlobalData.Instance;
		
		// Looked up once here; Start and Reset both depend on it.
		startPositionTransform = GameObject.FindWithTag("StartPosition").transform;
	}

	public bool ShouldPlaySE() {
		// Player sounds are muted before spawn and while the player is locked, that is, during the
		// countdown and after the post-goal lock.
		if (player == null) { return false; }
		if (player.isLock) { return false; }
		return true;
	}

	private IEnumerator Start()
	{
		soundManager = SoundManager.Instance;

		// An existing property is reused; UniRx pushes the current value on Subscribe, so the
		// material gets the color at once.
		if (lightColorProperty == null) {
			lightColorProperty = new ReactiveProperty<Color>(lightMaterial.color);
		}
		lightColorProperty.Subscribe((inColor)=>{
			lightMaterial.color = inColor;
		});

		// The marker manager must exist before the static hooks are set, because
		// OnCharacterIsAdded uses it.
		uiMarkerManager = UIHandler.Push<UI.UIMarkerManager>(eUI.game_marker);
		
		// Static hooks, so only one scene owner is served; OnDestroy clears them.
		EntityCharacter.onAdded    = OnCharacterIsAdded;
		EntityCharacter.onRemoved  = OnCharacterIsRemoved;
		EntityCharacter.onAppear   = OnCharacterIsAppeared;
		EntityCharacter.onDisappear = OnCharacterIsDisppeared;

		var pCharacterRootTransform = GameObject.FindWithTag("PCharactersRoot").transform;

		// Spawn rows are separated by SeparateIndex, the smaller of the setting and the NPC count.
		// Online, the player's 0-based rank r by player ID moves it down (r + 1 + SeparateIndex)
		// intervals. Example: IDs [4, 7, 9], local 7, SeparateIndex 2 gives 4 intervals. Offline
		// it is SeparateIndex + 1.
		var SeparateIndex = Mathf.Min(MySetting.PlayerIndexOnStartChecker, npcSpawnerManager.npcCount);
		// 開始位置から分かれるための余白分;
		if (NetworkService.isConnect && NetworkService.isInRoom) {
			MonobitNetwork.SetPlayerCustomParameters(new Hashtable(){
				{"s", PlayerStatus.ig.ToString()},
			});
			var sortedList = MonobitNetwork.playerList.OrderBy(p => p.ID).ToList();
			var position = startPositionTransform.position;
			position.y -= (sortedList.FindIndex(p => p.ID == MonobitNetwork.player.ID)+1 + SeparateIndex) * MySetting.CharacterYIntervalOnStart;
			position.z = pCharacterRootTransform.position.z;
			// Instantiation data carries the machine id and name to every instance.
			object[] _userData ={
				gameData.selectedMachineId,
				this.globalData.PlayerName
			};
			player = MonobitNetwork.Instantiate("Prefabs/Machines/PCharacter", position, Quaternion.identity, 0,_userData).GetComponent<PCharacter>();
		}else{

			var position = startPositionTransform.position;
			position.y -= (SeparateIndex + 1) * MySetting.CharacterYIntervalOnStart;
			position.z = pCharacterRootTransform.position.z;

			var gameObj = ResourcesWrapper.Load<GameObject>("Prefabs/Machines/PCharacter");
		    player = Object.Instantiate(
		    	gameObj,
		        position, Quaternion.identity,
			    pCharacterRootTransform).GetComponent<PCharacter>();
		    // Offline there is no instantiation data, so id and name are set directly.
		    player.machineId = gameData.selectedMachineId;
		    player.name = this.globalData.PlayerName;
		}
		// Stays locked until the countdown and ready checks in this coroutine pass.
		player.isLock = true;


		// イベントハンドラー登録とか


		/**************  Back ***************/
		player.onGoBackChain = (num) =>
		{
			// Stages of going back: 0 locks the back UI and plays the dive sound, 1 stops hole
			// drawing, 2 resumes it, and any other number unlocks the UI.
			if (num == 0)
			{
				UIHandler.Lock("back");

				soundManager.PlaySE(eSoundEffect.ID010_Dive);
			}
			else if (num == 1)
			{
				drawHoleManager.RemoveTransform(player.holeDrawPointTransform);
			}
			else if (num == 2)
			{
				drawHoleManager.AddTransform(player.holeDrawPointTransform, DrawHoleManager.DrawHoleType.character, player.transform);
			}
			else
			{
				UIHandler.UnLock("back");
			}
		};

		// Entering the pit stops engine sounds, loops the siren and locks the pit UI; leaving
		// undoes both. DistinctUntilChanged fires each transition once.
		player.isStayProperty
			.DistinctUntilChanged()
			.Subscribe(isstay =>
			{
				if (isstay)
				{
					soundManager.StopAllEngineSE();
					soundManager.PlaySEIfNotPlaying(eSoundEffect.ID028_Ambulance, true);

					UIHandler.Lock("epit");
				}
				else
				{
					soundManager.StopSE(eSoundEffect.ID028_Ambulance);

					UIHandler.UnLock("epit");
				}
			})
			.AddTo(player.commonDisposables);;

		/**************  Collision ***************/
		player.onCollided += (Collider2D collider2d) =>
		{
			// Only character collisions vibrate, not Car hits.
			switch (collider2d.gameObject.tag)
			{
				case "NPC":
				case "Player":
				case "NetworkPlayer":
					if (SystemInfo.supportsVibration)
					{
						// ぶつかる衝撃で振動
						Handheld.Vibrate();
					}
					break;
			}
		};
		npcSpawnerManager.SpawnOnStartPosition();

		// Hands the player and timer to gameData, with empty arrays for the other two arguments.
		gameData.DoNotForgetToSetField(player, gameTimeProperty, new int[0], new int[0]);
		groundManager.Switch(mapModels[mapModelsIndex].groundType);
		cameraManager.SetTarget(player.transform, groundManager.transform, player.currentSpeedProperty, player.maxSpeedProperty);
		terrainManagerSwitcher.Switch(mapModels[mapModelsIndex].terrainAndMapObjectsNumber);
		mapObjectManagerSwitcher.Switch(mapModels[mapModelsIndex].terrainAndMapObjectsNumber);

	

		// ホール追加
		drawHoleManager.onHoleAdded = (Transform holeTransform) =>
		{
			// Lowers the hole position by the camera offset and flattens z, then returns the
			// terrain type there to the hole manager.
			cachePosition = holeTransform.position;
			cachePosition.y -= cameraManager.holeCamOffsetPositiony; // カメラ上下ズレの補正値
			cachePosition.z = 0;
			return terrainManagerSwitcher.currentManager.TerrainEnum(cachePosition);
		};

		// ステージ生成
		terrainManagerSwitcher.onNewChunkAdded = (terarinEnum, chunkobj, terrain2d) =>
		{
			cacheRandomMapObjectManagerParameter.terrain = terarinEnum;
			// Puts one random object on spline segment Count-4, at a random position between 0 and
			// 0.8 along it.
			cacheRandomMapObjectManagerParameter.position = terrain2d.GetPoint(terrain2d.ControlPoints.Count - 4, UnityEngine.Random.Range(0f, 0.8f));
			cacheRandomMapObjectManagerParameter.chunkObject = chunkobj;
			mapObjectManagerSwitcher.GenerateRandomObjects(cacheRandomMapObjectManagerParameter);
		};
		// ステージ削除
		terrainManagerSwitcher.onChunkDeleted = (terrainEnum, chunkobj) =>
		{
			mapObjectManagerSwitcher.DeleteRandomObjects(chunkobj);
		};

		// ミサイルhitタイムアウト
		MissileHandler.onHit = (missile) =>
		{
			// A hit on a character plays the hit sound and applies the missile's attack, doubled
			// if its shooter is big, and the target drops an item to the shooter. The hole
			// tracking and the explosion effect happen in every case.
			var target = missile.hitObject.GetComponent<EntityCharacter>();
			if (target != null) {
				soundManager.PlaySE(eSoundEffect.ID013_MissileHit);	
				var calcDamage = missile.attack * (missile.srcEntityCharacter.isBig ? 2.0f : 1.0f);
				target.Damaged(calcDamage);
				target.DropItem(missile.srcEntityCharacter);
			}
			drawHoleManager.RemoveTransform(missile.transform);
			FxHandler.Create(eFx.fx_missile_4, missile.transform.position, 1);
		};
		MissileHandler.onTimedOut = (missile) =>
		{
			// A timed-out missile digs one last hole, scaled by oneShotScale, and its effect is
			// scaled by oneShotScale times localScale.x.
			drawHoleManager.OneShot(missile.transform, missile.oneShotScale);
			FxHandler.Create(eFx.fx_missile_4, missile.transform.position, missile.oneShotScale * missile.transform.localScale.x);
			drawHoleManager.RemoveTransform(missile.transform);
		};

		// Netにつかまる処理
		NetHandler.onHitCharacter = (net, character) =>
		{
			UnityEngine.Debug.Log("onHitCharacter( " + character.name + " )");
			// Any captured character drops an item to the net owner and is slowed by the set
			// multiplier for the set time; only the local player gets the UI lock and sound.
			if (character.Equals(player)) {
				UIHandler.Lock("net");

				soundManager.PlaySEIfNotPlaying(eSoundEffect.ID015_NetCaptured);
			}
			character.DropItem(net.srcEntityCharacter);
			character.CapturedByNet(MySetting.NetSpeedDecreaseMultiplier, MySetting.NetSpeedDecreaseTime);
		};

		// マップオブジェクト
		mapObjectManagerSwitcher.onGetItem = (mapobj) =>
		{
			// Pickups count only for the local player; the coin values are 1, 5, 10, 20 and 50.
			if (mapobj.lastCollidedObject.tag != "Player")
				return;

			switch (mapobj.mapObjectEnum)
			{
				case eMapObject.item_one:
					gameData.coinProperty.Value++;
					FxHandler.Create(eFx.fx_get_3, mapobj.transform.position, 1);

					soundManager.PlaySEReuse(eSoundEffect.ID025_GetCoin);
					break;
				case eMapObject.item_two:
					gameData.coinProperty.Value+=5;
					FxHandler.Create(eFx.fx_get_5, mapobj.transform.position, 1);

					soundManager.PlaySEReuse(eSoundEffect.ID025_GetCoin);
					break;
				case eMapObject.item_three:
					gameData.coinProperty.Value+=10;
					FxHandler.Create(eFx.fx_get_6, mapobj.transform.position, 1);

					soundManager.PlaySEReuse(eSoundEffect.ID025_GetCoin);
					break;
				case eMapObject.item_four:
					gameData.coinProperty.Value+=20;
					FxHandler.Create(eFx.fx_get_2, mapobj.transform.position, 1);

					soundManager.PlaySEReuse(eSoundEffect.ID025_GetCoin);
					break;
				case eMapObject.item_five:
					gameData.coinProperty.Value += 50;
					FxHandler.Create(eFx.fx_get_2, mapobj.transform.position, 1);

					soundManager.PlaySEReuse(eSoundEffect.ID025_GetCoin);
					break;
				default:
					Debug.LogWarning("something is strange in onGetItem " + mapobj.mapObjectEnum);
					break;
			}
		};
		mapObjectManagerSwitcher.onGetTreasure = (mapobj) =>
		{
			if (mapobj.lastCollidedObject.tag != "Player")
				return;

			switch (mapobj.mapObjectEnum)
			{
				case eMapObject.treasure_one:
				case eMapObject.treasure_two:
					// The treasure goes into the slot UI; gameData gets the item id when the slot
					// returns one.
					uiTreasureSlotManager.AddTreasure(mapobj.mapObjectEnum, (getitem) =>
						{
							gameData.AddItem((int)getitem);
						});
					FxHandler.Create(eFx.fx_get_1, mapobj.transform.position, 1);

					soundManager.PlaySE(eSoundEffect.ID022_GetTreasure);
					break;
				default:
					Debug.LogWarning("something is strange in onGetTreasure " + mapobj.mapObjectEnum);
					break;
			}
		};
		mapObjectManagerSwitcher.onHitObstacle = (mapobj) =>
		{
			switch (mapobj.mapObjectEnum)
			{
				case eMapObject.obstacle_one:
				{
					// Docan entry is for the local player only. Even indexes step +1 and odd ones
					// -1, so maps pair up: 2 goes to 3 and 3 back to 2.
					if (mapobj.lastCollidedObject.tag != "Player")
						return;
				
					var t = 1;// いけるところ
					if (mapModelsIndex % 2 == 1) {
						t = -1; // 逆走
					}
					mapModelsIndex += t;
				
					enterDocanPosition = mapobj.transform.position;
				
					Reset(mapModelsIndex);
				}
					break;
				case eMapObject.obstacle_three:
				case eMapObject.obstacle_four:
				case eMapObject.obstacle_eight:
				case eMapObject.obstacle_nine:
				case eMapObject.obstacle_ten:
				case eMapObject.obstacle_eleven:
					{
						
						// Beams hit any character tag; the collided object is replaced by the
						// character root two levels up. Dash or big state ignores the hit, and
						// only the local player hears the crash.
						if (!(mapobj.lastCollidedObject.tag == "NetworkPlayer" || mapobj.lastCollidedObject.tag == "NPC" || mapobj.lastCollidedObject.tag == "Player"))
							return;
				
						// rigidbody2d が入ってるのでその親
						// もしくは rigidbody2d に謝って付けてしまってるかもしれない
						mapobj.lastCollidedObject = mapobj.lastCollidedObject.transform.parent.parent.gameObject;
						var character = mapobj.lastCollidedObject.GetComponent<EntityCharacter>();
						if (!character.actorComponent.isDash && !character.isBig) { // ダッシュしてる時とBIG状態はビーム衝突を無効化
							if (mapobj.lastCollidedObject.tag == "Player") {

								if (ShouldPlaySE()) {
									soundManager.PlaySEIfNotPlaying(eSoundEffect.ID019_Crash);//衝突時効果音再生
								}
								
							}
							
							character.Clash();
							// キャラクター吹っ飛ばす処理
						}
					}
					break;
				default:
					Debug.LogWarning("something is strange in onHitObstacle " + mapobj.mapObjectEnum);
					break;
			}
		};

		
		mapObjectManagerSwitcher.onHitReserve = (mapobj) =>
		{
		// The reserve object heals only the local player, by 1.
		if (mapobj.lastCollidedObject.tag != "Player") { return; }
			switch (mapobj.mapObjectEnum)
			{
			    case eMapObject.reserve_one:// メディカルボイス
					player.HPRecover(1f);
			        break;
			    default:
			        Debug.LogWarning("something is strange! in onHitReserve "+mapobj.mapObjectEnum);
			        break;
			}
		};

		/******** GameStart Setup ********/
		
		while (!player.isStartDone) {
			yield return null;
		}
		/// Start

		soundManager.PlaySE(eSoundEffect.ID004_CountDown);
		// Reached after the player reports isStartDone.
		UIHandler.Push(eUI.game_start);

		// Waits until the PCharactersRoot holds at least as many children as the room's player
		// list.
		while (pCharacterRootTransform.childCount < MonobitNetwork.playerList.Length) {
			yield return null;
		}

		/// wait for others
		while (!gameData.isReadyToStart) {
			yield return null;
		}

		// After everyone is ready, music starts, the player and NPCs unlock, and the start time is
		// recorded in whole seconds.
		soundManager.PlayBGM(eBGM.ID002_Main,true);
		
		player.isLock = false;
		npcSpawnerManager.UnLockAll();
		
		gameData.gameStartTime = (int)Time.time;
		this.StartWhenPlayerIsInstantiated();
	}

	private void StartWhenPlayerIsInstantiated()
	{
		// UI
		UIHandler.Push(eUI.game_main_hud);
		// uiTreasureSlotManager is assigned only here, after the start checks.
		uiTreasureSlotManager = UIHandler.Push<UITreasureSlotManager>(eUI.game_slot);
		UIHandler.Push(eUI.game_wipewindow);
		UIHandler.Push<UIUserInputController>(eUI.game_userinput);

		// debug
		var treasureType = eMapObject.treasure_one;
		// Integer Random.Range excludes 2, so each treasure type has an even chance.
		if (UnityEngine.Random.Range(0,2) == 1) {
			treasureType = eMapObject.treasure_two;
		}
		uiTreasureSlotManager.AddTreasure(treasureType, (getitem) =>
		{
			gameData.AddItem((int)getitem);
		});
	}

	private void OnDestroy()
	{
			// Stops sound and clears static and scene callbacks so the handlers on this object are
			// no longer called.
			soundManager.StopBGM();
			soundManager.StopAllSE(); 
		drawHoleManager.onHoleAdded    = null;
		terrainManagerSwitcher.onNewChunkAdded = null;
		terrainManagerSwitcher.onChunkDeleted  = null;


		EntityCharacter.onAdded           = null;
		EntityCharacter.onRemoved         = null;
		EntityCharacter.onAppear          = null;
		EntityCharacter.onDisappear          = null;

		NetHandler.onHitCharacter = null;

		MissileHandler.onTimedOut = null;
		MissileHandler.onHit = null;
		player.onGoBackChain = null;
		player.onCollided = null;
		UIHandler.PopAll();
		StopAllCoroutines();
	}

	/// <summary>
	/// 総獲得コイン数 = 今回獲得したコイン数 + 順位に応じて入る賞金
	/// </summary>
	private void StoreCoin()
	{
		// Rank is the own player's index in rankingModels plus one, and the prize comes from that
		// index if it is in range. Example: index 1, setting [100, 50, 20], 37 coins gives rank 2,
		// prize 50 and a total of 87. If the own player is not found, rank and prize stay 0.
		var acquisitionPrize = 0;   // 総コイン(賞金 + コイン)
		var rank = 0;               // ゴールした順位
		var prize = 0;              // 賞金
		var raceGetCoin = gameData.coinProperty.Value;   // ゲーム内で取得したコイン

		for (var i = 0; i < gameData.rankingModels.Count; i++) {
			if (gameData.rankingModels[i].isOwnPlayer) {
				rank = i + 1;
				if (i < goalPrizeCoinSetting.Length) {
					prize = goalPrizeCoinSetting[i];
				}
				break;
			}
		}
		acquisitionPrize = raceGetCoin + prize;

		Debug.Log(rank + " 位 賞金 = " + prize);
		Debug.Log("レース獲得コイン = " + raceGetCoin);
		Debug.Log("トータル獲得コイン = " + acquisitionPrize);

		// GlobalData に保存する
		globalData.totalCoin += acquisitionPrize;
		globalData.SaveCoin();
	}
	
	private void Update()
	{
		// Online play leaves for the Player scene as soon as the connection or room is lost.
		if (!gameData.isOfflineSinglePlayMode) {
			if (!NetworkService.isConnect || !NetworkService.isInRoom) {
				SceneManagerWrapper.LoadScene((int)eSceneID.Player);
				return;
			}
		}
		
		if (player == null || !gameData.isReadyToStart) { return; }

		if (!player.isGoal) {
			// ゴール判定
			if (goalPositionX < player.transform.position.x) {
				soundManager.PlaySE(eSoundEffect.ID005_Goal);

				cameraManager.Stop();
				groundManager.StopScroll();
				player.DoGoal();
			
				UIHandler.PopAll();
			
				UIHandler.Push(eUI.game_goal);


					// ライフを 1減らす
				var life = Mathf.Max(globalData.life - 1, 0);
					// ライフ数を保存(data.life は二重API的に保存しない)
					globalData.SaveLife(life);

					// コインを保存するメソッド呼ぶ
					StoreCoin();
				}
			else
			{
		// The probe sits 20 units lower in z. Inside an already drawn hole, speed uses no terrain;
		// a big player always uses sand; otherwise the probed terrain is used.
		cachePosition = player.holeHitPointTransform.position;
		cachePosition.z -= 20; // 決まり
		cacheTerrain = terrainManagerSwitcher.currentManager.TerrainEnum(cachePosition);
		var playerHitDrawnHole = drawHoleManager.IsHit(cachePosition);

		if (playerHitDrawnHole)
		{
			player.CalculateMeterPerSecondOnUpdate(eTerrain.none);
		}
		else if (player.isBig)
		{
			player.CalculateMeterPerSecondOnUpdate(eTerrain.suna);
		}
		else
		{
			player.CalculateMeterPerSecondOnUpdate(cacheTerrain);
		}

		// FxHandler の更新負荷が高すぎるので、以下の仕様にしていただきました
		if (!terrainManagerSwitcher.currentManager.IsCloseOrAboveGround(player.holeHitPointTransform.position) && !player.isStayProperty.Value)
		{
			// The dig effect needs a terrain mapped in Terrain2DiggigFx, the player away from the
			// ground surface, outside the pit and not going back.
			if (MySetting.Terrain2DiggigFx.TryGetValue(cacheTerrain, out cacheDiggingFx))
			{
				if (!player.isBack)
				{
					FxHandler.CreateIfNotCreated(cacheDiggingFx, player.modelCenterTransform, 1);
					if (!globalData.bMuteDiggingSE && !playerHitDrawnHole) {
						// Dig sounds are throttled: one plays only after the probe has moved more
						// than the set squared distance since the last one, and only then is the
						// stored position updated.
						if ((cachePosition - prevDigSoundPlayedPos).sqrMagnitude > MySetting.DigSoundPlaySqrDistance) {
							switch (cacheTerrain)
							{
								case eTerrain.suna:
									// Random.Range with ints excludes its upper bound, hence the
									// +1 so that Sand_3 can be chosen.
									var randomeNum = (eSoundEffect)UnityEngine.Random.Range((int)eSoundEffect.ID008_Dig_Sand_1, (int)eSoundEffect.ID008_Dig_Sand_3 + 1);
									var audioSource = soundManager.PlaySEReuse(randomeNum, false);
									break;
								case eTerrain.tsuchi:
									soundManager.PlaySEReuse(eSoundEffect.ID008_Dig_Dirt, false);
									break;
								case eTerrain.nendo:
									soundManager.PlaySEReuse(eSoundEffect.ID008_Dig_Clay, false);
									break;
								case eTerrain.magma:
									soundManager.PlaySEReuse(eSoundEffect.ID008_Dig_Magma, false);
									break;
							}
							prevDigSoundPlayedPos = cachePosition;
						}
					}
				}
			}
		}

		// HP drain reads terrain at the root transform, not at the probe.
		cacheTerrain = terrainManagerSwitcher.currentManager.TerrainEnum(player.transform.position);
		player.HPDecreaseOnUpdate(cacheTerrain);
			}
		}

		npcSpawnerManager.OnUpdate();
		// Zoom follows the player's height above the ground, clamped to 0..1: 0.4 stays 0.4, 3
		// gives 1 and negative heights give 0.
		cameraManager.JumpZoomOut(Mathf.Clamp01(player.transform.position.y - player.radius - groundManager.transform.position.y));

		// 毎フレーム更新
		gameTimeProperty.Value = (int)Time.time - gameData.gameStartTime;

		// Goal locking runs after this frame's movement logic.
		OnUpdate();
	}

	/// <summary>
	/// カメラ更新の後
	/// </summary>
	private void LateUpdate()
	{
		// Ranking and speed changes run after every Update.
		OnLateUpdate();
	}

	/// <summary>
	/// Starts at the zero vector, so the first dig sound depends on the distance from the origin.
	/// </summary>
	private Vector3 prevDigSoundPlayedPos;
	private float mDbgDigSEPitch = 1.0f;

	/// <summary>
	/// A log string with a display timer that starts at 0.
	/// </summary>
	private class SDamageLog
	{
		public float  showingTime;
		public string log;

		public SDamageLog(string inLog)
		{
			this.showingTime = 0;
			this.log = inLog;
		}
	}
}
