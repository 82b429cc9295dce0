/*
 * Runtime model structs built from the inspector-editable classes: each constructor copies every
 * field of its editable counterpart, and the treasure table copies its elements into fresh struct
 * entries.
 */
using System;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine;

[Serializable]
public struct PlayerDistanceModel
{
	public float startDistance;
	public float endDistance;
	public float upRatio;
	public float waitTime;

	public PlayerDistanceModel(EditablePlayerDistanceModel clone)
	{
		this.startDistance = clone.startDistance;
		this.endDistance = clone.endDistance;
		this.upRatio = clone.upRatio;
		this.waitTime = clone.waitTime;
	}
}

[Serializable]
public struct TreasureSlotModel
{
	public SlotElementModel[] slotElementModels;

	/// <summary>
	/// Each editable element becomes a new struct, so later edits to the editable objects do not
	/// reach this table.
	/// </summary>
	public TreasureSlotModel(EditableTreasureSlotModel editableTreasureSlotModel)
	{
		this.slotElementModels = editableTreasureSlotModel.slotElementModels.Select(e => new TreasureSlotModel.SlotElementModel()
		{
			item = e.item,
			ratio = e.ratio,
		}
		).ToArray();
	}

	[Serializable]
	public struct SlotElementModel
	{
		public eRaceItem item;
		public float ratio;
	}
}
