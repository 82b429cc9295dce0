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
        // Only sets anything up when a GameSceneMain is in the scene; otherwise Awake does
        // nothing.
        GameObject gameObject = GameObject.Find("GameSceneMain");
        if (gameObject == null)
        {
            return;
        }
        GameSceneMain component = gameObject.GetComponent<GameSceneMain>();
        if (component == null)
        {
            return;
        }
		// The inspector value is always replaced by the distance in GlobalData.
		this.goalPositionX = (float)GlobalData.Instance.GoalDistance;
		// NPCs fill up to 8 slots left after the players, e.g. 3 players leave 5; 8 or more
		// players leave 0.
		int num = Mathf.Max(8 - NetworkService.playerCount, 0);
		// Random order from fresh Guids, then the first num entries; if npcNos is shorter than
		// num, all of them are used.
		int[] array = (from _ in this.npcNos.OrderBy(delegate (int i)
			{
				return Guid.NewGuid();
			})
			.Take(num)
            select _).ToArray<int>();
		component.DebugSetUpField(array, this.isDisableNPCSpawn, mapModels, this.goalPositionX, this.goalPrizeCoin);
		DrawHoleManager component2 = component.transform.Find("Hole/DrawHoles").GetComponent<DrawHoleManager>();
		component2.DebugSetUpFields(this.holeDurationModels);
		// A machineId of 0 means no machine was chosen, so the inspector playerId is used.
		if (GlobalData.Instance.machineId == 0)
		{
			GlobalData.Instance.machineId = this.playerId;
		}
    }
}
