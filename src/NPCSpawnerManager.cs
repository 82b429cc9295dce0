/*
 * Spawns the NPC characters at the start line and, each frame, checks whether they have crossed
 * the goal and applies terrain effects to them. Every public action except DebugSetUpField returns
 * early when connected without being host. Awake finds the NPC root and the start position and
 * loads the prefab. DebugSetUpField must provide the NPC numbers and goal X before
 * SpawnOnStartPosition runs. Spawned NPCs are children of the root and start locked until
 * UnLockAll releases them; OnUpdate and DebugResetPosition act on those children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NPCSpawnerManager : MonoBehaviour
{
    GameObject prefabNPCharacter;

    /// <summary>
    /// Each entry spawns one NPC, and its value becomes that NPC's machineId; a null array makes
    /// npcCount return 0.
    /// </summary>
    int[] npcNos;

    /// <summary>
    /// Blocks only spawning and position reset; UnLockAll and OnUpdate still run.
    /// </summary>
    bool isDisableSpawn = false;

    Transform npCharacterRoot;
    Transform startPositionTransform;

    float goalPositionX;

    /// <summary>
    /// Holds the NPC that the current OnUpdate iteration is working on.
    /// </summary>
    NPCharacter cacheCharacter;

    [SerializeField]
    TerrainManagerSwitcher terrainManagerSwitcher;

    public int npcCount => this.npcNos == null ? 0 : this.npcNos.Count();

    public void DebugSetUpField(int[] npcNos, bool isDisableSpawn, float goalPositionX)
    {
        this.npcNos = npcNos;
        this.isDisableSpawn = isDisableSpawn;
        this.goalPositionX = goalPositionX;
    }

    /// <summary>
    /// プレイヤーの位置にテレポートします。
    /// オフラインモード及び、マスタークライアントのみ処理可能。
    /// </summary>
    public void DebugResetPosition(int mapIndex)
    {
        if (isDisableSpawn)
        {
            return;
        }
        if (NetworkService.isConnect && !MonobitEngineBase.MonobitNetwork.isHost)
        {
            return;
        }

        var player = GameObject.FindWithTag("Player");
        foreach (Transform npcTransform in this.npCharacterRoot)
        {
            // insideUnitCircle is 2D, so the random offset of up to 8 units lies in the XY plane
            // with z unchanged.
            npcTransform.GetComponent<NPCharacter>().MapChanged(
                player.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * 8f,
            mapIndex);
        }
    }

    public void SpawnOnStartPosition()
    {
        if (isDisableSpawn)
        {
            return;
        }
        if(NetworkService.isConnect && !MonobitEngineBase.MonobitNetwork.isHost)
        {
            return;
        }

        // The first NPCs, capped by the setting and the NPC count, go nearest the goal; the rest
        // go behind the player rows.
        int onPlayerPositionUnitSpawnCount = Mathf.Min(MySetting.PlayerIndexOnStartChecker, npcNos.Count());

        NPCharacter cacheNpCharacter = null;

        // Offline, the local prefab copy gets its number and name directly. Online, both are
        // passed as instantiation data. Either way the NPC is locked.
        var func = new System.Action<Vector3,int > ((pos,index) =>
        {
            if (!NetworkService.isConnect)
            {
                cacheNpCharacter = Instantiate(
                  prefabNPCharacter,
                  pos,
                  Quaternion.identity,
                  parent: npCharacterRoot).GetComponent<NPCharacter>();
                cacheNpCharacter.machineId = this.npcNos[index];
                cacheNpCharacter.name = "NPC" + index;
            }
            else
            {
                var opts = new object[] { this.npcNos[index], "NPC" + index };
                cacheNpCharacter = MonobitEngineBase.MonobitNetwork.InstantiateSceneObject(
                    "Prefabs/Machines/NPCharacter",
                    pos,
                    Quaternion.identity,
                    0,
                      opts).GetComponent<NPCharacter>();
            }

            cacheNpCharacter.isLock = true;
        });

        Vector3 pos = startPositionTransform.position;

        //ゴールに近い方から敷き詰める
        pos.y -= MySetting.CharacterYIntervalOnStart;
        Vector3 newPos = pos;
        // NPC i is placed at start.y minus (i+1) intervals.
        for (int i = 0; i < onPlayerPositionUnitSpawnCount; i++)
        {
            newPos = pos;
            newPos.y -= i * MySetting.CharacterYIntervalOnStart;
            func(newPos, i);
        }

        //プレイヤー基準で手前に配置
        pos = startPositionTransform.position;
        pos.y -= GameSceneData.Instance.isOfflineSinglePlayMode
            ? MySetting.CharacterYIntervalOnStart
            : MonobitEngineBase.MonobitNetwork.room.playerCount * MySetting.CharacterYIntervalOnStart;
        // With interval 2, two players and a cap of 3, pos.y is start minus 4 minus 8, so NPC 3
        // sits at start-12 and NPC 4 at start-14.
        pos.y -= (onPlayerPositionUnitSpawnCount + 1) * MySetting.CharacterYIntervalOnStart;
        for (int i = onPlayerPositionUnitSpawnCount; i < this.npcNos.Count(); i++)
        {
            newPos = pos;
            newPos.y -= (i - onPlayerPositionUnitSpawnCount) * MySetting.CharacterYIntervalOnStart;
            func(newPos, i);
        }
    }

    /// <summary>
    /// 全てのキャラクターの行動を許可します。
    /// オフラインモード及び、マスタークライアントのみ処理可能。
    /// </summary>
    public void UnLockAll()
    {
        if (NetworkService.isConnect && !MonobitEngineBase.MonobitNetwork.isHost)
        {
            return;
        }

        foreach (Transform npcTransform in this.npCharacterRoot)
        {
            npcTransform.GetComponent<NPCharacter>().isLock = false;
        }
    }
    public void OnUpdate()
    {
        if (NetworkService.isConnect && !MonobitEngineBase.MonobitNetwork.isHost)
        {
            return;
        }

        int index = this.npCharacterRoot.childCount;
        // Walks the root's children from the last index down to 0.
        while (--index >= 0)
        {
            cacheCharacter = this.npCharacterRoot.GetChild(index).GetComponent<NPCharacter>();
            //ゴールしていれば無視
            if (cacheCharacter.isGoal)
            {
                continue;
            }
            //ゴールしていなければゴール位置をチェック
            if (!cacheCharacter.isGoal && this.goalPositionX < cacheCharacter.transform.position.x)
            {
                cacheCharacter.DoGoal();
                continue;
            }

            var pos = cacheCharacter.holeHitPointTransform.position;
            // Terrain is sampled 20 units back along z from the hole hit point.
            pos.z -= 20f;

            var terrainEnum = terrainManagerSwitcher.currentManager.TerrainEnum(pos);

            // The sampled terrain type drives both this frame's speed and its HP loss.
            cacheCharacter.CalculateMeterPerSecondOnUpdate(terrainEnum);
            cacheCharacter.HPDecreaseOnUpdate(terrainEnum);
        }
    }
    private void Awake()
    {
        this.npCharacterRoot = GameObject.FindWithTag("NPCharacterRoot").transform;
        this.prefabNPCharacter = ResourcesWrapper.Load<GameObject>("Prefabs/Machines/NPCharacter");
        this.startPositionTransform = GameObject.FindWithTag("StartPosition").transform;
    }
    /// <summary>
    /// Start yields nothing and ends at once.
    /// </summary>
    private IEnumerator Start()
    {
        yield break;
    }
    private void OnDestroy()
    {
    }
}
