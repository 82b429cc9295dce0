/*
 * Inspector-editable counterparts of PlayerDistanceModel and TreasureSlotModel, where SetModel
 * loads one from its struct, the reverse of the struct constructors. Each SetModel casts its
 * argument, so anything but a boxed matching struct throws.
 */
using System;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine;
using RangeAttribute = UnityEngine.RangeAttribute;

[Serializable]
public class EditablePlayerDistanceModel : EditableEntityModel
{
	[Header("トップとの距離差（開始）")]
	public float startDistance;
	[Header("トップとの距離差（解除）")]
	public float endDistance;
	[Header("最大速度UP率（1.5で1.5倍）")]
	public float upRatio;
	[Header("効果発動wait値（1.5で1.5秒）")]
	public float waitTime;

	public override void SetModel(object clone)
	{
		var model = (PlayerDistanceModel)clone;

		this.startDistance = model.startDistance;
		this.endDistance = model.endDistance;
		this.upRatio = model.upRatio;
		this.waitTime = model.waitTime;
	}
}

[Serializable]
public class EditableTreasureSlotModel : EditableEntityModel
{
	[Header("アイテムと対応した出現確率(0.0~1.0)テーブル")]
	public SlotElementModel[] slotElementModels;

	public override void SetModel(object clone)
	{
		var model = (TreasureSlotModel)clone;

		// New SlotElementModel objects are made for each entry, so no other editable copy shares
		// them; per the header, ratios are meant to run from 0.0 to 1.0.
		this.slotElementModels = model.slotElementModels
			.Select(e =>
			{
				var cloneSlotElementModel = new EditableTreasureSlotModel.SlotElementModel();

				cloneSlotElementModel.item = e.item;
				cloneSlotElementModel.ratio = e.ratio;

				return cloneSlotElementModel;
			}).ToArray();
	}

	[Serializable]
	public class SlotElementModel
	{
		public eRaceItem item;
		public float ratio;
	}
}
