/*
 * Pairs an aspect ratio with the vertical position offset added for it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace UI {
	[Serializable]
	public struct AspectPosYAdjustData {
		public eAspectRatio AspectRatio;
		public float AddPosYValue;
	}
}
