/*
 * When the scene contains a GameSceneMain, pushes inspector-set debug values into it. It picks
 * random NPC numbers to fill the player slots left after connected players. It sends map, goal and
 * prize settings to the scene and hole durations to the DrawHoleManager. It also sets a machine id
 * when none is chosen. Without a GameSceneMain, Awake returns before doing any of this.
 */
using System;
using System.Linq;
using UnityEngine;

public class DebugSetting : MonoBehaviour
{
    [Header("マシン選択されていない時のPlayerの番号")]
    [SerializeField]
    private int playerId;
    [Header("地上背景と地層の番号。この順番でマップの順番になる")]
    [SerializeField]
    private MapModel[] mapModels;
    [Header("NPCの数とそれぞれの番号")]
    [SerializeField]
    public int[] npcNos;
    [Header("チェックするとNPCが出現しなくなる")]
    [SerializeField]
    private bool isDisableNPCSpawn;
    [Header("各地層に対応した穴が消えるまでの時間")]
    [SerializeField]
    private DrawHoleManager.HoleDurationModel[] holeDurationModels;
    [Header("ゴールのX座標")]
    [SerializeField]
    private float goalPositionX;
    [Header("ゴールした時の賞金コイン")]
    [SerializeField]
    public int[] goalPrizeCoin;


    public MapModel[] MapModels
    {
        get
        {
            return this.mapModels;
        }
    }

    private void Awake()
    {
        GameObject gameSceneMainObject = GameObject.Find("GameSceneMain");
        if (gameSceneMainObject == null)
        {
            return;
        }
        GameSceneMain gameSceneMain = gameSceneMainObject.GetComponent<GameSceneMain>();
        if (gameSceneMain == null)
        {
            return;
        }
		// The serialized goal value is replaced by GlobalData's goal distance before it is passed
		// on.
		this.goalPositionX = GlobalData.Instance.GoalDistance;
		// Example: 4 maximum players with 1 connected gives 3 NPCs. More players than slots clamps
		// the count to 0.
		int npcCount = Mathf.Max(MySetting.MaxPlayerCount - NetworkService.playerCount, 0);
		// Random order from fresh Guids, then the first npcCount entries; if npcNos is shorter than
		// npcCount, all of them are used.
		int[] selectedNpcNos = (from _ in this.npcNos.OrderBy(delegate (int i)
			{
				return Guid.NewGuid();
			})
			.Take(npcCount)
            select _).ToArray<int>();
		gameSceneMain.DebugSetUpField(selectedNpcNos, this.isDisableNPCSpawn, mapModels, this.goalPositionX, this.goalPrizeCoin);
		DrawHoleManager drawHoleManager = gameSceneMain.transform.Find("Hole/DrawHoles").GetComponent<DrawHoleManager>();
		drawHoleManager.DebugSetUpFields(this.holeDurationModels);
		// A machineId of 0 is treated as no machine selected, so the inspector's playerId fills
		// in.
		if (GlobalData.Instance.machineId == 0)
		{
			GlobalData.Instance.machineId = this.playerId;
		}
    }
}
